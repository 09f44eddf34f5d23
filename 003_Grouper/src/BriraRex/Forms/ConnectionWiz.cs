/*
 * Declares a connection-type enum, a one-method interface for reporting that a form moved, and a
 * struct whose fields follow the Win32 TRACKMOUSEEVENT layout.
 */
using System;
using System.Windows.Forms;

using Grouper;
using Grouper.Sharing;
using Grouper.Network;
using BriraRex.Core;
using Grouper.CustomControls;


namespace BriraRex.Forms	{
	public enum ConnectionTypes {
		/// <summary>
		/// Members take implicit values 0 to 7 in order, so MANUAL is 0 and the default.
		/// </summary>
		MANUAL, DSL128, DSL256, DSL512, CABLE256, CABLE512, CABLE1024, T1
	}

	public interface ISmartTipClientMoved {
		void FormMoved();
	}

	/// <summary>
	/// Field order and widths must stay as they are to match the native structure, whose size field
	/// is set to the struct's byte size.
	/// </summary>
	public struct TRACKMOUSEEVENT {
		public int size;
		public uint flags;
		public IntPtr handle;
		public uint hoverTime;
	}
}
