using System;
using System.ComponentModel;
using System.Windows.Forms;

using Grouper.CustomControls;

namespace BriraRex.Forms
{
	/// <summary>
	/// Base for panels of the options dialog; subclasses reach the dialog through OptionsDialog
	/// once Init has been called.
	/// </summary>
	public class BaseControl : UIBaseControl
	{
		/// <summary>
		/// Null until Init runs, so code that runs in the constructor or designer cannot use the
		/// dialog.
		/// </summary>
		protected OptionsDialog _optionsDialog;
		protected OptionsDialog OptionsDialog { get { return _optionsDialog;} }


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public BaseControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Overrides should call this base method so the dialog reference is stored before they use
		/// it.
		/// </summary>
		public virtual void Init( OptionsDialog od )
		{ 
			_optionsDialog = od;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.BackColor = System.Drawing.Color.FromArgb( ( ( System.Byte )( 255 ) ), ( ( System.Byte )( 224 ) ), ( ( System.Byte )( 182 ) ) );
			this.Name = "BaseControl";
		}
		#endregion
	}
}
