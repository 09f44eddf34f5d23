/*
 * Runs a copy of UpdaterApp.exe under mono in a temporary folder and checks the files it leaves
 * behind. A tiny grouper.exe compiled at setup writes the arguments it got, joined by "|", to
 * restarted.txt in its own folder. Restarted uses that file to tell whether, and with what
 * arguments, the updater started it again. Each test puts the new files in a subfolder named by
 * the version number it passes with -v.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using Microsoft.CSharp;
using Xunit;

namespace Grouper.Tests.Updater
{
	// Runs UpdaterApp.exe from its Main, as the program starts it, in a folder made for the test.
	public class UpdaterAppTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "updater-" + Guid.NewGuid().ToString("N"));

		public UpdaterAppTests()
		{
			Directory.CreateDirectory(_dir);
			// The tests' results show that the updater works on the folder it runs from, so it is
			// copied into _dir.
			File.Copy(typeof(UpdaterApp.UpdaterApp).Assembly.Location, Path.Combine(_dir, "UpdaterApp.exe"));
			// grouper.exe writes the arguments it was started with, so the test sees the restart.
			CompilerParameters options = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(_dir, "grouper.exe") };
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(options,
				"class P { static void Main(string[] a) { System.IO.File.WriteAllText(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, \"restarted.txt\"), string.Join(\"|\", a)); } }");
			// A compile error would leave no grouper.exe for the updater to restart.
			Assert.Empty(results.Errors);
		}

		public void Dispose()
		{
			try { Directory.Delete(_dir, true); } catch { }
		}

		Process Run(string args)
		{
			// The working directory is the temp root rather than _dir, so paths resolved against
			// the current directory cannot reach the test's files.
			ProcessStartInfo info = new ProcessStartInfo("mono", Path.Combine(_dir, "UpdaterApp.exe") + " " + args) { UseShellExecute = false, WorkingDirectory = Path.GetTempPath() };
			return Process.Start(info);
		}

		string Restarted()
		{
			string file = Path.Combine(_dir, "restarted.txt");
			// Polls up to 100 times at 100 ms, about ten seconds, and gives null if the file never
			// appears.
			for (int i = 0; i < 100 && !File.Exists(file); i++)
				System.Threading.Thread.Sleep(100);
			return File.Exists(file) ? File.ReadAllText(file) : null;
		}

		[Fact]
		public void UpdateReplacesFilesRemovesFoldersAndRestartsWithArguments()
		{
			File.WriteAllText(Path.Combine(_dir, "a.dll"), "old a");
			File.WriteAllText(Path.Combine(_dir, "keep.txt"), "kept");
			Directory.CreateDirectory(Path.Combine(_dir, "7"));
			File.WriteAllText(Path.Combine(_dir, "7", "a.dll"), "new a");
			File.WriteAllText(Path.Combine(_dir, "7", "b.dll"), "new b");
			// -p gets the id of a process that has already exited.
			Process exited = Process.Start(new ProcessStartInfo("true") { UseShellExecute = false });
			int pid = exited.Id;
			exited.WaitForExit();

			// The files in folder 7 replace or join those in _dir. The words after -a come back
			// from grouper.exe as "-min|-x".
			Process updater = Run("-v 7 -p " + pid + " -a -min -x");
			Assert.True(updater.WaitForExit(30000));

			Assert.Equal(0, updater.ExitCode);
			Assert.Equal("new a", File.ReadAllText(Path.Combine(_dir, "a.dll")));
			Assert.Equal("new b", File.ReadAllText(Path.Combine(_dir, "b.dll")));
			Assert.Equal("kept", File.ReadAllText(Path.Combine(_dir, "keep.txt")));
			// On success the version folder and any backup folder are gone.
			Assert.False(Directory.Exists(Path.Combine(_dir, "7")));
			Assert.False(Directory.Exists(Path.Combine(_dir, "backup")));
			Assert.Equal("-min|-x", Restarted());
		}

		[Fact]
		public void FailedMoveRestoresTheBackedUpFiles()
		{
			File.WriteAllText(Path.Combine(_dir, "a.dll"), "old a");
			Directory.CreateDirectory(Path.Combine(_dir, "3"));
			File.WriteAllText(Path.Combine(_dir, "3", "a.dll"), "new a");
			// A folder where a file of the update should go makes the move of that file fail.
			File.WriteAllText(Path.Combine(_dir, "3", "y.dll"), "new y");
			// A directory named y.dll stands where the new y.dll must be moved.
			Directory.CreateDirectory(Path.Combine(_dir, "y.dll"));

			Process updater = Run("-v 3");
			Assert.True(updater.WaitForExit(30000));

			Assert.Equal("old a", File.ReadAllText(Path.Combine(_dir, "a.dll")));
			Assert.False(Directory.Exists(Path.Combine(_dir, "backup")));
			// An empty string, not null, means grouper.exe was restarted, with no arguments.
			Assert.Equal("", Restarted());
		}

		[Fact]
		public void MissingVersionTakesTheErrorPathAndLeavesTheFiles()
		{
			File.WriteAllText(Path.Combine(_dir, "a.dll"), "old a");
			Directory.CreateDirectory(Path.Combine(_dir, "5"));
			File.WriteAllText(Path.Combine(_dir, "5", "a.dll"), "new a");

			Process updater = Run("-p 1 -a go");
			// The error box waits for the user; the files must not have moved meanwhile.
			bool exited = updater.WaitForExit(5000);
			// The process may still be showing the error box, so it is killed if it has not exited
			// after five seconds.
			if (!exited)
				updater.Kill();

			Assert.Equal("old a", File.ReadAllText(Path.Combine(_dir, "a.dll")));
			Assert.True(File.Exists(Path.Combine(_dir, "5", "a.dll")));
			Assert.False(Directory.Exists(Path.Combine(_dir, "backup")));
		}
	}
}
