using System;
using Grouper.GroovieLib;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The tip a title on the Groovie timeline shows: the title as drawn, its text, and how to edit it.
	/// </summary>
	public class GTimeLineSmartTip : GenericSmartTip
	{
		public GTimeLineSmartTip(GTimeLineItem item)
			: base("Title: " + (item.Clip as GroovieMediaTitleClip).Title + "\nDouble-click to edit the title.",
				GTimeLineImageStartTip.Preview(item))
		{
		}
	}
}
