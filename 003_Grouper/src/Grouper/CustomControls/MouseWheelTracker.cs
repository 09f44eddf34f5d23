/*
 * Sends mouse-wheel messages from the whole application to one registered consumer. The single
 * instance installs itself as a message filter on first access, and while a consumer is set it
 * passes on the wheel delta and swallows the message.
 */
using System.Windows.Forms;

namespace Grouper.CustomControls
{
   public class MouseWheelTracker : IMessageFilter
   {
      private const int WM_MOUSEWHEEL = 0x020A;
      protected static MouseWheelTracker singleton;
      protected IMouseWheelConsumer mwc;
      public static MouseWheelTracker Singleton
      {
         get
         {
            if (singleton == null)
               singleton = new MouseWheelTracker();
            return singleton;
         }
      }

      private MouseWheelTracker()
      {
         Application.AddMessageFilter(this);
      }

      public bool PreFilterMessage(ref Message m)
      {
         if (m.Msg == WM_MOUSEWHEEL && mwc != null)
         {
            // The high word of WParam is the signed wheel delta, and shifting the int right by 16
            // keeps its sign. For example, 0xFF880000 gives -120 for one notch toward the user.
            this.mwc.ConsumeMouseWheel(unchecked((int)m.WParam.ToInt64()) >> 16);
            return true;
         }
         return false;
      }

      public void SetMouseWheel(IMouseWheelConsumer c)
      {
         mwc = c;
      }
   }



}
