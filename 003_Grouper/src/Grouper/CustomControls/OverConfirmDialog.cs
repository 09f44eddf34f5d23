using System;
using System.Drawing;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Asks whether a file that is already there may be overwritten: Yes, Yes to All, No, No to
	/// All or Cancel; Result holds the answer (Cancel when the dialog is closed).
	/// </summary>
	public class OverConfirmDialog : Form
	{
		private Label question;
		private GFileCopier.OverWriteResult result = GFileCopier.OverWriteResult.Cancel;

		public OverConfirmDialog()
		{
			InitializeComponent();
		}

		public GFileCopier.OverWriteResult Result
		{
			get { return result; }
		}

		/// <summary>
		/// Asks about the file at path, modal to owner.
		/// </summary>
		public void Run(string path, IWin32Window owner)
		{
			question.Text = "The file\n\n" + path + "\n\nis already there. Do you want to replace it?";
			ShowDialog(owner);
		}

		private void Answer(GFileCopier.OverWriteResult r)
		{
			result = r;
			DialogResult = r == GFileCopier.OverWriteResult.Cancel ? DialogResult.Cancel : DialogResult.OK;
		}

		private Button MakeButton(string text, GFileCopier.OverWriteResult r, int x)
		{
			Button b = new Button();
			b.Text = text;
			b.Location = new Point(x, 120);
			b.Size = new Size(80, 25);
			b.Click += delegate(object sender, EventArgs e) { Answer(r); };
			Controls.Add(b);
			return b;
		}

		private void InitializeComponent()
		{
			this.question = new Label();
			this.question.Location = new Point(12, 12);
			this.question.Size = new Size(436, 100);
			this.Controls.Add(this.question);
			this.AcceptButton = MakeButton("&Yes", GFileCopier.OverWriteResult.Yes, 12);
			MakeButton("Yes to &All", GFileCopier.OverWriteResult.YesToAll, 98);
			MakeButton("&No", GFileCopier.OverWriteResult.No, 184);
			MakeButton("N&o to All", GFileCopier.OverWriteResult.NoToAll, 270);
			this.CancelButton = MakeButton("Cancel", GFileCopier.OverWriteResult.Cancel, 356);
			this.ClientSize = new Size(460, 156);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Replace File";
		}
	}
}
