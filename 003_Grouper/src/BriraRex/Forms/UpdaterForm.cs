/*
 * Downloads and stages an application update inside a dialog. On load it starts a background
 * thread that reads a patched manifest. For each listed file, that thread either reuses a matching
 * local copy or downloads a compressed copy, checks its MD5 hash and length, and expands it into a
 * folder named after the build number. Message and progress updates from the thread are marshalled
 * to the UI thread through Invoke. After all files are in place, it saves the manifest there,
 * terminates other running copies of this executable, starts the separate updater executable and
 * exits. The shared _thread field also serves as a cancel flag: the worker checks it between
 * steps, and Error stays silent once it is null.
 */
namespace BriraRex.Forms
{
	using System;
	using System.Net;
	using System.Diagnostics;
	using System.Runtime.InteropServices;
	using System.IO;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Drawing;
	using System.Text;
	using Grouper.Network;
	using Grouper.CustomControls;
	using BriraRex;
	using BriraRex.Forms;
	using BriraRex.Core;
	using System.Threading;
	using System.Xml;
	using System.Security.Cryptography;

	public class UpdaterForm : Grouper.CustomControls.GButtonDialog
	{
		/// <summary>
		/// When true, cancelling exits the whole application instead of only closing this dialog;
		/// see CancelUpdate.
		/// </summary>
		private bool	_fExitOnCancel;

		private System.Windows.Forms.Label lblMsg;
		private BriraRex.Controls.UI2.GProgress progressBar1;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private Grouper.CustomControls.GrouperBox box1;
		/// <summary>
		/// Worker running UpdateThread. It is set to null by AbortUpdate to ask the worker to stop,
		/// or by the worker's own finally block when it ends, so null means no update is running.
		/// </summary>
		private Thread _thread;
		/// <summary>
		/// Used by CountAndKillOtherInstances to read the main module path of another process.
		/// </summary>
		[DllImport("psapi.dll")]
		public static extern int GetModuleFileNameEx(IntPtr hProcess, IntPtr hModule, System.Text.StringBuilder lpName, int nSize);

		[DllImport("psapi.dll")]
		public static extern bool EnumProcesses([Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)] int[] rgIDs, [In] int cb, out int cbReturned);

		[DllImport("kernel32.dll")]
		public static extern IntPtr OpenProcess(int dwDesiredAccess, bool bInheritHandle, int dwProcessId);

		[DllImport("kernel32.dll")]
		public static extern bool CloseHandle(IntPtr h);

		[DllImport("kernel32.dll")]
		public static extern bool TerminateProcess(
		  IntPtr hProcess,
		  uint uExitCode
		);

		public UpdaterForm(bool fExitOnCancel) : this()
		{
			_fExitOnCancel = fExitOnCancel;
		}

		/// <summary>
		/// Win32 process access rights. CountAndKillOtherInstances combines VM_READ, TERMINATE and
		/// QUERY_INFORMATION so one handle can both read a process's module name and end the
		/// process.
		/// </summary>
		private enum PROCESS_ACCESS
		{
			TERMINATE			= 0x00000001,
			CREATE_THREAD		= 0x00000002,
			SET_SESSIONID		= 0x00000004,
			VM_OPERATION		= 0x00000008,
			VM_READ				= 0x00000010,
			VM_WRITE			= 0x00000020,
			DUP_HANDLE			= 0x00000040,
			CREATE_PROCESS		= 0x00000080,
			SET_QUOTA			= 0x00000100,
			SET_INFORMATION		= 0x00000200,
			QUERY_INFORMATION	= 0x00000400,
			SUSPEND_RESUME		= 0x00000800,
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public UpdaterForm()
		{
			//
			// Required for Windows Form Designer support
			//
			App.FixFPU();
			InitializeComponent();

			if (DesignMode)
			{
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblMsg = new System.Windows.Forms.Label();
			this.progressBar1 = new BriraRex.Controls.UI2.GProgress();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.box1 = new Grouper.CustomControls.GrouperBox();
			this.box1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblMsg
			// 
			this.lblMsg.BackColor = System.Drawing.Color.Transparent;
			this.lblMsg.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblMsg.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.lblMsg.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(28)), ((System.Byte)(49)), ((System.Byte)(92)));
			this.lblMsg.Location = new System.Drawing.Point(12, 22);
			this.lblMsg.Name = "lblMsg";
			this.lblMsg.Size = new System.Drawing.Size(357, 79);
			this.lblMsg.TabIndex = 7;
			// 
			// progressBar1
			// 
			this.progressBar1.Animate = true;
			this.progressBar1.BackColor = System.Drawing.Color.Transparent;
			this.progressBar1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.progressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.progressBar1.Location = new System.Drawing.Point(12, 101);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(357, 21);
			this.progressBar1.TabIndex = 8;
			this.progressBar1.TabStop = false;
			this.progressBar1.Text = "";
			this.progressBar1.Value = 0;
			// 
			// linkLabel1
			// 
			this.linkLabel1.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.linkLabel1.BackColor = System.Drawing.Color.Transparent;
			this.linkLabel1.Cursor = System.Windows.Forms.Cursors.Hand;
			this.linkLabel1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.linkLabel1.Location = new System.Drawing.Point(16, 164);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(204, 16);
			this.linkLabel1.TabIndex = 258;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "Click here for more information...";
			this.linkLabel1.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// box1
			// 
			this.box1.BackColor = System.Drawing.Color.Transparent;
			this.box1.Controls.Add(this.lblMsg);
			this.box1.Controls.Add(this.progressBar1);
			this.box1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.box1.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.box1.Location = new System.Drawing.Point(12, 12);
			this.box1.Name = "box1";
			this.box1.Size = new System.Drawing.Size(381, 134);
			this.box1.TabIndex = 1005;
			this.box1.Text = "Updating Grouper";
			// 
			// UpdaterForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(405, 194);
			this.Controls.Add(this.linkLabel1);
			this.Controls.Add(this.box1);
			this.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.Name = "UpdaterForm";
			this.Resizable = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Grouper Updater";
			this.Controls.SetChildIndex(this.box1, 0);
			this.Controls.SetChildIndex(this.linkLabel1, 0);
			this.box1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// The update begins as soon as the dialog loads; the designer skips it.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			if (DesignMode)
				return;

			StartUpdate();
		}

		/// <summary>
		/// Callable from the worker thread: off the UI thread it re-invokes itself synchronously,
		/// so the worker waits until the label has been repainted.
		/// </summary>
		protected void SetMessageText(string s)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new SetMessageTextDelegate(SetMessageText), new object[]{s});
				return;
			}

			lblMsg.Text = s;
			lblMsg.Update();
		}

		protected delegate void SetMessageTextDelegate(string s);

		/// <summary>
		/// Same marshalling pattern as SetMessageText; values are byte counts measured against the
		/// maximum set by SetProgressMax.
		/// </summary>
		protected void SetProgress(int v)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new SetProgressDelegate(SetProgress), new object[]{v});
				return;
			}
			progressBar1.Value = v;
			this.Update();
		}

		protected delegate void SetProgressDelegate(int v);

		protected void SetProgressMax(int m)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new SetProgressMaxDelegate(SetProgressMax), new object[]{m});
				return;
			}
			progressBar1.Maximum = m;
			this.Update();
		}

		protected delegate void SetProgressMaxDelegate(int m);

		/// <summary>
		/// A background thread does not keep the process alive if the application exits during the
		/// update.
		/// </summary>
		public void StartUpdate()
		{
			_thread = new Thread(new ThreadStart(UpdateThread));
			_thread.IsBackground = true;
			_thread.Priority = ThreadPriority.BelowNormal;
			_thread.Name = "Updater";
			_thread.Start();
		}

		private void UpdateThread()
		{
			try
			{
				// The manifest root must carry a version and a total size; if either is missing,
				// the thread returns without showing any error.
				XmlDocument xdocNew = BriraRex.Core.UpdatesManager.GetPatchedManifest();

				int nBuildNumber = 0;
				if (!XmlUtils.Read((XmlElement) xdocNew.DocumentElement, "version", out nBuildNumber))
					return;

				// cbc is the total uncompressed byte count and becomes the progress bar maximum.
				int cbc = 0;
				if (!XmlUtils.Read((XmlElement) xdocNew.DocumentElement, "size", out cbc))
					return;

				SetMessageText("Updating to build " + nBuildNumber.ToString());

				// Remote folder for this build; each file is fetched from it under its name plus
				// ".lzx".
				string wwwURL = App.AppInstance.PublicSiteURL + "Updates_2.1.2/" + nBuildNumber.ToString() + "/";
				// Files are staged in a subfolder of the install directory named by build number,
				// so build 1234 goes to StartupPath\1234. The folder is reused on a later run,
				// which lets already valid files be skipped.
				string dir = Path.Combine(Application.StartupPath, nBuildNumber.ToString());
				try { if (!Directory.Exists(dir)) Directory.CreateDirectory(dir); } 
				catch
				{ 
					Error("Grouper was unable to create the download directory for this update.\n\n" +
						  "You must have write access to the Grouper Program Files directory " +
						  "or be running as an Administrator.\n\nPlease try to update later.");
					return;
				}

				SetProgressMax(cbc);
				SetProgress(0);

				// loop through each file and update it
				int cbTotal = 0;
				foreach (XmlElement eleFile in xdocNew.DocumentElement.SelectNodes("file"))
				{
					// Stops quietly if AbortUpdate has cleared _thread.
					if (_thread == null)
					{
						return;
					}

					string strFile = eleFile.GetAttribute("name");				
					string strHash = eleFile.GetAttribute("hash");				
					string strHashLZX = eleFile.GetAttribute("hash-lzx");
					// cb is the expected uncompressed length and cbc1 the compressed length. Each
					// stays 0 if its attribute is absent, and 0 makes FileMatches skip the length
					// check.
					long cb = 0, cbc1 = 0;
					XmlUtils.Read((XmlElement) eleFile, "cb", out cb);
					XmlUtils.Read((XmlElement) eleFile, "cbc", out cbc1);
					SetProgress(cbTotal);

					// Get local file info
					string strOldFile = Path.Combine(Application.StartupPath, strFile);
					string strNewFile;

					// The updater executable is written directly over the installed copy; every
					// other file is staged in the build folder.
					if (string.Compare(strFile, "UpdaterApp.exe", true)==0)
					{
						strNewFile = strOldFile;
					}
					else
					{

						strNewFile = Path.Combine(dir, strFile);
					}

					// Get remote file info
					string strFileLZX = strFile + ".lzx";
					string strNewFileLZX = Path.Combine(dir, strFileLZX);

					// Rejects manifest names that resolve outside the install or staging folder.
					// For example, "..\x.dll" resolves to the parent of StartupPath and fails the
					// prefix test in IsUnderDirectory.
					if (!IsUnderDirectory(Application.StartupPath, strOldFile) ||
						!IsUnderDirectory(Application.StartupPath, strNewFile) ||
						!IsUnderDirectory(dir, strNewFileLZX))
					{
						Error("The update contains an invalid file name '" + strFile + "' and Grouper has halted the update process.\n\nPlease try to update grouper again later.");
						return;
					}

					// see if the new file was already copied
					if (strNewFile != strOldFile && FileMatches(strOldFile, strHash, cb))
					{
						if (File.Exists(strNewFile))
							File.Delete(strNewFile);

						SetMessageText("Skipping file " + strFile + " ...");
						cbTotal += (int) GetFileLength(strOldFile);
						continue;
					}
					
					// see if the file matches
					if (FileMatches(strNewFile, strHash, cb))
					{
						SetMessageText("Skipping file " + strFile + " ...");
					}
					else
					{

						// download the file
						if (!FileMatches(strNewFileLZX, strHashLZX, cbc1))
						{
							SetMessageText("Downloading file " + strFile + " ...");

							// Get the stream on the file to update
							try
							{
								// FileMode.Create truncates any partial earlier download before
								// writing.
								using (Stream writer = new FileStream(strNewFileLZX, FileMode.Create, FileAccess.Write, FileShare.Read))
								{

									// Create a request for all the data
									WebRequest req = WebRequest.Create(wwwURL + strFile + ".lzx");
									WebResponse ws = req.GetResponse();

									// Loop reading bytes from the response and writing them to the file.
									using (Stream s = ws.GetResponseStream())
									{
										if (_thread == null)
										{
											return;
										}

										int cbLengthDone = 0;
										byte[] b = new byte[10*1024];
										int n;
										while ((n = s.Read(b, 0, b.Length)) > 0)
										{
											if (_thread == null)
											{
												return;
											}
											writer.Write(b, 0, n);
											cbLengthDone += n;

											// Scales compressed bytes received to uncompressed
											// bytes. With cb 2000, cbc1 1000 and 500 bytes read,
											// progress is cbTotal + 1000, capped at cbc. The guard
											// avoids dividing by zero when the lengths are
											// unknown.
											if (cb > 0 && cbc1 > 0)
											{
												SetProgress(Math.Min(cbc, cbTotal + (int) (cbLengthDone * cb/cbc1)));
											}
										}
									}
								}
							
							}
							catch (Exception)
							{
								Error("Grouper failed to download the file '" + strFile + "' from the update site and has halted the update process.\n\nPlease try to update grouper again later.");
								return;
							}

							// Checks the whole download against the compressed hash before
							// expanding it.
							if (!FileMatches(strNewFileLZX, strHashLZX, cbc1))
							{
								Error("The file '" + strFile + "' was incorrectly downloaded from the update site and Grouper has halted the update process.\n\nPlease try to update grouper again later.");
								return;
							}
						}

						// uncompress
						SetMessageText("Uncompressing file " + strFile + " ...");
						try
						{
							// Uncompress deletes any old destination first. The compressed file is
							// removed only after expand returns. The hash check that follows is
							// what detects a failed expansion, since the process exit code is not
							// read.
							Uncompress(strNewFileLZX, strNewFile);
							File.Delete(strNewFileLZX);

							// check to make sure the file matches
							if (!FileMatches(strNewFile, strHash, cb))
							{
								Error("The file '" + strFile + "' was incorrectly downloaded from the update site and Grouper has halted the update process.\n\nPlease try to update grouper again later.");
								return;
							}
						}
						catch
						{
							Error("Grouper was unable to uncompress the downloaded file '" + strFile + "'. Please try to update grouper again later.");
							return;
						}
					}

					// Adds the size actually written to disk, so skipped and downloaded files both
					// advance the running total.
					int cbLength = (int) GetFileLength(strNewFile);
					cbTotal += cbLength;
				}

				// The manifest is saved next to the staged files once every file has been
				// verified.
				xdocNew.Save(Path.Combine(dir, "manifest.xml"));
				SetProgress(cbc);
				SetMessageText("Completing update...");
				if (_thread == null)
				{
					return;
				}

				// kill any instances of Grouper
				int cInstances;
				// The count includes this process and any copy terminated during the same pass.
				// With one other copy running, the first pass returns 2 after terminating it, and
				// the next pass returns 1 and ends the loop. A result of 0, when enumeration
				// fails, also ends the loop.
				while ((cInstances = CountAndKillOtherInstances()) > 1)
				{
					string strCaption = "There are other copies of Grouper running.\n\n" +
											"Please close all instances of Grouper including " +
											"those running from other user accounts.";

					// Retry counts and terminates again; Cancel ends the update with an error
					// message.
					DialogResult r = EWM.MessageBox(strCaption, "Update Blocked", MessageBoxButtons.RetryCancel, MessageBoxIcon.Question);
					if (r == DialogResult.Cancel)
					{
						Error("Update canceled because other instances of grouper are running.\n\nPlease close them and try again.");
						return;
					}
				}

				if (_thread == null)
				{
					return;
				}

				// Start updater app
				StringBuilder strArgs = new StringBuilder();
				// Example: build 1234, process id 5678, launched with "-s file" gives "-v 1234 -p
				// 5678 -a -as file". The trailing space is trimmed before launch.
				strArgs.Append("-v ");
				strArgs.Append(nBuildNumber.ToString());
				strArgs.Append(" -p ");
				strArgs.Append(Process.GetCurrentProcess().Id.ToString());
				string[] sa = Environment.GetCommandLineArgs();
				if (sa.Length > 1)
				{
					strArgs.Append(" -a ");
					for (int i=1; i<sa.Length; i++)
					{
						// file switch is hard coded to '-s'
						// so if the command line file switch is '-s'. we must change it
						if (sa[i] == "-s")
						{
							sa[i] = "-as";
						}
						
						strArgs.Append(sa[i]);
						strArgs.Append(" ");
					}
				}
				Process.Start(Path.Combine(Application.StartupPath, "UpdaterApp.exe"), strArgs.ToString().TrimEnd());
				try
				{
					// If Application.Exit throws, the menu hook is removed and the process exits
					// with code 2.
					Application.Exit();
				}
				catch
				{
					Grouper.CustomControls.DForm.UnHookMenuCreation();
					Environment.Exit(2);
				}
			}
			catch (Exception err)
			{
				// Error runs before the finally block, while _thread is still set, so this message
				// is shown. The finally block then clears _thread, so closing the dialog
				// afterwards skips the cancel prompt.
				Error("An unknown error has occurred during the update process.\n\n" +
					  "Please try to update again later.\n\n" +
					   err.Message);
			}
			finally
			{
				_thread = null;
			}
		}

		/// <summary>
		/// Enumerates up to 4096 process ids and opens each one. It compares the main module path,
		/// lower-cased, with this program's first command-line argument. It counts every match,
		/// this process included, and terminates every match other than the current process. All
		/// failures are swallowed, and the result is 0 when enumeration fails.
		/// </summary>
		private int CountAndKillOtherInstances()
		{
			int cIstances = 0;
			try
			{
				string strModuleFilename = string.Empty;
				strModuleFilename = System.Environment.GetCommandLineArgs()[0].ToLower();

				int[] rgIDs = new int[4096];
				int iRootId = 0;
				bool f = false;
				try
				{
					f = EnumProcesses(rgIDs, rgIDs.Length * sizeof(int), out iRootId);
				}
				catch{}
				if (f)
				{
					// EnumProcesses reports bytes written, so dividing by sizeof(int) gives the
					// number of ids.
					int cProcesses = iRootId / sizeof(int);
					for (int i=0; i < cProcesses; i++)
					{
						int processID = rgIDs[i];
						if (processID != 0)
						{
							IntPtr handleProcess = IntPtr.Zero;
							try
							{
								handleProcess = OpenProcess	(	(int) (	PROCESS_ACCESS.VM_READ | 
																			PROCESS_ACCESS.TERMINATE | 
																			PROCESS_ACCESS.QUERY_INFORMATION),
																false, 
																processID);
							}
							catch {}
							if (handleProcess != IntPtr.Zero)
							{
								try // finally
								{
									// Try to determine if this process is us.

									System.Text.StringBuilder filename = new System.Text.StringBuilder(4096);
									int r2 = 0;
									try
									{
										r2 = GetModuleFileNameEx(handleProcess, IntPtr.Zero, filename, filename.Capacity);
									}
									catch {}
									// A zero return means the module name could not be read, and
									// the process is ignored.
									if (r2 != 0 && strModuleFilename == filename.ToString().ToLower())
									{
										cIstances++;
										if (System.Diagnostics.Process.GetCurrentProcess().Id != processID)
										{
											try
											{
												TerminateProcess(handleProcess, 0);
											}
											catch {}
										}
									}
								}
								finally
								{
									// The handle is closed whether or not the process matched or
									// was terminated.
									try{CloseHandle(handleProcess);}catch{}
								}
							}
						}
					}
				}
			}
			catch {}
			return cIstances;
		}

		protected delegate void ErrorDelegate(string strError);

		/// <summary>
		/// Does nothing once the update has been cancelled. Otherwise it shows the message in red
		/// and enables a Close button on the right so the user can leave.
		/// </summary>
		protected void Error(string strError)
		{
			if (_thread == null)
			{
				return;
			}

			if (this.InvokeRequired)
			{
				this.Invoke(new ErrorDelegate(Error), new object[]{strError});
				return;
			}

			SetMessageText(strError);
			lblMsg.ForeColor = Color.Red;

			EnableButton(GButtonDialog.Buttons.Right, "&Close");

		}


		/// <summary>
		/// Returns the Base64 MD5 of the file contents, or null when the file does not exist.
		/// ReadWrite sharing lets it read files that other handles hold open, and read errors
		/// propagate to the caller.
		/// </summary>
		public static string GetFileHash(string strFileName)
		{
			// See if the file exists
			if (!File.Exists(strFileName))
				return null;

			// Get the file hash
			try
			{
				using (Stream f = new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					using (HashAlgorithm md5 = new MD5CryptoServiceProvider())
					{
						return Convert.ToBase64String(md5.ComputeHash(f));
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		private static bool IsUnderDirectory(string strBaseDir, string strPath)
		{
			// The trailing separator keeps a sibling such as C:\App2 from passing as inside
			// C:\App; the comparison ignores case.
			string strRoot = Path.GetFullPath(strBaseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return Path.GetFullPath(strPath).StartsWith(strRoot, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Returns 0 for a missing file, so a missing file adds nothing to the progress total.
		/// </summary>
		public static long GetFileLength(string strFileName)
		{
			// See if the file exists
			if (!File.Exists(strFileName))
				return 0;
			return new FileInfo(strFileName).Length;
		}

		/// <summary>
		/// The length check is skipped when cbLength is 0. A missing file hashes to null, which
		/// differs from any non-null expected hash.
		/// </summary>
		public static bool FileMatches(	string strFileName,
										string strHash,
										long cbLength)
		{
			// See if the length matches
			if (cbLength != 0 && GetFileLength(strFileName) != cbLength)
				return false;

			// See if the hash matches
			if (GetFileHash(strFileName) != strHash)
				return false;

			return true;
		}

		/// <summary>
		/// Declarations for the LZ decompression functions, together with their OFSTRUCT and
		/// open-flag types.
		/// </summary>
		private class Win32
		{
			[DllImport("lz32.dll")]
			public static extern int LZInit(IntPtr hfSrc);
			[DllImport("lz32.dll", CharSet=CharSet.Unicode)]
			public static extern IntPtr LZOpenFileW(string lpszFile, ref OFSTRUCT lpOf, OF style);
			[DllImport("lz32.dll")]
			public static extern int LZCopy(IntPtr hfSource, IntPtr hfDest);
			[DllImport("lz32.dll")]
			public static extern void LZClose(IntPtr hf);

			[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
			public struct OFSTRUCT
			{
				byte cBytes;
				byte fFixedDisk;
				ushort nErrCode;
				ushort Reserved1;
				ushort Reserved2;
				[MarshalAs(UnmanagedType.ByValTStr, SizeConst=260)]
				string szPathName;
			}
    
			[Flags]
			public enum OF
			{
				READ          = 0x00000000,
				WRITE         = 0x00000001,
				READWRITE     = 0x00000002,
				SHARE_COMPAT  = 0x00000000,
				SHARE_EXCLUSIVE = 0x00000010,
				SHARE_DENY_WRITE = 0x00000020,
				SHARE_DENY_READ = 0x00000030,
				SHARE_DENY_NONE = 0x00000040,
				PARSE          = 0x00000100,
				DELETE          = 0x00000200,
				VERIFY          = 0x00000400,
				CANCEL          = 0x00000800,
				CREATE          = 0x00001000,
				PROMPT          = 0x00002000,
				EXIST           = 0x00004000,
				REOPEN          = 0x00008000
			}
		}

		/// <summary>
		/// While the worker runs, it is suspended so that no progress happens while the user is
		/// asked. Yes aborts the worker and lets the close go ahead; No resumes the worker and
		/// cancels the close.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing (e);
			if (e.Cancel)
				return;

			if (_thread != null)
			{
				_thread.Suspend();

				// confirm with the user
				DialogResult r = EWM.MessageBox(	"An update operation is currently in progress.\n\n" +
													"Are you sure you want to cancel the update process?", 
													"Confirm Canceling Update", 
													MessageBoxButtons.YesNo, 
													MessageBoxIcon.Error);

				if (r == DialogResult.Yes)
					AbortUpdate();
				else
				{
					_thread.Resume();
					e.Cancel = true;
					return;
				}
			}

			CancelUpdate();
		}

		/// <summary>
		/// _thread is cleared first so the worker's checks and Error see the cancellation. The
		/// worker is then resumed and joined in 50 ms slices while pumping messages, so its pending
		/// Invoke calls to the UI thread can complete instead of blocking the join.
		/// </summary>
		private void AbortUpdate()
		{
			if (_thread == null)
				return;

			Thread t = _thread;
			_thread = null;
			try
			{
				t.Resume();
				while (!t.Join(50))
					Application.DoEvents();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Depending on _fExitOnCancel, either the whole application exits, using the same fallback
		/// as a finished update, or only the dialog closes.
		/// </summary>
		private void CancelUpdate()
		{
			if (_fExitOnCancel)
			{
				try
				{
					Application.Exit();
				}
				catch
				{
					Grouper.CustomControls.DForm.UnHookMenuCreation();
					Environment.Exit(2);
				}
			}
			else
			{
				Close();
			}
		}
		/// <summary>
		/// Runs the system expand.exe hidden, with the quoted source and destination paths, and
		/// blocks until it exits.
		/// </summary>
		private void Uncompress(string strSourceFile, string strDestFile)
		{
			if (File.Exists(strDestFile))
				File.Delete(strDestFile);

			// Spawn expand.exe to uncompress the files
			string strFile = Path.Combine(Environment.SystemDirectory, "expand.exe");
			ProcessStartInfo psi = new ProcessStartInfo(strFile, "\"" + strSourceFile + "\" \"" + strDestFile + "\"");
			psi.UseShellExecute = false;
			psi.WindowStyle = ProcessWindowStyle.Hidden;
			psi.CreateNoWindow = true;
			Process p = Process.Start(psi);

			// Wait for the process to exit
			p.WaitForExit();
		}

		/// <summary>
		/// The link opens the release notes through the application's command set.
		/// </summary>
		private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			App.AppInstance.Commands.BrowseReleaseNotes();
		}

	}
}
