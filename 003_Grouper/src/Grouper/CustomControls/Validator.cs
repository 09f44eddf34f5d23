/*
 * Defines input validators that attach to WinForms controls and check their text before a form is
 * accepted. Setting Validatee stores the validator in the control's Tag. The static AllValid walks
 * a control tree breadth-first, runs each enabled validator it finds in a Tag, and returns the
 * first one that fails, optionally after showing a balloon with that validator's title and
 * message. Each Validate override signals failure by returning null and success by returning any
 * other object, such as the text, true or a boxed number. Most overrides trim the control's text
 * and write it back before checking, so validating also edits the input.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;



using Grouper.Network;
using BriraRex.Forms;

using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace Grouper.CustomControls
{
	/// <summary>
	/// Subclasses supply Validate, ErrorMessage and ErrorTitle; the base holds the target control
	/// and the Enabled and AcceptBlank switches that AllValid reads.
	/// </summary>
	public abstract class Validator : System.ComponentModel.Component
	{
		#region Members

		protected Control validatee;
		private bool _fEnabled = true;
		/// <summary>
		/// Defaults to true, so AllValid skips a control with empty text unless this is turned off.
		/// </summary>
		protected bool acceptBlank = true;

		#endregion

		#region Initialization
		public Validator() 
		{
		}

		#endregion

		#region Interface


		[DescriptionAttribute("If true empty/blank text is accepted without validation")]
		[CategoryAttribute("Grouper")]
		public bool AcceptBlank
		{
			get{return this.acceptBlank;}
			set{this.acceptBlank = value;}
		}

		[DefaultValueAttribute(null)]
		[DescriptionAttribute("The control we validating input for")]
		[CategoryAttribute("Grouper")]
		public Control Validatee
		{
			get{return this.validatee;}
			set
			{
				this.validatee = value;
				if(this.validatee != null)
				{
					// Overwrites any existing Tag, and AllValid finds validators only through Tag,
					// so a control whose Tag is later replaced is no longer validated. Assigning
					// null leaves the previous control's Tag still pointing here.
					this.validatee.Tag = this;
				}
			}
		}

		/// <summary>
		/// When false, AllValid skips this validator but still searches the control's children.
		/// </summary>
		public bool Enabled
		{
			get{return this._fEnabled;}
			set{this._fEnabled = value;}
		}

		/// <summary>
		/// Returns null when the input is invalid and any non-null object when it is valid.
		/// </summary>
		protected abstract object Validate();

		protected abstract string ErrorMessage { get; }
		
		protected abstract string ErrorTitle { get; }

		public void ShowBalloon()
		{
			// Several subclasses set their message during Validate, so call this after validating
			// to show the current reason.
			VBalloon.ShowBalloon(this.validatee, this.ErrorTitle, this.ErrorMessage);
		}


		public static Validator AllValid(Control f, bool showBalloon)
		{
			// A null root returns null, the same result as when every validator passes.
			if (f == null) {return null;}
			
			ArrayList	controls = new ArrayList();	
			
			controls.Add(f);
			// The list works as a FIFO queue: the root first, then its direct children, so the
			// walk is breadth-first.
			controls.AddRange(f.Controls);

			while (controls.Count > 0) 
			{
				Control s = controls[0] as Control;	controls.RemoveAt(0);
				
				if ( s.Tag != null && s.Tag is Validator)
				{
					Validator v = s.Tag as Validator;
					if(v.Enabled)
					{
						// we may choose not to perform validation if the text is empty
						if ((s.Text == null || s.Text.Length == 0) && v.AcceptBlank) { continue; }

						// The first failure ends the walk; later validators are neither run nor
						// shown.
						if(v.Validate() == null)
						{
							if(showBalloon) v.ShowBalloon();
							return v;
						}
					}
				}
				// Children are queued whether or not this control had a validator.
				controls.AddRange(s.Controls);
			} // while
			return null;
		}

		#endregion

	}
	
	/// <summary>
	/// Accepts text that starts with a scheme followed by a host ending in a two- or three-letter
	/// label, or, without the scheme, text containing such a host and ending in a character other
	/// than a dot, comma, parenthesis or whitespace.
	/// </summary>
	public class ValidatorURL : Validator
	{
		protected override object Validate()
		{
			validatee.Text = validatee.Text.Trim();

			string lowtext = validatee.Text;

			// The lower-cased test sends anything starting with http, including text like 'httpx',
			// to the anchored scheme pattern.
			if(lowtext.ToLower().StartsWith("http"))
			{
				if(Regex.IsMatch(validatee.Text, @"^(http|https)\://[a-zA-Z0-9\-\.]+\.[a-zA-Z]{2,3}(:[a-zA-Z0-9]*)?/?([a-zA-Z0-9\-\._\?\,\'/\\\+&%\$#\=~])*[^\.\,\)\(\s]$"))
					return true;
			}
			else
			{
				// This pattern has no ^ anchor, so only the end of the text must fit: 'see
				// example.com' matches from 'example'.
				if(Regex.IsMatch(validatee.Text, @"[a-zA-Z0-9\-\.]+\.[a-zA-Z]{2,3}(:[a-zA-Z0-9]*)?/?([a-zA-Z0-9\-\._\?\,\'/\\\+&%\$#\=~])*[^\.\,\)\(\s]$"))
					return true;
			}

			return null;
		}

		protected override string ErrorMessage { get{return "Please enter a valid URL";} }
		protected override string ErrorTitle { get{return "Invalid URL";} }
	}

	public class ValidatorEmail : Validator
	{
		protected override object Validate()
		{
			validatee.Text = validatee.Text.Trim();

			if(ValidatorEmail.ValidateEmailAddress(validatee.Text))
				return validatee.Text;
			return null;
		}

		protected override string ErrorMessage { get{return "Please enter a valid email address.";} }
		protected override string ErrorTitle { get{return "Invalid Email Address";} }
		

		public static bool ValidateEmailAddress(string s)
		{
			return Regex.IsMatch(s, @"^[\w\.\-]+@[a-zA-Z0-9\-]+(\.[a-zA-Z0-9\-]{1,})*(\.[a-zA-Z]{2,4}){1,2}$");
		}
	}
	
	/// <summary>
	/// Uses the email pattern, so a user name is accepted only in email-address form.
	/// </summary>
	public class ValidatorUserName : Validator
	{
		protected override object Validate()
		{
			validatee.Text = validatee.Text.Trim();

			if(ValidatorEmail.ValidateEmailAddress(validatee.Text))
				return validatee.Text;
			return null;
		}
		protected override string ErrorMessage { get{return "Please type your Grouper user name. This is usually the primary email address associated with the account.";} }
		protected override string ErrorTitle { get{return "Invalid User Name";} }
	}

	public class ValidatorZipcode : Validator
	{
		protected override object Validate()
		{
			validatee.Text = validatee.Text.Trim();

			// Exactly five digits after trimming, e.g. '95446' passes and '95446-1234' fails.
			if(Regex.IsMatch(validatee.Text, @"^\d{5}$"))
				return validatee.Text;
			return null;
		}
		protected override string ErrorMessage { get{return "Please enter a valid 5 digit zip code for example '95446'";} }
		protected override string ErrorTitle { get{return "Invalid Zip Code";} }
	}

	public class ValidatorAirportCode : Validator
	{
		protected override object Validate()
		{
			validatee.Text = validatee.Text.Trim();

			// Three letters of either case; the text is not upper-cased.
			if(Regex.IsMatch(validatee.Text, @"^[a-zA-Z]{3}$"))
				return validatee.Text;
			return null;
		}
		protected override string ErrorMessage { get{return "Please enter a valid 3 letter airport code";} }
		protected override string ErrorTitle { get{return "Invalid Airport Code";} }
	}

	/// <summary>
	/// Passes any text that is non-empty after trimming, then optionally defers to subscribers of
	/// OnValidateText.
	/// </summary>
	public class ValidatorRequiredText : Validator
	{
		#region Members

		protected string validationErrorTitle = null;
		protected string validationErrorMessage = null;
		public delegate bool ValidateTextDelegate(string v);
		private ValidateTextDelegate _gVTextDelegate = null;
		#endregion

		#region Initialization
		public ValidatorRequiredText()
			:base()
		{
		}
		#endregion

		#region Interface
		protected override object Validate()
		{
			// Only a local copy is trimmed, so the control keeps its spaces and the untrimmed text
			// is returned.
			string text = validatee.Text.Trim();

			if(text.Length > 0)
			{
				// if a call back was assigned
				if(this._gVTextDelegate != null)
				{
					// With several subscribers, invoking the multicast delegate yields only the
					// last handler's result, so earlier handlers cannot veto.
					if(this._gVTextDelegate(text) == false) return null;
				}
				return validatee.Text;
			}
			return null;
		}

		protected override string ErrorMessage { get{return this.ValidationErrorMessage;} }
		protected override string ErrorTitle { get{return this.ValidationErrorTitle;} }

		[DescriptionAttribute("The title for the validation error message")]
		[CategoryAttribute("Grouper")]
		public string ValidationErrorTitle
		{
			get
			{
				// A null field falls back to a default, so the balloon always gets text from this
				// class.
				if(this.validationErrorTitle == null) return "Text Required";
				return this.validationErrorTitle;
			}
			set
			{
				this.validationErrorTitle = value;
			}
		}

		[DescriptionAttribute("The body for the validation error message")]
		[CategoryAttribute("Grouper")]
		public string ValidationErrorMessage
		{
			get
			{
				if(this.validationErrorMessage == null) return "Please enter text";
				return this.validationErrorMessage;
			}
			set
			{
				this.validationErrorMessage = value;
			}
		}

		public event ValidateTextDelegate OnValidateText
		{
			add{this._gVTextDelegate += value;}
			remove{this._gVTextDelegate -= value;}
		}

		#endregion
	}

	public class ValidatorGroupName : Validator
	{
		/// <summary>
		/// One to fifty characters from word characters, space and the listed punctuation;
		/// backslash, slash, colon, asterisk, question mark, double quote, angle brackets and pipe
		/// are not in the set.
		/// </summary>
		private static Regex regex = new Regex(@"^[\w'\-_ \.\@\#\$\%\^\&\(\)\[\]\;\,\+\~\`\!\=]{1,50}$");
		private string error;
		
		#region Initialization
		public ValidatorGroupName()
			:base()
		{
		}
		#endregion

		#region Interface
		protected override object Validate()
		{
			string text = validatee.Text.Trim();

			if(text == "" || text == null)
			{
				// Reached for whitespace-only text, or empty text when AcceptBlank is false; error
				// is read by ErrorMessage, so the balloon shows the reason from the latest run.
				this.error = "You must provide a name for your group";
			}
			else if(regex.IsMatch(text))
				return validatee.Text;
			else
				this.error = "A valid group name  is one to fifty characters and cannot contain any of the characters\n \\/:*?\"<>|";

			return null;
		}

		protected override string ErrorMessage { get{return String.Format(this.error);} }
		protected override string ErrorTitle { get{return "Invalid Group Name";} }

		#endregion

	}

	public class ValidatorGroupImage : Validator
	{
		#region Initialization
		public ValidatorGroupImage()
			:base()
		{
		}
		#endregion

		#region Interface
		protected override object Validate()
		{
			// Passes only for a GroupImageSelector reporting a selection. AllValid tests the
			// control's Text for blankness first, so with AcceptBlank true an empty-text selector
			// is skipped.
			if(this.Validatee is GroupImageSelector && ((GroupImageSelector)this.Validatee).IsImageSelected) return true;
			return null;
		}

		protected override string ErrorMessage { get{return String.Format("Please select an image for your group.");} }
		protected override string ErrorTitle { get{return "No Image Selected";} }

		#endregion

	}

	public class ValidatorCombo : Validator
	{
		#region Members

		protected string validationErrorTitle = null;
		protected string validationErrorMessage = null;
		#endregion

		#region Initialization
		public ValidatorCombo()
			:base()
		{
		}
		#endregion

		#region Interface
		protected override object Validate()
		{
			// Disabled or hidden controls pass, so AllValid does not stop on a choice the user
			// cannot make.
			if(!this.validatee.Enabled || !this.validatee.Visible) return true;

			// Any other control type, or a GCombo whose SelectedTag is null, fails.
			if(this.validatee is GCombo && ((GCombo)this.validatee).SelectedTag != null) return true;

			return null;
		}

		protected override string ErrorMessage { get{return this.validationErrorMessage;} }
		protected override string ErrorTitle { get{return this.validationErrorTitle;} }

		[DescriptionAttribute("The title for the validation error message")]
		[CategoryAttribute("Grouper")]
		public string ValidationErrorTitle
		{
			get
			{
				return this.validationErrorTitle;
			}
			set
			{
				this.validationErrorTitle = value;
			}
		}

		[DescriptionAttribute("The body for the validation error message")]
		[CategoryAttribute("Grouper")]
		public string ValidationErrorMessage
		{
			get
			{
				return this.validationErrorMessage;
			}
			set
			{
				this.validationErrorMessage = value;
			}
		}
		#endregion
	}

	public class ValidatorKbpsNumber : Validator
	{
		#region Members

		private static Regex regExDigits = new Regex(@"^\d+$");
		#endregion

		#region Initialization
		public ValidatorKbpsNumber()
			:base()
		{
		}
		#endregion

		#region Interface
		protected override object Validate()
		{
			validatee.Text = validatee.Text.Trim();

			IntPtr v = IntPtr.Zero;

			// The digit-only check rejects signs, spaces and decimals before parsing.
			if(!regExDigits.IsMatch(validatee.Text)) return null;

			// can't parse to use TryParse

			try
			{
				// int.Parse throws on values above int.MaxValue, e.g. '99999999999', and the catch
				// turns that into failure; the result is returned boxed as IntPtr, not int.
				v = (IntPtr)int.Parse(validatee.Text);
				// '39' gives null and '40' returns 40.
				if(v.ToInt32() < 40)return null;

			}
			catch (Exception ){return null;}
			return v;
		}

		protected override string ErrorMessage { get{return "Please enter a number greater than or equal to 40";} }
		protected override string ErrorTitle { get{return "Invalid kBPS Value";} }
		#endregion
	}

	public class ValidatorPositiveNumber : Validator
	{
		#region Members

		private static Regex regExDigits = new Regex(@"^\d+$");
		#endregion

		#region Initialization
		public ValidatorPositiveNumber()
			:base()
		{
		}
		#endregion

		#region Interface
		protected override object Validate()
		{
			validatee.Text = validatee.Text.Trim();

			IntPtr v = IntPtr.Zero;

			if(!regExDigits.IsMatch(validatee.Text)) return null;

			// can't parse to use TryParse

			try
			{
				v = (IntPtr)int.Parse(validatee.Text);
				// Rejects zero, so '0' and '000' fail.
				if(v.ToInt32() < 1)return null;

			}
			catch (Exception ){return null;}
			return v;
		}

		protected override string ErrorMessage { get{return "Please enter a positive number. e.g. 1";} }
		protected override string ErrorTitle { get{return "Invalid Number";} }
		#endregion
	}

	public class ValidatorUploadCount : Validator
	{
		#region Members

		private static Regex regExDigits = new Regex(@"^\d+$");
		#endregion

		#region Initialization
		public ValidatorUploadCount()
			:base()
		{
		}
		#endregion

		#region Interface
		protected override object Validate()
		{
			validatee.Text = validatee.Text.Trim();

			IntPtr v = IntPtr.Zero;

			if(!regExDigits.IsMatch(validatee.Text)) return null;

			// can't parse to use TryParse

			try
			{
				v = (IntPtr)int.Parse(validatee.Text);
				// Range is 1 to 9999 inclusive; '10000' fails.
				if(v.ToInt32() < 1 || v.ToInt32() > 9999)return null;

			}
			catch (Exception ){return null;}
			return v;
		}

		protected override string ErrorMessage { get{return "Valid range is 1 to 9999";} }
		protected override string ErrorTitle { get{return "Invalid Upload Number";} }
		#endregion
	}

	public class ValidatorPortNumber : Validator
	{
		#region Members

		private static Regex regExDigits = new Regex(@"^\d+$");
		#endregion

		#region Initialization
		public ValidatorPortNumber()
			:base()
		{
		}
		#endregion

		#region Interface
		protected override object Validate()
		{
			validatee.Text = validatee.Text.Trim();

			IntPtr v = IntPtr.Zero;

			if(!regExDigits.IsMatch(validatee.Text)) return null;

			// can't parse to use TryParse

			try
			{
				v = (IntPtr)int.Parse(validatee.Text);
				// Accepts 1024 to 65534 inclusive: '80' and '65535' fail, '8080' passes;
				// out-of-range values and parse errors both fall through to null.
				if(v.ToInt32() >= 1024 && v.ToInt32() <= 65534) return v;
			}
			catch (Exception ){}

			return null;
		}

		protected override string ErrorMessage { get{return "Please enter a port number between 1024 and 65534";} }
		protected override string ErrorTitle { get{return "Invalid Port";} }
		#endregion
	}

	public class ValidatorPassword : Validator
	{
		#region Members

		/// <summary>
		/// Four to twenty non-whitespace characters; the text is trimmed first, so only inner
		/// whitespace, as in 'ab cd', breaks the rule.
		/// </summary>
		private static Regex regex = new Regex(@"^\S{4,20}$");
		#endregion

		#region Initialization
		public ValidatorPassword()
			:base()
		{
		}
		#endregion

		#region Interface
		protected override object Validate()
		{
			validatee.Text = validatee.Text.Trim();

			if(regex.IsMatch(validatee.Text)) return validatee.Text;
			
			return null;
		}

		protected override string ErrorMessage { get{return "A password must contain 4 to 20 characters, and cannot contain any whitespace";} }
		protected override string ErrorTitle { get{return "Invalid Password";} }
		#endregion
	}

	public class ValidatorValidationCode : Validator
	{
		#region Members

		/// <summary>
		/// Exactly 32 word characters, which are letters, digits or underscore.
		/// </summary>
		private static Regex regex = new Regex(@"^\w{32}$");
		#endregion

		#region Initialization
		public ValidatorValidationCode()
			:base()
		{}
		#endregion

		#region Interface
		protected override object Validate()
		{
			validatee.Text = validatee.Text.Trim();
			// Lower-casing is written back to the control, so upper-case input passes and is
			// normalized.
			validatee.Text = validatee.Text.ToLower();

			if(regex.IsMatch(validatee.Text)) return validatee.Text;
			
			return null;
		}

		protected override string ErrorMessage { get{return "A validation code contains 32 characters of the following types [ a .. z ][ 0 .. 9 ] e.g \"123f5c0cde4c4c24b35f1d886f45a844\"";} }
		protected override string ErrorTitle { get{return "Invalid Code";} }
		
		#endregion
	}

	public class ValidatorNickName : Validator
	{
		#region Members
		/// <summary>
		/// Public so other code can match nick names directly; allows 1 to 20 word characters,
		/// apostrophes, hyphens, dots and spaces.
		/// </summary>
		public static Regex regex = new Regex(@"^[\w'\-_\. ]{1,20}$");
		#endregion

		#region Initialization
		public ValidatorNickName()
			:base()
		{
		}
		#endregion

		#region Interface
		protected override object Validate()
		{
			validatee.Text = validatee.Text.Trim();

			if(regex.IsMatch(validatee.Text)) 
				return validatee.Text;
			return null;
		}

		protected override string ErrorMessage { get{return "A nick name must be one to twenty characters and consist of only letters, digits and the characters\n['_-.]";} }
		protected override string ErrorTitle { get{return "Invalid Nickname";} }
		
		#endregion
	}

	public class ValidatorPath : Validator
	{
		#region Members

		public static Regex regex = new Regex(@"^[\w'\-_\. ]{1,200}$");
		private string lastError = "Invalid Path";

		#endregion

		#region Initialization
		public ValidatorPath()
			:base()
		{
		}
		#endregion

		#region Interface
		protected override object Validate()
		{
			// Reset on each run so ErrorMessage never shows a reason from an earlier call.
			this.lastError = "Invalid Path";

			validatee.Text = validatee.Text.Trim();

			// Lengths of 260 and above fail, so the longest accepted path is 259 characters.
			if(validatee.Text.Length == 0 || validatee.Text.Length >= 260)	
			{
				this.lastError = "Path must be 1 to 260 characters";
				return null;
			}


			// Checked in addition to Path.InvalidPathChars.
			char [] illegalCharacters = {'*','<','>','|','?'};

			// illegal characters
			if(validatee.Text.IndexOfAny(illegalCharacters) > -1 || 
				validatee.Text.IndexOfAny(System.IO.Path.InvalidPathChars) > -1) 
			{
				this.lastError = "Path contains illegal characters.";
				return null;
			}

			// must be absolute
			if(!System.IO.Path.IsPathRooted(validatee.Text)) 
			{
				this.lastError = "The path is a relative path. Specify an absolute path.";
				return null;
			}

			// must not exist
			if(System.IO.File.Exists(validatee.Text)) 
			{
				this.lastError = "A file with that name already exists.";
				return null;
			}

			return validatee.Text;
		}

		protected override string ErrorMessage { get{return this.lastError;} }
		protected override string ErrorTitle { get{return "Invalid Path";} }
		
		#endregion
	}

	public class ValidatorFolderName : Validator
	{
		#region Members

		/// <summary>
		/// Replaced with 'Invalid Name' at the start of every Validate, so this initial text shows
		/// only if ErrorMessage is read before validating.
		/// </summary>
		private string lastError = "Invalid Path";

		#endregion

		#region Initialization
		public ValidatorFolderName()
			:base()
		{
		}
		#endregion

		#region Interface
		protected override object Validate()
		{
			this.lastError = "Invalid Name";
			validatee.Text = validatee.Text.Trim();

			if(validatee.Text.Length == 0 || validatee.Text.Length >= 260)	
			{
				this.lastError = "Path must be 1 to 260 characters";
				return null;
			}

			// Besides the ValidatorPath set, this also bans slashes, double quote and colon, so
			// the text must be a single name rather than a path.
			char [] illegalCharacters = {'*','<','>','|','?','\\','\"','/',':'};

			// illegal characters
			if(validatee.Text.IndexOfAny(illegalCharacters) > -1 || 
				validatee.Text.IndexOfAny(System.IO.Path.InvalidPathChars) > -1) 
			{
				this.lastError = "Name contains illegal characters.\n\nYou cannot use any of *<>|?\\/\": in the name.";
				return null;
			}

			return validatee.Text;
		}

		protected override string ErrorMessage { get{return this.lastError;} }
		protected override string ErrorTitle { get{return "Invalid Name";} }
		
		#endregion
	}

}
