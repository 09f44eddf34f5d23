/*
 * Represents a named search location made of one or more paths and renders it as an owner-drawn
 * menu entry. The menu item and fonts are created on the first GetMenuItem call. The handlers draw
 * the system icon at index from imageList, the bold title, and the paths joined with semicolons
 * below it.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using BriraRex.Picture;
using BriraRex.Core;

namespace BriraRex.Forms
{
	public class Location
	{
		public string title;
		public StringCollection paths = new StringCollection();
		public int index;
		public Grouper.CustomControls.SysImageList imageList;

		private MenuItem mi=null;
		protected Font fontNormal;
		protected Font fontBold;

		/// <summary>
		/// Rebuilt on every read. For paths C:\A and D:\B it gives "C:\A;D:\B", and it is empty
		/// when paths is empty.
		/// </summary>
		public string PathString 
		{
			get
			{
				string ret=string.Empty;
				foreach (string x in paths)
				{
					if (ret.Length>0) ret+=";";
					ret+=x;
				}
				return ret;
			}
		}
		public MenuItem GetMenuItem()
		{
			// One item per instance; a failure while creating the fonts is swallowed.
			if (mi==null)
			{
				mi=new MenuItem();
				try
				{
					App.FixFPU();
					fontNormal=new Font("Arial",12,FontStyle.Regular,GraphicsUnit.Pixel,0);
					fontBold=new Font("Arial",12,FontStyle.Bold,GraphicsUnit.Pixel,0);
				}
				catch
				{
				}
			}
			mi.OwnerDraw=true;
			mi.MeasureItem+=new MeasureItemEventHandler(mi_MeasureItem);
			mi.DrawItem+=new DrawItemEventHandler(mi_DrawItem);
			return mi;
		}

		private void mi_MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
		{
			SizeF titleSize=e.Graphics.MeasureString(title,fontBold);
			SizeF descSize=e.Graphics.MeasureString(PathString,fontNormal);
			// Reserves 32 pixels for the icon column plus the wider text line, with a fixed
			// 40-pixel height.
			e.ItemWidth=(int)Math.Max(32+titleSize.Width,32+descSize.Width);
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
			// Vertically centres a 32-pixel icon, giving Bounds.Y + 4 for a 40-pixel row.
			// imageList and index must be set before the item is drawn.
			int cy=e.Bounds.Y+e.Bounds.Height/2-16;
			imageList.DrawIcon(e.Graphics,index,1,cy);

			e.Graphics.PixelOffsetMode=PixelOffsetMode.HighQuality;
			// Both text lines start 36 pixels in; the title sits at +4 and the paths at +20.
			e.Graphics.DrawString(title,fontBold,Grouper.CustomControls.UIPalette.Singleton.ItemTextBrush,e.Bounds.X+36,e.Bounds.Y+4 ,StringFormat.GenericTypographic);
			e.Graphics.DrawString(PathString,fontNormal,Grouper.CustomControls.UIPalette.Singleton.ItemTextBrush,e.Bounds.X+36,e.Bounds.Y+20,StringFormat.GenericTypographic);
		}
	}
}
