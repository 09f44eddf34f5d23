/*
 * Tracks asynchronous lookups of browse items by their LUIDs within one membership, keyed by a
 * fresh Guid per lookup. For a remote membership with items not yet known locally, BeginFind sends
 * the owner a list-items request carrying that Guid and leaves the lookup pending until OnItemList
 * is called with the same Guid. Otherwise the lookup completes synchronously inside BeginFind.
 * EndFind then removes the entry and resolves each requested LUID against the membership, so the
 * map is shared state between Begin, the notification and End.
 */
using System;
using System.Collections;
using System.Threading;
using System.Xml;
using BriraRex.Core;
using Grouper.Network;
using Grouper.Sharing;


namespace BriraRex.Browsing
	{
	/// <summary>
	///  Finds items across a computer network in synchronous and asynchronous patterns
	/// </summary>
	public class ItemFinder
		{
		private BrowseManager _manager;
		internal ItemFinder( BrowseManager manager ) { _manager = manager; }
		public IAsyncResult BeginFind( IBrowseMembership ms, ICollection rgItems, AsyncCallback callback, object state )
			{
			Guid id = Guid.NewGuid();
			MyAsyncResult ar = new MyAsyncResult( id, ms, rgItems, callback, state );
			// The entry is stored before any completion, so EndFind called from inside a
			// synchronous callback still finds it.
			_mapFinds[id] = ar;
			if( ms is RemoteMembership )
				{
				bool fFind = false;
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.AppendChild( xmldoc.CreateElement( "list-items" ) );
				xmldoc.DocumentElement.SetAttribute( "lid", id.ToString() );
				// Each element of rgItems is cast to ItemLUID, so any other element type throws
				// InvalidCastException here.
				foreach( ItemLUID dest in rgItems )
					if( ms.FindItem(dest) == null )
						{
						XmlElement eltDest = xmldoc.CreateElement( "list" );
						eltDest.SetAttribute( "fid", dest.ToString() );
						xmldoc.DocumentElement.AppendChild( eltDest );
						fFind = true;
						}
				// The request goes out only if at least one item is missing and the owner's host
				// is online in that group; otherwise the code falls through to synchronous
				// completion.
				if( fFind && ms.Owner.Host.IsOnlineIn(ms.Group) )
					{
					Manager.ConnectionManager.SendXml( App.AppInstance.CurrentUser, ms.Owner, ms.Group, xmldoc );
					return ar;
					}
				}
			// The callback runs on the caller's thread before BeginFind returns.
			ar.DoCallback( true );
			return ar;
			}
		private Hashtable _mapFinds = new Hashtable();
		internal void OnItemList( Guid idFind )
			{
			MyAsyncResult async = (MyAsyncResult)_mapFinds[idFind];
			if( async == null )
				return;
			// The entry stays in the map until EndFind removes it.
			async.DoCallback( false );
			}
		public ICollection EndFind( IAsyncResult ar )
			{
			MyAsyncResult async = ar as MyAsyncResult;
			if( async == null )
				return null;
			Guid id = async.ID;
			MyAsyncResult arTest = (MyAsyncResult)_mapFinds[id];
			// Removal happens before the checks, so a second EndFind on the same result finds no
			// entry and returns null.
			_mapFinds.Remove( id );
			if( arTest != async ) // already called EndFind?
				return null;
			ArrayList items = new ArrayList();
			IBrowseMembership ms = async.MyMembership;
			if( ms == null ) // membership went away
				return null;
			// Items the membership still cannot resolve are omitted, so the list may be shorter
			// than the request or empty.
			foreach( ItemLUID luidDest in async.Items )
				{
				IBrowseItem dest = ms.FindItem( luidDest );
				if( dest != null )
					items.Add( dest );
				}
			return items;
			}
		private class MyAsyncResult : IAsyncResult
			{
			private Guid _id;
			private ICollection _rgItems;
			private IBrowseMembership _ms;
			private object _state;
			private ManualResetEvent _awh;
			public MyAsyncResult( Guid id, IBrowseMembership ms, ICollection rgItems, AsyncCallback callback, object state )
				{ _id = id; _ms = ms; _rgItems = rgItems; _callback = callback; _state = state; }
			public object AsyncState { get { return _state; } }
			public bool CompletedSynchronously { get { return _fSync; } }
			/// <summary>
			/// A zero timeout makes this a non-blocking poll of the event.
			/// </summary>
			public bool IsCompleted { get { return CompletedSynchronously || AsyncWaitHandle.WaitOne(0,false); } }
			/// <summary>
			/// The event is created lazily under a lock so concurrent callers share one handle.
			/// </summary>
			public WaitHandle AsyncWaitHandle { get { lock( this ) { if( _awh == null ) _awh = new ManualResetEvent(false); return _awh; } } }
			private AsyncCallback _callback;
			private bool _fSync = false;
			internal void DoCallback( bool fSync )
				{
				// The OR keeps a synchronous completion marked as such, and the event is set
				// before the callback so IsCompleted is already true inside it.
				_fSync |= fSync;
				((ManualResetEvent)AsyncWaitHandle).Set();
				if( _callback != null )
					_callback( this );
				}
			public Guid ID { get { return _id; } }
			public IBrowseMembership MyMembership { get { return _ms; } }
			public ICollection Items { get { return _rgItems; } }
			}
		public BrowseManager Manager { get { return _manager; } }
		}
	}
