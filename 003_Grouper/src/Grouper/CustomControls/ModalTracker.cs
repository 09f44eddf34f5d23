/*
 * Process-wide registry of modal forms. Each form is added at most once and is dropped on the
 * first of Closed, Disposed or HandleDestroyed; later events for the same form do nothing. IsModal
 * is true while any form is registered, and GetTop returns the most recently added form still
 * registered.
 */
using System;
using System.Windows.Forms;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Summary description for ModalTracker.
	/// </summary>
	public class ModalTracker
	{
		static ModalTracker singleton = null;
		public static ModalTracker Singleton
		{
			get
			{
				if ( singleton == null ) singleton = new ModalTracker();
				return singleton;
			}
		}

		public bool IsModal { get { return modalCount > 0; } }
		protected int modalCount = 0;
		protected System.Collections.ArrayList forms = new System.Collections.ArrayList();

		private ModalTracker()
		{

		}

		public void AddForm( Form f )
		{
			if ( forms.Contains(f) ) return;

			++modalCount;
			forms.Add( f );
			f.Closed += new System.EventHandler(FormClosed);	
			f.Disposed += new System.EventHandler(f_Disposed);
			f.HandleDestroyed += new System.EventHandler(f_HandleDestroyed);
		}

		public Form GetTop()
		{
			if ( forms.Count == 0 ) return null;
			return forms[forms.Count-1] as Form;
		}

		private void FormClosed(object sender, System.EventArgs e)
		{
			RemoveForm( sender as Form );
		}

		private void f_Disposed(object sender, System.EventArgs e)
		{
			RemoveForm( sender as Form );
		}

		private void f_HandleDestroyed(object sender, System.EventArgs e)
		{
			RemoveForm( sender as Form );
		}

		protected void RemoveForm( Form f )
		{
			if ( f == null ) return;

			if ( forms.Contains(f) ) forms.Remove(f);
			// Recomputed from the list instead of decremented, so several events for one form
			// cannot lower the count more than once.
			modalCount = forms.Count;
		}
	}
}
