using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Threading;

using BriraRex.Forms;
using Grouper.Sharing;
using Win32NameSpace;

namespace Grouper.CustomControls {
    // ----------------------------------------------------------------------
    /// <summary>
    /// wait context provider
    /// </summary>
    // ----------------------------------------------------------------------
    public class GWaitContext : IDisposable {
		private System.Threading.Timer timer;
		private string _waitMessage;
		private PopupRequest pr;
		private Cursor pCursor;

		// -------------------------------------------------------------------------
		private GWaitContext() {
		}

		/// <summary>
		/// Constructor which accepts the message to display and uses the given window.
		/// </summary>
		/// <param name="window">Owning window</param>
		/// <param name="waitMessage">Message to display</param>
		public GWaitContext(IWin32Window window, string waitMessage):this(window) {
			// The popup is queued only when a message is given; the cursor change alone applies
			// otherwise.
			_waitMessage = waitMessage;
			if(_waitMessage != null)
				OnTick(null);
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="window">Owning window</param>
        public GWaitContext(IWin32Window window) {
            // Brings the owner forward and repaints its root window before the blocking work
            // starts, so activation is visible while waiting.
            if(window != null) {
                if(window.Handle != IntPtr.Zero) {
                    //
                    // If we retain focus or we would block, then
                    // bring ourselves to front and at least force update
                    // our window tree to at this point so that we
                    // don't double bring but have at least begun activating first
                    // so if the call has really taken this long we'll see
                    // switching to the wait
                    //
                    // updating all the windows up to the app main frame to ensure that
                    // we don't miss any parents windows
                    //
                    W32.BringWindowToTop(window.Handle);
                    IntPtr mainWindow = W32.GetAncestor(window.Handle, W32.GA_ROOT);
                    W32.UpdateWindow(mainWindow);
                }
            }
			// Saved so Dispose can restore the cursor that was showing before.
			pCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
		}

		/// <summary>
        /// On Tick - queue the wait popup
		/// </summary>
		/// <param name="sender">Unused</param>
		private void OnTick(object sender) {
			// Highest priority, a start time already in the past and the Force flag make the popup
			// show at once.
			pr = new PopupRequest(_waitMessage, true);
			pr.Priority = int.MaxValue;
			pr.NotBefore = DateTime.Now.AddSeconds(-1);
			PopupFormManager.Singleton.QueuePopup(pr, PopupFlags.Force);//force
			// Blocks the calling thread half a second, giving the popup time to appear before the
			// work begins.
			Thread.Sleep(500);
		}

		// ----------------------------------------------------------------------
		public void Dispose() {
            // Dispose restores the cursor and cancels any queued popup; use in a using block
            // around the slow call.
            if (pCursor != null) {
				Cursor.Current = pCursor;
			}
			if(pr != null) {
				PopupFormManager.Singleton.CancelPopup(pr);
			}
		}
	}
}
