using System.Threading;

using Grouper.DebugManager;
using BriraRex.Core;
using Grouper.Network;
using BriraRex.Glog;

namespace Grouper.DebugManager
{
    public class DC_PGI : IGrouperDebugCommand 
    {

        #region CONSTRUCTORS

        public DC_PGI() {}	// default constructor

        #endregion


        #region PROPERTIES

        public string CommandName
        {
            get { return "PGI"; }
        }

        public string Usage
        {
            get { return "Posts a bunch of glog items to the currently selected group."; }
        }

        public string Execute(string[] args)
        {
            Group grp = App.AppInstance.PrimaryWindow.View.GroupHomePage.GlogViewer.Group;

            // The target group is the one whose home page (glog) was shown last, and nothing is
            // posted without one.
            if (grp == null)
                return ("No group selected.");

            int start = 1;
            int end = 1;

            switch (args.Length)
            {
                    
                case 1:
 
                    // int.Parse throws on text that is not a number. The command then ends without
                    // posting anything.
                    end = int.Parse(args[0]);

                    if (end < 1)
                        return "count must be >= 1";

                    // With one argument, numbering starts at 1, so "5" posts items 1 through 5.
                    goto case 0;

                case 2:
                    
                    // With two arguments, the range is inclusive, so "3 7" posts five items
                    // numbered 3 to 7.
                    start = int.Parse(args[0]);
                    end = int.Parse(args[1]);

                    if (end < start)
                        return "swap args...";

                    goto case 0;

                // Any argument count above two only returns the usage text.
                default:

                    return ("Usage: " + this.Usage);

                // With no arguments, start and end both stay 1, so a single item numbered "1" is
                // posted.
                case 0:

                    for (int i = start; i <= end; i++)
                    {
                        GlogItem gi = new GlogItem(
                            App.AppInstance.CurrentUser, 
                            i.ToString(),
                            "test",
                            App.AppInstance.ConnManager.ServerTime,
                            null);

                        // The item goes through the glog viewer's new thread path, the same path a
                        // newly created thread takes.
                        App.AppInstance.PrimaryWindow.View.GroupHomePage.GlogViewer.FireNewThreadCreated(gi);

                        // want to make sure they all get different system times
                        Thread.Sleep(11);
                    }

                    return ("OK");

            }

        }

        # endregion
    }

}
