using System;
using System.IO;
using System.Collections;
using Microsoft.Win32;

namespace RalnoVia.Apps
{
	/// <summary>
	/// This class is used to store common constants about the Microsoft Windows platform.
	/// </summary>
	public sealed class MicrosoftWindows
	{
		/// <summary>
		/// Each path is looked up on first read and cached for the life of the process; null means
		/// not looked up yet. If WINDIR is unset, the lookup returns null and is repeated on every
		/// read.
		/// </summary>
		private static string _myMusicDirectory = null;
		private static string _myVideosDirectory = null;
		private static string _programFilesDirectory = null;
		private static string _windowsDirectory = null;
		private static string _appDataDirectory = null;
		private const string _ENV_WINDOWS_DIR = "WINDIR";

		public static string SystemApplicationDataDirectory {
			get {
				if (_appDataDirectory != null) return _appDataDirectory;
				_appDataDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
				return _appDataDirectory;
			}
		}

		public static string ProgramFilesDirectory {
			get {
				if (_programFilesDirectory == null) {
					_programFilesDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
				}				
				return _programFilesDirectory;
			}
		}

		public static string WindowsDirectory {
			get {
				if (_windowsDirectory == null) {
					_windowsDirectory = Environment.GetEnvironmentVariable(_ENV_WINDOWS_DIR);
				}
				return _windowsDirectory;
			}
		}

		/// <summary>
		/// Returns the path to the My Music folder on a windows platform
		/// </summary>
		public static string MyMusicDirectory {
			get {
				if (_myMusicDirectory == null) {
                    _myMusicDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
                }
                return _myMusicDirectory;
			}
		}

		/// <summary>
		/// Returns the path to the My Videos folder on a windows platform
		/// </summary>
		public static string MyVideosDirectory {
			get {
				if (_myVideosDirectory == null) {
                    // Built by appending "\My Videos" to the Personal folder, e.g. "C:\Docs"
                    // becomes "C:\Docs\My Videos". DirectoryInfo only normalizes the path; it does
                    // not check that the folder exists.
                    string potential = Environment.GetFolderPath(Environment.SpecialFolder.Personal)+@"\My Videos";
                    DirectoryInfo di = new DirectoryInfo(potential);
					_myVideosDirectory = di.FullName;
				}
                return _myVideosDirectory;
			}
		}

		/// <summary>
		/// This gets all the drives except for A: and B:
		/// </summary>
		/// <returns> ArrayList of all the drives except floppy drives A: and B: </returns>
		public static ArrayList GetNonFloppyDrives() {
			// Get all the drives
			string[] drives = Environment.GetLogicalDrives();
			// Collection of all the drives
			ArrayList nonFloppyDrives = new ArrayList();

			string currentDrive;
			foreach(string s in drives) {
				// Lowercased so "A:\" and "a:\" are both excluded. Any drive starting with a or b
				// is skipped whatever its type, and the unmodified name is what gets added.
				currentDrive = s.ToLower();
				// Only add the drives that are not floppy drives
				if(!currentDrive.StartsWith("a") && !currentDrive.StartsWith("b"))  {
					nonFloppyDrives.Add(s);
				}
			}
			return nonFloppyDrives;
		}
        
	}
}
