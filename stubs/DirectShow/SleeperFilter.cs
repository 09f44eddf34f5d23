// Stand-in for the product's own sleeper filter (a video transform that sleeps between frames to
// limit the CPU load of a render; its class id is not in the project, stubs/DirectShow), the base
// of MediaUtils.SleepytimeTrans: one input and one output pin, video; it passes its input through.
using System;

namespace Interop.AXExtendLib
{
	public class SleeperFilter : Filter
	{
		public SleeperFilter()
		{
			Pin input = new Pin(this, PinDirection.Input, MEDIATYPE.Video);
			Pin output = new Pin(this, PinDirection.Output, MEDIATYPE.Video);
			output.PassesOn = input;
			Pins.Add(input);
			Pins.Add(output);
		}
	}
}
