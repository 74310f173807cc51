// BeyondTV.cs: RalnoVia.Apps.BeyondTV, where Beyond TV (a separate product) is installed, read from its
// registry keys like QuickDVD; every path is null and HasBeyondTV() false when it is not installed.
using System;
using System.IO;
using Microsoft.Win32;

namespace RalnoVia.Apps {
	public static class BeyondTV {
		private const string _BTV_KEY = @"Software\RalnoVia Media\Beyond TV";
		private const string _BTV_LINK_KEY = @"Software\RalnoVia Media\Beyond TV Link";

		public static string BTVInstallDirectory {
			get { return RegValue(_BTV_KEY, "InstallDir"); }
		}
		public static string BTVAgentExecutablePath {
			get { return ExePath(_BTV_KEY, "AgentExecutable"); }
		}
		public static string BTVGUIExecutablePath {
			get { return ExePath(_BTV_KEY, "GUIExecutable"); }
		}
		/// <summary>The Beyond TV Link client (when Beyond TV itself is not installed)</summary>
		public static string BTVLinkExecutablePath {
			get { return ExePath(_BTV_LINK_KEY, "GUIExecutable"); }
		}
		public static string BTVStartupShortcutPath {
			get { return Path.Combine(BeyondMedia.StartupDirectory, "Beyond TV.lnk"); }
		}

		public static bool HasBeyondTV() {
			return BTVGUIExecutablePath != null || BTVLinkExecutablePath != null;
		}

		/// <summary>Whether the installed Beyond TV GUI takes the /nofocus command line</summary>
		public static bool SupportsNoFocus() {
			return BTVGUIExecutablePath != null;
		}

		private static string ExePath(string key, string exeValue) {
			string dir = RegValue(key, "InstallDir"), exe = RegValue(key, exeValue);
			if (dir == null || exe == null)
				return null;
			string path = Path.Combine(dir, exe);
			return File.Exists(path) ? path : null;
		}

		private static string RegValue(string key, string name) {
			try {
				using (RegistryKey k = Registry.LocalMachine.OpenSubKey(key))
					return k == null ? null : k.GetValue(name) as string;
			} catch (Exception) {
				return null;
			}
		}
	}
}
