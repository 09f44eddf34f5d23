using System;
using Microsoft.Win32;

namespace Grouper.GroovieLib
{
	/// <summary>
	/// One file extension registered with a DirectShow source filter under
	/// HKEY_CLASSES_ROOT\Media Type\Extensions, so that the filter graph opens files of that
	/// extension with it. Dispose puts back what was registered before.
	/// </summary>
	public class RegsiteredMediaExtension : IDisposable
	{
		public const string kExtensionsKey = @"Media Type\Extensions";
		public const string kSourceFilterValue = "Source Filter";

		string mExtension;
		bool mKeyExisted;
		object mOldSourceFilter;
		bool mDisposed = false;

		/// <summary>
		/// Registers sourceFilter for the extension (lower case, with its dot, e.g. ".mov").
		/// </summary>
		public RegsiteredMediaExtension(string extension, Guid sourceFilter)
		{
			mExtension = extension;
			using (RegistryKey existing = Registry.ClassesRoot.OpenSubKey(KeyName(extension)))
			{
				mKeyExisted = existing != null;
				mOldSourceFilter = existing != null ? existing.GetValue(kSourceFilterValue) : null;
			}
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(KeyName(extension)))
			{
				key.SetValue(kSourceFilterValue, sourceFilter.ToString("B").ToUpper());
			}
		}

		public string Extension
		{
			get { return mExtension; }
		}

		/// <summary>
		/// The source filter registered for the extension, or Guid.Empty when there is none.
		/// </summary>
		public static Guid FindSourceFilter(string extension)
		{
			using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(KeyName(extension)))
			{
				string value = key != null ? key.GetValue(kSourceFilterValue) as string : null;
				if (value == null || value.Length == 0)
				{
					return Guid.Empty;
				}
				try
				{
					return new Guid(value);
				}
				catch (FormatException)
				{
					return Guid.Empty;
				}
			}
		}

		static string KeyName(string extension)
		{
			return kExtensionsKey + "\\" + extension;
		}

		public void Dispose()
		{
			if (mDisposed)
			{
				return;
			}
			mDisposed = true;
			if (!mKeyExisted)
			{
				Registry.ClassesRoot.DeleteSubKeyTree(KeyName(mExtension), false);
				return;
			}
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(KeyName(mExtension)))
			{
				if (mOldSourceFilter != null)
				{
					key.SetValue(kSourceFilterValue, mOldSourceFilter);
				}
				else
				{
					key.DeleteValue(kSourceFilterValue, false);
				}
			}
		}
	}
}
