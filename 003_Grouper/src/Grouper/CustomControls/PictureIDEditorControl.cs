using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Grouper.CustomControls
{
	/// <summary>
	/// The drop-down of the PictureID property editor: the resource pictures by name; a click
	/// picks one and closes the drop-down.
	/// </summary>
	public class PictureIDEditorControl : ListBox
	{
		private IWindowsFormsEditorService edSvc;
		private string pictureID;

		public PictureIDEditorControl(IWindowsFormsEditorService edSvc, object value)
		{
			this.edSvc = edSvc;
			this.pictureID = value as string;
			BorderStyle = BorderStyle.None;
			Height = 200;
			Items.Add("");
			foreach (string name in global::Resources.Manager.GetAllImages())
				Items.Add(name);
			if (pictureID != null)
				SelectedItem = pictureID;
		}

		public string GetPictureID()
		{
			return pictureID;
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			string s = SelectedItem as string;
			pictureID = (s == null || s.Length == 0) ? null : s;
			if (edSvc != null)
				edSvc.CloseDropDown();
		}
	}
}
