// BeyondMedia.cs: RalnoVia.Apps.BeyondMedia, where Beyond Media's files are and its fixed names.
// Program data (skins, sounds, plug-ins, setup pages, default pitch pages) lives in the install directory,
// the directory of the running program; the data an installer would put in the application-data folder
// (settings, menus, logs, shortcuts, pitch pages) ships with the program in its AppData folder.
// Directories are created on first access.
using System;
using System.Drawing;
using System.IO;

namespace RalnoVia.Apps {
	public static class BeyondMedia {
		public const string Version = "1.0";
		public const string Build = "100";
		public const string MutexName = "BeyondMediaMutex";
		public const string SetupWizardMutexName = "BeyondMediaSetupWizardMutex";

		/// <summary>When set, the window position is always saved as if windowed</summary>
		public static bool TrueWinStateOverride = false;

		/// <summary>Splash screen image and the rectangle of its progress bar</summary>
		public static string LoadingImage {
			get { return Path.Combine(InstallDirectory, "Loading.png"); }
		}
		public static string LoadingBarImage {
			get { return Path.Combine(InstallDirectory, "LoadingBar.png"); }
		}
		public static readonly Rectangle LoadingBarRect = new Rectangle(20, 200, 360, 16);

		public static string InstallDirectory {
			get {
				string dir = AppDomain.CurrentDomain.BaseDirectory;
				return dir.Length > 1 ? dir.TrimEnd(Path.DirectorySeparatorChar) : dir;
			}
		}
		public static string BeyondMediaExecutablePath {
			get { return Path.Combine(InstallDirectory, "QuataVio.exe"); }
		}
		public static string SkinsDirectory {
			get { return Dir(Path.Combine(InstallDirectory, "Skins")); }
		}
		public static string SoundsDirectory {
			get { return Dir(Path.Combine(InstallDirectory, "Sounds")); }
		}
		public static string PluginsDirectory {
			get { return Dir(Path.Combine(InstallDirectory, "Plugins")); }
		}
		public static string SetupDirectory {
			get { return Dir(Path.Combine(InstallDirectory, "Setup")); }
		}
		public static string PitchPageDefaultDirectory {
			get { return Dir(Path.Combine(InstallDirectory, "PitchPages")); }
		}

		public static string AppDataDirectory {
			get { return Dir(Path.Combine(InstallDirectory, "AppData")); }
		}
		public static string LogDirectory {
			get { return Dir(Path.Combine(AppDataDirectory, "Logs")); }
		}
		public static string ShortcutsDirectory {
			get { return Dir(Path.Combine(AppDataDirectory, "Shortcuts")); }
		}
		public static string ShortcutIconsDirectory {
			get { return Dir(Path.Combine(AppDataDirectory, "Shortcut Icons")); }
		}
		public static string PitchPageDownloadDirectory {
			get { return Dir(Path.Combine(AppDataDirectory, "PitchPages", "Downloaded")); }
		}
		public static string PitchPageFinalDirectory {
			get { return Dir(Path.Combine(AppDataDirectory, "PitchPages", "Current")); }
		}

		/// <summary>Shortcut that starts Beyond Media at log-on (Startup folder; XDG autostart where there is none)</summary>
		public static string StartupShortcutPath {
			get { return Path.Combine(StartupDirectory, "Beyond Media.lnk"); }
		}

		internal static string StartupDirectory {
			get {
				string dir = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
				return dir.Length > 0 ? dir : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "autostart");
			}
		}

		public static string GetReportCrashCaption() {
			return "Beyond Media";
		}

		public static string GetReportCrashMessage() {
			return "Beyond Media has encountered a problem and needs to close.\n\nDetails of the problem were written to the log in "
				+ LogDirectory + ".";
		}

		private static string Dir(string path) {
			Directory.CreateDirectory(path);
			return path;
		}
	}
}
