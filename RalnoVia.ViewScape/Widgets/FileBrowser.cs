/*
 * Hosts one or more browse views and fills the visible one with a directory's contents, filtered
 * by a list of extensions. Root directories come from a configuration array, or else from the
 * machine's non-floppy drives. When configured roots are in use, navigation, shortcuts and going
 * back stay confined beneath them. Views added as children start hidden, the first one becomes
 * current, and SwitchView or the view keys cycle through them, rebuilding the listing on each
 * switch. Every rebuild goes through BuildView, which replaces the current directory, repopulates
 * the view, refreshes the three text windows and reselects the directory just left. Events from
 * the current view are passed on as this browser's own events.
 */
#region Using directives

using System;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using DirectX = Microsoft.DirectX;
using MDDT = Microsoft.DirectX.Direct3D;

using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Services;

using RalnoVia.ViewScape.Input;

using RalnoVia.Commands;
using RalnoVia.Configuration;

using RalnoVia.Util;
using RalnoVia.Util.Helpers;

using RalnoVia.Apps;

#endregion

namespace RalnoVia.ViewScape.Widgets
{
    public class FileBrowser : AnimationWindow, IStringList
    {
        private const string _WILDCARD_EXTENSION          = ".*";
        private const string _SHORTCUT_EXTENSION          = ".lnk";

        /// <summary>
        /// Entries are compared against file.Extension.ToLower(), so they match only when stored in
        /// lower case with the leading dot, such as ".txt". A ".*" entry admits every file.
        /// </summary>
        private ArrayList    _extensions                  = null;
        /// <summary>
        /// Holds DirectoryInfo objects built only from paths that existed when the roots were
        /// loaded. An empty list makes BuildView do nothing.
        /// </summary>
        private ArrayList    _rootDirs                    = null;
        /// <summary>
        /// True only while configured roots are in use. In that mode the listing is confined to the
        /// roots, and back-navigation is handled here rather than passed on.
        /// </summary>
        private bool         _usingDirs                   = false;
        /// <summary>
        /// Null means the top-level view that lists the roots. The CurrentDirectory setter never
        /// leaves a directory here that did not exist when it was set.
        /// </summary>
        private DirectoryInfo _directory                  = null;
        /// <summary>
        /// The view that is currently visible, or null until the first browse view is shown.
        /// </summary>
        private IBrowseView  _browser                     = null;
        
        private string       _topLevelDirName             = "My Computer";

        private TextWindow   _dirText                     = null;
        private TextWindow   _itemText                    = null;
        private TextWindow   _itemNumText                 = null;

        /// <summary>
        /// Every accepted browse view, in the order it was added. SwitchView cycles through this
        /// order.
        /// </summary>
        private ArrayList    _views                       = null;

        private CommandExecuteHandler _changeViewHandler  = null;

        private ArrayList    _backKeys                    = null;
        private ArrayList    _viewKeys                    = null;
        
        #region Events

        public event BrowseEventHandler BrowseItemExecuted;
        public event BrowseEventHandler BrowseItemPlayed;
        public event BrowseEventHandler BrowseItemSelected;
        public event BrowseEventHandler DirectoryNavigated;
        #endregion // Events

        #region Constructors

        public FileBrowser()
        {
            CommonInit( null );
        }

        public FileBrowser( string directoriesSetting )
        {
            CommonInit( directoriesSetting );
        }
        #endregion // Constructors

        /// <summary>
        /// Both constructors end up here. Skin defaults are present only when the root list is
        /// loaded and a change to the directories setting is watched. The back keys start as the
        /// global exit keys and the view keys start as V.
        /// </summary>
        public void CommonInit( string directoriesSetting )
        {
            _extensions = new ArrayList();
            _rootDirs = new ArrayList();

            if( SingletonSkinLayer.Instance.DefaultsFor( this ) != null )
            {
                Setting directories = SingletonConfig.Instance.GetSettingInfo( directoriesSetting );
                if( directories != null )
                {
                    directories.Changed += new EventHandler( this.OnDirectoriesChanged );
                }
                LoadRootObjects( _rootDirs, directoriesSetting );
            }

            _backKeys = new ArrayList();
            _backKeys.AddRange( GlobalKeys.Exit );

            _viewKeys = new ArrayList();
            _viewKeys.Add( Keys.V );

            _dirText = new TextWindow();
            this.Add( _dirText );

            _itemText = new TextWindow();
            this.Add( _itemText );

          _itemNumText = new TextWindow();
            this.Add( _itemNumText );

            _views = new ArrayList();

            _changeViewHandler = new CommandExecuteHandler( this.ChangeViewCommand_Execute );

            // Only an instance whose exact type is FileBrowser applies defaults at this point;
            // derived types skip it here.
            if (typeof(FileBrowser) == this.GetType())
            {
                base.ApplyDefaults();
            }
        }

        #region Overriden methods

        /// <summary>
        /// Keys that the base class has already handled are ignored.
        /// </summary>
        public override void OnKeyDown(object sender, KeyEventArgs e)
        {
            base.OnKeyDown(sender, e);
            
            if( e.Handled ) { return; }

            // A back key is consumed only when going back succeeds. Otherwise it passes on, for
            // example at the top of the configured roots or when drives are in use.
            if( _backKeys.Contains( e.KeyData ) && TryToGoBack() )
            {
                e.Handled = true;
                return;
            }

            // View keys are always consumed, even when switching fails. The sound then tells the
            // user whether the switch happened.
            if( _viewKeys.Contains( e.KeyData ) )
            {
                e.Handled = true;
                
                if( SwitchView() )
                {
                    SingletonSoundCache.Instance.PlaySound( DefaultSoundList.Select );
                }
                else
                {
                    SingletonSoundCache.Instance.PlaySound( DefaultSoundList.NoMove );
                }
            }
        }

        public override void OnSSMsg(SSMsgEvent msg)
        {
            base.OnSSMsg(msg);

            if (msg.Handled)
            {
                return;
            }

            switch(msg.Message)
            {
                // A Back message is left alone while the window is hidden, so it can reach other
                // receivers.
                case SSMsg.Back:
                    if (!this.IsWindowShown())
                    {
                        return;
                    }
             
                    if( TryToGoBack() )
                    {
                        msg.Handled = true;
                    }
                    break;
            }
        }
        #endregion // Overriden methods

        #region Overriden Window Properties
        
        [DefaultSkinnable]
        public ArrayList Extensions
        {
            get
            {
                return _extensions;
            }
            set
            {
                _extensions = value;
            }
        }

        [DefaultSkinnable]
        public TextWindow DirText
        {
            get
            {
                return _dirText;
            }
        }

        /// <summary>
        /// A null value is stored as an empty string, so SyncText never writes null into the
        /// directory text.
        /// </summary>
        public string TopLevelDirectoryName
        {
            get
            {
                return _topLevelDirName;
            }
            set
            {
                _topLevelDirName = (value != null) ? value : string.Empty;
            }
        }

        [DefaultSkinnable]
        public TextWindow ItemText
        {
            get
            {
                return _itemText;
            }
        }

        [DefaultSkinnable]
        public TextWindow ItemNumText
        {
            get
            {
                return _itemNumText;
            }
        }

        public bool UsingDirs
        {
            get
            {
                return _usingDirs;
            }
            set
            {
                _usingDirs = value;
            }
        }       

        public DirectoryInfo CurrentDirectory
        {
            get
            {
                return _directory;
            }
            // A directory that does not exist is stored as null. BuildView then falls back to the
            // root listing instead of failing inside the view.
            set
            {
                if (value == null)
                {
                    _directory = value;
                    return;
                }

                if (!value.Exists)
                {
                    _directory = null;
                    return;
                }

                _directory = value;
            }
        }

        /// <summary>
        /// Each assignment registers the named command and adds one more subscription, so setting
        /// the same name twice makes every execution switch views twice.
        /// </summary>
        public string ChangeViewCommand
        {
            set
            {
                if (value == null || value == String.Empty)
                {
                    Trace.WriteLine("FileBrowser.ChangeViewCommand is null or empty");
                    return;
                }

                Command cmd = SingletonCommandManager.Instance.Register(value);
                if (cmd == null)
                {
                    Trace.WriteLine("Unable to attach to ChangeViewCommand: " + value);
                    return;
                }

                cmd.Execute += this._changeViewHandler;
            }
        }

        public IBrowseView CurrentBrowser
        {
            get
            {
                return _browser;
            }
        }

        /// <summary>
        /// Returns -1 while no view is shown, and assignments are ignored in that state.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                if (_browser == null)
                {
                    return -1;
                }

                return _browser.CurrentIndex;
            }
            set
            {
                if (_browser == null)
                {
                  return;
                }

                _browser.CurrentIndex = value;
            }
        }

        #endregion // Overriden Window Properties

        #region Overriden AddChild methods

        /// <summary>
        /// A string child becomes an extension filter. A browse view that is also a Window is added
        /// hidden and has its events wired to this browser. Any other child goes to the base
        /// implementation.
        /// </summary>
        protected override void AddChildCore(object child)
        {
            string ext = child as string;
            if (ext != null)
            {
                this.AddNewExtenstion(ext);
                return;
            }

            IBrowseView view = child as IBrowseView;
            if (view == null)
            {
                base.AddChildCore(child);
                return;
            }

            Window win = child as Window;
            if (win == null)
            {
                Logging.WriteLog("FileBrowser: Unable to add a browsable viewer that isn't a window");
                return;
            }

            this.Add(win);            
            win.Visible = false;

            view.DirectoryNavigated += new BrowseEventHandler(this.OnDirectoryNavigated);
            view.FileExecuted       += new BrowseEventHandler(this.OnFileExecuted);
            view.BrowseItemPlayed   += new BrowseEventHandler(this.OnBrowseItemPlayed);
            view.BrowseItemChanged  += new BrowseEventHandler(this.OnItemChanged);
            _views.Add(child);

            // Only the first view added becomes visible. Views added later wait until SwitchView
            // reaches them.
            if (_browser != null)
            {
                return;
            }

            this.ShowView(view);
        }
        protected override void AddTextCore(string text)
        {
            this.AddNewExtenstion(text);
        }
        #endregion // Overriden AddChild Methods

        #region Public methods

        /// <summary>
        /// Rebuilds first, so that the event carries the directory actually shown, which may be
        /// null if the path was missing.
        /// </summary>
        public void NavigateToDirectory(string dir)
        {
            BuildView(dir);

            this.RaiseDirectoryNavigatedEvent();
        }

        /// <summary>
        /// Lists only the top level of dir, as full paths. It returns an empty list for null and
        /// applies the same extension rule as the listing, without the shortcut exception.
        /// </summary>
        public ArrayList GetFiles(DirectoryInfo dir)
        {
            ArrayList list = new ArrayList();

            if (dir == null)
            {
                return list;
            }

            FileInfo[] files = dir.GetFiles();

            foreach (FileInfo file in files)
            {
                if (_extensions.Contains(file.Extension.ToLower()) || _extensions.Contains(_WILDCARD_EXTENSION))
                {
                    list.Add(file.FullName);
                }
            }

            return list;
        }

        /// <summary>
        /// For a file item, lists the files in the item's folder and reports the item itself
        /// through startingFile. For a folder item, startingFile stays null. It throws when the
        /// path no longer exists.
        /// </summary>
        public ArrayList GetFiles(FileItem item, out string startingFile)
        {
            startingFile = null;
            
            DirectoryInfo dir;
            if (item.IsFile)
            {
                if (!File.Exists(item.FullPath))
                {
                    throw new FileNotFoundException(item.FullPath + " could not be found.");
                }

                FileInfo file = new FileInfo(item.FullPath);
                dir = file.Directory;
                startingFile = item.FullPath;
            }
            else
            {
                if (!Directory.Exists(item.FullPath))
                {
                    throw new DirectoryNotFoundException(item.FullPath + " could not be found.");
                }
                dir = new DirectoryInfo(item.FullPath);
            }

            return GetFiles(dir);
        }


		/// <summary>
		/// The configured limit counts subdirectory levels below dir and is raised by one to count
		/// dir itself. A configured value of 0 becomes 1, so only dir's own files are listed. A
		/// negative value is left unchanged, and the recursion then never reaches zero.
		/// </summary>
		public ArrayList GetFilesRecursive( DirectoryInfo dir )
		{
			int maxRecursion = 0;
			SingletonConfig.Instance.GetPropertyAsInt( "MaxFileDirectoryRecursion", out maxRecursion );
			if( maxRecursion >= 0 )
			{
				maxRecursion++;
			}
            
			return GetFilesRecursive( dir, maxRecursion );
        }
		public ArrayList GetFilesRecursive( DirectoryInfo dir, int maxRecursion )
		{
			ArrayList list = new ArrayList();

			// Zero means the depth is used up. A negative value is never decremented, so the depth
			// is unbounded.
			if( 0 == maxRecursion )
			{
				return list;
			}
			else if( maxRecursion > 0 )
			{
				maxRecursion--;
			}

			try
			{
				if( dir == null )
				{
					return list;
				}

				FileInfo[] files = dir.GetFiles();

				foreach( FileInfo file in files )
				{
					if( _extensions.Contains( file.Extension.ToLower() ) || _extensions.Contains( _WILDCARD_EXTENSION ) )
					{
						list.Add( file.FullName );
					}
				}

				DirectoryInfo[] subDirs = dir.GetDirectories();

				foreach( DirectoryInfo sub in subDirs )
				{
					ArrayList subList;
					// A subdirectory that fails is traced and skipped, so the files from its
					// siblings are still collected.
					try
					{
						subList = GetFilesRecursive( sub, maxRecursion );
					}
					catch( Exception )
					{
						if( ( sub != null ) && ( sub.Name != null ) )
						{
							Trace.WriteLine( "Unable to get files for directory " + sub.Name ); 
						}
						continue;
					}
					list.AddRange( subList );
				}
			}
			catch( Exception )
			{
				if( ( dir != null ) && ( dir.Name != null ) )
				{
					Trace.WriteLine( "Unable to get files for directory " + dir.Name ); 
				}
			}

			return list;
		}

        /// <summary>
        /// Resolves the item in the same way as GetFiles, but collects through the depth-limited
        /// recursive search.
        /// </summary>
        public ArrayList GetFilesRecursive(FileItem item, out string startingFile)
        {
            startingFile = null;
            
            DirectoryInfo dir;
            if (item.IsFile)
            {
                if (!File.Exists(item.FullPath))
                {
                    throw new FileNotFoundException(item.FullPath + " could not be found.");
                }

                FileInfo file = new FileInfo(item.FullPath);
                dir = file.Directory;
                startingFile = item.FullPath;
            }
            else
            {
                if (!Directory.Exists(item.FullPath))
                {
                    throw new DirectoryNotFoundException(item.FullPath + " could not be found.");
                }
                dir = new DirectoryInfo(item.FullPath);
            }

            return GetFilesRecursive(dir);
        }

        /// <summary>
        /// Needs at least two views and a current one. The next view after the current one is
        /// chosen with wrap-around: with three views and the current at index 2, (2 + 1) % 3 picks
        /// index 0. If the current view is not in the list, index 0 is assumed, so index 1 is
        /// shown.
        /// </summary>
        public bool SwitchView()
        {
            if (_views.Count <= 1)
            {
                Logging.WriteLog("Warning: Unable to switch file browser views without 2 or more different views defined.");
                return false;
            }

            if (_browser == null)
            {
                Logging.WriteLog("Warning: No browser view is set to switch from.");
                return false;
            }

            int curIndex = 0;

            if (_browser != null)
            {
                for (int i = 0; i < _views.Count; i++)
                {
                    IBrowseView curView = (IBrowseView)_views[i];
                    if (curView != null && curView == _browser)
                    {
                        curIndex = i;
                        break;
                    }
                }
            }

            curIndex += 1;
            curIndex %= _views.Count;

            return this.ShowView(_views[curIndex] as IBrowseView);
          }
        #endregion // Public methods

        #region Protected methods

        /// <summary>
        /// Rebuilds the listing for the directory already shown, or for the root listing when none
        /// is set.
        /// </summary>
        protected void BuildView()
        {
            string curPath = null;
            if (this.CurrentDirectory != null)
            {
                curPath = this.CurrentDirectory.FullName;
            }
            BuildView(curPath);
        }

        /// <summary>
        /// Expects a current view to have been set, because the view's item count and index are
        /// read after it is repopulated.
        /// </summary>
        protected void BuildView(string path)
        {
            if (_rootDirs == null)
            {
                return;
            }

            if (_rootDirs.Count < 1)
            {
                return;
            }
            
            // replaces the current directory
            DirectoryInfo current = this.CurrentDirectory;
            // Clearing the directory first makes a null path give the root listing. A path that
            // does not exist is also turned into null by the setter.
            this.CurrentDirectory = null;
            if (path != null)
            {
                this.CurrentDirectory = new DirectoryInfo(path);
            }
            
            if (this.CurrentDirectory == null)
            {
                ShowRootDirectory();
            }
            else
            {
                ShowCurrentDirectory();
            }

            this.SyncText(_browser.CurrentItem, _browser.CurrentIndex + 1, _browser.Count);

            // After going up, the directory just left is highlighted: returning from C:\a\b to
            // C:\a selects the entry for b.
            if (current == null)
            {
                return;
            }

            CheckIfLastIsAChild(current);
        }

        /// <summary>
        /// Clears the view and the directory, then lists each root.
        /// </summary>
        protected void ShowRootDirectory()
        {
            if (_browser == null)
            {
                return;
            }

            _browser.Clear();

            _directory = null;

            if (_rootDirs == null)
            {
                return;
            }

            // With exactly one root, its contents are shown directly instead of a one-entry list.
            if (_rootDirs.Count == 1)
            {
                this.CurrentDirectory = _rootDirs[0] as DirectoryInfo;
                if (_directory != null)
                {
                    ShowCurrentDirectory();
                    return;
                }
            }

            foreach (DirectoryInfo dir in _rootDirs)
            {
                try
                {
                    _browser.AddItem(dir, false);
                }
                catch (Exception ex)
                {
                    AppException.PrintException(ex, "Unable to add directory item " + dir.FullName);
                }
            }
        }

        /// <summary>
        /// Fills the view in this order: an optional parent entry, the subdirectories, the matching
        /// files, and finally directory shortcuts moved in among the subdirectories.
        /// </summary>
        protected void ShowCurrentDirectory()
        {
            if (_browser == null)
            {
                return;
            }

            _browser.Clear();

            if (_directory == null)
            {
                Logging.WriteLog("FileGrid was unable to use the directory '" +
                                    _directory + "', loading the root objects instead.");

                ShowRootDirectory();
                return;
            }

            // In configured-root mode, a directory outside every root is refused and the root
            // listing is shown instead.
            if (_usingDirs && !IsRelativeOfRootDirs(_directory))
            {
                Logging.WriteLog("Unable to load " + _directory.FullName + " due to permissions");
                ShowRootDirectory();
                return;
            }

            try
            {
                DirectoryInfo parent = null;
                string parentText = null;

                // The parent entry points at the real parent unless configured roots are in use
                // and the parent lies outside them. At such a root, a label-only entry with the
                // top-level name is added when there are several roots. With a single root, no
                // parent entry is added at all.
                if (!_usingDirs || IsRelativeOfRootDirs(_directory.Parent))
                {
                    parent = _directory.Parent;
                }
                else
                {
                    if (_rootDirs.Count > 1)
                    {
                        parentText = _topLevelDirName;
                    }
                }

                if (!_usingDirs || parent != null || parentText != null)
                {
                    _browser.AddItem(parent, true, parentText);
                }
            }
            catch (Exception )
            {
            }

            DirectoryInfo[] dirs = GetSortedDirectories(_directory);

            bool showHiddenFiles;
            // Hidden directories and files are filtered out unless the ShowHiddenFiles setting is
            // true.
            SingletonConfig.Instance.GetPropertyAsBool("ShowHiddenFiles", out showHiddenFiles);

            foreach (DirectoryInfo dir in dirs)
            {
                try
                {
                    if (!showHiddenFiles && ((dir.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden))
                    {
                        continue;
                    }
                    _browser.AddItem(dir, false);
                }
                catch (Exception )
                {
                }
            }


            FileInfo[] files = GetSortedFiles(_directory);

            foreach (FileInfo file in files)
            {
                // Shortcut files are admitted here regardless of the extension list, and are then
                // checked against their target below.
                if (_extensions.Contains(file.Extension.ToLower()) ||
                    _extensions.Contains(_WILDCARD_EXTENSION) ||
                    file.Extension.ToLower() == _SHORTCUT_EXTENSION)
                {
                    try
                    {
                        if (!showHiddenFiles && ((file.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden))
                        {
                            continue;
                        }

                        bool add = true;
                        if (file.Extension == _SHORTCUT_EXTENSION)
                        {
                            ShellShortcut link = new ShellShortcut(file.FullName);
                            string linkExtension = Path.GetExtension(link.Path);

                            // In configured-root mode, a shortcut is kept only when its target,
                            // taken as a directory, lies beneath a root.
                            if (this._usingDirs)
                            {
                                DirectoryInfo dir = null;
                                try
                                {
                                    dir = new DirectoryInfo(link.Path);
                                }
                                catch { }

                                if (dir == null || !IsRelativeOfRootDirs(dir))
                                {
                                    add = false;
                                }
                            }

                            // Unless the wildcard is present, a shortcut whose target has an
                            // extension must have that extension listed. A target with no
                            // extension, such as a folder, passes.
                            if (add && !this._extensions.Contains(_WILDCARD_EXTENSION))
                            {
                                if (linkExtension != "" && !this._extensions.Contains(linkExtension.ToLower()))
                                {
                                    add = false;
                                }
                            }
                        }

                        if (!add)
                        {
                            continue;
                        }

                        _browser.AddItem(file);
                    }
                    catch (Exception )
                    {
                    }
                }
            }

            // moves directory links into alphabetical position among the directories
            for (int i = 0; i < _browser.Count; i++)
            {
                // Scans back from each directory shortcut, skipping files, until it finds a
                // directory whose name is not greater, and moves the shortcut just after it. For
                // [parent, dirA, dirC, file1, linkB], the scan skips file1 and passes dirC, then
                // stops at dirA, and linkB moves to index 2.
                FileItem curItem = _browser.GetFileItem(i);
                if (curItem.IsLink && !curItem.IsFile)
                {
                    for (int align = i - 1; align >= 0; align--)
                    {
                        FileItem alignItem = _browser.GetFileItem(align);
                        if (alignItem.IsFile)
                        {
                            continue;  // still looking
                        }

                        if (string.Compare(alignItem.DisplayName, curItem.DisplayName) > 0)
                        {
                            if (align > 0)
                            {
                                continue;  // looking for first dir
                            }
                        }

                        // Index 0 is never a target, so the entry at the top keeps its place. A
                        // shortcut that is already in position is not moved.
                        if (align + 1 > 0 && align + 1 < i)
                        {
                            _browser.MoveItem(i, (align + 1));
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Fills dirs with the roots that exist. Configured roots are tried first and keep
        /// configured-root mode on. If none are configured, or none of them exist, the non-floppy
        /// drives are used and the mode is turned off. The loop runs at most twice.
        /// </summary>
        protected void LoadRootObjects(ArrayList dirs, string directoriesSetting)
        {
            if (dirs == null)
            {
                return;
            }

            dirs.Clear();

            PropertyArray array;
            ArrayList rootDirList = null;
            bool res = SingletonConfig.Instance.GetPropertyArray(directoriesSetting, out array);
            if (res && directoriesSetting != null)
            {
                rootDirList = array.Values;
            }

            _usingDirs = true;

            if (rootDirList == null || rootDirList.Count < 1)
            {
                rootDirList = RalnoVia.Apps.MicrosoftWindows.GetNonFloppyDrives();
                _usingDirs = false;
            }

            for (int i = 0; i < 2 && dirs.Count == 0; i++)
            {
                foreach (string dirString in rootDirList)
                {
                    if (dirString != null && Directory.Exists(dirString))
                    {
                        DirectoryInfo info = new DirectoryInfo(dirString);
                        if (info != null)
                        {
                            dirs.Add(info);
                        }
                    }
                }

                if (dirs.Count == 0)
                {
                    rootDirList = RalnoVia.Apps.MicrosoftWindows.GetNonFloppyDrives();
                    _usingDirs = false;
                }
            }
        }

        /// <summary>
        /// Selects the entry for a directory whose path matches last, ignoring case. If there is no
        /// such entry, the selection is left as it is.
        /// </summary>
        protected void CheckIfLastIsAChild(DirectoryInfo last)
        {
            for (int i = 0; i < _browser.Count; i++)
            {
                FileItem item = _browser.GetFileItem(i);
                if (!item.IsFile && item.FullPath.ToLower() == last.FullName.ToLower())
                {
                    _browser.CurrentIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Works only in configured-root mode. It returns false with no directory, or at the only
        /// root. Otherwise it rebuilds for the parent and returns true. At one of several roots,
        /// the parent lies outside the roots, so the rebuild shows the root listing.
        /// </summary>
        protected bool TryToGoBack()
        {
            DirectoryInfo current = this.CurrentDirectory;
            if (_usingDirs)
            {
                string parent = null;
                if (current == null)
                {
                    return false;
                }

                if (_rootDirs.Count == 1)
                {
                    DirectoryInfo onlyRoot = _rootDirs[0] as DirectoryInfo;
                    if (onlyRoot != null && onlyRoot.FullName.ToLower() == current.FullName.ToLower())
                    {
                        return false;
                    }
                }


                if (current.Parent != null)
                {
                    parent = current.Parent.FullName;
                }

                SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
                BuildView(parent);
                return true;
            }

            return false;
        }

        #endregion // Protected methods

        #region Private methods

        /// <summary>
        /// Stores the value exactly as given; it is not converted to lower case or checked for a
        /// leading dot.
        /// </summary>
        private void AddNewExtenstion(string newExtension)
        {
            if (newExtension == null)
            {
                return;
            }

            if (_extensions == null)
            {
                _extensions = new ArrayList();
            }

            _extensions.Add(newExtension);
        }

        /// <summary>
        /// Leaves entries in the order the file system returned them, except that each name
        /// starting with a character from '[' through '`' is moved in front of the first earlier
        /// entry that compares greater, ignoring case. The while loop carries each displaced entry
        /// one slot to the right up to slot i: [A, B, X], with X less than B but not less than A,
        /// becomes [A, X, B].
        /// </summary>
        private DirectoryInfo[] GetSortedDirectories(DirectoryInfo parentDir)
        {
            DirectoryInfo[] dirs = parentDir.GetDirectories();
            if (dirs == null || dirs.Length <= 1)
            {
                return dirs;
            }

            for (int i = 0; i < dirs.Length; i += 1)
            {
                DirectoryInfo x = dirs[i];
                for (char match = '['; match < 'a'; match += (char)1)
                {
                    if (x.Name.StartsWith(new string(match, 1)))
                    {
                        for (int j = 0; j <= i - 1; ++j)
                        {
                            DirectoryInfo y = dirs[j];
                            if (string.Compare(x.Name, y.Name, true) < 0)
                            {
                                while (j <= i)
                                {
                                    y = dirs[j];
                                    dirs[j] = x;
                                    x = y;
                                    j += 1;
                                }
                                break;
                            }
                        }
                        break; // we don't want to shift all!
                    }
                }
            }

            return dirs;
        }

        /// <summary>
        /// Applies the same reordering as GetSortedDirectories to the files of parentDir.
        /// </summary>
        private FileInfo[] GetSortedFiles(DirectoryInfo parentDir)
        {
            FileInfo[] dirs = parentDir.GetFiles();
            if (dirs == null || dirs.Length <= 1)
            {
                return dirs;
            }

            for (int i = 0; i < dirs.Length; i += 1)
            {
                FileInfo x = dirs[i];
                for (char match = '['; match < 'a'; match += (char)1)
                {
                    if (x.Name.StartsWith(new string(match, 1)))
                    {
                        for (int j = 0; j <= i - 1; ++j)
                        {
                            FileInfo y = dirs[j];
                            if (string.Compare(x.Name, y.Name, true) < 0)
                            {
                                while (j <= i)
                                {
                                    y = dirs[j];
                                    dirs[j] = x;
                                    x = y;
                                    j += 1;
                                }
                                break;
                            }
                        }
                        break; // we don't want to shift all!
                    }
                }
            }

            return dirs;
        }

        /// <summary>
        /// Reloads the roots from the setting that changed and rebuilds the listing only if a view
        /// is already shown, because BuildView depends on one.
        /// </summary>
        private void OnDirectoriesChanged( object sender, EventArgs e )
        {
            Setting setting = sender as Setting;
            if ( setting == null )
            {
                return;
            }
            _rootDirs.Clear();
            this.LoadRootObjects( _rootDirs, setting.Name );
            if ( _browser == null )
            {
                return;
            }
            this.BuildView();
        }

        /// <summary>
        /// True when youngDir is one of the roots or lies anywhere beneath one.
        /// </summary>
        protected bool IsRelativeOfRootDirs(DirectoryInfo youngDir)
        {
            if (youngDir == null || _rootDirs == null)
            {
                return false;
            }

            foreach (DirectoryInfo olderDir in _rootDirs)
            {
                if (IsOlderRelative(olderDir, youngDir))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Walks up younger's parents and compares full paths, ignoring case. For older C:\Music
        /// and younger C:\Music\Rock, the first comparison fails and the parent matches.
        /// </summary>
        protected static bool IsOlderRelative(DirectoryInfo older, DirectoryInfo younger)
        {
            if (older == null || younger == null)
            {
                return false;
            }

            do
            {
                if (younger.FullName.ToLower() == older.FullName.ToLower())
                {
                    return true;
                }

                younger = younger.Parent;
            }
            while (younger != null);

            return false;
        }

        /// <summary>
        /// Hides the previous view, shows and focuses the new one, makes it current, and then
        /// rebuilds so the new view lists the same directory.
        /// </summary>
        protected bool ShowView(IBrowseView view)
        {
            if (view == null)
            {
                RalnoVia.Logging.WriteLog("FileBrowser: Unable to connect to a null viewer");
                return false;
            }

            if (!(view is Window))
            {
                Logging.WriteLog("FileBrowser: Unable to connect to a non-window viewer");
                return false;
            }

            if (_browser != null)
            {
                Window curWin = _browser as Window;
                if (curWin != null)
                {
                    curWin.Visible = false;
                }
            }

            Window newWin = view as Window;
            if (newWin == null)
            {
                Logging.WriteLog("Error: Cannot show a browser view that isn't a window.");
                return false;
            }
            newWin.Visible = true;
            newWin.Focus();
            _browser = view;
            this.BuildView();
            return true;
        }

        /// <summary>
        /// Item numbers are 1-based, so CurrentIndex 0 in a view of five items gives "Item 1 of 5".
        /// The directory text shows the top-level name while the root listing is shown.
        /// </summary>
        protected void SyncText(FileItem item, int itemNum, int itemCount)
        {
            _itemText.Text = item != null ? item.DisplayName : string.Empty;	// an empty folder has no current item
            _itemNumText.Text = "Item " + itemNum + " of " + itemCount;
            if (this.CurrentDirectory == null)
            {
                _dirText.Text = _topLevelDirName;
                return;
            }
            _dirText.Text = this.CurrentDirectory.FullName;
        }
        #endregion // Private methods

        public void OnDirectoryNavigated(object sender, BrowseEventArgs bea)
        {
            // A directory chosen in the view is rebuilt here, so the browser's current directory
            // and text stay in step with the view.
            this.BuildView(bea.Item.FullPath);
            this.RaiseDirectoryNavigatedEvent();
        }

        public void OnFileExecuted(object sender, BrowseEventArgs bea)
        {
            this.SyncText(bea.Item, _browser.CurrentIndex + 1, _browser.Count);
            this.RaiseBrowseItemExecutedEvent(bea.Item);
        }

        public void OnBrowseItemPlayed(object sender, BrowseEventArgs bea)
        {
            this.SyncText(bea.Item, (_browser.CurrentIndex + 1), _browser.Count);

            // The subscribers' Handled flag is returned to the view, and it stays false when
            // nobody is subscribed.
            bea.Handled = this.RaiseBrowseItemPlayedEvent(bea.Item);
        }

        public void OnItemChanged(object sender, BrowseEventArgs bea)
        {
            this.SyncText(bea.Item, (_browser.CurrentIndex + 1), _browser.Count);
            this.RaiseBrowseItemSelectedEvent(bea.Item);
        }

        private void ChangeViewCommand_Execute(object sender, CommandExecuteArgs args)
        {
            this.SwitchView();
        }
        #region Input Api

        public string BackKeys
        {
            set
            {
                // The list is replaced by whatever InputHelpers.ParseKeys returns for the given
                // text.
                _backKeys = InputHelpers.ParseKeys(_backKeys, value);
            }
        }

        public string ViewKeys
        {
            set
            {
                _viewKeys = InputHelpers.ParseKeys(_viewKeys, value);
            }
        }
        #endregion // Input Api

        #region Event code

        private bool RaiseBrowseItemPlayedEvent(FileItem item)
        {
            if (this.BrowseItemPlayed == null)
            {
                return false;
            }

            BrowseEventArgs bea = new BrowseEventArgs(item);

            this.BrowseItemPlayed(this, bea);
            return bea.Handled;
        }

        private void RaiseBrowseItemExecutedEvent(FileItem item)
        {
            if (this.BrowseItemExecuted == null)
            {
                return;
            }

            this.BrowseItemExecuted(this, new BrowseEventArgs(item));
        }

        private void RaiseBrowseItemSelectedEvent(FileItem item)
        {
            if (this.BrowseItemSelected == null)
            {
                return;
            }

            this.BrowseItemSelected(this, new BrowseEventArgs(item));
        }

        private void RaiseDirectoryNavigatedEvent()
        {
            if (this.DirectoryNavigated == null)
            {
                return;
            }

            // At the root listing the event carries a MyComputerFileItem, because there is no
            // directory to wrap.
            this.DirectoryNavigated(this, new BrowseEventArgs(_directory == null ? new MyComputerFileItem() : new FileItem(_directory)));
        }
        #endregion // Event code

        #region IStringList implementation

        /// <summary>
        /// Passes on the current view's strings when that view is an IStringList. Otherwise an
        /// empty array is returned, never null.
        /// </summary>
        string[] IStringList.Strings
        {
            get
            {
                if (this._browser is IStringList)
                {                    
                    return ((IStringList)this._browser).Strings;
                }

                return new string[] {};
            }
        }

        #endregion // IStringList implementation
    }
}
