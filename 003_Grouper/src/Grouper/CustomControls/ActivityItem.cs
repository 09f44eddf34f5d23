/*
 * An activity row that holds its action object, the acting user, a message, a picture type, a time
 * and an optional file, and draws and hit-tests itself inside a row rectangle that ActivityList
 * hands in. Layout is one static array of row-relative rectangles shared by every item;
 * CalculateLayout resizes it to the list width, and ComponentAt maps a point to an ActionArea by
 * that array's index. Hovering changes the cursor, the tooltip and the underlining. A mouse-up or
 * a context-menu click goes to TakeAction, which lets the ActivityParameters object act first and
 * otherwise handles a title click itself. Mouse enter and leave start a fade, which ActivityList
 * drives by calling Tick until alpha reaches its end value.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.IO;

using Grouper;
using BriraRex.Core;
using BriraRex.Utils;
using Grouper.Sharing;
using Grouper.Network;
using Grouper.GroovieLib;

using User = Grouper.Network.User;
using UsersService = Grouper.Network.UsersService;
using Client = BriraRex;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The item is serialized together with its parameters object, so every ActivityParameters
	/// subclass stored here has to be serializable as well; the icon index is left out.
	/// </summary>
	[Serializable]
	public class ActivityItem : IDisposable
	{
		/// <summary>
		/// Fade-in stops at 80 and fade-out at 0, so at one step per tick a full fade in either
		/// direction takes 80 ticks.
		/// </summary>
		protected const int kMAX_ALPHA = 80;
		protected const int kFADE_INCREMENT = 1;
		/// <summary>
		/// The first five values are indexes into rc, and ComponentAt casts the index straight to
		/// this enum, so their order must match the rectangle order; None is 5, one past the last
		/// rectangle.
		/// </summary>
		public enum ActionArea
		{
			Image,
			Title,
			Message,
			Time,
			Icon,
			None
		};
		public enum ImageTypes
		{
			User,
			Leader,
			Group,
			Document,
			Download,
			Music,
			Photo,
			Video,
			Folder,
			Glog,
			Favorite,
			Described,
			Chat
		};
		public enum Actions
		{
			None,
			ShowGroupProfile,
			ShowUserProfile,
			NewGroup,
			BrowseFolder,
			StreamMusic,
			GlogChange,
			GroupChat,
			BrowsePublicMedia
		}
		protected enum FadeStates
		{
			None,
			FadeIn,
			FadeOut
		}
		/// <summary>
		/// Null parameters read as no action, so hover styling, the cursor and the menu text treat
		/// such a row as having nothing to do.
		/// </summary>
		private Actions Action
		{
			get
			{
				if (parameters != null)
					return parameters.Action;
				return Actions.None;
			}
		}
		public ActivityParameters Parameters
		{
			get { return parameters; }
			set
			{
				parameters = value;
			}
		}
		public string Message
		{
			get { return message; }
			set
			{
				message = value;
			}
		}
		public ImageTypes ImageType
		{
			get { return imageType; }
			set { imageType = value; }
		}
		public DateTime Time
		{
			get { return time; }
			set
			{
				// The display string is derived here, so set the time through this property;
				// writing the field alone would leave the shown time stale.
				time = value;
				SetDateTimeString();
			}
		}
		public string FileItem
		{
			get { return fileItem; }
			set
			{
				// A null file keeps the previous icon index.
				fileItem = value;
				if(fileItem != null)
					SetItemImageIndex(); 
			}
		}
		public UsersService.GroupID GroupID
		{
			get { return parameters.GroupID; }
		}
		public UsersService.UserID UserID
		{
			get { return userID; }
			set
			{
				userID = value;
				// The nickname is cached as the title; if the user is not known yet, the old title
				// stays (null on a new item) until UpdateTitleString finds the user.
				User user = App.AppInstance.SharingManager.GetUser(userID);
				if (user != null)
					titleString = user.Nickname;
			}
		}
		public string TitleString
		{
			get { return titleString; }
		}
		
		/// <summary>
		/// Re-reads the nickname and asks the list to redraw this row only when the nickname
		/// changed, so repeated calls cost no repaint.
		/// </summary>
		public void UpdateTitleString()
		{
			User user = App.AppInstance.SharingManager.GetUser(userID);
			
			if(user == null)
				return;

			string tstr = user.Nickname;
			
			if(titleString == tstr)
				return;
			
			titleString = tstr;
			ActivityList.Singleton.RefreshItem(this);
		}
		
		public int Alpha
		{
			get { return alpha; }
			set { alpha = value; }
		}

		protected ImageTypes imageType = ImageTypes.Document;
		protected ActivityParameters parameters;
		protected string message;
		protected DateTime time;
		protected string fileItem;
		/// <summary>
		/// Because this field is not serialized, a deserialized item has index 0, which Render and
		/// MouseMove treat as no file icon until SetItemImageIndex runs again.
		/// </summary>
		[NonSerialized]
		protected int imageIndex;
		
		protected UsersService.UserID userID;
		protected string titleString;
		
		protected FadeStates fadeState = FadeStates.None;
		/// <summary>
		/// Tick steps this value between 0 and kMAX_ALPHA, in the direction that fadeState gives.
		/// </summary>
		protected int alpha;
		
		/// <summary>
		/// The area under the mouse, kept so that MouseMove repaints only when it changes and
		/// Render knows what to underline.
		/// </summary>
		protected ActionArea mouseOver = ActionArea.None;
		protected bool mouseIn = false;
		
		/// <summary>
		/// The constructor goes through the Time property so the date string exists from the start;
		/// the other constructors chain here.
		/// </summary>
		public ActivityItem()
		{
			Time = DateTime.Now;
		}
		
		public ActivityItem(ActivityParameters _parameters, UsersService.UserID _userID, string _message, ImageTypes _imageType) : this()
		{
			parameters = _parameters;
			// Assigned through the property so the title is filled from the user's nickname; the
			// other fields are set directly.
			UserID = _userID;
			message = _message;
			imageType = _imageType;
		}
		
		public ActivityItem(ActivityParameters _parameters, UsersService.UserID _userID, string _message, ImageTypes _imageType,
			string _fileItem)
			: this(_parameters, _userID, _message, _imageType)
		{
			fileItem = _fileItem;
			// The file field is set directly above, so the icon lookup has to be called here by
			// hand.
			SetItemImageIndex();
		}
		
		/// <summary>
		/// Asks the file image manager for the small-icon index of the file; a failed lookup leaves
		/// imageIndex as it was.
		/// </summary>
		public void SetItemImageIndex()
		{
			if(fileItem == null)
				return;
			
			ImagesIndexInfo info = FileImagesManager.ImagesManager.GetFileIcons(fileItem, true, false);
			
			if(info != null)
				imageIndex = info.ImageIndex;
		}
		
		public void MouseEnter()
		{
			mouseIn = true;
			StartFadeIn();
		}
		
		public void MouseLeave()
		{
			mouseIn = false;
			// Clearing the hover area drops the underline before the redraw.
			mouseOver = ActionArea.None;
			StartFadeOut();
			ActivityList.Singleton.RefreshItem(this);
		}
		
		public void MouseDown(MouseEventArgs e)
		{
		}
		
		/// <summary>
		/// Adds up to three entries, each carrying the area it stands for, so a click runs
		/// TakeAction just as a mouse-up on that area would. There is a title entry when the user
		/// is known, a music entry for StreamMusicActivityParameters, and a message entry whose
		/// text comes from Action.
		/// </summary>
		public void SetMenuItems(ContextMenu m)
		{
			GUIElement item;
			
			GUIElement.ClickDelegate cd = new GUIElement.ClickDelegate(activityListMenuItemClicked);
			
			string s = null;
			const string imStr = "IM ";
			const string viewMyStr = "View My Profile";
			
			User user = App.AppInstance.SharingManager.GetUser(UserID);
			if (user != null)
			{
				// A reference comparison with the signed-in user object: other users get an IM
				// entry and the current user a profile entry, which matches what TakeAction does
				// for the title.
				if (user != App.AppInstance.CurrentUser)
					s = imStr + user.Nickname;
				else
					s = viewMyStr;

				item = new GUIElement(s, cd, new ActivityListEventArgs(ActionArea.Title, this));
				m.MenuItems.Add(item.GetClonedMenuItem());
			}
			
			s = null;
			if (parameters is StreamMusicActivityParameters)
				s = "Listen to Music";
			
			if (s != null)
			{
				item = new GUIElement(s, cd, new ActivityListEventArgs(ActionArea.Icon, this));
				m.MenuItems.Add(item.GetClonedMenuItem());
			}
			
			s = null;
			switch (Action)
			{
				case Actions.NewGroup:
					s = "Create New Group";
					break;
				case Actions.ShowUserProfile:
					s = "Show User Profile";
					break;
				case Actions.ShowGroupProfile:
					s = "Show Group Profile";
					break;
				case Actions.BrowseFolder:
					s = "Browse Folder";
					break;
				case Actions.GroupChat:
					s = "Join Group Chat";
					break;
				case Actions.StreamMusic:
					s = "Listen to Music";
					break;
				case Actions.BrowsePublicMedia:
					s = "Browse Public Media";
					break;
			}
			// Actions without a case above, such as None or GlogChange, add no message entry.
			if (s != null)
			{
				item = new GUIElement(s, cd, new ActivityListEventArgs(ActionArea.Message, this));
				m.MenuItems.Add(item.GetClonedMenuItem());
			}
		}
		
		/// <summary>
		/// The parameters object gets the first chance, and the item handles the area itself only
		/// when that returns false. Then only a title click does anything: it messages the user, or
		/// opens profile editing when the row is the current user's own.
		/// </summary>
		public void TakeAction(ActionArea area)
		{
			if (parameters.TakeAction(area, imageIndex))
				return;
			
			switch (area)
			{
				case ActionArea.Title:
					User user = App.AppInstance.SharingManager.GetUser(UserID);
					if (user != App.AppInstance.CurrentUser)
						App.AppInstance.Commands.IMUser(user);
					else
						App.AppInstance.Commands.EditMyProfileCommand();
					break;
				default:
					break;
			}
		}
		
		public void MouseUp(MouseEventArgs e)
		{
			// Event coordinates must be relative to this row, since the layout rectangles are
			// row-relative and no offset is removed here.
			ActionArea m = ComponentAt(new Point(e.X, e.Y));
			
			TakeAction(m);
		}
		
		/// <summary>
		/// Walks from user to group to membership to the item, and returns the folder that holds
		/// that item; any missing step yields null.
		/// </summary>
		protected IBrowseFolder GetFileFolder(UsersService.UserID userID, UsersService.GroupID groupID, ItemUID fileID)
		{
			User user = App.AppInstance.ConnManager.GetUser(userID);
			if (user == null)
				return null;
			
			Group group = App.AppInstance.ConnManager.GetGroup(groupID);
			if (group == null)
				return null;
			
			IBrowseMembership ibm = App.AppInstance.BrowseManager.GetMembership(user, group);
			if (ibm == null)
				return null;
			
			IBrowseItem ib = ibm.FindItem(fileID);
			if (ib == null)
				return null;
			
			return ib.ParentFolder;
		}
		
		/// <summary>
		/// Uses the same chain as GetFileFolder, but returns the found item itself, and only when
		/// it is a folder.
		/// </summary>
		protected IBrowseFolder GetFolder(UsersService.UserID userID, UsersService.GroupID groupID, ItemUID folderID)
		{
			User user = App.AppInstance.ConnManager.GetUser(userID);
			if (user == null)
				return null;
			
			Group group = App.AppInstance.ConnManager.GetGroup(groupID);
			if (group == null)
				return null;
			
			IBrowseMembership ibm = App.AppInstance.BrowseManager.GetMembership(user, group);
			if (ibm == null)
				return null;
			
			IBrowseItem ibi = ibm.FindItem(folderID);
			if (ibi == null)
				return null;
			
			if (!(ibi is IBrowseFolder))
				return null;
			
			return ibi as IBrowseFolder;
		}
		
		protected IBrowseMembership GetMembership(User user, UsersService.GroupID idGroup)
		{
			if (user == null)
				return null;
			
			Group group = App.AppInstance.ConnManager.GetGroup(idGroup);
			if (group == null)
				return null;
			
			IBrowseMembership ibm = App.AppInstance.BrowseManager.GetMembership(user, group);
			if (ibm == null)
				return null;
			
			return ibm;
		}
		
		/// <summary>
		/// Returns the cursor for point p and fills the tooltip only over the message, where the
		/// full text helps because drawing trims it with an ellipsis; the row is redrawn only when
		/// the hovered area changes.
		/// </summary>
		public Cursor MouseMove(Point p, ref string tooltip)
		{
			tooltip = null;
			ActionArea newMouse = ComponentAt(p);
			if (mouseOver != newMouse)
			{
				mouseOver = newMouse;
				ActivityList.Singleton.RefreshItem(this);
			}
			switch (mouseOver)
			{
				case ActionArea.None:
					return Cursors.Default;
				case ActionArea.Image:
					return Cursors.Default;
				case ActionArea.Message:
					tooltip = message;
					if (Action != Actions.None)
						return Cursors.Hand;
					break;
				case ActionArea.Icon:
					// The file icon reads as clickable only when an icon is drawn, which needs an
					// index above 0, and when a file is set.
					if (imageIndex > 0 && fileItem != null)
						return Cursors.Hand;
					break;
				case ActionArea.Time:
					return Cursors.Default;
				case ActionArea.Title:
					return Cursors.Hand;
			}
			return Cursors.Default;
		}
		
		/// <summary>
		/// Tests the rectangles in array order, so the image rectangle is checked first and the
		/// first hit wins; a point outside all of them gives None.
		/// </summary>
		protected ActionArea ComponentAt(Point p)
		{
			ActionArea n = ActionArea.None;

			for (int i = 0; i < kGROUPER_RECTS; i++)
			{
				if (rc[i].Contains(p))
				{
					n = (ActionArea)i;
					break;
				}
			}
			
			return n;
		}
		
		/// <summary>
		/// The number of hit-tested rectangles; it equals rc's length and the first five ActionArea
		/// values.
		/// </summary>
		const int kGROUPER_RECTS = 5;
		/// <summary>
		/// Row-relative rectangles shared by all items and indexed by ActionArea; CalculateLayout
		/// replaces the title, message and time entries, so a resize changes every row at once.
		/// </summary>
		protected static Rectangle[] rc =
			{
				//Image rect
				new Rectangle(8,4,CMD.kREGULAR_SIZE.Width,CMD.kREGULAR_SIZE.Height),
				//Title rect
				new Rectangle(56,4,100,14),
				//Message rect
				new Rectangle(56,18,150,31),
				//Time rect
				new Rectangle(172,4,36,14),
				//Icon rect
				new Rectangle(40,34,16,16)
			};
		
		/// <summary>
		/// Fits the layout to the list's width: the time keeps to the right edge, the title takes
		/// the width between the picture and the time, the message the width to the right edge
		/// and the height of the row below the title.
		/// </summary>
		public static void CalculateLayout(Rectangle area, int height)
		{
			// For width 300 and height 60: right is 296, the time moves to x 260, the title
			// becomes 200 wide (260 - 4 - 56), and the message becomes 240 wide and 40 high (60 -
			// 18 - 2).
			int right = area.Width - 4;
			// The time is never placed left of the title's start.
			rc[3] = new Rectangle(Math.Max(rc[1].X, right - rc[3].Width), rc[3].Y, rc[3].Width, rc[3].Height);
			// This uses the time's new x, so it must run after the line above; the gap between
			// title and time is 4 pixels.
			rc[1] = new Rectangle(rc[1].X, rc[1].Y, Math.Max(0, rc[3].X - 4 - rc[1].X), rc[1].Height);
			rc[2] = new Rectangle(rc[2].X, rc[2].Y, Math.Max(0, right - rc[2].X), Math.Max(0, height - rc[2].Y - 2));
		}

		/// <summary>
		/// Times from today show as the hour, e.g. 3:05 PM; any other day shows the weekday and
		/// month/day, e.g. Tue 03/14, with names from the current culture.
		/// </summary>
		public void SetDateTimeString()
		{
			if (time.Date == DateTime.Today)
				dateTimeString = time.ToString("h:mm tt");
			else
				dateTimeString = time.ToString("ddd MM/dd");
		}
		
		protected string dateTimeString;
		public string DateTimeString
		{
			get { return dateTimeString; }
		}
		
		protected static SolidBrush lightBrush;
		protected static SolidBrush darkBrush;
		protected static Pen outlinePen;
		protected static Font timeFont;
		protected static Font titleFont;
		protected static Font messageFont;
		protected static Font titleUnderlineFont;
		protected static Font messageUnderlineFont;
		protected static StringFormat timeFormat;
		protected static StringFormat titleFormat;
		protected static StringFormat messageFormat;
		protected static Bitmap documentImage;
		protected static Bitmap downloadImage;
		protected static Bitmap musicImage;
		protected static Bitmap photoImage;
		protected static Bitmap videoImage;
		protected static Bitmap glogImage;
		protected static Bitmap favoriteImage;
		protected static Bitmap describedImage;
		protected static Bitmap chatImage;
		protected static Bitmap folderImage;
		protected static Bitmap groupImage;
		protected static Bitmap userImage;
		protected static Bitmap leaderImage;

		/// <summary>
		/// Builds the drawing resources once for all items, from the UI palette and the bitmap
		/// resources; if creating a font throws, the exception is swallowed and the fonts not yet
		/// created stay null.
		/// </summary>
		static ActivityItem()
		{
			Client.Core.App.FixFPU();

			lightBrush = new SolidBrush(UIPalette.Singleton.kLIGHT_STRIPE);
			darkBrush = new SolidBrush(UIPalette.Singleton.kDARK_STRIPE);
			outlinePen = new Pen(UIPalette.Singleton.kTEXT_COLOR, 1f);
			
			try
			{
				timeFont = new Font("Arial", 12, FontStyle.Bold, GraphicsUnit.Pixel, 0);
				titleFont = new Font("Arial", 12, FontStyle.Bold, GraphicsUnit.Pixel, 0);
				messageFont = new Font("Arial", 11, FontStyle.Regular, GraphicsUnit.Pixel, 0);
				
				titleUnderlineFont = new Font("Arial", 12, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Pixel, 0);
				messageUnderlineFont = new Font("Arial", 11, FontStyle.Underline, GraphicsUnit.Pixel, 0);
			}
			catch
			{
			}
			
			// The time is right-aligned in its rectangle so it hugs the row's right edge; the
			// title stays on one line with an ellipsis, while the message wraps and is trimmed at
			// a word.
			timeFormat = StringFormat.GenericTypographic.Clone() as StringFormat;
			timeFormat.Alignment = StringAlignment.Far;
			timeFormat.Trimming = StringTrimming.None;

			titleFormat = StringFormat.GenericTypographic.Clone() as StringFormat;
			titleFormat.Alignment = StringAlignment.Near;
			titleFormat.Trimming = StringTrimming.EllipsisCharacter;
			titleFormat.FormatFlags = StringFormatFlags.NoWrap;
			
			messageFormat = StringFormat.GenericTypographic.Clone() as StringFormat;
			messageFormat.Alignment = StringAlignment.Near;
			messageFormat.Trimming = StringTrimming.EllipsisWord;
			
			documentImage = Resources.Manager.GetBitmap("AiconDocument.png");
			downloadImage = Resources.Manager.GetBitmap("AiconDownload.png");
			musicImage = Resources.Manager.GetBitmap("AiconMusic.png");
			photoImage = Resources.Manager.GetBitmap("AiconPhoto.png");
			videoImage = Resources.Manager.GetBitmap("AiconVideo.png");

			folderImage = Resources.Manager.GetBitmap("AiconFolder.png");
			glogImage = Resources.Manager.GetBitmap("AiconGlog.png");
			favoriteImage = Resources.Manager.GetBitmap("AiconFavorite.png");
			describedImage = Resources.Manager.GetBitmap("AiconDescribed.png");
			chatImage = Resources.Manager.GetBitmap("AiconChat.png");

			groupImage = Resources.Manager.GetBitmap("AiconGroup.png");
			userImage = Resources.Manager.GetBitmap("AiconMember.png");
			leaderImage = Resources.Manager.GetBitmap("AiconLeader.png");
		}
		
		/// <summary>
		/// Draws into the row rectangle ir: a rounded background first, then the time, message,
		/// title, type picture and file icon, each placed by adding ir's origin to its layout
		/// rectangle.
		/// </summary>
		public void Render(Graphics g, Rectangle ir)
		{
			g.PixelOffsetMode = PixelOffsetMode.None;
			g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
			
			g.CompositingMode = CompositingMode.SourceOver;
			g.SmoothingMode = SmoothingMode.HighQuality;
			// The background is inset 2 pixels left and right, 1 at the top and 5 at the bottom;
			// for ir = (0, 0, 300, 60) it spans (2, 1) to (298, 55).
			RectangleF rF = RectangleF.FromLTRB(ir.X+2, ir.Y+1, ir.Right-2, ir.Bottom-5);
			using (GraphicsPath gp = UIUtility.Singleton.GetRoundedRect(rF, 3))
			{
				g.FillPath(darkBrush, gp);
				g.DrawPath(outlinePen, gp);
			}
			
			//Draw time string
			Rectangle r = rc[3];
			Rectangle mir = new Rectangle(ir.X + r.X, ir.Y + r.Y, r.Width, r.Height);

			g.DrawString(dateTimeString, timeFont, UIPalette.Singleton.ItemTextBrush, mir, timeFormat);
			
			//Draw message
			Font f = messageFont;
			SolidBrush b = UIPalette.Singleton.ItemTextBrush;
			
			// Hover styling for the message applies only when the row has an action, which matches
			// the hand cursor in MouseMove.
			if (Action != Actions.None && mouseOver == ActionArea.Message)
			{
				f = messageUnderlineFont;
				b = UIPalette.Singleton.ItemTextBrushHover;
			}
			
			r = rc[2];
			mir = new Rectangle(ir.X + r.X, ir.Y + r.Y, r.Width, r.Height);

			g.DrawString(message, f, b, mir, messageFormat);
			
			
			//Draw name
			f = mouseOver == ActionArea.Title ? titleUnderlineFont : titleFont;
			b = mouseOver == ActionArea.Title ? UIPalette.Singleton.ItemTextBrushHover : UIPalette.Singleton.ItemTextBrush;
			r = rc[1];
			mir = new Rectangle(ir.X + r.X, ir.Y + r.Y, r.Width, r.Height);

			g.DrawString(
				TitleString,
				f, b, mir, titleFormat);
			
			//Draw image
			Bitmap img = null;
			// Each ImageTypes value has a bitmap case here; a null bitmap is simply not drawn.
			switch (imageType)
			{
				case ImageTypes.Group:
					img = groupImage;
					break;
				case ImageTypes.User:
					img = userImage;
					break;
				case ImageTypes.Leader:
					img = leaderImage;
					break;
				case ImageTypes.Document:
					img = documentImage;
					break;
				case ImageTypes.Download:
					img = downloadImage;
					break;
				case ImageTypes.Folder:
					img = folderImage;
					break;
				case ImageTypes.Music:
					img = musicImage;
					break;
				case ImageTypes.Photo:
					img = photoImage;
					break;
				case ImageTypes.Video:
					img = videoImage;
					break;
				case ImageTypes.Glog:
					img = glogImage;
					break;
				case ImageTypes.Favorite:
					img = favoriteImage;
					break;
				case ImageTypes.Described:
					img = describedImage;
					break;
				case ImageTypes.Chat:
					img = chatImage;
					break;
			}
			
			if (img != null)
			{
				g.CompositingMode = CompositingMode.SourceOver;
				g.InterpolationMode = InterpolationMode.NearestNeighbor;
				g.SmoothingMode = SmoothingMode.None;
				Rectangle imgR = rc[0];
				int ix = imgR.X + ir.X;
				int iy = imgR.Y + ir.Y;
				int w = img.Width;
				int h = img.Height;
				// The bitmap is drawn at its own pixel size from rc[0]'s corner, not scaled to
				// that rectangle.
				g.DrawImage(img, new Rectangle(ix, iy, w, h), new Rectangle(0, 0, w, h), GraphicsUnit.Pixel);
			}
			
			ImageList l = FileImagesManager.ImagesManager.SmallImageList;
			if (l != null)
			{
				// Index 0 and indexes past the list are skipped; on hover the icon shifts one
				// pixel up and left.
				if (imageIndex > 0 && imageIndex < l.Images.Count)
				{
					g.CompositingMode = CompositingMode.SourceOver;
					Rectangle imgR = rc[4];
					
					l.Draw(g, imgR.X + ir.X - (mouseOver == ActionArea.Icon ? 1 : 0), imgR.Y + ir.Y - (mouseOver == ActionArea.Icon ? 1 : 0), imageIndex);
				}
			}
		}
		
		/// <summary>
		/// Picks a picture type from the extension, compared in lower case. The image and video
		/// checks come first, then a fixed list of audio extensions; anything else, including no
		/// name or no extension, is Document. For example, "Track.MP3" yields .mp3 and returns
		/// Music unless ThumbnailCreator claims it as an image or video.
		/// </summary>
		public static ImageTypes GetImageType(string filename)
		{
			if (filename == null || filename.Length == 0)
				return ImageTypes.Document;
			
			string ext = Path.GetExtension(filename).ToLower();
			
			if (Grouper.Sharing.Utils.ThumbnailCreator.IsImageExtension(ext))
				return ImageTypes.Photo;
			if (Grouper.Sharing.Utils.ThumbnailCreator.IsVideoExtension(ext))
				return ImageTypes.Video;
			
			switch (Path.GetExtension(filename).ToLower())
			{
				case ".mp3":
				case ".wma":
				case ".wav":
				case ".snd":
				case ".au":
				case ".aif":
				case ".aifc":
				case ".aiff":
					return ImageTypes.Music;
			}
			
			return ImageTypes.Document;
		}

		
		protected void StartFadeIn()
		{
			fadeState = FadeStates.FadeIn;
			ActivityList.Singleton.TickMe(this);
		}
		
		protected void StartFadeOut()
		{
			fadeState = FadeStates.FadeOut;
			ActivityList.Singleton.TickMe(this);
		}
		
		/// <summary>
		/// The list's timer calls this while the item is registered through TickMe. Each call moves
		/// alpha one step, unregisters and resets the state once the end value is reached, and
		/// redraws the row. A fade reversed midway goes on from the current alpha, e.g. leaving at
		/// 40 counts down 39, 38 and so on to 0.
		/// </summary>
		public void Tick(object sender, EventArgs e)
		{
			switch (fadeState)
			{
				case FadeStates.FadeIn:
					alpha = Math.Min(kMAX_ALPHA, alpha + kFADE_INCREMENT);
					if (alpha == kMAX_ALPHA)
					{
						ActivityList.Singleton.TickMeNot(this);
						fadeState = FadeStates.None;
					}
					ActivityList.Singleton.RefreshItem(this);
					break;
				case FadeStates.FadeOut:
					alpha = Math.Max(0, alpha - kFADE_INCREMENT);
					if (alpha == 0)
					{
						ActivityList.Singleton.TickMeNot(this);
						fadeState = FadeStates.None;
					}
					ActivityList.Singleton.RefreshItem(this);
					break;
			}
			
		}
		
		/// <summary>
		/// The menu entry's event args carry the item and the area set in SetMenuItems, so the
		/// click runs the same path as a mouse-up there.
		/// </summary>
		void activityListMenuItemClicked(object sender, EventArgs e)
		{
			ActivityListEventArgs aeva = e as ActivityListEventArgs;
			aeva.Item.TakeAction(aeva.Area);
		}

		#region IDisposable Members

		public void Dispose()
		{
		}

		#endregion
	}
}
