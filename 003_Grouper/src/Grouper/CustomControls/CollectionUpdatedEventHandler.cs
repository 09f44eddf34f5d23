/*
 * Declares the standard sender-and-EventArgs delegate signature for collection-updated
 * notifications.
 */
using System;

namespace Grouper.CustomControls
{
	public delegate void CollectionUpdatedEventHandler(Object sender,EventArgs e);
}
