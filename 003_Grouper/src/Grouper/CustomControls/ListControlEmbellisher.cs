/*
 * Turns a ListBox or ComboBox into an owner-drawn list whose rows show an optional image and
 * colored text. Assigning ListControl switches the control's draw mode and hooks its measure and
 * draw events. On each draw, GetItem subscribers supply the row's string and image, and DrawItem
 * paints the background, selection gradient, image, text and focus frame. ItemSize gives both the
 * row height and the width of the image column, and TextColor owns a brush that is reused across
 * draws.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Embellish ListControl by adding images and color
	/// </summary>
	public class ListControlEmbellisher : System.ComponentModel.Component
	{
        #region delegates and event handlers
        /// <summary>
        /// Handlers fill s and i by reference. They start as an empty string and null, and are
        /// drawn as they are left.
        /// </summary>
        public delegate void OnGetItem(object sender, DrawItemEventArgs e,ref string s,ref Image i) ;


        #endregion Delegates and event handlers

        #region member data
        System.ComponentModel.Container components = null;
        /// <summary>
        /// Height is the row height reported to MeasureItem. Width is the column reserved for an
        /// image, which is centered inside it.
        /// </summary>
        protected Size itemSize;
        protected ListControl listControl;
        protected Color textColor;
        /// <summary>
        /// Stays null until TextColor is set. While null, DrawItem makes a throwaway ForeColor
        /// brush for each draw.
        /// </summary>
        protected SolidBrush textBrush = null;
        #endregion member data

        #region public properties
        /// <summary>Width of image and height of items</summary>
        [Description("Width of image ( if used ) and height of items"),Category("Grouper"),Browsable(true)]
        public Size ItemSize
        {
            get { return itemSize; } 
            set { itemSize = value; }
        }

        /// <summary>ListControl we service ( ListBox or ComboBox )</summary>
        [Description("List Control we service ( ListBox or ComboBox )"),Category("Grouper"),Browsable(true)]
        public ListControl ListControl
        {
            get { return listControl; } 
            set
            {
                listControl = value;
                if(listControl is ListBox)
                {
                    ListBox lb = (listControl as ListBox);
                    // OwnerDrawVariable makes the ListBox raise MeasureItem for each item, so
                    // every row takes ItemSize.Height.
                    lb.DrawMode = DrawMode.OwnerDrawVariable ;
                    lb.MeasureItem += new MeasureItemEventHandler(MeasureItemEventHandler);
                    lb.DrawItem += new DrawItemEventHandler(DrawItemEventHandler);
                }
                if(listControl is ComboBox)
                {
                    ComboBox cb = (listControl as ComboBox);
                    cb.DrawMode = DrawMode.OwnerDrawFixed;
                    cb.MeasureItem += new MeasureItemEventHandler(MeasureItemEventHandler);
                    cb.DrawItem += new DrawItemEventHandler(DrawItemEventHandler);
                }
            }
        }

        /// <summary>Color of text</summary>
        [Description("Color of text"),Category("Grouper"),Browsable(true)]
        public Color TextColor
        {
            get { return textColor; } 
            set 
            {
                textColor = value;
                // The previous brush is released before it is replaced, so repeated assignments do
                // not pile up undisposed GDI brushes.
                if(textBrush != null) textBrush.Dispose();
                textBrush = new SolidBrush(textColor);
            }
        }
        #endregion

        #region public function(s)
        /// <summary>Return the display string and image for the item</summary>
        [Description("Return the display string and image for the item"),Category("Grouper"),DefaultValue(null)]
        public event OnGetItem GetItem;

        #endregion public function(s)



		#region Component Designer generated code
		public ListControlEmbellisher()
		{
		}

		/// <summary>
		/// The designer's form: the embellisher is disposed with the form's components.
		/// </summary>
		public ListControlEmbellisher(System.ComponentModel.IContainer container)
		{
			// Registering with the container ties this component's disposal to the container's.
			container.Add(this);
		}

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

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

        #region private methods
        protected void DrawItem(DrawItemEventArgs e,string s, Image i)
        {
            // Index is negative when there is no item to paint, so nothing is drawn.
            if (e.Index < 0) return;

            using (SolidBrush b1 = new SolidBrush(ListControl.BackColor))
            {
                e.Graphics.FillRectangle(b1,e.Bounds.X,e.Bounds.Y,e.Bounds.Width,e.Bounds.Height);
            }
            if ((e.State & DrawItemState.Selected) != 0)
            {
                // An angle of 0 runs the gradient left to right, from the orange selection color
                // to the control's back color.
                using (LinearGradientBrush b2 = new LinearGradientBrush(e.Bounds,UIPalette.Singleton.OrangeSelection,ListControl.BackColor,0.0f,false))
                {
                    e.Graphics.FillRectangle(b2,e.Bounds);
                }
            }
            // Centers the image in the image column. For example, ItemSize.Width 20 and an image
            // 16 wide give an x offset of 10 - 8 = 2. Vertically it is centered in the row and
            // then nudged down 1 pixel.
            if (i != null)  e.Graphics.DrawImageUnscaled(i,e.Bounds.X + (ItemSize.Width/2 - i.Width/2),e.Bounds.Y + (e.Bounds.Height/2 - i.Height/2 ) + 1);
            // Text starts after the image column only when there is an image, but its width is
            // always reduced by ItemSize.Width. With bounds 200 wide and ItemSize.Width 20, the
            // text rectangle is 180 wide and starts at 20, or at 0 without an image.
            Rectangle r = new Rectangle(e.Bounds.Left + ((i == null) ? 0 : ItemSize.Width),e.Bounds.Top,e.Bounds.Width - ItemSize.Width,e.Bounds.Height);
            using (StringFormat sf =  StringFormat.GenericTypographic.Clone() as StringFormat)
            {
                sf.LineAlignment = StringAlignment.Center;
                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                // A using block on a null value is allowed, so the fallback brush is created and
                // disposed only when textBrush is missing.
                using (SolidBrush fb = (textBrush == null) ? new SolidBrush(ListControl.ForeColor) : null)
                {
                    e.Graphics.DrawString(s,ListControl.Font,textBrush ?? fb,r,sf);
                }
            }
            if ((e.State & DrawItemState.Focus) != 0)
            {
                // Subtracting 1 keeps the frame's right and bottom edges inside the item bounds.
                e.Graphics.DrawRectangle(UIPalette.Singleton.SelectionPenThin,e.Bounds.Left,e.Bounds.Top,e.Bounds.Width - 1,e.Bounds.Height - 1);
            }
        }

        private void MeasureItemEventHandler(object sender, MeasureItemEventArgs e) 
        {
            // Each row is as wide as the control's client area.
            e.ItemWidth = ListControl.ClientRectangle.Width  ;
            e.ItemHeight = ItemSize.Height;
        }

        private void DrawItemEventHandler(object sender, DrawItemEventArgs e) 
        {
            string s = string.Empty ;
            Image i = null;
            if (e.Index < 0) return;
            // Indexes at or past the current item count are skipped, so GetItem is only asked
            // about items that exist.
            if (listControl is ListBox && e.Index >= (listControl as ListBox).Items.Count) return;
            if (listControl is ComboBox && e.Index >= (listControl as ComboBox).Items.Count) return;
            // With no subscribers, the row is drawn with empty text and no image.
            if(GetItem != null) GetItem(this,e,ref s , ref i);
            DrawItem(e,s,i);
        }
        #endregion
    }
}
