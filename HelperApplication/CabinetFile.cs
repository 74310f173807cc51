// CabinetFile.cs: RalnoVia.BeyondMedia.HelperApp.CabinetFile, a Microsoft cabinet file (the .bmplugin and .bmskin
// packages) read in managed code. Folders stored uncompressed or with MSZIP are read; an MSZIP block is "CK" and a
// deflate block that may refer back into the folder's previous 32 KB, so DeflateStream gets that history in front
// of it as a stored block. Quantum and LZX folders and cabinet sets are not read (their files fail to extract).
// Extract remembers what it wrote, so DeleteExtractedFiles can take back exactly that.
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace RalnoVia.BeyondMedia.HelperApp
{
	public class CabinetFile
	{
		private const int _PREV_CABINET = 0x1, _NEXT_CABINET = 0x2, _RESERVE_PRESENT = 0x4;
		private const int _NAME_IS_UTF = 0x80;
		private const int _COMPRESS_NONE = 0, _COMPRESS_MSZIP = 1;
		private const int _HISTORY = 32768;

		private class Folder
		{
			public long Start;
			public int Blocks;
			public int Compression;
		}

		private class Entry
		{
			public string Name;
			public int Size;
			public int Offset;
			public int Folder;
		}

		private string _path;
		private ArrayList _folders = new ArrayList();
		private ArrayList _files = new ArrayList();
		private int _dataReserve;
		private ArrayList _extracted = new ArrayList();			// files written by Extract
		private ArrayList _createdDirectories = new ArrayList();	// directories it made for them, outermost first

		/// <summary>Reads the cabinet's file list; a file that is not a cabinet holds no files</summary>
		public CabinetFile(string path)
		{
			_path = path;
			try
			{
				ReadDirectory();
			}
			catch (Exception)
			{
				_folders.Clear();
				_files.Clear();
			}
		}

		public int FileCount
		{
			get { return _files.Count; }
		}

		/// <summary>Writes the file named (ignoring case) to destPath; false when the cabinet has no such file or it cannot be read</summary>
		public bool ExtractFile(string name, string destPath)
		{
			foreach (Entry entry in _files)
			{
				if (string.Compare(entry.Name, name, StringComparison.OrdinalIgnoreCase) != 0)
					continue;
				try
				{
					byte[] folder = ReadFolder(entry.Folder);
					using (FileStream stream = new FileStream(destPath, FileMode.Create, FileAccess.Write))
						stream.Write(folder, entry.Offset, entry.Size);
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}
			return false;
		}

		/// <summary>Writes every file under destDir with its path in the cabinet; handler hears of each file before it is
		/// written and may change where (ExtractedFileName). False when a file cannot be read or written.</summary>
		public bool Extract(string destDir, ProgressEventHandler handler)
		{
			byte[][] folders = new byte[_folders.Count][];
			try
			{
				for (int i = 0; i < _files.Count; i++)
				{
					Entry entry = (Entry)_files[i];
					string path = Path.Combine(destDir, entry.Name.Replace('\\', Path.DirectorySeparatorChar));
					if (!Path.GetFullPath(path).StartsWith(Path.GetFullPath(destDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar))
						return false;
					ProgressEventArgs args = new ProgressEventArgs(i, entry.Name, path);
					if (handler != null)
						handler(this, args);
					if (folders[entry.Folder] == null)
						folders[entry.Folder] = ReadFolder(entry.Folder);
					CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(args.ExtractedFileName)));
					using (FileStream stream = new FileStream(args.ExtractedFileName, FileMode.Create, FileAccess.Write))
					{
						if (!_extracted.Contains(args.ExtractedFileName))
							_extracted.Add(args.ExtractedFileName);
						stream.Write(folders[entry.Folder], entry.Offset, entry.Size);
					}
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>Deletes the files Extract wrote under destDir and, with removeDirectories, the directories it made that are now empty</summary>
		public void DeleteExtractedFiles(string destDir, bool removeDirectories)
		{
			string root = Path.GetFullPath(destDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			foreach (string file in _extracted)
			{
				try
				{
					if (Path.GetFullPath(file).StartsWith(root))
						File.Delete(file);
				}
				catch (Exception) {}
			}
			_extracted.Clear();
			for (int i = _createdDirectories.Count - 1; i >= 0 && removeDirectories; i--)
			{
				string dir = (string)_createdDirectories[i];
				try
				{
					if ((dir + Path.DirectorySeparatorChar).StartsWith(root) && Directory.GetFileSystemEntries(dir).Length == 0)
						Directory.Delete(dir);
				}
				catch (Exception) {}
			}
			_createdDirectories.Clear();
		}

		private void CreateDirectory(string dir)
		{
			int at = _createdDirectories.Count;
			for (string d = dir; d != null && !Directory.Exists(d); d = Path.GetDirectoryName(d))
				_createdDirectories.Insert(at, d);
			Directory.CreateDirectory(dir);
		}

		// CFHEADER, CFFOLDERs and CFFILEs
		private void ReadDirectory()
		{
			using (BinaryReader r = new BinaryReader(File.OpenRead(_path)))
			{
				if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "MSCF")
					throw new InvalidDataException("Not a cabinet file: " + _path);
				r.ReadBytes(12);						// reserved, cabinet size, reserved
				long filesOffset = r.ReadUInt32();
				r.ReadBytes(6);							// reserved, version
				int folders = r.ReadUInt16();
				int files = r.ReadUInt16();
				int flags = r.ReadUInt16();
				r.ReadBytes(4);							// set id, number in set
				int folderReserve = 0;
				if ((flags & _RESERVE_PRESENT) != 0)
				{
					int headerReserve = r.ReadUInt16();
					folderReserve = r.ReadByte();
					_dataReserve = r.ReadByte();
					r.ReadBytes(headerReserve);
				}
				for (int i = 0; i < ((flags & _PREV_CABINET) != 0 ? 2 : 0) + ((flags & _NEXT_CABINET) != 0 ? 2 : 0); i++)
					ReadName(r, false);					// names of the previous/next cabinet and disk
				for (int i = 0; i < folders; i++)
				{
					Folder folder = new Folder();
					folder.Start = r.ReadUInt32();
					folder.Blocks = r.ReadUInt16();
					folder.Compression = r.ReadUInt16() & 0xF;
					r.ReadBytes(folderReserve);
					_folders.Add(folder);
				}
				r.BaseStream.Position = filesOffset;
				for (int i = 0; i < files; i++)
				{
					Entry entry = new Entry();
					entry.Size = (int)r.ReadUInt32();
					entry.Offset = (int)r.ReadUInt32();
					entry.Folder = r.ReadUInt16();
					r.ReadBytes(4);						// date, time
					int attributes = r.ReadUInt16();
					entry.Name = ReadName(r, (attributes & _NAME_IS_UTF) != 0);
					_files.Add(entry);
				}
			}
		}

		// The whole uncompressed content of a folder (its CFDATA blocks in order)
		private byte[] ReadFolder(int index)
		{
			Folder folder = (Folder)_folders[index];
			if (folder.Compression != _COMPRESS_NONE && folder.Compression != _COMPRESS_MSZIP)
				throw new NotSupportedException("Cabinet compression " + folder.Compression + " is not supported");
			MemoryStream output = new MemoryStream();
			using (BinaryReader r = new BinaryReader(File.OpenRead(_path)))
			{
				r.BaseStream.Position = folder.Start;
				for (int i = 0; i < folder.Blocks; i++)
				{
					r.ReadUInt32();						// checksum
					int packed = r.ReadUInt16();
					int size = r.ReadUInt16();
					r.ReadBytes(_dataReserve);
					byte[] data = r.ReadBytes(packed);
					if (data.Length != packed)
						throw new EndOfStreamException("Cabinet data block is cut short");
					if (folder.Compression == _COMPRESS_NONE)
						output.Write(data, 0, packed);
					else
						Inflate(data, size, output);
				}
			}
			return output.ToArray();
		}

		// One MSZIP block appended to output: the history as a stored deflate block, then the block's own deflate data
		private static void Inflate(byte[] block, int size, MemoryStream output)
		{
			if (block.Length < 2 || block[0] != 'C' || block[1] != 'K')
				throw new InvalidDataException("MSZIP block without its CK signature");
			int history = (int)Math.Min(output.Length, _HISTORY);
			MemoryStream input = new MemoryStream();
			if (history > 0)
			{
				input.Write(new byte[] { 0, (byte)history, (byte)(history >> 8), (byte)~history, (byte)(~history >> 8) }, 0, 5);
				input.Write(output.GetBuffer(), (int)output.Length - history, history);
			}
			input.Write(block, 2, block.Length - 2);
			input.Position = 0;
			byte[] result = new byte[history + size];
			int read = 0, n;
			using (DeflateStream inflater = new DeflateStream(input, CompressionMode.Decompress))
				while (read < result.Length && (n = inflater.Read(result, read, result.Length - read)) > 0)
					read += n;
			if (read != result.Length)
				throw new InvalidDataException("MSZIP block is shorter than it says");
			output.Write(result, history, size);
		}

		private static string ReadName(BinaryReader r, bool utf8)
		{
			MemoryStream bytes = new MemoryStream();
			for (byte b = r.ReadByte(); b != 0; b = r.ReadByte())
				bytes.WriteByte(b);
			return (utf8 ? Encoding.UTF8 : Encoding.GetEncoding("iso-8859-1")).GetString(bytes.ToArray());
		}
	}
}
