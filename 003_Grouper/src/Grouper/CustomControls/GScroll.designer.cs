namespace Grouper.CustomControls
{
	partial class GScroll
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer repeatTimer;

		#region Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.repeatTimer = new System.Windows.Forms.Timer(this.components);
			this.repeatTimer.Tick += new System.EventHandler(this.OnAutoRepeatTimer);
			// 
			// GScroll
			// 
			this.Name = "GScroll";
		}

		#endregion

	}
}
