/*
 * Describes a category of files by title, extension list, icon and search options, and renders
 * itself as an owner-drawn menu entry. GetMenuItem creates the menu item and fonts once and hooks
 * the measure and draw handlers. Those handlers lay out a 40-pixel row with the icon on the left,
 * the title in bold, and the comma-joined extensions beneath it.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using BriraRex.Core;

namespace BriraRex.Forms
{
	public class FileClass
	{
		public string title;
		public StringCollection extensions;
		public Icon icon;
		public AdvancedSearchOptions searchOptions;

		private MenuItem mi=null;
		protected Font fontNormal;
		protected Font fontBold;

		/// <summary>
		/// x is a comma-separated list stored piece by piece as split, so "jpg,png" yields two
		/// entries and any spaces are kept.
		/// </summary>
		public FileClass(string t, string x,Icon i, AdvancedSearchOptions aso)
		{
			title=t;
			extensions=new StringCollection();
			foreach (string s in x.Split(','))
				extensions.Add(s);
			icon=i;
			searchOptions=aso;
		}

		/// <summary>
		/// Rebuilds the joined text from the collection on each call, so later edits to extensions
		/// appear in the menu.
		/// </summary>
		public string GetExtensions()
		{
			string ret=string.Empty;
			foreach (string s in extensions)
			{
				if (ret.Length>0) ret+=",";
				ret+=s;
			}
			return ret;
		}

		public MenuItem GetMenuItem()
		{
			// The item and fonts are created once per instance, and later calls return the same
			// item. If font creation throws, the error is swallowed and the fonts stay null.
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
			SizeF descSize=e.Graphics.MeasureString(GetExtensions(),fontNormal);
			// Reserves 32 pixels for the icon column plus the wider of the two text lines. The
			// height is fixed at 40 to fit two 12-pixel lines.
			e.ItemWidth=(int)Math.Max(32+titleSize.Width,32+descSize.Width);
			e.ItemHeight=40;
		}

		private void mi_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			// A selected row gets a horizontal gradient from the palette selection colour to
			// white; other rows get the system menu colour.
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
			// Centres a 32-pixel icon vertically: with the 40-pixel height, cy is Bounds.Y + 4.
			int cy=e.Bounds.Y+e.Bounds.Height/2-16;
			e.Graphics.DrawIcon(icon,1,cy);

			e.Graphics.PixelOffsetMode=PixelOffsetMode.HighQuality;
			// Text starts 36 pixels in, past the icon column. The title sits at +4 and the
			// extensions at +20.
			e.Graphics.DrawString(title,fontBold,Grouper.CustomControls.UIPalette.Singleton.ItemTextBrush,e.Bounds.X+36,e.Bounds.Y+4 ,StringFormat.GenericTypographic);
			e.Graphics.DrawString(GetExtensions(),fontNormal,Grouper.CustomControls.UIPalette.Singleton.ItemTextBrush,e.Bounds.X+36,e.Bounds.Y+20,StringFormat.GenericTypographic);
		}
	}
}
