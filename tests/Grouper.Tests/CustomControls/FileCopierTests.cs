/*
 * Checks the picture importer's copier against real files in a temp folder. Two card pictures go
 * to GFileCopier with the base name "Trip" and a target folder that already holds one of the names
 * the copier will choose. The test waits for the copier's final callback. It then checks which
 * names were copied, which name the overwrite question was asked about, and what each target file
 * holds.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using Grouper.CustomControls;
using Xunit;

namespace Grouper.Tests.CustomControls
{
	// The picture importer's copier, run on files made in a temp folder.
	public class FileCopierTests : IDisposable
	{
		/// <summary>
		/// A fresh GUID in the folder name keeps this instance's files apart from any other run's.
		/// </summary>
		readonly string _dir = Path.Combine(Path.GetTempPath(), "grouper-copier-" + Guid.NewGuid().ToString("N"));

		public FileCopierTests()
		{
			Directory.CreateDirectory(Path.Combine(_dir, "card"));
		}

		public void Dispose()
		{
			// A failed delete is swallowed, so cleanup never turns a passing test into a failure.
			try { Directory.Delete(_dir, true); } catch { }
		}

		[Fact]
		public void CopiesUnderTheBaseNameAndSkipsWhatTheUserWillNotOverwrite()
		{
			string a = Path.Combine(_dir, "card", "IMG_1.jpg");
			string b = Path.Combine(_dir, "card", "IMG_2.jpg");
			File.WriteAllText(a, "first");
			File.WriteAllText(b, "second");
			string target = Path.Combine(_dir, "out");
			Directory.CreateDirectory(target);
			// "Trip 002.jpg" already exists, so the second picture's name collides and the
			// overwrite callback is asked about it.
			File.WriteAllText(Path.Combine(target, "Trip 002.jpg"), "kept");

			ArrayList copied = new ArrayList();
			ArrayList asked = new ArrayList();
			ManualResetEvent stopped = new ManualResetEvent(false);
			// Four callbacks follow the items, target and base name: one taking a file and an
			// index (ignored here), one per copied file, the overwrite question (always answered
			// No) and a final one that releases the wait.
			new GFileCopier(new ArrayList(new object[] { new GShellItem(a), new GShellItem(b) }), target, "Trip",
				delegate(string file, int index) { },
				delegate(string file) { copied.Add(Path.GetFileName(file)); },
				delegate(string p) { asked.Add(Path.GetFileName(p)); return GFileCopier.OverWriteResult.No; },
				delegate { stopped.Set(); });

			// The wait is bounded at 10 s, so a copier that never finishes fails the test instead
			// of hanging it.
			Assert.True(stopped.WaitOne(10000));
			// Names number from 001 in item order. IMG_1 becomes "Trip 001.jpg"; IMG_2 would be
			// "Trip 002.jpg", so it is only asked about and not copied.
			Assert.Equal(new object[] { "Trip 001.jpg" }, copied.ToArray());
			Assert.Equal(new object[] { "Trip 002.jpg" }, asked.ToArray());
			Assert.Equal("first", File.ReadAllText(Path.Combine(target, "Trip 001.jpg")));
			Assert.Equal("kept", File.ReadAllText(Path.Combine(target, "Trip 002.jpg")));
		}
	}
}
