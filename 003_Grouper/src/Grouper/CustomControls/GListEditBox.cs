/*
 * In-place text editor laid over one cell of a GList. The constructor copies the cell's text,
 * alignment, font and colour from the list, subscribes to the list's abort-edit event and hands
 * itself to list.BeginEdit. Enter or losing focus runs the accept delegate and then list.EndEdit,
 * while Escape only ends the edit. The canLeave flag is set by every path that finishes the edit,
 * including an abort from the list, so a later Leave does not run the delegate again.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace Grouper.CustomControls
{
	/// <summary>
	/// In-place edit box for a cell of a GList.
	/// </summary>
	public class GListEditBox : TextBox
	{
		public delegate	void		AcceptDelegate(GListEditBox c);

		// Private vars and properties
		private AcceptDelegate					db;
		/// <summary>
		/// The synchronized accessors lock the instance while combining delegates; the constructor
		/// adds to db directly instead of through this event.
		/// </summary>
		private event AcceptDelegate 			OnAccept { [MethodImplAttribute(MethodImplOptions.Synchronized)] add { db += value; } [MethodImplAttribute(MethodImplOptions.Synchronized)] remove { db -= value; } }

		protected int							itemIndex;
		public	int ItemIndex					{ get { return itemIndex; } }

		protected int							subItemIndex;
		public	int SubItemIndex				{ get { return subItemIndex; } }

		protected GList							list;
		public	GList List						{ get { return list; } }


		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private bool				canLeave = false;

		/// <summary>
		/// Only reachable through the public constructor. AutoSize is turned off so the box's
		/// height can be set freely to fit the cell.
		/// </summary>
		private GListEditBox()
		{
			InitializeComponent();

			BorderStyle		= System.Windows.Forms.BorderStyle.FixedSingle;
			AutoSize		= false;
			AcceptsReturn	= true;
			CausesValidation= true;
		}

		public GListEditBox(GList l, int _itemIndex, int _subItemIndex, string t, int maxLength, Object _tag, AcceptDelegate ad) : this()
		{
			list			= l;
			Text			= t;
			// In Details mode the column's alignment maps Near to Left, Center to Center and Far
			// to Right, so _subItemIndex must be a valid column index there. Every other view mode
			// centres the text.
			if(l.ViewMode == GList.ViewModes.Details)
			{
				switch(l.Columns[_subItemIndex].TextAlignment)
				{
					case System.Drawing.StringAlignment.Near:		TextAlign			= System.Windows.Forms.HorizontalAlignment.Left;		break;
					case System.Drawing.StringAlignment.Center:		TextAlign			= System.Windows.Forms.HorizontalAlignment.Center;		break;
					case System.Drawing.StringAlignment.Far:		TextAlign			= System.Windows.Forms.HorizontalAlignment.Right;		break;
				}
			}
			else
				TextAlign			= HorizontalAlignment.Center;

			itemIndex		= _itemIndex;
			subItemIndex	= _subItemIndex;
			base.Tag		= _tag;

			MaxLength		= maxLength;
			Font			= list.Appearance.ItemFont;
			ForeColor		= list.Appearance.ItemColor;

			db				+= ad;

			// The handler is attached before BeginEdit, so an abort raised from then on already
			// sets canLeave.
			list.OnAbortEdit									+= new GList.GList_AbortEdit(list_OnAbortEdit);
			list.BeginEdit(itemIndex, subItemIndex, this);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

		#region Editbox event callbacks
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			// canLeave is set before EndEdit, so Escape ends the edit without calling the
			// delegate.
			if(e.KeyCode == System.Windows.Forms.Keys.Escape)
			{// abort edit mode.
				canLeave	= true;
				list.EndEdit();
			}
			else if(e.KeyCode == System.Windows.Forms.Keys.Enter)
			{
				// Enter accepts first, then marks the box as finished, then ends the edit.
				db(this);
				canLeave	= true;
				list.EndEdit();
			}
		}

		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave (e);
			if(canLeave)
				return;

			db(this);
			canLeave		= true;
			list.EndEdit();
		}

		private void list_OnAbortEdit(Control c)
		{
			canLeave = true;
		}
		#endregion
	}
}
