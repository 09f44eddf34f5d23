/*
 * Holds one popup's text, caption, timeout, priority, category and earliest display time. Callers
 * can attach UpdateText so that LatestText reads fresh text on each call, and attach
 * OnPopupCancelled so that FireCancelEvent has a handler to invoke. PopupRequestPrioritySorter
 * orders requests from highest priority to lowest.
 */
using System;
using System.Xml.Serialization;
using System.Collections;

using BriraRex.Core;
using Grouper.Sharing;

namespace BriraRex.Forms 
{
	/// <summary>
	/// Class describing a popup request.
	/// </summary>
	public class PopupRequest 
	{
		/// <summary>
		/// A handler returns the current popup text, and LatestText returns that result in place of
		/// Text.
		/// </summary>
		public delegate string UpdateTextDelegate ();
		public delegate void  PopupCancelledDelegate ();
		public event UpdateTextDelegate UpdateText;
		public event PopupCancelledDelegate OnPopupCancelled;

		/// <summary>
		/// The levels span the full int range, so custom integer priorities can fall between them;
		/// BelowNormal is -1073741824 and AboveNormal is 1073741823.
		/// </summary>
		public enum PopupPriority 
		{
			Lowest = int.MinValue,
			BelowNormal = int.MinValue / 2,
			Normal = 0,
			AboveNormal = int.MaxValue / 2,
			Highest = int.MaxValue
		};

		protected string text = String.Empty;
		protected bool showBusy = false;
		public string Text { get { return text; } set { text = value; } }
		public bool ShowBusy { get { return showBusy; } set { showBusy = value; } }

		public const int kDEFAULT_TIMEOUT = 3000;
		public const int kBUSY_DELAY = 1000;

		protected int timeout = kDEFAULT_TIMEOUT;
		/// <summary>
		/// Each instance gets a new Guid when it is constructed, and there is no setter to change
		/// it.
		/// </summary>
		protected System.Guid requestID = System.Guid.NewGuid();
		public int Timeout { get { return timeout; } set { timeout = value; } }
		public System.Guid RequestID { get { return requestID; } }

		protected string caption = "Grouper";
		protected int priority = (int) PopupPriority.Normal;
		protected PopupFlags category = 0;
		public string Caption { get { return caption; } set { caption = value; } }
		public int Priority { get { return priority; } set { priority = value; } }
		public PopupFlags Category { get { return category; } set { category = value; } }

		protected System.DateTime notBefore;

		public System.DateTime NotBefore { get { return notBefore; } set { notBefore = value; } }

		/// <summary>
		/// Every public constructor chains here, so NotBefore defaults to the creation time and the
		/// popup may show at once.
		/// </summary>
		private PopupRequest () 
		{
			notBefore = System.DateTime.Now;
		}
		public PopupRequest (string t) : this ()
		{
			Text = t;
		}

		/// <summary>
		/// A busy request swaps the caption and pushes NotBefore forward by kBUSY_DELAY, so one
		/// created at time T shows no earlier than T + 1000 ms.
		/// </summary>
		public PopupRequest (string t, bool b) : this (t)
		{
			ShowBusy = b;
			if (ShowBusy) {
				caption = "Please Wait...";
				notBefore = System.DateTime.Now.AddMilliseconds (kBUSY_DELAY);
			}
		}

		/// <summary>
		/// Priority is set after the chained constructors, so the busy caption and delay still
		/// apply.
		/// </summary>
		public PopupRequest (string t, bool b, PopupRequest.PopupPriority p) : this (t, b)
		{
			Priority = (int) p;
		}

		public bool CanCancelPopup { get { return (OnPopupCancelled != null); } }

		public bool CanUpdateText { get { return (UpdateText != null); } }

		/// <summary>
		/// When handlers are attached, the delegate's return value is used and Text is ignored;
		/// with several handlers, that is the last one's value.
		/// </summary>
		public string LatestText { 
			get {
				if (UpdateText != null) {
					return UpdateText ();
				}
				return Text;
			}
		}

		public void FireCancelEvent ()
		{
			if (OnPopupCancelled != null) {
				OnPopupCancelled ();
			}
		}
	}

	public class PopupRequestPrioritySorter : IComparer  
	{
		/// <summary>
		/// Because y is compared to x, x at Normal (0) and y at Highest gives a positive result, so
		/// y sorts first.
		/// </summary>
		public int Compare( Object x, Object y ) {
			// sort in descending priority order
			return ( y as PopupRequest).Priority.CompareTo(( x as PopupRequest).Priority);
		}

	}
}
