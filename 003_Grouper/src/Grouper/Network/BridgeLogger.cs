/*
 * Collects a text trace of connection routing. Direct and Connect each add a standalone line,
 * while Start and Complete share one line per bridge id. _mapBridges remembers where that line
 * sits in _rgLines, so a repeated Start appends an alternative route and Complete appends the
 * outcome. All access to the lines happens under a lock on this instance.
 */
namespace Grouper.Network
{
	using System;
	using Network;
	using System.Collections;
	using Sharing;
	using System.Net;
	using System.Text;

	public class BridgeLogger : ILogBridging
	{
		public BridgeLogger()
		{
		}

		/// <summary>
		/// Lines are only appended or extended in place, never removed, so indices stored in
		/// _mapBridges stay valid.
		/// </summary>
		ArrayList _rgLines = new ArrayList();
		Hashtable _mapBridges = new Hashtable();

		void ILogBridging.Direct(Host hostDest, Router router)
		{
			string strOneLine = string.Format("Direct: {0} ({1})",
				(hostDest == null) ? "?" : hostDest.Name,
				router.Name);
			lock ( this )
			{
				_rgLines.Add(strOneLine);
			}
		}

		void ILogBridging.Start(Guid idBridge, Host hostDest, Router router, UsersService.HostID idBridgeHost)
		{
			string strOneLine = string.Format("Indirect: {0} via {1} ({2})",
				(hostDest == null) ? "?" : hostDest.Name,
				idBridgeHost.Value,
				router.Name);

			lock ( this )
			{
				// For example, Start(id, H, R1, X) writes "Indirect: H via X (R1)". A second Start
				// with the same id, host Y and router R2 extends that line with " Or via Y (R2)".
				if ( _mapBridges.ContainsKey(idBridge) )
				{
					int iLine = (int)_mapBridges[idBridge];
					ArrayList rgLine = _rgLines;
					rgLine[iLine] = rgLine[iLine] + 
						string.Format(" Or via {0} ({1})",
						idBridgeHost.Value,
						router.Name);
				}
				else
				{
					_mapBridges[idBridge] = _rgLines.Count;
					_rgLines.Add(strOneLine);
				}
			}
		}

		void ILogBridging.Complete(Guid idBridge, Router router, UsersService.HostID idBridgeHost)
		{
			lock ( this )
			{
				// A Complete for an id that was never started is dropped.
				if ( _mapBridges.ContainsKey(idBridge) )
				{
					int iLine = (int)_mapBridges[idBridge];
					ArrayList rgLine = _rgLines;
					rgLine[iLine] = (string)rgLine[iLine] + 
						string.Format(" [complete -- via {0} ({1})]",
						idBridgeHost.Value, router.Name);
				}
			}
		}

		void ILogBridging.Connect(Guid idBridge, Host hostSource, EndPoint epSource, Host hostDest, EndPoint epDest, Router router)
		{
			StringBuilder sb = new StringBuilder("Connect: ");
			// Each endpoint prefers the host name, falls back to the endpoint's text, and shows
			// "?" when both are null.
			if ( hostSource != null )
				sb.Append(hostSource.Name);
			else if ( epSource != null )
				sb.Append(epSource.ToString());
			else
				sb.Append('?');
			sb.Append(" -> ");
			if ( hostDest != null )
				sb.Append(hostDest.Name);
			else if ( epDest != null )
				sb.Append(epDest.ToString());
			else
				sb.Append('?');
			sb.Append(" (");
			sb.Append(router.Name);
			sb.Append(")");

			lock(this)
			{
				_rgLines.Add(sb.ToString());
			}
		}

		/// <summary>
		/// Iterates _rgLines under the lock, so concurrent logging cannot disturb the enumeration.
		/// </summary>
		public string Log
		{
			get 
			{
				StringBuilder sb = new StringBuilder();
				lock ( this )
				{
					foreach(string strLine in _rgLines)
					{
						sb.Append(strLine);
						sb.Append("\r\n");
					}
				}

				return sb.ToString();
			}
		}
	}
}
