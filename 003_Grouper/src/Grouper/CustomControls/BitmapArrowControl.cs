/*
 * Draws an arrow button by first painting a background bitmap stretched across the whole control,
 * or filling the control with BackColor when there is none, and then drawing the inherited Picture
 * centered on top. Picture is treated as a vertical strip of four equal-height frames, and the
 * frame drawn depends on Enabled, the hover state and arrowStyle. Setting BackgroundPictureID
 * loads the bitmap through Resources.Manager and raises BackgroundPictureChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Resources;
using Grouper;

namespace Grouper.CustomControls
{
	public class BitmapArrowControl : ArrowControl
	{
		protected string backgroundPictureID;
		private Image backgroundPicture;
		public delegate void OnBackgroundPictureChanged(object sender, EventArgs e);


		[
		Category("Grouper"),
		Description("Set the Picture property by loading the resource with the associated ID"),
		Editor(typeof(Grouper.CustomControls.PictureIDEditor), typeof(System.Drawing.Design.UITypeEditor))
		]
		public string BackgroundPictureID
		{
			get 
			{
				return(backgroundPictureID);
			}
			set 
			{
				SetBackgroundPicture(value);
			}
		}

		/// <summary>
		/// Stores the ID, loads the bitmap for it and then notifies subscribers, so handlers can
		/// already read the new BackgroundPicture; the event fires even when the ID has not
		/// changed.
		/// </summary>
		public void SetBackgroundPicture(string ID)
		{
			backgroundPictureID = ID;
			backgroundPicture = Resources.Manager.GetBitmap(ID);
			if (backgroundPictureChangedHandler != null)
				backgroundPictureChangedHandler(this, EventArgs.Empty);
		}

	
		public Image BackgroundPicture
		{
			get { return(backgroundPicture); }
		}

		[
		Category("Grouper"),
		Description("Picture property was changed"),
		DefaultValue((string)null)
		]
		public event OnBackgroundPictureChanged BackgroundPictureChanged
		{
			add 
			{
				// Both accessors lock on the control so that concurrent subscribe and unsubscribe
				// calls cannot lose a handler while the delegate is being recombined.
				lock(this)
					backgroundPictureChangedHandler += value;
			}
	
			remove 
			{
				lock(this)
					backgroundPictureChangedHandler -= value;
			}
		}

		private OnBackgroundPictureChanged backgroundPictureChangedHandler;


		public BitmapArrowControl()
		{
			InitializeComponent();
		}
	
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		protected override void OnPaint(PaintEventArgs e) 
		{
			if (BackgroundPicture != null)
			{
				// The destination is the full control, so the whole bitmap is stretched to the
				// control's size whatever its own dimensions are.
				Rectangle r = new Rectangle(0, 0, Width, Height);
				Rectangle f;
				switch (arrowStyle)
				{
					case ArrowStyles.South:
					{
						// Starting at the last row with a negative height reads the bitmap
						// bottom-up, so South shows it mirrored vertically; a 20-pixel-high bitmap
						// gives y 19 and height -20.
						f = new Rectangle(0, backgroundPicture.Height - 1, 
							backgroundPicture.Width, -backgroundPicture.Height);
						break;
					}
					case ArrowStyles.North:
					{
						f = new Rectangle(0, 0, backgroundPicture.Width, backgroundPicture.Height);
						break;
					}
					case ArrowStyles.East:
					default:
					{
						f = new Rectangle(0, 0, backgroundPicture.Width, backgroundPicture.Height);
						break;
					}
				}
				e.Graphics.DrawImage(backgroundPicture, r, f, GraphicsUnit.Pixel);
			}
			else
			{
				// The brush is disposed in finally, so its GDI handle is released even if
				// FillRectangle throws.
				SolidBrush backBrush = new SolidBrush(BackColor);
				try
				{
					e.Graphics.FillRectangle(backBrush, ClientRectangle);
				}
				finally
				{
					if (backBrush != null) 
						backBrush.Dispose();
				}
			}



			if (Picture != null)
			{
				// With a 64-pixel-high Picture the frames are 16 pixels high at y 0, 16 and 32;
				// South uses frame 0 when normal, 1 when disabled and 2 under the mouse. The other
				// styles use the same frames flipped, starting at each frame's last row (15, 31,
				// 47) with a height of -16.
				int picturePartHeight = Picture.Height / 4;


				// One frame is drawn at its native size and centered; on a smaller control the
				// offsets go negative and the edges are clipped.
				Rectangle r = new Rectangle((Width - Picture.Width) / 2, (Height - picturePartHeight) / 2, Picture.Width, picturePartHeight);
				Rectangle f;

				if (Enabled)
				{
					if (mouseIn)
					{
						switch (arrowStyle)
						{
							case ArrowStyles.South:
							{
								f = new Rectangle(0, 2 * picturePartHeight, Picture.Width, picturePartHeight);
								break;
							}
							case ArrowStyles.North:
							case ArrowStyles.East:
							default:
							{
								f = new Rectangle(0, 3 * picturePartHeight - 1, Picture.Width, -picturePartHeight);
								break;
							}
						}
					}
					else
					{
						switch (arrowStyle)
						{
							case ArrowStyles.South:
							{
								f = new Rectangle(0, 0, Picture.Width, picturePartHeight);
								break;
							}
							case ArrowStyles.North:
							case ArrowStyles.East:
							default:
							{
								f = new Rectangle(0, picturePartHeight - 1, Picture.Width, -picturePartHeight);
								break;
							}
						}
					}
				}
				else
				{
					switch (arrowStyle)
					{
						case ArrowStyles.South:
						{
							f = new Rectangle(0, picturePartHeight, Picture.Width, picturePartHeight);
							break;
						}
						case ArrowStyles.North:
						case ArrowStyles.East:
						default:
						{
							f = new Rectangle(0, 2 * picturePartHeight - 1, Picture.Width, -picturePartHeight);
							break;
						}
					}
				}
				e.Graphics.DrawImage(Picture, r, f, GraphicsUnit.Pixel);
			}
			else
				base.OnPaint(e); 
		}   
	}
}
