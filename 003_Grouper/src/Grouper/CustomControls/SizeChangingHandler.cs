/*
 * Declares a delegate with the usual sender and EventArgs parameters.
 */
using System;

namespace Grouper.CustomControls
{
	public delegate void SizeChangingHandler(Object sender, EventArgs e);
}
