/*
 * Shows a progress bar as a child busy control whose width is the share of the client width that
 * Value covers between Minimum and Maximum. The Minimum and Maximum setters keep Minimum ≤ Value ≤
 * Maximum, the Value setter rejects values outside that range, and each of the three calls
 * ResizeBar after a change. Animate passes straight through to the child's busy flag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BriraRex.Controls.UI2
{
	public class GProgress : Grouper.CustomControls.UIBaseControl
	{
		private int _value = 50; // progress percentage
		private int _min = 0; 
		private int _max = 100;
		private Grouper.CustomControls.BusyControl busyControl1;
		private System.ComponentModel.Container components = null;
	
		public GProgress() : base()
		{
			this.SetStyle(ControlStyles.Selectable, false);

			InitializeComponent();

			this.TabStop = false;

			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			// Set after InitializeComponent, which assigns its own back color, so this palette
			// color is the one that stays.
			this.BackColor = Grouper.CustomControls.UIPalette.Singleton.kLIGHT_STRIPE;

			ResizeBar();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.busyControl1 = new Grouper.CustomControls.BusyControl();
			this.SuspendLayout();
			// 
			// busyControl1
			// 
			this.busyControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.busyControl1.Location = new System.Drawing.Point(0, 0);
			this.busyControl1.Name = "busyControl1";
			this.busyControl1.Size = new System.Drawing.Size(256, 24);
			this.busyControl1.TabIndex = 0;
			this.busyControl1.Text = "busyControl1";
			// 
			// GProgress
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.busyControl1);
			this.Name = "GProgress";
			this.Size = new System.Drawing.Size(256, 24);
			this.ResumeLayout(false);

		}

 
		[Browsable(true)]
		[DefaultValue(50)]
		[Category("Behavior")]
		[Description("The Value")]
		public int Value 
		{
			get
			{
				return _value;
			}
			set
			{
				if (_value == value) 
					return;
				// Out-of-range values throw rather than clamp, unlike the Minimum and Maximum
				// setters, which clamp Value into the new range.
				if (value < _min || value > _max)
					throw new ArgumentOutOfRangeException();

				_value = value;
				
				ResizeBar();
			}

		}

		[Browsable(true)]
		[DefaultValue(0)]
		[Description("Minimum value")]
		[Category("Behavior")]

		public int Minimum 
		{
			get
			{
				return _min;
			}
			set
			{
				if(_min == value)
					return;
				// Raising Minimum above Maximum pulls Maximum up to match, e.g. Minimum 150 with
				// Maximum 100 makes both 150.
				if (_max < value)
					_max = value;
				_min = value;

				if (_value < _min)
					_value = _min;

				ResizeBar();

			}

		}

		[Browsable(true)]
		[DefaultValue(100)]
		[Category("Behavior")]
		[Description("Maximum value")]

		public int Maximum 
		{
			get
			{
				return _max;
			}
			set
			{
				if (_max == value) 
					return;
				if (_min > value)
					_min = value;
				_max = value;

				if (_value > _max)
					_value = _max;

				ResizeBar();
			}

		}

		[Browsable(true)]
		[DefaultValue(false)]
		[Description("Enable Animation")]
		[Category("Animate")]
		public bool Animate
		{
			get { return busyControl1.Busy; }
			set { busyControl1.Busy = value; }
		}

		private void ResizeBar()
		{
			// An empty or inverted range would divide by zero, so the bar is hidden instead; this
			// is the state whenever Minimum and Maximum are equal.
			if (_max <= _min)
			{
				busyControl1.Width = 0;
				return;
			}
			// Integer math, multiplying first: client width 256, range 0..100 and value 50 give
			// 256*50/100 = 128 pixels.
			busyControl1.Width = (this.ClientSize.Width * (_value - _min)) / (_max - _min);
		}
	}
}
