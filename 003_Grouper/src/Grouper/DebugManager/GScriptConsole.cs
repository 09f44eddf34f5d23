/*
 * A debug dialog that lists C# scripts from a fixed network share, loads the chosen one into an
 * editor, and compiles it in memory against the framework, this assembly and the DLLs beside it.
 * After a compile with no errors or warnings, it runs every public parameterless Execute method it
 * finds, while a label follows the caret's line and column.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Grouper.CustomControls;
using Microsoft.CSharp;

namespace Grouper.DebugManager
{
	public class GScriptConsole : Grouper.CustomControls.GDialog
	{
		private System.Windows.Forms.RichTextBox source;
		private Grouper.CustomControls.BitmapButton executeButton;
		private System.Windows.Forms.RichTextBox errors;
		private System.Windows.Forms.Label posLabel;
		private Grouper.CustomControls.GCombo scriptList;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GScriptConsole()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}


		protected override void OnLoad(EventArgs e)
		{
			try {
				// Any failure, such as an unreachable share, is swallowed and leaves the list
				// empty; each item shows the file name and carries the full path as its tag, which
				// OnScriptSelectionChanged reads.
				string[] filenames = Directory.GetFiles( @"\\fileserver.example\Shared\QA Scripts", "*.cs" );
				foreach ( string name in filenames ) {
					scriptList.AddItem( new GItem( Path.GetFileName( name ), name ) );
				}
				if ( scriptList.Items.Count > 0 ) {
					scriptList.SelectedIndex = 0;
				}
			} catch {}

			base.OnLoad( e );
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.source = new System.Windows.Forms.RichTextBox();
			this.errors = new System.Windows.Forms.RichTextBox();
			this.executeButton = new Grouper.CustomControls.BitmapButton();
			this.posLabel = new System.Windows.Forms.Label();
			this.scriptList = new Grouper.CustomControls.GCombo();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// source
			// 
			this.source.AcceptsTab = true;
			this.source.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
				| System.Windows.Forms.AnchorStyles.Left )
				| System.Windows.Forms.AnchorStyles.Right ) );
			this.source.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.source.Location = new System.Drawing.Point( 8, 30 );
			this.source.Name = "source";
			this.source.Size = new System.Drawing.Size( 512, 256 );
			this.source.TabIndex = 0;
			this.source.Text = "";
			this.source.SelectionChanged += new System.EventHandler( this.OnSourceSelectionChanged );
			// 
			// errors
			// 
			this.errors.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left )
				| System.Windows.Forms.AnchorStyles.Right ) );
			this.errors.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.errors.Location = new System.Drawing.Point( 8, 312 );
			this.errors.Name = "errors";
			this.errors.Size = new System.Drawing.Size( 512, 128 );
			this.errors.TabIndex = 1;
			this.errors.Text = "";
			// 
			// executeButton
			// 
			this.executeButton.Anchor = ( (System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) );
			this.executeButton.BackColor = System.Drawing.Color.Transparent;
			this.executeButton.CapInset = 2;
			this.executeButton.ForceDown = false;
			this.executeButton.Location = new System.Drawing.Point( 9, 448 );
			this.executeButton.Name = "executeButton";
			this.executeButton.Size = new System.Drawing.Size( 122, 20 );
			this.executeButton.TabIndex = 2;
			this.executeButton.Text = "Compile and Run";
			this.executeButton.TextColorDisabled = System.Drawing.Color.FromArgb( ( (System.Byte)( 105 ) ), ( (System.Byte)( 105 ) ), ( (System.Byte)( 105 ) ) );
			this.executeButton.Click += new System.EventHandler( this.executeButton_Click );
			// 
			// posLabel
			// 
			this.posLabel.Anchor = ( (System.Windows.Forms.AnchorStyles)( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) );
			this.posLabel.Location = new System.Drawing.Point( 7, 292 );
			this.posLabel.Name = "posLabel";
			this.posLabel.Size = new System.Drawing.Size( 235, 17 );
			this.posLabel.TabIndex = 3;
			// 
			// scriptList
			// 
			this.scriptList.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
				| System.Windows.Forms.AnchorStyles.Right ) );
			this.scriptList.BackColor = System.Drawing.Color.FromArgb( ( (System.Byte)( 247 ) ), ( (System.Byte)( 247 ) ), ( (System.Byte)( 247 ) ) );
			this.scriptList.Location = new System.Drawing.Point( 78, 5 );
			this.scriptList.Mode = Grouper.CustomControls.GCombo.Modes.DropDownEdit;
			this.scriptList.Name = "scriptList";
			this.scriptList.SelectedIndex = -1;
			this.scriptList.Size = new System.Drawing.Size( 442, 19 );
			this.scriptList.TabIndex = 4;
			this.scriptList.Text = "";
			this.scriptList.OnSelectionChanged += new Grouper.CustomControls.GCombo.OnSelectionChangedDelegate( this.OnScriptSelectionChanged );
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point( 14, 7 );
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size( 54, 17 );
			this.label1.TabIndex = 5;
			this.label1.Text = "Scripts";
			// 
			// GScriptConsole
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size( 7, 13 );
			this.BackColor = System.Drawing.Color.FromArgb( ( (System.Byte)( 255 ) ), ( (System.Byte)( 230 ) ), ( (System.Byte)( 230 ) ) );
			this.ClientSize = new System.Drawing.Size( 528, 475 );
			this.Controls.Add( this.label1 );
			this.Controls.Add( this.scriptList );
			this.Controls.Add( this.posLabel );
			this.Controls.Add( this.executeButton );
			this.Controls.Add( this.errors );
			this.Controls.Add( this.source );
			this.Font = new System.Drawing.Font( "Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (System.Byte)( 0 ) ) );
			this.Location = new System.Drawing.Point( 0, 0 );
			this.Name = "GScriptConsole";
			this.Text = "GScriptConsole";
			this.ResumeLayout( false );

		}
		#endregion

		private void executeButton_Click( object sender, System.EventArgs e ) {
			errors.Clear();

			CSharpCodeProvider provider = new CSharpCodeProvider();
			ICodeCompiler compiler = provider.CreateCompiler();

			CompilerParameters parameters = new CompilerParameters();
			// Built as a library in memory, so no entry point is needed and no file is written
			// beside the program.
			parameters.CompilerOptions = "/t:library";
			parameters.GenerateInMemory = true;
			foreach ( string assembly in new string[]{"system.dll", "system.data.dll", "system.drawing.dll", "system.windows.forms.dll", "system.xml.dll"} ) {
				parameters.ReferencedAssemblies.Add( assembly );
			}
			Assembly assemblyThis = Assembly.GetExecutingAssembly();
			parameters.ReferencedAssemblies.Add( assemblyThis.Location );
			string path = Path.GetDirectoryName( assemblyThis.Location );
			// These names are skipped while every other DLL in the program's folder is referenced;
			// matching is by case-insensitive suffix of the full path.
			string[] knownRefs = {"groupersetup.dll", "native.dll", "gvquicktime.dll", "gvtranscoder.dll"};
			foreach ( string assembly in Directory.GetFiles( path, "*.dll" ) ) {
				bool add = true;

				foreach ( string knownRef in knownRefs ) {
					if ( assembly.ToLower().EndsWith( knownRef.ToLower() ) ) {
						add = false;
						break;
					}
				}

				if ( add ) {
					parameters.ReferencedAssemblies.Add( assembly );
				}
			}

			CompilerResults results = compiler.CompileAssemblyFromSource( parameters, this.source.Text );
			if ( results.Errors != null ) {
				foreach ( CompilerError error in results.Errors ) {
					// Each line gives kind, error number, text and source line, for example "Error
					// CS1002:; expected (4)".
					this.errors.AppendText( string.Format( "{0} {1}:{2} ({3})\n", error.IsWarning ? "Warning" : "Error", error.ErrorNumber, error.ErrorText, error.Line ) );
				}
				this.errors.AppendText( string.Format( "{0} Errors and Warnings.", results.Errors.Count ) );
			}
			// Warnings count too, so a script that compiles with only warnings is not run.
			if ( results.Errors.Count == 0 ) {
				Assembly assembly = results.CompiledAssembly;
				foreach ( Type type in assembly.GetExportedTypes() ) {
					foreach ( MethodInfo mi in type.GetMethods() ) {
						// Each match gets a fresh instance of its type, created by CreateInstance
						// with a case-sensitive type lookup, so a type with two such overloads is
						// not possible but each type's method runs once per compile.
						if ( mi.Name == "Execute" && mi.IsPublic && mi.GetParameters().Length == 0 ) {
							object instance = assembly.CreateInstance( type.FullName, false );
							mi.Invoke( instance, new object[]{} );								
						}
					}
				}
			}
		}

		private void OnSourceSelectionChanged( object sender, System.EventArgs e ) {
			// Both values are zero-based; the column is the caret index minus the index of the
			// first character on its displayed line, found by moving the caret's point to x = 0,
			// so caret 25 on a line starting at 20 shows Column:5.
			int caretIndex = source.SelectionStart;
			int iRow = source.GetLineFromCharIndex( caretIndex );
			Point caretPoint = source.GetPositionFromCharIndex( caretIndex );
			caretPoint.X = 0;
			int iCol = caretIndex - source.GetCharIndexFromPosition( caretPoint );

			posLabel.Text = string.Format( "Line:{0} Column:{1}", iRow, iCol );
		}

		private void OnScriptSelectionChanged( GItem item ) {
			try {
				// Tag holds the full path set in OnLoad; read errors are ignored and leave the
				// editor text unchanged.
				using ( StreamReader stream = new StreamReader( item.Tag as string ) ) {
					source.Text = stream.ReadToEnd();
				}
			} catch {}
		}
	}
}
