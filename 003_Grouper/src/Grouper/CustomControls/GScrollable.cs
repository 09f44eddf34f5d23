/*
 * Hosts one child control and scrolls it with a vertical and a horizontal GScroll when the client
 * area is smaller than the size the child reports through IScroll. Setting ManagedControl swaps
 * the child in Controls and reruns UpdateLayout, which also runs on every resize. UpdateLayout
 * decides which bars are needed, sizes them, and offsets the child by the current scroll values.
 * After that, scroll value changes only move the child, by the negative of the new value.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Summary description for GScrollable.
	/// </summary>
	public class GScrollable : UIBaseControl
	{
		private Grouper.CustomControls.GScroll vscroll;
		private Grouper.CustomControls.GScroll hscroll;

		protected Control managedControl;
		public Control ManagedControl
		{
			get
			{
				return managedControl;
			}
			set
			{
				if (managedControl != null)
				{
					this.Controls.Remove(managedControl);
				}

				managedControl = value;

				if (managedControl != null)
				{
					this.Controls.Add(managedControl);
				}

				UpdateLayout();
			}
		}

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GScrollable()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		protected void UpdateLayout()
		{
			if (managedControl == null)
			{
				vscroll.Visible = hscroll.Visible = false;
				return;
			}

			// The managed control has to implement IScroll, because its reported minimum size
			// decides whether each bar is shown.
			Size minimumSize = (managedControl as IScroll).GetMinimizeSize();
			int clientHeight = this.ClientRectangle.Height;
			int clientWidth = this.ClientRectangle.Width;

			bool needVScroll = false;
			bool needHScroll = false;

			bool foundVSpace;

			// This loops because adding one bar shrinks the space left for the other, which can
			// then need a bar too. For example, with a 200x200 client, a 190x210 minimum and 13px
			// bars: the height 200 is less than 210, so the vertical bar is added and the width
			// becomes 187. That is less than 190, so the horizontal bar is added and the height
			// becomes 187. Each bar is added at most once, so the loop ends.
			do
			{
				foundVSpace = false;

				if (!needVScroll)
				{
					if (clientHeight < minimumSize.Height)
					{
						needVScroll = true;
						foundVSpace = true;
						clientWidth -= vscroll.Width;
					}
				}

				if (!needHScroll)
				{
					if (clientWidth < minimumSize.Width)
					{
						needHScroll = true;
						foundVSpace = true;
						clientHeight -= hscroll.Height;
					}
				}

			}
			while (foundVSpace);

			int x,y,w,h;

			if (!needVScroll)
			{
				vscroll.Visible = false;
				
				y = 0;
				// Without a vertical bar, the child fills the full height, minus the horizontal
				// bar if one is shown.
				h = this.ClientRectangle.Height - (needHScroll ? this.hscroll.Height : 0);
			}
			else
			{
				vscroll.Visible = true;
				// The maximum is the overflow in pixels, 210 - 187 = 23 in the example above.
				vscroll.Maximum = minimumSize.Height - clientHeight;
				vscroll.SetBounds(this.ClientRectangle.Width - vscroll.Width,
					0, vscroll.Width, this.ClientRectangle.Height - (needHScroll ? this.hscroll.Height : 0));

				// The child is shifted up by the current scroll value so the scrolled-to part
				// stays in view.
				y = - vscroll.Value;
				h = minimumSize.Height;
			}

			if (!needHScroll)
			{
				hscroll.Visible = false;

				x = 0;
				w = this.ClientRectangle.Width - (needVScroll ? this.vscroll.Width : 0);
			}
			else
			{
				hscroll.Visible = true;
				hscroll.Maximum = minimumSize.Width - clientWidth;
				hscroll.SetBounds(0, this.ClientRectangle.Height - hscroll.Height,
					this.ClientRectangle.Width - (needVScroll ? this.vscroll.Width : 0), hscroll.Height);

				x = -hscroll.Value;
				w = minimumSize.Width;
			}

			managedControl.SetBounds(x,y,w,h);
		}

		protected override void OnSizeChanged(System.EventArgs e)
		{
			UpdateLayout();

			base.OnSizeChanged(e);
		}

		/// <summary>
		/// Left empty so the base layout never repositions children; placement comes only from
		/// UpdateLayout.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
		}

		private void OnVScrollChanged(object sender, int newValue)
		{
			if (managedControl != null)
			{
				// Only the vertical position changes, so any horizontal scroll offset is kept.
				managedControl.Location = new Point(managedControl.Left, -newValue);
			}
		}

		private void OnHScrollChanged(object sender, int newValue)
		{
			if (managedControl != null)
			{
				managedControl.Location = new Point(-newValue, managedControl.Top);
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.vscroll = new Grouper.CustomControls.GScroll();
			this.hscroll = new Grouper.CustomControls.GScroll();
			this.SuspendLayout();
			// 
			// vscroll
			// 
			this.vscroll.LargeChange = 10;
			this.vscroll.Location = new System.Drawing.Point(240, 16);
			this.vscroll.Maximum = 100;
			this.vscroll.Minimum = 0;
			this.vscroll.Name = "vscroll";
			this.vscroll.Orient = Grouper.CustomControls.GScroll.Orientation.Vertical;
			this.vscroll.Size = new System.Drawing.Size(13, 240);
			this.vscroll.SmallChange = 1;
			this.vscroll.TabIndex = 0;
			this.vscroll.Text = "gScroll1";
			this.vscroll.Value = 0;
			this.vscroll.VisibleRange = 100;
			this.vscroll.valueChanged += new Grouper.CustomControls.GScroll.OnValueChanged(this.OnVScrollChanged);
			// 
			// hscroll
			// 
			this.hscroll.LargeChange = 10;
			this.hscroll.Location = new System.Drawing.Point(24, 240);
			this.hscroll.Maximum = 100;
			this.hscroll.Minimum = 0;
			this.hscroll.Name = "hscroll";
			this.hscroll.Orient = Grouper.CustomControls.GScroll.Orientation.Horizontal;
			this.hscroll.Size = new System.Drawing.Size(184, 13);
			this.hscroll.SmallChange = 1;
			this.hscroll.TabIndex = 1;
			this.hscroll.Text = "gScroll1";
			this.hscroll.Value = 0;
			this.hscroll.VisibleRange = 100;
			this.hscroll.valueChanged += new Grouper.CustomControls.GScroll.OnValueChanged(this.OnHScrollChanged);
			// 
			// GScrollable
			// 
			this.Controls.Add(this.hscroll);
			this.Controls.Add(this.vscroll);
			this.Name = "GScrollable";
			this.Size = new System.Drawing.Size(272, 280);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
