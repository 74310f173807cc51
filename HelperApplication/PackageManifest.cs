/*
 * Reads a package's XML manifest and carries out the registration steps it lists. Load parses the
 * file with external resolution turned off, copies six optional top-level elements into fields and
 * keeps the parsed document. RegisterPackage then walks each Register element and hands it to
 * RegisterAction. RegisterAction copies a file or runs an assembly-cache, assembly or COM server
 * tool as a separate process. A null document makes RegisterPackage return at once, so Load must
 * succeed first. Paths named in the manifest are resolved against the install path and refused if
 * they land outside it.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Xml;
using RalnoVia.Apps;

namespace RalnoVia.BeyondMedia.HelperApp
{
	using BeyondMedia = RalnoVia.Apps.BeyondMedia;

	public class Manifest
	{
		public Manifest() : this(ManifestType.Unknown)
		{
		}
		public Manifest(ManifestType type)
		{
			_type = type;
		}
		public bool Load(string path)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				// Clearing the resolver stops the parser from fetching external DTDs or entities
				// that the manifest refers to.
				doc.XmlResolver = null;
				doc.Load(path);
				XmlNode node = doc.DocumentElement.SelectSingleNode("Name");
				if (node != null)
					_name = node.InnerText;
				node = doc.DocumentElement.SelectSingleNode("InstallTo");
				if (node != null)
					_installTo = node.InnerText;
				node = doc.DocumentElement.SelectSingleNode("Author");
				if (node != null)
					_author = node.InnerText;
				node = doc.DocumentElement.SelectSingleNode("Description");
				if (node != null)
					_description = node.InnerText;
				node = doc.DocumentElement.SelectSingleNode("Version");
				if (node != null)
					_version = node.InnerText;
				node = doc.DocumentElement.SelectSingleNode("Website");
				if (node != null)
					_website = node.InnerText;
				_document = doc;
			}
			catch
			{
				_document = null;
				return false;
			}
			return true;
		}
		public ManifestType Type
		{
			get { return _type; }
		}
		public string Name
		{
			get { return _name; }
		}
		public string InstallTo
		{
			get { return _installTo; }
		}
		public string Author
		{
			get { return _author; }
		}
		public string Description
		{
			get { return _description; }
		}
		public string Version
		{
			get { return _version; }
		}
		public string Website
		{
			get { return _website; }
		}
		public XmlDocument Data
		{
			get { return _document; }
		}
		public void RegisterPackage(string installPath)
		{
			if (_document == null) return;
			// Register elements are handled in document order. An exception from one stops the
			// loop and leaves earlier actions in place, which is why the installer forms catch it
			// and delete the extracted files.
			XmlNodeList nodes = _document.DocumentElement.SelectNodes("Register");
			foreach (XmlNode node in nodes)
				RegisterAction(installPath, node as XmlElement);
		}
		public void UnregisterPackage(string installPath)
		{
			if (_document == null) return;
			XmlNodeList nodes = _document.DocumentElement.SelectNodes("Register");
			foreach (XmlNode node in nodes)
				UnregisterAction(installPath, node as XmlElement);
		}
		private enum RegisterLocation
		{
			Current,
			AssemblyCache,
			InstallDirectory
		}
		/// <summary>
		/// Matched case-insensitively against a Type attribute, with CopyToInstallDir used when the
		/// attribute is absent.
		/// </summary>
		private enum RegisterType
		{
			CopyToInstallDir,
			CopyToAssemblyCache,
			RegisterAssembly,
			RegisterServer
		}
		private void InstallToGlobalAssemblyCache(string file)
		{
			// The cache tool is looked for in InstallDirectory, not on the system path. The wait
			// is capped at five seconds and the exit code is not read, so only a missing tool
			// raises an error.
			string gac = Path.Combine(BeyondMedia.InstallDirectory, "gacutil.exe");
			if (!File.Exists(gac))
				throw new ApplicationException("Could not find gacutil.exe");
			string args = "/silent /if \"" + file + "\"";
			Process proc = Process.Start(gac, args);
			proc.WaitForExit(5000);
			proc.Close();
		}
		private string CopyToInstallDirectory(string file)
		{
			// Only the file name is kept, so bin\Foo.dll lands as InstallDirectory\Foo.dll,
			// overwriting any file of that name.
			string path = Path.Combine(BeyondMedia.InstallDirectory, Path.GetFileName(file));
			File.Copy(file, path, true);
			return path;
		}
		private void RegisterAssembly(string file, RegisterLocation location)
		{
			string cmd = Path.Combine(BeyondMedia.InstallDirectory, "regasm.exe");
			if (!File.Exists(cmd))
				throw new ApplicationException("Could not find regasm.exe");
			string args = String.Empty;
			// Current adds /codebase so the registry records the file where it was extracted.
			// AssemblyCache omits it because the file is put into the cache after regasm runs.
			// InstallDirectory registers a copy made by CopyToInstallDirectory.
			switch (location)
			{
				case RegisterLocation.Current:
					args = "/codebase /s \"" + file + "\"";
					break;
				case RegisterLocation.AssemblyCache:
					args = "/s \"" + file + "\"";
					break;
				case RegisterLocation.InstallDirectory:
					args = "/codebase /s \"" + CopyToInstallDirectory(file) + "\"";
					break;
			}
			Process proc = Process.Start(cmd, args);
			proc.WaitForExit(5000);
			proc.Close();
			if (location == RegisterLocation.AssemblyCache)
				InstallToGlobalAssemblyCache(file);
		}
		private void RegisterServer(string file)
		{
			string cmd = Path.Combine(MicrosoftWindows.WindowsDirectory, "system32\\regsvr32.exe");
			if (!File.Exists(cmd))
				throw new ApplicationException("Could not find regsvr32.exe");
			string args = "/s \"" + file + "\"";
			Process proc = Process.Start(cmd, args);
			proc.WaitForExit(5000);
			proc.Close();
		}
		private void RegisterAction(string installPath, XmlElement element)
		{
			if (element == null) return;
			RegisterType type = RegisterType.CopyToInstallDir;
			if (element.HasAttribute("Type"))
			{
				string str = element.GetAttribute("Type");
				try
				{
					// Enum.Parse also accepts a numeric string, so Type="2" selects
					// RegisterAssembly; any unparsable value becomes an ApplicationException
					// naming it.
					type = (RegisterType) Enum.Parse(typeof(RegisterType), str, true);
				}
				catch
				{
					throw new ApplicationException("Unknown registration action specified: " + str);
				}
			}
			// Backslashes are turned into the platform separator before combining, so bin\Foo.dll
			// under C:\Pkg gives C:\Pkg\bin\Foo.dll. A rooted text replaces installPath entirely,
			// and the next check then refuses it unless it lies inside.
			string path = Path.Combine(installPath, element.InnerText.Replace('\\', Path.DirectorySeparatorChar));
			if (!IsWithinDirectory(installPath, path))
				throw new ApplicationException("Invalid file path specified: " + element.InnerText);
			if (!File.Exists(path))
				throw new ApplicationException("Could not find required file: " + path);
			switch (type)
			{
				case RegisterType.CopyToInstallDir:
					CopyToInstallDirectory(path);
					break;
				case RegisterType.CopyToAssemblyCache:
					InstallToGlobalAssemblyCache(path);
					break;
				case RegisterType.RegisterAssembly:
					RegisterLocation loc = RegisterLocation.Current;
					if (element.HasAttribute("Location"))
					{
						string str = element.GetAttribute("Location");
						try
						{
							loc = (RegisterLocation) Enum.Parse(typeof(RegisterLocation), str, true);
						}
						catch
						{
							throw new ApplicationException("Unknown registration location specified: " + str);
						}
					}
					RegisterAssembly(path, loc);
					break;
				case RegisterType.RegisterServer:
					RegisterServer(path);
					break;
			}
		}
		private void UnregisterAction(string installPath, XmlElement element)
		{
		}
		/// <summary>
		/// Both paths are made absolute, stripped of trailing separators and compared without
		/// regard to case. The separator appended to root stops a sibling prefix from passing: with
		/// root C:\Plugins, C:\PluginsOld\x.dll fails while C:\Plugins\Foo passes. An empty
		/// argument stands for the current directory.
		/// </summary>
		private static bool IsWithinDirectory(string baseDir, string path)
		{
			char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
			string root = Path.GetFullPath(String.IsNullOrEmpty(baseDir) ? "." : baseDir).TrimEnd(separators);
			string full = Path.GetFullPath(String.IsNullOrEmpty(path) ? "." : path).TrimEnd(separators);
			return full.Equals(root, StringComparison.OrdinalIgnoreCase) ||
				full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
		}

		private ManifestType _type = ManifestType.Unknown;
		private string _name = String.Empty;
		private string _installTo = String.Empty;
		private string _author = String.Empty;
		private string _description = String.Empty;
		private string _version = "1.0.0.0";
		private string _website = String.Empty;
		private XmlDocument _document = null;
	}
}
