// ShellShortcut.cs: RalnoVia.Util.ShellShortcut, a Windows shell link (.lnk) read and written in the
// file format itself (MS-SHLLINK), so it works with or without the Windows shell.
// Reads the target from LinkInfo (local base path) or the relative path; writes the target as the
// relative path (absolute targets stay absolute), the working directory and the arguments.
using System;
using System.IO;
using System.Text;

namespace RalnoVia.Util {
	public class ShellShortcut : IDisposable {
		private static readonly Guid _linkClsid = new Guid("00021401-0000-0000-C000-000000000046");
		private const int _HEADER_SIZE = 0x4C;
		private const uint _HAS_ID_LIST = 0x01, _HAS_LINK_INFO = 0x02, _HAS_NAME = 0x04, _HAS_RELATIVE_PATH = 0x08,
			_HAS_WORKING_DIR = 0x10, _HAS_ARGUMENTS = 0x20, _HAS_ICON_LOCATION = 0x40, _IS_UNICODE = 0x80;
		private const int _SW_SHOWNORMAL = 1;

		private string _linkPath;
		private string _path = string.Empty;
		private string _workingDirectory = string.Empty;
		private string _arguments = string.Empty;

		/// <summary>Opens the link file if it exists, else starts an empty link to be saved there</summary>
		public ShellShortcut(string linkPath) {
			_linkPath = linkPath;
			if (File.Exists(linkPath)) {
				try {
					Load();
				} catch (Exception) {
					// not a readable link: it stays empty
				}
			}
		}

		/// <summary>Target of the link (String.Empty when there is none)</summary>
		public string Path {
			get { return _path; }
			set { _path = value == null ? string.Empty : value; }
		}

		public string WorkingDirectory {
			get { return _workingDirectory; }
			set { _workingDirectory = value == null ? string.Empty : value; }
		}

		public void Save() {
			string dir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(_linkPath));
			Directory.CreateDirectory(dir);
			uint flags = _IS_UNICODE | (_path.Length > 0 ? _HAS_RELATIVE_PATH : 0)
				| (_workingDirectory.Length > 0 ? _HAS_WORKING_DIR : 0) | (_arguments.Length > 0 ? _HAS_ARGUMENTS : 0);
			using (BinaryWriter w = new BinaryWriter(File.Create(_linkPath))) {
				w.Write((uint)_HEADER_SIZE);
				w.Write(_linkClsid.ToByteArray());
				w.Write(flags);
				w.Write((uint)(Directory.Exists(_path) ? FileAttributes.Directory : 0));
				w.Write(new byte[24]);				// creation, access, write times
				w.Write((uint)0);					// file size
				w.Write(0);							// icon index
				w.Write((uint)_SW_SHOWNORMAL);
				w.Write((ushort)0);					// hot key
				w.Write(new byte[10]);				// reserved
				if ((flags & _HAS_RELATIVE_PATH) != 0)
					WriteString(w, _path);
				if ((flags & _HAS_WORKING_DIR) != 0)
					WriteString(w, _workingDirectory);
				if ((flags & _HAS_ARGUMENTS) != 0)
					WriteString(w, _arguments);
				w.Write((uint)0);					// terminal extra data block
			}
		}

		public void Dispose() {
		}

		private void Load() {
			byte[] data = File.ReadAllBytes(_linkPath);
			if (data.Length < _HEADER_SIZE || BitConverter.ToUInt32(data, 0) != _HEADER_SIZE)
				return;
			uint flags = BitConverter.ToUInt32(data, 0x14);
			bool unicode = (flags & _IS_UNICODE) != 0;
			int pos = _HEADER_SIZE;
			if ((flags & _HAS_ID_LIST) != 0)
				pos += 2 + BitConverter.ToUInt16(data, pos);
			string basePath = null;
			if ((flags & _HAS_LINK_INFO) != 0) {
				basePath = ReadLinkInfoPath(data, pos);
				pos += (int)BitConverter.ToUInt32(data, pos);
			}
			string[] strings = new string[5];		// name, relative path, working dir, arguments, icon location
			uint[] bits = { _HAS_NAME, _HAS_RELATIVE_PATH, _HAS_WORKING_DIR, _HAS_ARGUMENTS, _HAS_ICON_LOCATION };
			for (int i = 0; i < bits.Length; i++) {
				if ((flags & bits[i]) == 0)
					continue;
				int count = BitConverter.ToUInt16(data, pos);
				pos += 2;
				int bytes = unicode ? count * 2 : count;
				strings[i] = (unicode ? Encoding.Unicode : Encoding.Default).GetString(data, pos, bytes);
				pos += bytes;
			}
			if (basePath != null && basePath.Length > 0)
				_path = basePath;
			else if (strings[1] != null)
				_path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(_linkPath)), strings[1]);
			_workingDirectory = strings[2] == null ? string.Empty : strings[2];
			_arguments = strings[3] == null ? string.Empty : strings[3];
		}

		// LocalBasePath + CommonPathSuffix of the LinkInfo at start (Unicode forms when present)
		private static string ReadLinkInfoPath(byte[] data, int start) {
			uint headerSize = BitConverter.ToUInt32(data, start + 4);
			uint linkInfoFlags = BitConverter.ToUInt32(data, start + 8);
			if ((linkInfoFlags & 1) == 0)
				return null;
			if (headerSize >= 0x24)
				return ReadZ(data, start + (int)BitConverter.ToUInt32(data, start + 0x1C), true)
					+ ReadZ(data, start + (int)BitConverter.ToUInt32(data, start + 0x20), true);
			return ReadZ(data, start + (int)BitConverter.ToUInt32(data, start + 0x10), false)
				+ ReadZ(data, start + (int)BitConverter.ToUInt32(data, start + 0x18), false);
		}

		// Null-terminated string at pos
		private static string ReadZ(byte[] data, int pos, bool unicode) {
			int end = pos, step = unicode ? 2 : 1;
			while (end + step <= data.Length && (data[end] != 0 || (unicode && data[end + 1] != 0)))
				end += step;
			return (unicode ? Encoding.Unicode : Encoding.Default).GetString(data, pos, end - pos);
		}

		private static void WriteString(BinaryWriter w, string s) {
			w.Write((ushort)s.Length);
			w.Write(Encoding.Unicode.GetBytes(s));
		}
	}
}
