/*
 * Wraps either an existing Group or a placeholder for a new one so it can appear as an owner-drawn
 * menu entry. Name and Description read from the group when one is set, and from the local fields
 * otherwise. Each GetMenuItem call builds a fresh menu item wired to handlers that measure and
 * paint a 40-pixel row. The row shows a thumbnail, the bold name and a shortened description, and
 * for the placeholder a badge image before the name.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Grouper.Network;
using BriraRex.Core;
using BriraRex.Picture;

namespace BriraRex.Forms
{
	public class GroupItem
	{
		public Group group;
		public string name;
		public string description;
		public Image image;
		
		protected Font fontNormal;
		protected Font fontBold;
		protected static Image newGroupImage;

		/// <summary>
		/// The local name and description are used only while group is null.
		/// </summary>
		public string Name 
		{
			get
			{
				if (group!=null) return group.Name;
				return name;
			}
		}

		public string Description 
		{
			get
			{
				if (group!=null) return group.Description;
				return description;
			}
		}

		public MenuItem GetMenuItem()
		{
			// A new item is made on every call, but the fonts are created only once per instance.
			// A failure while creating them is swallowed.
			MenuItem mi=new MenuItem();
			try
			{
				App.FixFPU();
				if (fontNormal==null)
					fontNormal=new Font("Arial",12,FontStyle.Regular,GraphicsUnit.Pixel,0);
				if (fontBold==null)
					fontBold=new Font("Arial",12,FontStyle.Bold,GraphicsUnit.Pixel,0);
			}
			catch
			{
			}
			mi.OwnerDraw=true;
			mi.MeasureItem+=new MeasureItemEventHandler(mi_MeasureItem);
			mi.DrawItem+=new DrawItemEventHandler(mi_DrawItem);
			return mi;
		}

		private void mi_MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
		{
			// The badge bitmap is static, loaded on the first measure and shared by all instances.
			// mi_DrawItem uses it too, so drawing relies on a measure pass having run.
			if (newGroupImage==null)
				newGroupImage=Resources.Manager.GetBitmap("EbtnViewNewContent.png");
			// Without a group, the name is pushed right by the badge width plus 2 pixels, and the
			// width formula adds the same amount.
			int left=group==null?newGroupImage.Width+2:0;
			SizeF nameSize=e.Graphics.MeasureString(Name,fontBold);
			SizeF descSize=e.Graphics.MeasureString(GetMenuDescription(),fontNormal);
			e.ItemWidth=(int)Math.Max(34+nameSize.Width+left,32+descSize.Width);
			e.ItemHeight=40;
		}

		private void mi_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			if ((e.State & DrawItemState.Selected)!=0)
			{
				Rectangle rect=new Rectangle(e.Bounds.X,e.Bounds.Y,e.Bounds.Width,e.Bounds.Height);
				LinearGradientBrush lgb=new LinearGradientBrush(rect,Grouper.CustomControls.UIPalette.Singleton.OrangeSelection,Color.White,0.0f,false);
				try
				{
					e.Graphics.FillRectangle(lgb,rect);
				}
				finally
				{
					if (lgb!=null) lgb.Dispose();
				}
			}
			else
			{
				SolidBrush b=new SolidBrush(Color.FromKnownColor(KnownColor.Menu));
				try
				{
					e.Graphics.FillRectangle(b,e.Bounds);
				}
				finally
				{
					if (b!=null) b.Dispose();
				}
			}
			// The thumbnail takes the size ImageUtility.GetThumbSizeAR returns for a 32 x 32 box.
			// It is centred 18 pixels in from the left edge and halfway down the row.
			Point iconSize=ImageUtility.GetThumbSizeAR(image.Width,image.Height,32,32,false);
			e.Graphics.DrawImage(image,
				new Rectangle(e.Bounds.X+2+16-iconSize.X/2,e.Bounds.Y+e.Bounds.Height/2-iconSize.Y/2,iconSize.X,iconSize.Y),
				new Rectangle(0,0,image.Width,image.Height),GraphicsUnit.Pixel);
			int left=group==null?newGroupImage.Width+2:0;
			e.Graphics.PixelOffsetMode=PixelOffsetMode.HighQuality;
			// The name starts at 38 pixels plus the badge offset; the description stays at 38.
			e.Graphics.DrawString(Name,fontBold,Grouper.CustomControls.UIPalette.Singleton.ItemTextBrush,e.Bounds.X+left+38,e.Bounds.Y+4 ,StringFormat.GenericTypographic);
			e.Graphics.DrawString(GetMenuDescription(),fontNormal,Grouper.CustomControls.UIPalette.Singleton.ItemTextBrush,e.Bounds.X+38,e.Bounds.Y+20,StringFormat.GenericTypographic);
			if (group==null)
			{
				int size=newGroupImage.Width;
				// The badge is drawn square at its own width, at the spot where the name would
				// otherwise start.
				Rectangle rct=new Rectangle(e.Bounds.X+38,e.Bounds.Y+6,size,size);
				e.Graphics.DrawImage(newGroupImage,rct,
					new Rectangle(0,0,size,size),GraphicsUnit.Pixel);
			}
		}

		protected string GetMenuDescription()
		{
			// A description longer than 50 characters is cut to 50 and gets " ..." appended, so a
			// 60-character text becomes 54 characters.
			string ret=Description;
			if (ret.Length>50) ret=ret.Substring(0,50)+" ...";
			return ret;
		}
	}
}
