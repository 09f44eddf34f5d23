using System;

namespace BriraRex.Core
{
	/// <summary>
	/// Chat between users and in groups (the IMManager and its windows).
	/// </summary>
	public partial class App
	{
		private IMManager _imManager = null;

		public IMManager IMManager
		{
			get { return _imManager; }
		}

		partial void CreateChatManager()
		{
			_imManager = new IMManager(this);
		}
	}
}
