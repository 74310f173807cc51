using System;
using Microsoft.Win32;

namespace RalnoVia.Apps {
	public sealed class QuickDVD {
		/// <summary>
		/// Registry key that holds the QuickDVD installation path
		/// </summary>
		public const string QUICKDVD_REG_KEY    = @"Software\ArcSoft\QuickDVD\2.0";
		/// <summary>
		/// Subkey of the QuickDVD2.0 key that reads the AppName (executable name)
		/// </summary>
		public const string QUICKDVD_SUBKEY_APPNAME = "AppName";

		/// <summary>
		/// Cached only after a read that does not throw. If the key is missing, OpenSubKey returns
		/// null and the call throws, so null is returned and the next read tries the registry
		/// again.
		/// </summary>
		private static string _quickDVDPath;

		/// <summary>
		/// Gets the path to the QuickDVD executable on the system
		/// </summary>
		public static string QuickDVDPath {
			get {
				if(_quickDVDPath != null) {
					return _quickDVDPath;
				}
				try {
					// Open up the QuickDVD 2.0 key, which many things branch off of
					RegistryKey quickDVDRegKey =
						Microsoft.Win32.Registry.LocalMachine.OpenSubKey(QUICKDVD_REG_KEY);
					// Get the subkey AppName (which contains the application name)
					_quickDVDPath = (string)quickDVDRegKey.GetValue(QUICKDVD_SUBKEY_APPNAME);
				} catch (Exception e) {
					Logging.WriteLog("There was a problem finding the QuickDVD executable path: " + e.Message);
					return null;
				}
				return _quickDVDPath;
			}
		}

		/// <summary>
		/// True only when the registry value is present and names an existing file. Any exception
		/// counts as not installed.
		/// </summary>
		public static bool HasQuickDVD() {
			bool result = false;
			try {
				string quickDVDPath = QuickDVDPath;
				if (quickDVDPath == null) {
					return result;
				}
				if (!System.IO.File.Exists(quickDVDPath)) {
					return result;
				}
				result = true;
			} catch(Exception) {
				result = false;
			}
			return result;
		}
	}
}
