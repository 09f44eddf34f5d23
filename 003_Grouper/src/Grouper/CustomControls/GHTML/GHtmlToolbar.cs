/*
 * Builds a browser-style toolbar that never navigates by itself. Each button click, and Enter in
 * the address box, becomes one of the public events, and the host pushes state back through
 * BackState, ForwardState, Busy, Title and Url. A single button serves as both stop and refresh,
 * and its meaning follows busy. The layout is rebuilt from scratch on every size change and
 * whenever ShowUrlBox changes: the buttons go in one row, the spinner sits at the right edge, and
 * the address box takes a second row.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Grouper.CustomControls.GHTML
{
	/// <summary>
	/// The bar above the embedded browser: back, forward, stop or refresh, home, the page title and
	/// an address box. Buttons raise their events; Enter in the address box raises OnNavigate.
	/// Busy switches between stop and refresh and turns the balls.
	/// </summary>
	public class GHtmlToolbar : UIBaseControl
	{
		public delegate void NavigateToUrlDelegate(string url);

		/// <summary>
		/// Raised with the trimmed address box text when the user activates the box; blank text
		/// raises nothing.
		/// </summary>
		public event NavigateToUrlDelegate OnNavigate;
		public event EventHandler StopNavigation;
		public event EventHandler RefreshPage;
		public event EventHandler GoBack;
		public event EventHandler GoForward;
		public event EventHandler GoHome;

		private BitmapButton backButton;
		private BitmapButton forwardButton;
		private BitmapButton stopRefreshButton;
		private BitmapButton homeButton;
		private Label titleLabel;
		private GText urlBox;
		private GBalls balls;
		private bool busy = false;
		/// <summary>
		/// When false, the address box is hidden and the button row is centred vertically in the
		/// bar instead of sitting at the top.
		/// </summary>
		private bool showUrlBox = true;

		public GHtmlToolbar()
		{
			InitializeComponent();
			UpdateButtons();
		}

		/// <summary>
		/// Makes a 28x22 button that Tab skips and whose UserClicked goes to the given handler; its
		/// location is assigned later by LayoutToolbar.
		/// </summary>
		private BitmapButton MakeButton(string text, string tip, EventHandler click)
		{
			BitmapButton b = new BitmapButton();
			b.Text = text;
			b.TooltipText = tip;
			b.Size = new Size(28, 22);
			b.TabStop = false;
			b.UserClicked += click;
			return b;
		}

		/// <summary>
		/// Creates the child controls but does not position them; positions are assigned in
		/// LayoutToolbar, which runs on each size change.
		/// </summary>
		private void InitializeComponent()
		{
			backButton = MakeButton("<", "Back", new EventHandler(OnBack));
			forwardButton = MakeButton(">", "Forward", new EventHandler(OnForward));
			stopRefreshButton = MakeButton("R", "Refresh", new EventHandler(OnStopRefresh));
			homeButton = MakeButton("H", "Home", new EventHandler(OnHome));
			titleLabel = new Label();
			titleLabel.AutoEllipsis = true;
			titleLabel.BackColor = Color.Transparent;
			titleLabel.TextAlign = ContentAlignment.MiddleLeft;
			urlBox = new GText();
			urlBox.AcceptReturn = true;
			urlBox.OnTextActivated += new EventHandler(OnUrlActivated);
			balls = new GBalls();
			balls.Size = new Size(22, 22);
			Controls.AddRange(new Control[] { backButton, forwardButton, stopRefreshButton, homeButton, titleLabel, urlBox, balls });
			Size = new Size(400, 50);
		}

		#region Properties
		[Category("Grouper"), DefaultValue(false)]
		public bool BackState
		{
			get { return backButton.Enabled; }
			set { backButton.Enabled = value; }
		}

		[Category("Grouper"), DefaultValue(false)]
		public bool ForwardState
		{
			get { return forwardButton.Enabled; }
			set { forwardButton.Enabled = value; }
		}

		[Category("Grouper"), DefaultValue(false)]
		public bool Busy
		{
			get { return busy; }
			// Repeated values are ignored, so the balls are started or stopped only once per real
			// change.
			set
			{
				if (busy == value)
					return;
				busy = value;
				if (busy)
					balls.BeginBalls();
				else
					balls.EndBalls();
				UpdateButtons();
			}
		}

		[Category("Grouper"), DefaultValue(true)]
		public bool ShowUrlBox
		{
			get { return showUrlBox; }
			// Lays out again at once, because hiding the box also moves the button row.
			set { showUrlBox = value; LayoutToolbar(); }
		}

		[Category("Grouper"), DefaultValue("")]
		public string Title
		{
			get { return titleLabel.Text; }
			set { titleLabel.Text = value == null ? "" : value; }
		}

		[Category("Grouper"), DefaultValue("")]
		public string Url
		{
			get { return urlBox.Text; }
			set { urlBox.Text = value == null ? "" : value; }
		}
		#endregion

		private void UpdateButtons()
		{
			stopRefreshButton.Text = busy ? "X" : "R";
			stopRefreshButton.TooltipText = busy ? "Stop" : "Refresh";
		}

		/// <summary>
		/// Buttons go left to right from x=4, each 28 wide plus a 2 pixel gap, so x is 4+4*30=124
		/// after four of them. With the box shown, the row sits at y=2 and the box at y=26. Without
		/// it, the row is centred, e.g. (50-22)/2=14 in a 50 high bar. The title spans from x+4 to
		/// 4 pixels before the balls, with its width clamped at zero when the bar is narrow.
		/// </summary>
		private void LayoutToolbar()
		{
			int x = 4;
			int row = showUrlBox ? 2 : (Height - 22) / 2;
			foreach (Control c in new Control[] { backButton, forwardButton, stopRefreshButton, homeButton })
			{
				c.Location = new Point(x, row);
				x += c.Width + 2;
			}
			balls.Location = new Point(Width - balls.Width - 4, row);
			titleLabel.SetBounds(x + 4, row, Math.Max(0, balls.Left - x - 8), 22);
			urlBox.Visible = showUrlBox;
			urlBox.SetBounds(4, row + 24, Math.Max(0, Width - 8), 22);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			LayoutToolbar();
		}

		private void OnBack(object sender, EventArgs e)
		{
			if (GoBack != null)
				GoBack(this, EventArgs.Empty);
		}

		private void OnForward(object sender, EventArgs e)
		{
			if (GoForward != null)
				GoForward(this, EventArgs.Empty);
		}

		private void OnStopRefresh(object sender, EventArgs e)
		{
			// Busy is read at click time, so the same button raises StopNavigation while a page
			// loads and RefreshPage otherwise.
			EventHandler h = busy ? StopNavigation : RefreshPage;
			if (h != null)
				h(this, EventArgs.Empty);
		}

		private void OnHome(object sender, EventArgs e)
		{
			if (GoHome != null)
				GoHome(this, EventArgs.Empty);
		}

		private void OnUrlActivated(object sender, EventArgs e)
		{
			string url = urlBox.Text.Trim();
			if (url.Length > 0 && OnNavigate != null)
				OnNavigate(url);
		}
	}
}
