/*
 * Declares another sender-and-EventArgs delegate, same signature as SizeChangingHandler.
 */
using System;

namespace Grouper.CustomControls
{
	public delegate void VisibleChangingHandler(Object sender, EventArgs e);
}
