/*
 * Holds one row of a quick folder list, made of a shell Folder, an indent level and an optional
 * system icon that overrides the folder's own icon. DrawQuickItem paints a row in a fixed order:
 * background, selection block, icon, then title. The shared icons, StringFormat and system image
 * lists are static, so every item and every paint call reuses them. The icons load at type
 * initialization, and the format and image lists are built on first use.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Shell32;

namespace Grouper.CustomControls
{
	public class GQuickItem
	{
		/// <summary>
		/// Loaded once when the type initializes and shared by all rows.
		/// </summary>
		static protected System.Drawing.Icon desktopIconSmall= UIUtility.Singleton.GetShellIcon(34, false);
		static protected System.Drawing.Icon desktopIconLarge= UIUtility.Singleton.GetShellIcon(34, true);

		static protected System.Drawing.Icon folderIconSmall= UIUtility.Singleton.GetShellIcon(3, false);
		static protected System.Drawing.Icon folderIconLarge= UIUtility.Singleton.GetShellIcon(3, true);

		public enum SystemIcons { None, Desktop, Folder };

        public Folder	folder;
		public SystemIcons systemIcon= SystemIcons.None;
		public int		indent= 0;
		
		public GQuickItem(Folder f, int i)
		{
			folder= f;
			indent= i;
		}
		
		public GQuickItem(Folder f, int i, SystemIcons icon):
			this(f, i) 
		{
			systemIcon= icon;
		}

		/// <summary>
		/// Serves both as the small icon size and as the width of one indent level.
		/// </summary>
		public const int kIDENT= 16;
		public const int kICON_SPACING= 6;

		static public void DrawQuickItem(Graphics g, Font f, Rectangle r, Color backColor, Color textColor,
			Color selectionColor, bool selected, GQuickItem qi, bool showIndent, bool large)
		{
			// Icons are 32 pixels when large and 16 otherwise.
			int size= large ? 32 : GQuickItem.kIDENT;
			
			g.SmoothingMode= System.Drawing.Drawing2D.SmoothingMode.None;
			g.CompositingMode= System.Drawing.Drawing2D.CompositingMode.SourceOver;

			//-----------------------------------------
			// Draw the background
			// Make sure we don't draw a white background
			// since the background color is be transparent
			//
			if(backColor != Color.Transparent)
			{
				using(SolidBrush sbrush= new SolidBrush(backColor))
				{
					g.FillRectangle(sbrush, r);
				}
			}
			
			//-----------------------------------------
			// Measure the text off screen
			// so we can derive the no-wrap width
			//
			int sw= (int)Math.Ceiling(g.MeasureString(qi.folder.Title, f).Width);
			// Horizontal positions come from the indent alone, not r.Left. For example, indent 2
			// with showIndent puts the icon at x 32 and a small row's text at 32 + 16 + 6 = 54.
			int indent= showIndent ? qi.indent * GQuickItem.kIDENT : 0;

			//-----------------------------------------
			// Draw the selection block
			//
			if(selected)
			{
				// The block begins after the icon, spans the measured title plus kICON_SPACING,
				// and stops one pixel short of the row's height.
				using(SolidBrush sbrush= new SolidBrush(UIPalette.Singleton.kSELECTION_COLOR))
				{
					g.FillRectangle(sbrush, 
						new RectangleF(indent + size,
						r.Top, sw + GQuickItem.kICON_SPACING, r.Height - 1));
				}
			}

			//-----------------------------------------
			// Draw the folder icon before the text
			//
			if(qi.systemIcon == SystemIcons.None)
			{
				// Looks up the icon by the folder's path in the system image list. A result of -1
				// falls back to the generic folder icon.
				int index= SImageList(large).IconIndex((qi.folder as Folder2).Self.Path, true);
				if( index != -1 )
				{
					// Centers the icon vertically in the row: a row at top 40 that is 20 tall puts
					// a 16 pixel icon at 40 + 10 - 8 = 42.
					SImageList(large).DrawIcon(g, index, indent, r.Top + r.Height/2 - size/2);
				}
				else
				{
					g.DrawIcon(GQuickItem.GetSystemIcon(SystemIcons.Folder, large), indent, r.Top + r.Height/2 - size/2);
				}
			}
			else
			{
				g.DrawIcon(GQuickItem.GetSystemIcon(qi.systemIcon, large), indent, r.Top + r.Height/2 - size/2);
			}

			//-----------------------------------------
			// Render the text
			//
			g.CompositingMode= System.Drawing.Drawing2D.CompositingMode.SourceOver;
			g.TextRenderingHint= System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
			g.SmoothingMode= System.Drawing.Drawing2D.SmoothingMode.HighQuality;

			using(SolidBrush sbrush= new SolidBrush(textColor))
			{
				// The text box is a fixed 1024 pixels wide, and SFormat's EllipsisPath trimming
				// shortens any title that overflows it.
				g.DrawString(qi.folder.Title, f, sbrush,
					new RectangleF(indent + size + GQuickItem.kICON_SPACING, r.Top, 1024, r.Height - 1),
					SFormat());
			}
		}
	
		static protected StringFormat sf= null;
		/// <summary>
		/// Clones GenericTypographic so the shared library instance is never changed, then keeps
		/// the copy for later calls.
		/// </summary>
		static protected StringFormat SFormat()
		{
			if(sf == null)
			{
				sf= System.Drawing.StringFormat.GenericTypographic.Clone() as System.Drawing.StringFormat;
				sf.Alignment= StringAlignment.Near;
				sf.LineAlignment= StringAlignment.Center;
				sf.Trimming= System.Drawing.StringTrimming.EllipsisPath;
				sf.FormatFlags|= StringFormatFlags.FitBlackBox;
			}
			return sf;
		}
		
		static protected SysImageList sysImageList= null;
		static protected SysImageList sysImageListSmall= null;

		/// <summary>
		/// Creates the large or small system image list on first request and returns the same
		/// instance afterwards.
		/// </summary>
		static protected SysImageList SImageList(bool large)
		{
			if(large)
			{
				if(sysImageList == null)
				{
					sysImageList= new SysImageList(SysImageListSize.largeIcons);
				}
				return sysImageList;
			}

			if(sysImageListSmall == null)
			{
				sysImageListSmall= new SysImageList(SysImageListSize.smallIcons);
			}
			return sysImageListSmall;
		}

		/// <summary>
		/// Returns null for SystemIcons.None.
		/// </summary>
		static public System.Drawing.Icon GetSystemIcon(SystemIcons i, bool large)
		{
			if(large)
			{
				if(i == SystemIcons.Desktop)
					return desktopIconLarge;
				if(i == SystemIcons.Folder)
					return folderIconLarge;
			}
			else
			{
				if(i == SystemIcons.Desktop)
					return desktopIconSmall;
				if(i == SystemIcons.Folder)
					return folderIconSmall;
			}
			return null;
		}
	}
}
