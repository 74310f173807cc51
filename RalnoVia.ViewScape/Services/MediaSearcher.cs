using System;
using System.IO;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Threading;
using System.Collections;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

using RalnoVia;
using RalnoVia.Apps;
using RalnoVia.ViewScape.Widgets;

namespace RalnoVia.ViewScape.Services
{
	public class MediaSearcher
	{
		private class SearchCanceledException : Exception
		{
			public SearchCanceledException()
			{
			}
		}

		private class DirectorySearchInfo
		{
			public string Directory;
			public string Name;
			public int[] MediaItemsFound;
			public int FileCount;
			public int TotalFileCount;
			public ArrayList ChildDirectories;

			public DirectorySearchInfo(string directory)
			{
				Directory = directory;
				Name = Path.GetFileName(directory);
				MediaItemsFound = null;
				FileCount = 0;
				TotalFileCount = 0;
				ChildDirectories = null;
			}

			public bool HasMediaItems(int index)
			{
				if (MediaItemsFound == null) return false;
				if (MediaItemsFound[index] == 0) return false;

				return true;
			}

			public void AddMediaItem(int index, int mediaTypeCount)
			{
				if (MediaItemsFound == null) MediaItemsFound = new int[mediaTypeCount];

				MediaItemsFound[index]++;
			}

			public void AddDirectory(DirectorySearchInfo dsi)
			{
				if (ChildDirectories == null) ChildDirectories = new ArrayList();

				ChildDirectories.Add(dsi);
			}

			public int CalculateMediaItems(int index)
			{
				int result = 0;

				if (ChildDirectories != null) {
					foreach (DirectorySearchInfo child in ChildDirectories)
						result += child.CalculateMediaItems(index);
				}

				if (MediaItemsFound == null) return result; 
				return result + MediaItemsFound[index];
			}

			public float CalculateMediaItemDensity(int index)
			{
				if (TotalFileCount == 0) return 0.0f;
				return (float) CalculateMediaItems(index) / (float) TotalFileCount;
			}
		}

		private const int DRIVE_UNKNOWN		= 0;
		private const int DRIVE_NO_ROOT_DIR	= 1;
		private const int DRIVE_REMOVABLE	= 2;
		private const int DRIVE_FIXED		= 3;
		private const int DRIVE_REMOTE		= 4;
		private const int DRIVE_CDROM		= 5;
		private const int DRIVE_RAMDISK		= 6;

		private Form _form = null;

		private MediaTypeInfo[] _mediaTypes = new MediaTypeInfo[0];
		private Hashtable _extensionsEncountered = new Hashtable();

		private Thread _searchThread = null;

		private volatile bool _cancel = false;
		private bool _searchWasCanceled = false;
		private bool _searchHasCompleted = false;

		private ArrayList[] _mediaDirectories = new ArrayList[0];
		
		private ArrayList _excludedDirectories = new ArrayList();
		private ArrayList _searchDirectories = new ArrayList();

		private bool _searchSystemDirectories;
		private bool _searchHiddenDirectories;
		private bool _searchNetworkDrives = false;
		private bool _searchRemovableDrives = true;
		private bool _searchCdromDrives = false;
		private int _minFileSize;

		private int _totalDirectories = 0;
		private int _totalDirectoriesSearched = 0;

		private ArrayList _filesToAdd = new ArrayList();

		private EventHandler fComplete;
		private ProgressHandler fProgress;
		private SearchingDirectoryHandler fSearchingDirectory;
		private StatusChangedHandler fStatusChanged;
		private MediaItemFoundHandler fDirectoryFound;
		private MediaItemFoundHandler fFileFound;

		public MediaSearcher()
		{
			_extensionsEncountered[".wpl"] = "audio";	

			InitializeSearchParameters();
		}
	
		public void Initialize(Form form)
		{
			_form = form;
		}

		public ArrayList MediaTypes
		{
			get { return new ArrayList(_mediaTypes); }
			set {
				_mediaTypes = (MediaTypeInfo[]) value.ToArray(typeof(MediaTypeInfo));
				_mediaDirectories = new ArrayList[_mediaTypes.Length];
			}
		}

		public bool SearchSystemDirectories
		{
			get { return _searchSystemDirectories; }
			set { _searchSystemDirectories = value; }
		}

		public bool SearchHiddenDirectories
		{
			get { return _searchHiddenDirectories; }
			set { _searchHiddenDirectories = value; }
		}

		public bool SearchNetworkDrives
		{
			get { return _searchNetworkDrives; }
			set { _searchNetworkDrives = value; }
		}

		public bool SearchRemovableDrives
		{
			get { return _searchRemovableDrives; }
			set { _searchRemovableDrives = value; }
		}

		public bool SearchCdromDrives
		{
			get { return _searchCdromDrives; }
			set { _searchCdromDrives = value; }
		}

		public int MinFileSize
		{
			get { return _minFileSize; }
			set { _minFileSize = value; }
		}

		public ArrayList ExcludedDirectories
		{
			get { return _excludedDirectories; }
		}

		public ArrayList SearchDirectories
		{
			get { return _searchDirectories; }
		}

		public bool IsSearchRunning
		{
			get { return _searchThread != null; }
		}

		public bool SearchWasCanceled
		{
			get { return _searchWasCanceled; }
		}

		public bool SeachHasCompleted
		{
			get { return _searchHasCompleted; }
		}

		public event EventHandler Complete
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { fComplete += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { fComplete -= value; }
		}

		public event ProgressHandler Progress
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { fProgress += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { fProgress -= value; }
		}

		public event SearchingDirectoryHandler SearchingDirectory
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { fSearchingDirectory += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { fSearchingDirectory -= value; }
		}

		public event StatusChangedHandler StatusChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { fStatusChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { fStatusChanged -= value; }
		}

		public event MediaItemFoundHandler DirectoryFound 
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { fDirectoryFound += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { fDirectoryFound -= value; }
		}

		public event MediaItemFoundHandler FileFound
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { fFileFound += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { fFileFound -= value; }
		}

		public void AddDirectoryHandler(string mediaType, MediaItemFoundHandler handler)
		{
			if (mediaType == null || mediaType == string.Empty) {
				fDirectoryFound += handler;
				return;
			}

			int index = GetMediaTypeInfoIndex(mediaType);
			if (index == -1) return;

			_mediaTypes[index].DirectoryFound += handler;
		}

		public void RemoveDirectoryHandler(string mediaType, MediaItemFoundHandler handler)
		{
			if (mediaType == null || mediaType == string.Empty) {
				fDirectoryFound -= handler;
				return;
			}

			int index = GetMediaTypeInfoIndex(mediaType);
			if (index == -1) return;

			_mediaTypes[index].DirectoryFound -= handler;
		}

		public void AddFileHandler(string mediaType, MediaItemFoundHandler handler)
		{
			if (mediaType == null || mediaType == string.Empty) {
				fFileFound += handler;
				return;
			}

			int index = GetMediaTypeInfoIndex(mediaType);
			if (index == -1) return;

			_mediaTypes[index].FileFound += handler;
		}

		public void RemoveFileHandler(string mediaType, MediaItemFoundHandler handler)
		{
			if (mediaType == null || mediaType == string.Empty) {
				fFileFound -= handler;
				return;
			}

			int index = GetMediaTypeInfoIndex(mediaType);
			if (index == -1) return;

			_mediaTypes[index].FileFound -= handler;
		}

		public void Start()
		{
			if (_searchThread != null) return;

			InitializeSearchParameters();

			_cancel = false;
			_searchWasCanceled = false;

			_totalDirectories = 0;
			_totalDirectoriesSearched = 0;

			InvokeStatusChangedHandlers(SearchStatus.GatheringData);

			_searchThread = new Thread(new ThreadStart(SearchThread));
			_searchThread.Start();
		}

		public void Cancel()
		{
			if (_form != null) {
				if (_form.InvokeRequired)
					_form.Invoke(new StatusChangedHandler(InvokeStatusChangedHandlers), new object[] { SearchStatus.Canceling });
				else
					InvokeStatusChangedHandlers(SearchStatus.Canceling);
			}

			_cancel = true;
		}

		private void InitializeSearchParameters()
		{
			SingletonConfig.Instance.GetPropertyAsBool("MusicSearchSystemDirectories", out _searchSystemDirectories);
			SingletonConfig.Instance.GetPropertyAsBool("MusicSearchHiddenDirectories", out _searchHiddenDirectories);
			SingletonConfig.Instance.GetPropertyAsInt("MusicSearchMinimumFileSize", out _minFileSize);

			if (_excludedDirectories.Count == 0) {
				_excludedDirectories.Add(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));

				bool value;
				SingletonConfig.Instance.GetPropertyAsBool("MusicSearchProgramFiles", out value);
				if (!value) _excludedDirectories.Add(MicrosoftWindows.ProgramFilesDirectory);

				SingletonConfig.Instance.GetPropertyAsBool("MusicSearchWindowsDirectory", out value);
				if (!value) _excludedDirectories.Add(MicrosoftWindows.WindowsDirectory);
			}
		}

		private void SearchThread()
		{
			bool oldSearchNetworkDrives = _searchNetworkDrives;

			try {
				_filesToAdd.Clear();

				ArrayList directories = null;
				lock (_searchDirectories.SyncRoot) {
					if (_searchDirectories.Count == 0) {
						directories = new ArrayList();
						directories.AddRange(Directory.GetLogicalDrives());

					} else { 
						directories = (ArrayList) _searchDirectories.Clone();

						foreach (string dir in directories) {
							if (PathIsRoot(dir)) {
								int driveType = GetDriveType(dir);
								if (driveType == DRIVE_REMOTE) {
									_searchNetworkDrives = true;
								}
							}
						}
					}
				}

				CalculateTotalDirectories(directories);

				if (_form != null)
					_form.BeginInvoke(new StatusChangedHandler(InvokeStatusChangedHandlers), new object[] { SearchStatus.Searching });

				foreach (string dir in directories) {
					if (Directory.Exists(dir)) {
						ProcessTopLevelDirectory(SearchDirectory(new DirectoryInfo(dir), 0));
					} else {
						ReportNonSearchedDirectory(0);
					}
				}

				FlushLibraryModifications();

				if (_form != null) {
					_form.BeginInvoke(new ProgressHandler(InvokeProgressHandlers), new object[] {
						_totalDirectories, _totalDirectories });
				}

				_searchHasCompleted = true;

			} catch (SearchCanceledException) {
				_searchWasCanceled = true;

			} finally {
				_searchNetworkDrives = oldSearchNetworkDrives;

				if (_form != null) {
					_form.BeginInvoke(new StatusChangedHandler(InvokeStatusChangedHandlers), new object[] { SearchStatus.Complete });
					_form.BeginInvoke(new MethodInvoker(InvokeCompleteHandlers));
				}
			}
		}

		private void CalculateTotalDirectories(ArrayList directories)
		{
			_totalDirectories = directories.Count;

			foreach (string path in directories) {
				if (!Directory.Exists(path)) continue;

				DirectoryInfo di = new DirectoryInfo(path);
				try {
					if (ShouldSearchDirectory(di)) {
						_totalDirectories += di.GetDirectories().Length;
					}
				} catch (UnauthorizedAccessException) {
				} catch (IOException) {
				}
			}
		}

		private static bool IsSet(FileAttributes attributes, FileAttributes test)
		{
			return (attributes & test) == test;
		}
		
		private bool ShouldSearchDirectory(DirectoryInfo di)
		{
			string name = di.FullName;
			if (PathIsRoot(name)) {
				int driveType = GetDriveType(name);
				if (!_searchRemovableDrives && driveType == DRIVE_REMOVABLE)
					return false;
				if (!_searchCdromDrives && driveType == DRIVE_CDROM)
					return false;
				if (!_searchNetworkDrives && driveType == DRIVE_REMOTE)
					return false;

			} else {
				if (!_searchHiddenDirectories) {
					if (IsSet(di.Attributes, FileAttributes.Hidden))
						return false;
				}

				if (!_searchSystemDirectories) {
					if (IsSet(di.Attributes, FileAttributes.System))
						return false;
				}

				if (_excludedDirectories.Count > 0) {
					if (_excludedDirectories.Contains(name))
						return false;
				}
			}

			return true;
		}

		private DirectorySearchInfo SearchDirectory(DirectoryInfo directoryInfo, int level)
		{
			// a folder link inside a searched folder is not followed (on Linux /proc's links lead back up the tree, endlessly)
			if (!ShouldSearchDirectory(directoryInfo) || (level > 0 && IsSet(directoryInfo.Attributes, FileAttributes.ReparsePoint)))
				return ReportNonSearchedDirectory(level);

			string name = directoryInfo.FullName;

			if (_form != null)
				_form.BeginInvoke(new SearchingDirectoryHandler(InvokeSearchingDirectoryHandlers), new object[] { name });

			DirectorySearchInfo dsi = new DirectorySearchInfo(name);

			FileInfo[] files = new FileInfo[0];
			DirectoryInfo[] directories = new DirectoryInfo[0];
			try {
				files = directoryInfo.GetFiles();
				directories = directoryInfo.GetDirectories();
			} catch (UnauthorizedAccessException) {
				// An unreadable folder holds nothing for us; the search goes on.
			} catch (IOException) {
			}

			foreach (FileInfo fileInfo in files) {
				if (_cancel) throw new SearchCanceledException();
			
				if (IsSet(fileInfo.Attributes, FileAttributes.Hidden)) continue;

				dsi.FileCount++;
				dsi.TotalFileCount++;

				ProcessFile(fileInfo, dsi);
			}

			foreach (DirectoryInfo childDirectoryInfo in directories) {
				if (_cancel) throw new SearchCanceledException();

				DirectorySearchInfo childDsi = ProcessDirectory(SearchDirectory(childDirectoryInfo, level + 1));
				if (childDsi != null) {
					dsi.TotalFileCount += childDsi.TotalFileCount;
					if (PassesAnyTests(childDsi)) {
						dsi.AddDirectory(childDsi);
					}
				}
			}

			ReportDirectory(level);

			return dsi;
		}

		private int GetMediaTypeInfoIndex(string mediaType)
		{
			for (int i = 0; i < _mediaTypes.Length; i++) {
				if (_mediaTypes[i].MediaType == mediaType)
					return i;
			}

			return -1;
		}

		private void ReportDirectory(int level)
		{
			if (level >= 2) return;

			_totalDirectoriesSearched += 1;
			if (_form != null) {
				_form.BeginInvoke(new ProgressHandler(InvokeProgressHandlers), new object[] {
					_totalDirectoriesSearched, _totalDirectories });
			}
		}

		private DirectorySearchInfo ReportNonSearchedDirectory(int level)
		{
			ReportDirectory(level);
			return null;
		}

		private void ProcessFile(FileInfo fi, DirectorySearchInfo dsi)
		{
			string name = fi.Name;
			long length = fi.Length;

			int index = name.LastIndexOf('.');
			if (index == -1) return;
			string ext = name.Substring(index);

			string perceivedType = string.Empty;

			if (_extensionsEncountered.Contains(ext)) {
				perceivedType = _extensionsEncountered[ext] as string;
			} else {
				RegistryKey key = Registry.ClassesRoot.OpenSubKey(ext);
				if (key == null) {
					_extensionsEncountered[ext] = string.Empty;
					return;
				}

				perceivedType = key.GetValue("PerceivedType", string.Empty) as string;
				_extensionsEncountered[ext] = perceivedType;
				key.Close();
			}

			if (perceivedType == string.Empty) return;

			int mediaTypeInfoIndex = GetMediaTypeInfoIndex(perceivedType);
			if (mediaTypeInfoIndex == -1) return;

			if (_mediaTypes[mediaTypeInfoIndex].ShouldFilterOn(MediaSearchFilter.ConfigMinFileSize))
				if (length < (int)_minFileSize) return;

			if (_mediaTypes[mediaTypeInfoIndex].ShouldFilterOn(MediaSearchFilter.MinFileSize))
				if (length < _mediaTypes[mediaTypeInfoIndex].MinFileSize) return;

			if (_mediaTypes[mediaTypeInfoIndex].AddToLibrary)
				AddFileToLibrary(fi.FullName);

			dsi.AddMediaItem(mediaTypeInfoIndex, _mediaTypes.Length);
		}

		private void AddFileToLibrary(string path)
		{
			_filesToAdd.Add(path);
			if (_filesToAdd.Count > 20) FlushLibraryModifications();
		}

		private void FlushLibraryModifications()
		{
			if (_filesToAdd.Count == 0) return;

			try {
				SingletonWMPlayer.Instance.AddFilesToLibrary(_filesToAdd);
				_filesToAdd.Clear();
			} catch {}
		}

		private void ProcessTopLevelDirectory(DirectorySearchInfo dsi)
		{
			if (dsi == null) return;
			if (dsi.ChildDirectories == null) return;

			foreach (DirectorySearchInfo childDsi in dsi.ChildDirectories) {
				for (int i = 0; i < _mediaTypes.Length; i++) {
					if (PassesTest(childDsi, i)) {
						AddMediaDirectory(childDsi, i);
					}
				}
			}
		}

		private DirectorySearchInfo ProcessDirectory(DirectorySearchInfo dsi)
		{
			if (dsi == null) return null;

			if (!PassesAnyTests(dsi)) {
				if (dsi.ChildDirectories == null) return dsi;

				foreach (DirectorySearchInfo childDsi in dsi.ChildDirectories) {
					for (int i = 0; i < _mediaTypes.Length; i++) {
						if (PassesTest(childDsi, i)) {
							AddMediaDirectory(childDsi, i);
						}
					}
				}
			}

			return dsi;
		}
			
		private delegate void MediaItemFoundInvoker(int mediaTypeIndex, string[] paths);

		private void InvokeDirectoryFoundHandlers(int mediaTypeIndex, string[] paths)
		{
			if (fDirectoryFound != null) {
				for (int i = 0; i < paths.Length; i++)
					fDirectoryFound(_mediaTypes[mediaTypeIndex].MediaType, paths[i]);
			}

			for (int i = 0; i < paths.Length; i++)
				_mediaTypes[mediaTypeIndex].RaiseDirectoryFound(paths[i]);
		}

		private void InvokeFileFoundHandlers(int mediaTypeIndex, string[] paths)
		{
			if (fFileFound != null) {
				for (int i = 0; i < paths.Length; i++)
					fFileFound(_mediaTypes[mediaTypeIndex].MediaType, paths[i]);
			}

			for (int i = 0; i < paths.Length; i++)
				_mediaTypes[mediaTypeIndex].RaiseFileFound(paths[i]);
		}

		private void InvokeProgressHandlers(int completed, int total)
		{
			if (fProgress != null)
				fProgress(completed, total);
		}

		private void InvokeSearchingDirectoryHandlers(string directory)
		{
			if (fSearchingDirectory != null)
				fSearchingDirectory(directory);
		}

		private void InvokeStatusChangedHandlers(SearchStatus status)
		{
			if (fStatusChanged != null)
				fStatusChanged(status);
		}

		private void InvokeCompleteHandlers()
		{
			_searchThread = null;

			if (fComplete != null)
				fComplete(this, EventArgs.Empty);
		}

		private void AddMediaDirectory(DirectorySearchInfo dsi, int mediaTypeIndex)
		{
			if (_mediaDirectories[mediaTypeIndex] == null)
				_mediaDirectories[mediaTypeIndex] = new ArrayList();

			if (!_mediaDirectories[mediaTypeIndex].Contains(dsi.Directory)) {
				_mediaDirectories[mediaTypeIndex].Add(dsi.Directory);
			}

			if (_mediaTypes[mediaTypeIndex].HasDirectoryHandlers || fDirectoryFound != null) {
				if (_form != null) {							
					_form.BeginInvoke(new MediaItemFoundInvoker(InvokeDirectoryFoundHandlers), new object[] {
						mediaTypeIndex, new string[] { dsi.Directory } });
				}
			}
		}

		private bool PassesAnyTests(DirectorySearchInfo dsi)
		{
			for (int i = 0; i < _mediaTypes.Length; i++) {
				if (PassesTest(dsi, i)) return true;
			}
			
			return false;
		}

		private bool PassesTest(DirectorySearchInfo dsi, int index)
		{
			if (_mediaTypes[index].ShouldFilterOn(MediaSearchFilter.ItemCount)) {
				if (dsi.HasMediaItems(index)) {
					if (dsi.MediaItemsFound[index] >= _mediaTypes[index].ItemCount)
						return true;
				}
			}

			if (_mediaTypes[index].ShouldFilterOn(MediaSearchFilter.NameHints)) {
				if (dsi.FileCount == 0) {
					for (int i = 0; i < _mediaTypes[index].NameHintsArray.Length; i++) {
						if (dsi.Name.IndexOf(_mediaTypes[index].NameHintsArray[i]) != -1)
							return true;
					}
				}
			}

			if (_mediaTypes[index].ShouldFilterOn(MediaSearchFilter.Density)) {
				if (dsi.CalculateMediaItemDensity(index) < _mediaTypes[index].MediaFolderDensity)
					return false;
			}

			return true;
		}

		[System.Runtime.InteropServices.DllImport("shell32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		private static extern bool PathIsSlow(string pszFile, int attributes);

		// shlwapi's PathIsRoot and kernel32's GetDriveType, answered by System.IO (DriveInfo's DriveType values
		// are the DRIVE_* numbers above), which also works where those DLLs are absent (Mono on Linux).
		private static bool PathIsRoot(string pszFile) { return Path.GetPathRoot(pszFile) == pszFile; }

		private static int GetDriveType(string lpRootPathName) { try { return (int) new DriveInfo(lpRootPathName).DriveType; } catch (Exception) { return DRIVE_UNKNOWN; } }
	}
}
