/*
 * An HtmlForm whose OK button reads "I Agree" and whose right button, relabelled Cancel, returns
 * DialogResult.Cancel.
 */
namespace BriraRex.Core
{
	using System.Windows.Forms;
    using BriraRex.Forms;
    using Grouper.Sharing;
	using BriraRex.Core;
	using Grouper.CustomControls;

    class TOSForm : HtmlForm
    {
        public TOSForm()
        {
            EnableOK("I Agree");
            EnableButton(Buttons.Right, "&Cancel", DialogResult.Cancel);
        }
    }
}
