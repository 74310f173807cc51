// MultipleDirectoryInfo.cs: RalnoVia.Util.MultipleDirectoryInfo, one virtual folder merging several base
// directories (the user's and all users' Start Menu; where the system has none, the user's and the
// system's XDG "applications" folders), navigated by a path relative to the bases.
using System;
using System.Collections;
using System.IO;

namespace RalnoVia.Util {
	public class MultipleDirectoryInfo {
		private ArrayList _bases = new ArrayList();		// full paths of the existing base directories
		private string _relativePath = null;			// null at the top

		public MultipleDirectoryInfo() {
			AddBase(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu));
			AddBase(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu));
			if (_bases.Count == 0) {
				AddBase(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "applications"));
				AddBase(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "applications"));
			}
		}

		private void AddBase(string dir) {
			if (dir != null && dir.Length > 0 && Directory.Exists(dir))
				_bases.Add(Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar));
		}

		/// <summary>Path below the bases, null at the top</summary>
		public string NavigatedPath {
			get { return _relativePath; }
		}

		/// <summary>The directory one level up (a base directory when one level down), null at the top</summary>
		public DirectoryInfo Parent {
			get {
				if (_relativePath == null || _bases.Count == 0)
					return null;
				string up = Path.GetDirectoryName(_relativePath);
				foreach (string b in _bases) {
					string dir = up == null || up.Length == 0 ? b : Path.Combine(b, up);
					if (Directory.Exists(dir))
						return new DirectoryInfo(dir);
				}
				return new DirectoryInfo((string)_bases[0]);
			}
		}

		public bool IsBaseDirectory(DirectoryInfo dir) {
			return dir != null && BaseOf(dir.FullName) != null && Relative(dir.FullName) == null;
		}

		/// <summary>Subdirectories of the current folder in all bases, one per name</summary>
		public DirectoryInfo[] GetDirectories() {
			ArrayList list = new ArrayList();
			Hashtable names = new Hashtable(StringComparer.OrdinalIgnoreCase);
			foreach (string dir in CurrentDirectories())
				foreach (DirectoryInfo d in new DirectoryInfo(dir).GetDirectories())
					if (!names.ContainsKey(d.Name)) {
						names[d.Name] = d;
						list.Add(d);
					}
			return (DirectoryInfo[])list.ToArray(typeof(DirectoryInfo));
		}

		/// <summary>Files of the current folder in all bases, one per name</summary>
		public FileInfo[] GetFiles() {
			ArrayList list = new ArrayList();
			Hashtable names = new Hashtable(StringComparer.OrdinalIgnoreCase);
			foreach (string dir in CurrentDirectories())
				foreach (FileInfo f in new DirectoryInfo(dir).GetFiles())
					if (!names.ContainsKey(f.Name)) {
						names[f.Name] = f;
						list.Add(f);
					}
			return (FileInfo[])list.ToArray(typeof(FileInfo));
		}

		/// <summary>Makes dir (a base or a directory below one) the current folder</summary>
		public void Navigate(DirectoryInfo dir) {
			if (BaseOf(dir.FullName) == null)
				throw new ArgumentException(dir.FullName + " is not inside the browsed directories");
			_relativePath = Relative(dir.FullName);
		}

		/// <returns>false when already at the top</returns>
		public bool NavigateUpOneLevel() {
			if (_relativePath == null)
				return false;
			string up = Path.GetDirectoryName(_relativePath);
			_relativePath = (up == null || up.Length == 0) ? null : up;
			return true;
		}

		// The current folder in each base where it exists
		private ArrayList CurrentDirectories() {
			ArrayList dirs = new ArrayList();
			foreach (string b in _bases) {
				string dir = _relativePath == null ? b : Path.Combine(b, _relativePath);
				if (Directory.Exists(dir))
					dirs.Add(dir);
			}
			return dirs;
		}

		// The base containing the path, or null
		private string BaseOf(string fullPath) {
			string p = fullPath.TrimEnd(Path.DirectorySeparatorChar);
			foreach (string b in _bases)
				if (string.Compare(p, b, StringComparison.OrdinalIgnoreCase) == 0
					|| p.StartsWith(b + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
					return b;
			return null;
		}

		// The path below its base, null for a base itself
		private string Relative(string fullPath) {
			string p = fullPath.TrimEnd(Path.DirectorySeparatorChar);
			string b = BaseOf(p);
			return p.Length <= b.Length ? null : p.Substring(b.Length + 1);
		}
	}
}
