using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Grouper.DebugManager
{
	/// <summary>
	/// The debugging tools: a console that runs the IGrouperDebugCommand classes of this program
	/// by their CommandName, and the script window (GScriptConsole).
	/// </summary>
	public class DebugManager
	{
		private static DebugManager singleton;
		private Hashtable commands;
		private Form console;
		private TextBox output;
		private TextBox input;
		private GScriptConsole scriptWindow;

		public static DebugManager Singleton
		{
			get
			{
				if (singleton == null)
					singleton = new DebugManager();
				return singleton;
			}
		}

		private DebugManager()
		{
			// Command names are matched without regard to case, so "HELP" and "help" find the same
			// command.
			commands = new Hashtable(StringComparer.OrdinalIgnoreCase);
			foreach (Type t in Assembly.GetExecutingAssembly().GetTypes())
			{
				// Only concrete classes with a public parameterless constructor are registered.
				// Any other implementation is skipped without notice.
				if (t.IsClass && !t.IsAbstract && typeof(IGrouperDebugCommand).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
				{
					IGrouperDebugCommand cmd = (IGrouperDebugCommand)Activator.CreateInstance(t);
					// When two commands share a name, ignoring case, the one reached later in the
					// type list replaces the earlier one.
					commands[cmd.CommandName] = cmd;
				}
			}
		}

		public void ShowConsole()
		{
			// A console the user closed is disposed, so a new one is built and the command list is
			// printed again.
			if (console == null || console.IsDisposed)
			{
				console = new Form();
				console.Text = "Grouper Debug Console";
				console.Size = new Size(500, 350);
				output = new TextBox();
				output.Multiline = true;
				output.ReadOnly = true;
				output.ScrollBars = ScrollBars.Vertical;
				output.Dock = DockStyle.Fill;
				input = new TextBox();
				input.Dock = DockStyle.Bottom;
				input.KeyDown += new KeyEventHandler(input_KeyDown);
				console.Controls.Add(output);
				console.Controls.Add(input);
				Write("Commands: " + String.Join(", ", new ArrayList(commands.Keys).ToArray(typeof(string)) as string[]));
			}
			console.Show();
			console.Activate();
		}

		public void ShowScriptWindow()
		{
			if (scriptWindow == null || scriptWindow.IsDisposed)
				scriptWindow = new GScriptConsole();
			scriptWindow.Show();
			scriptWindow.Activate();
		}

		/// <summary>
		/// Runs one typed line: the first word names the command, the rest are its arguments.
		/// </summary>
		public string Execute(string line)
		{
			// For example, "  join  12 x " gives the words join, 12 and x, so the command receives
			// the arguments {12, x}.
			string[] words = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return "";
			IGrouperDebugCommand cmd = (IGrouperDebugCommand)commands[words[0]];
			if (cmd == null)
				return "Unknown command: " + words[0];
			string[] args = new string[words.Length - 1];
			Array.Copy(words, 1, args, 0, args.Length);
			try
			{
				return cmd.Execute(args);
			}
			catch (Exception ex)
			{
				// Any exception from a command becomes a message followed by its usage, so the
				// console keeps running.
				return ex.Message + "\r\nUsage: " + cmd.Usage;
			}
		}

		private void input_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Enter)
				return;
			// Suppressing the key press keeps the Enter out of the single-line box and stops it
			// beeping.
			e.SuppressKeyPress = true;
			string line = input.Text;
			input.Text = "";
			Write("> " + line);
			Write(Execute(line));
		}

		private void Write(string text)
		{
			output.AppendText(text + "\r\n");
		}
	}
}
