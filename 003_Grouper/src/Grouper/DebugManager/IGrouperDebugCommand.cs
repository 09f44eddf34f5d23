using System;

namespace Grouper.DebugManager
{
	/// <summary>
	/// A command of the debugging console: its name, a line telling how to use it, and what it
	/// does with the arguments typed after the name (the text returned is shown).
	/// </summary>
	public interface IGrouperDebugCommand
	{
		string CommandName { get; }
		string Usage { get; }
		string Execute(string[] args);
	}
}
