/*
 * Runs a background thread that watches how the local host sees its peers, and reports through the
 * users service when that view stays inconsistent. Test calls the view bad when any host sharing a
 * group with the local host is online in some of its groups and offline in others. The thread
 * waits for the view to go bad and gives it ten minutes to recover. If it does not recover, the
 * thread sends the XML from GenerateReport as feedback, then waits for recovery before watching
 * again.
 */
using System;
using System.Xml;
using System.Threading;
using System.Net.Sockets;
using Grouper.WebClientUtils;
using Grouper.Network.UsersService;



namespace Grouper.Network
{
	public class Watchdog
	{
		public Watchdog(ConnectionManager cm)
		{
			_cm = cm;
		}

		/// <summary>
		/// The thread is built outside the lock, and _thread is checked again inside it, so two
		/// racing callers start only one thread.
		/// </summary>
		public void Start()
		{
			if (_thread != null)
				return;

			Thread thread = new Thread(new ThreadStart(ThreadProc));
			thread.IsBackground = true;
			thread.Name = "Watchdog Thread";

			lock (this)
			{
				if (_thread != null)
					return;

				thread.Start();
				_thread = thread;
			}

		}
		
		/// <summary>
		/// Abort raises ThreadAbortException in the thread, which WaitForStateChange rethrows and
		/// ThreadProc swallows. Join then waits for the thread to end.
		/// </summary>
		public void Stop()
		{
			Thread thread = _thread;
			if (thread == null)
				return;

			try
			{
				thread.Abort();
			}
			catch
			{
			}

			try
			{
				thread.Join();
			}
			catch  {}

			_thread = null;
		}

		void ThreadProc()
		{
			try
			{
				if (Test())
					WaitForStateChange(true, 300000);

				while (true)
				{
                    // Polls once a minute for up to ten minutes for the view to turn good. False
                    // means it stayed bad the whole time.
                    if (!WaitForStateChange(false, 60000, DateTime.Now.AddMinutes(10)))
					{
	                    XmlDocument doc = GenerateReport();
			            try
			            {
							UsersService.UsersService us = _cm.GetUsersService();
				            us.NewFeedback(UserID.Invalid, "unknown@feedback.example", Host.Name, "[watchdog] " + Host.Name, doc.OuterXml, TargetMailBin.ClientErrors);
						}
						catch {}
						// After a report, waits for recovery with five-minute polls, so a lasting
						// fault yields one report rather than one every ten minutes.
						WaitForStateChange(false, 300000);
					}
					WaitForStateChange(true, 300000);
				}
			}
			catch {}
		}

		void WaitForStateChange(bool fInitiallyGood, int cmsSleepTime)
		{
			WaitForStateChange(fInitiallyGood, cmsSleepTime, DateTime.MaxValue);
		}
		/// <summary>
		/// Returns true as soon as Test differs from fInitiallyGood, and false once dateEnd passes.
		/// A Test that throws costs a ten-second pause and a retry.
		/// </summary>
		bool WaitForStateChange(bool fInitiallyGood, int cmsSleepTime, DateTime dateEnd)
		{
			while (DateTime.Now < dateEnd)
			{
				try
				{
					if (Test() != fInitiallyGood)
						return true;

					Thread.Sleep(cmsSleepTime);
				}
				catch (ThreadAbortException)
				{
					throw;
				}
				catch
				{
					Thread.Sleep(10000);
				}
			}
			return false;
		}

        Set GetHosts()
		{
			Set hosts = new Set();
			foreach (Group g in Host.Groups)
				foreach (Host host in g.Hosts)
					hosts.Add(host);

			return hosts;
		}

		/// <summary>
		/// The inner loop stops as soon as a host shows both states, and one such host makes the
		/// whole result false. With no hosts, the result is true.
		/// </summary>
		public bool Test()
		{
			Set hosts = GetHosts();
			foreach (Host host in hosts)
			{
				bool fFoundOnline = false;
				bool fFoundOffline = false;

				foreach (Group group in host.Groups)
				{
					if (host.IsOnlineIn(group))
						fFoundOnline = true;
					else
						fFoundOffline = true;

					if (fFoundOnline)
						if (fFoundOffline)
							break;
				}

				if (fFoundOnline)
					if (fFoundOffline)
						return false;
			}
			return true;
		}

		/// <summary>
		/// Writes the local host and every inconsistent host as h elements with their groups.
		/// Offline groups are marked with off, and for unroutable hosts the parent's ID goes in p.
		/// Parents not already written are added at the end with their address.
		/// </summary>
		public XmlDocument GenerateReport()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement eltRoot = Host.CreateIDElement(doc, "wd");
			doc.AppendChild(eltRoot);

			Set hosts = GetHosts();
			Set hostsOutput = new Set();
			Set hostParents = new Set();
            
			foreach (Host host in hosts)
			{
				bool fFoundOnline = false;
				bool fFoundOffline = false;

				foreach (Group group in host.Groups)
				{
					if (host.IsOnlineIn(group))
						fFoundOnline = true;
					else
						fFoundOffline = true;

					if (fFoundOnline)
						if (fFoundOffline)
							break;
				}

				if ((fFoundOnline && fFoundOffline) || (host == this.Host))
				{
					hostsOutput.Add(host);
					XmlElement eltHost = host.CreateIDElement(doc, "h");

					if (host.IsRoutable)
						eltHost.SetAttribute("a", host.EndPoint.ToString());

					foreach (Group group in host.Groups)
					{
						XmlElement eltGroup = group.CreateIDElement(doc, "g");
						if (!host.IsOnlineIn(group))
							eltGroup.SetAttribute("off", "1");
						else if (!host.IsRoutable)
						{
							Host parent = host.GetParent(group);
							if (parent != null)
							{
								eltGroup.SetAttribute("p", parent.ID.ToString());
								hostParents.Add(parent);
							}
						}

						eltHost.AppendChild(eltGroup);
					}

					eltRoot.AppendChild(eltHost);
				}
			}

			foreach (Host host in hostParents)
			{
				if (!hostsOutput[host])
				{
					XmlElement eltHost = host.CreateIDElement(doc, "h");
					eltHost.SetAttribute("a", host.EndPoint.ToString());
					eltRoot.AppendChild(eltHost);
				}
			}
		
			return doc;
		}
        public Host Host
        {
            get
            {
                return _cm.Host;
            }
        }
        ConnectionManager _cm;
        Thread _thread = null;
	}
}
