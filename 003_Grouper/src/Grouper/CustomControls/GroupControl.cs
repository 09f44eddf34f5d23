/*
 * Draws a group card entirely by hand: a blue gradient, the group's profile picture in a rounded
 * square at the left, an outlined "GLOG - name" title and the description below it. GetItemRects
 * computes the three areas, and OnPaint draws into each one that is not empty. Setting Group looks
 * up the picture in ProfileCache. On a miss it files a ProfileRequest whose callback swaps in the
 * picture once loaded, as long as the control still shows that group. The title and body fonts are
 * static, so each is created once and shared by every instance.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

using BriraRex.Controls.UI2;
using BriraRex.ProfileCache;
using BriraRex.Picture;
using BriraRex.Core;
using Grouper.Network;
using BriraRex.Forms;


namespace Grouper.CustomControls
{
	/// <summary>
	/// Summary description for GroupControl.
	/// </summary>
	public partial class GroupControl : UIBaseControl
	{
		private const int kGAP = 6;
		private int kTITLE = (26);
		protected Group group = null;
		public Group Group
		{
			get { return group; }
			set { SetGroup( value ); }
		}

		protected System.Drawing.Image profileImage = null;
		protected static Font titleFont = null, bodyFont = null;
		
		private System.ComponentModel.Container components = null;

		public GroupControl()
		{
			// With Opaque, AllPaintingInWmPaint and double buffering, no background is erased, so
			// OnPaint must cover the whole client area itself, which the gradient fill does.
			SetStyle( ControlStyles.Opaque, true );
			SetStyle( ControlStyles.SupportsTransparentBackColor, false );
			SetStyle( ControlStyles.AllPaintingInWmPaint, true );
			SetStyle( ControlStyles.UserPaint, true );
			SetStyle( ControlStyles.UserMouse, true );
			// ResizeRedraw is off; OnSizeChanged repaints instead.
			SetStyle( ControlStyles.ResizeRedraw, false );
			SetStyle( ControlStyles.DoubleBuffer, true );
			SetStyle( ControlStyles.Selectable, true );

			// required for windows.forms designer support
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null ) components.Dispose();
			}
			base.Dispose( disposing );
		}

		protected void SetGroup( Group g )
		{
			// Reference comparison: reassigning the same group does no lookup and no repaint.
			if ( group == g ) return;

			group = g;
			profileImage = ProfileCache.Singleton.GetLoadedProfileImage( group );
			if ( profileImage == null )
			{
				ProfileRequest pr = new ProfileRequest();
				pr.group = group;
				pr.OnImageReady += new ProfileRequest.ProfileImageReadyDelegate(pr_OnImageReady);
				// Whatever this returns, possibly null, is shown now; pr_OnImageReady can replace
				// it later.
				profileImage = ProfileCache.Singleton.GetProfileImage( pr );
			}

			Invalidate();
		}

		/// <summary>
		/// Left empty so nothing is erased before OnPaint, which paints every pixel itself.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs pevent)
		{
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			LinearGradientBrush back = new LinearGradientBrush( ClientRectangle, Color.FromArgb(193,207,245), Color.FromArgb(147,166,233), 315, false);
			e.Graphics.FillRectangle( back, ClientRectangle );
			back.Dispose();

			Rectangle[] rects = GetItemRects();
			if ( !rects[0].IsEmpty )
			{

				using ( System.Drawing.Drawing2D.GraphicsPath path = UIUtility.Singleton.GetRoundedRect( rects[0], 5 ) )
				{
					// Clips to the rounded rectangle so the picture or white fill takes its
					// corners; SourceCopy writes pixels without blending them with the gradient.
					e.Graphics.SetClip( path, System.Drawing.Drawing2D.CombineMode.Replace );
				
					//paint actual graphic
					if ( profileImage == null )
					{
						e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
						e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
						e.Graphics.FillRectangle( Brushes.White, rects[0] );
					}
					else
					{
						e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
						e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
						e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
						e.Graphics.DrawImage( profileImage, rects[0], new Rectangle( 0, 0, profileImage.Width, profileImage.Height ), GraphicsUnit.Pixel );
					}

					// The clip is cleared before the outline so the border pen is not cut along
					// the path.
					e.Graphics.ResetClip();

					//add a simple black border around it, this is a poor man's anti aliasing for my rounded corners
					e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
					e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
				
					e.Graphics.DrawPath( Pens.Black, path );
				}
			}

			if ( group != null && !rects[1].IsEmpty ) //group title
			{
				Rectangle r = new Rectangle( 0, 0, rects[1].Width, rects[1].Height );
				// The title is rendered into a bitmap the size of rects[1] and then copied into it
				// pixel for pixel.
				using ( System.Drawing.Bitmap bmp = ImageUtility.GetOutlinedText( "GLOG - " + group.Name, GetTitleFont(),  r, Color.Transparent, Color.DarkBlue, Color.White, 4, false ) )
				{
					e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
					e.Graphics.DrawImage( bmp, rects[1], new Rectangle( 0, 0, bmp.Width, bmp.Height ), GraphicsUnit.Pixel );
				}
			}

			if ( group != null && !rects[2].IsEmpty ) //Description of group
			{
				Rectangle r = new Rectangle( 0, 0, rects[2].Width, rects[2].Height );

				using ( StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone() )
				{
					// Top-left alignment with ellipsis trimming, so a long description is cut at
					// the last character that fits and ends with an ellipsis.
					format.Alignment = format.LineAlignment = StringAlignment.Near;
					format.Trimming = StringTrimming.EllipsisCharacter;

					using ( System.Drawing.Bitmap bmp = ImageUtility.GetTextImage( group.Description, GetBodyFont(), r, Color.Transparent, Color.LightBlue, Color.DarkBlue, 2, 2, 2, format ) )
					{
						e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
						e.Graphics.DrawImage( bmp, rects[2], new Rectangle( 0, 0, bmp.Width, bmp.Height ), GraphicsUnit.Pixel );
					}
				}
			}
		}

		/// <summary>
		/// Layout of the three parts, in the order OnPaint reads them: [0] the group picture, a square
		/// at the left edge as tall as the control less the gaps; [1] the title row (kTITLE high) to
		/// its right; [2] the description below the title. A part with no room is Rectangle.Empty.
		/// </summary>
		protected Rectangle[] GetItemRects()
		{
			Rectangle[] rects = new Rectangle[3];
			Rectangle client = ClientRectangle;

			// For a 200x100 client: side = min(88, 188) = 88, giving a picture at (6,6,88,88);
			// then left = 100 and width = 94, the title is (100,6,94,26), and the description
			// starts at top 38 with height 56.
			int side = Math.Min( client.Height - 2 * kGAP, client.Width - 2 * kGAP );
			int left = client.Left + kGAP;
			if ( side > 0 )
			{
				rects[0] = new Rectangle( left, client.Top + kGAP, side, side );
				left = rects[0].Right + kGAP;
			}

			int width = client.Right - kGAP - left;
			if ( width > 0 )
			{
				int titleHeight = Math.Min( kTITLE, client.Height - 2 * kGAP );
				if ( titleHeight > 0 )
					rects[1] = new Rectangle( left, client.Top + kGAP, width, titleHeight );

				// The description starts below the full kTITLE height even when the title was made
				// shorter, so on a short control the height is not positive and rects[2] stays
				// empty.
				int top = client.Top + kGAP + kTITLE + kGAP;
				int height = client.Bottom - kGAP - top;
				if ( height > 0 )
					rects[2] = new Rectangle( left, top, width, height );
			}

			return rects;
		}

		protected Font GetTitleFont()
		{
			// Created once for all instances; if creating the font throws, the control default
			// font is used instead.
			if ( titleFont == null )
			{
				try
				{
					App.FixFPU();
					titleFont = new Font( "Arial", 14, FontStyle.Bold, GraphicsUnit.Pixel );
				}
				catch
				{
					titleFont = Control.DefaultFont;
				}
			}

			return titleFont;
		}

		protected Font GetBodyFont()
		{
			if ( bodyFont == null )
			{
				try
				{
					App.FixFPU();
					bodyFont = new Font( "Arial", 14, FontStyle.Regular, GraphicsUnit.Pixel );
				}
				catch
				{
					bodyFont = Control.DefaultFont;
				}
			}

			return bodyFont;
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged( e );
			// Repaints at once, since ResizeRedraw is off and nothing else redraws after a resize.
			Refresh();
		}


		#region Component Designer generated code

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		private void pr_OnImageReady( ProfileRequest pr )
		{
			// Ignores a reply for a group no longer shown, such as when Group changed before the
			// load finished.
			if ( pr.group == group )
			{
				profileImage = pr.image;
				Invalidate();
			}
		}
		#endregion

	}
}
