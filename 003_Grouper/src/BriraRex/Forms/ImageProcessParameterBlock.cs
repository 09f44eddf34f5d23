/*
 * Carries the shared state for an image-processing thread: a PEdit, a signalling event and a stop
 * flag. Each property locks on this instance, so one thread can set a value while another reads
 * it.
 */
namespace BriraRex.Forms {
	using System.Threading;
	using System.Windows.Forms;

	using BriraRex.Picture;
	using Grouper.CustomControls;

	public class ImageProcessParameterBlock: ThreadParameterBlock {
		protected PEdit pedit;

		public PEdit PEdit {
			get {
				lock (this) {
					return pedit;
				}
			}
			set {
				lock (this) {
					pedit = value;
				}
			}
		}

		protected AutoResetEvent are;

		public AutoResetEvent AutoResetEvent {
			get {
				lock (this) {
					return are;
				}
			}
			set {
				lock (this) {
					are = value;
				}
			}
		}

		protected bool stop = false;

		public bool Stop {
			get {
				lock (this) {
					return stop;
				}
			}
			set {
				lock (this) {
					stop = value;
				}
			}
		}

		public ImageProcessParameterBlock() {
			// The event starts unsignalled, so a thread that waits on it blocks until Set is
			// called.
			AutoResetEvent = new AutoResetEvent(false);
		}
	}
}
