// Shared.cs: RalnoVia.Apps.Shared, names and services shared by Beyond Media, Firefly and the setup:
// Firefly profile file names, Media Center link (.mcl) files and their folder, file type associations (HKCR).
using System;
using System.Collections;
using System.IO;
using Microsoft.Win32;

namespace RalnoVia.Apps {
	public static class Shared {
		public const string _profileExtension = ".xml";
		public const string _defaultProfile = "Default";
		public const string _globalProfile = "Global";
		public const string _mouseProfile = "Mouse";

		private const string _MCL_FOLDER = "Media Center Programs";

		/// <summary>The user's Media Center Programs folder (its .mcl files are Firefly programs), created on first access</summary>
		public static string MCLDirectory {
			get {
				string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), _MCL_FOLDER);
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		/// <summary>FileInfo of every .mcl file in the user's and all users' Media Center Programs folders</summary>
		public static ArrayList GetMCLFiles() {
			ArrayList files = new ArrayList();
			foreach (Environment.SpecialFolder folder in new Environment.SpecialFolder[] {
				Environment.SpecialFolder.ApplicationData, Environment.SpecialFolder.CommonApplicationData }) {
				string dir = Path.Combine(Environment.GetFolderPath(folder), _MCL_FOLDER);
				if (Directory.Exists(dir))
					files.AddRange(new DirectoryInfo(dir).GetFiles("*.mcl", SearchOption.AllDirectories));
			}
			return files;
		}

		/// <summary>Opens files with the extension (with or without the dot) by fileClass</summary>
		public static void AssociateFileType(string ext, string fileClass) {
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(DotExtension(ext)))
				key.SetValue(string.Empty, fileClass);
		}

		/// <summary>Removes the extension's file class</summary>
		public static void DissociateFileType(string ext) {
			using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(DotExtension(ext), true)) {
				if (key != null)
					key.DeleteValue(string.Empty, false);
			}
		}

		private static string DotExtension(string ext) {
			ext = ext.Trim();
			return ext.StartsWith(".") ? ext : "." + ext;
		}
	}
}
