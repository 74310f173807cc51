/*
 * Presents file and directory entries as a grid of tiles and turns grid input into browsing
 * events. FileGrid builds one FileGridItem for each DirectoryInfo or FileInfo passed to AddItem.
 * Each tile wraps a FileItem, which resolves .lnk shortcuts to their targets and records whether
 * the entry is a file, a directory or a back link. When the grid is executed, played or selected,
 * FileGrid first lets its Grid base raise its own event. It then reads the selected tile's
 * FileItem and raises FileExecuted, DirectoryNavigated, BrowseItemPlayed or BrowseItemChanged. A
 * null directory becomes a MyComputerFileItem, a pseudo-entry that always reports itself as a
 * directory.
 */
using System;
using System.IO;
using System.Drawing;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using RalnoVia.ViewScape.Services;
using RalnoVia.Util;

namespace RalnoVia.ViewScape.Widgets
{

    /// <summary>
    /// Grid of FileGridItem tiles that also serves as a browse view and as a source of display-name
    /// strings.
    /// </summary>
    public class FileGrid : Grid, IBrowseView, IStringList
    {
        #region members

        public FileGrid()
        {
            // if the class is exactly FileGrid, go ahead and apply the defaults
            // otherwise, system will call applyDefaults if its a subclass
            if (typeof(FileGrid) == this.GetType()) this.ApplyDefaults();
        }

        #endregion

        #region overrides

        /// <summary>
        /// Executing routes on the wrapped entry. A file raises FileExecuted; anything else,
        /// including back links and the My Computer entry, raises DirectoryNavigated. Base handlers
        /// run first, and with no selection nothing more is raised.
        /// </summary>
        protected override void RaiseExecutedEvent()
        {
            base.RaiseExecutedEvent();

            // This is a direct cast, so every item placed in this grid must be a FileGridItem or
            // execution throws.
            FileGridItem selItem = (FileGridItem)this.SelectedItem;
            if (selItem == null) return;

            if (selItem.FileItem.IsFile)
                this.RaiseFileExecutedEvent(selItem.FileItem);
            else
                this.RaiseDirectoryNavigatedEvent(selItem.FileItem);
        }

        /// <summary>
        /// Playing is offered to the base grid first. Only if nothing there claimed it does
        /// BrowseItemPlayed get a chance, and its Handled flag becomes the result.
        /// </summary>
        protected override bool RaisePlayedEvent()
        {
            bool handled = base.RaisePlayedEvent();
            if (handled) return true;

            handled = this.RaiseBrowseItemPlayedEvent();
            return handled;
        }

        /// <summary>
        /// Each selection change is announced again as BrowseItemChanged, carrying the newly
        /// current FileItem.
        /// </summary>
        protected override void RaiseSelectedEvent()
        {
            base.RaiseSelectedEvent();
            this.RaiseBrowseItemChangedEvent();
        }

        #endregion

        #region exposed props

        public override int Count
        {
            get { return base.Count; }
        }

        public int CurrentIndex
        {
            get { return this.SelectedIndex; }
            set { this.ChangeSelectedIndex(value); }
        }

        public FileItem CurrentItem
        {
            get
            {
                // Returns null instead of throwing when there is no list, when the index is -1 or
                // past the end, or when the slot is empty. For example, with 3 items and
                // SelectedIndex 3 the result is null.
                if (this._items == null) return null;

                if (this.SelectedIndex >= this._items.Count) return null;
                if (this.SelectedIndex < 0) return null;

                FileGridItem fgi = (FileGridItem)this._items[this.SelectedIndex];
                if (fgi == null) return null;
                return fgi.FileItem;
            }
        }

        #endregion

        #region exposed methods

        public void Clear()
        {
            this.ClearGrid();
        }

        /// <summary>
        /// Wraps the directory in a new tile and appends it through the base AddItem. It then
        /// reports the tile's position by searching the item list. A null di yields the My Computer
        /// entry.
        /// </summary>
        public int AddItem(DirectoryInfo di, bool parent, string displayName)
        {
            FileGridItem fgi = new FileGridItem(di, parent, displayName);
            this.AddItem(fgi);
            return this._items.IndexOf(fgi);
        }

        public int AddItem(DirectoryInfo di, bool parent)
        {
            return this.AddItem(di, parent, null);
        }

        public int AddItem(FileInfo fi)
        {
            FileGridItem fgi = new FileGridItem(fi);
            this.AddItem(fgi);
            return this._items.IndexOf(fgi);
        }

        /// <summary>
        /// Reorders in place. Removing first shifts later items down by one, so destination is an
        /// index in the shortened list. For example, moving 0 to 2 in [A,B,C] gives [B,C,A].
        /// </summary>
        public void MoveItem(int current, int destination)
        {
            FileGridItem fgi = (FileGridItem)this._items[current];
            this._items.RemoveAt(current);
            this._items.Insert(destination, fgi);
        }

        /// <summary>
        /// Unlike CurrentItem, an index outside 0..Count-1 throws IndexOutOfRangeException; only a
        /// missing list or a null slot gives null.
        /// </summary>
        public FileItem GetFileItem(int index)
        {
            if (this._items == null) return null;

            if (index < 0) throw new IndexOutOfRangeException();
            if (index >= this._items.Count) throw new IndexOutOfRangeException();

            FileGridItem fgi = (FileGridItem)this._items[index];
            if (fgi == null) return null;
            return fgi.FileItem;
        }

        #endregion

        #region events

        /// <summary>
        /// Each Raise method below returns quietly when its event has no subscribers.
        /// </summary>
        public event BrowseEventHandler FileExecuted;

        public event BrowseEventHandler DirectoryNavigated;

        public event BrowseEventHandler BrowseItemPlayed;

        public event BrowseEventHandler BrowseItemChanged;

        private void RaiseFileExecutedEvent(FileItem item)
        {
            if (this.FileExecuted == null) return;
            this.FileExecuted(this, new BrowseEventArgs(item));
        }

        private void RaiseDirectoryNavigatedEvent(FileItem item)
        {
            if (this.DirectoryNavigated == null) return;
            this.DirectoryNavigated(this, new BrowseEventArgs(item));
        }

        /// <summary>
        /// Returns false when nobody listens, so RaisePlayedEvent reports the play as unhandled.
        /// Otherwise listeners can mark the shared args as handled.
        /// </summary>
        private bool RaiseBrowseItemPlayedEvent()
        {
            if (this.BrowseItemPlayed == null) return false;

            BrowseEventArgs args = new BrowseEventArgs(this.CurrentItem);
            this.BrowseItemPlayed(this, args);
            return args.Handled;
        }

        private void RaiseBrowseItemChangedEvent()
        {
            if (this.BrowseItemChanged == null) return;
            this.BrowseItemChanged(this, new BrowseEventArgs(this.CurrentItem));
        }

        #endregion

        #region IStringList Members

        /// <summary>
        /// Produces display names in item order, one slot per item. Any entry that is not a
        /// FileGridItem, or that has no FileItem, gets an empty string.
        /// </summary>
        string[] IStringList.Strings
        {
            get
            {
                string[] strings = new string[this._items.Count];

                for (int i = 0; i < this._items.Count; i++)
                {
                    FileGridItem fgi = this._items[i] as FileGridItem;
                    if (fgi == null || fgi.FileItem == null) 
                        strings[i] = String.Empty;
                    else
                        strings[i] = fgi.FileItem.DisplayName;
                }

                return strings;
            }
        }

        #endregion
    }

    /// <summary>
    /// Wrapper for FileItem data to be displayed in a FileGrid
    /// </summary>
    public class FileGridItem : GridItem
    {
        #region members

        /// <summary>
        /// Icon placement settings, held as fractions such as 0.05 and 0.9, which skins can
        /// override through the DefaultSkinnable properties below.
        /// </summary>
        private double _iconXPercent = 0.05;
        private double _iconYPercent = 0.05;
        private double _iconWidthPercent = 0.9;
        private double _iconHeightPercent = 0.7;
        private double _iconNamePadding = 0.1;

        private FileItem _fileItem;
        /// <summary>
        /// The back windows exist only for the parameterless constructor and for parent-directory
        /// links. Render treats a non-null _backGraphic as the sign of a back link.
        /// </summary>
        private Window _backFolder;
        private Window _backGraphic;
        private Window _highlight;

        // Animate highlight
        private const string _HIGHLIGHT_FILE = "SSBM_PhotoScreen_Highlight";
        /// <summary>
        /// TimeSpan counts in 100-nanosecond ticks, so 10,000,000 ticks make one second for the
        /// highlight's opacity cycle between 48 and 96.
        /// </summary>
        private const int _FLASH_TIME = 10000000;
        private const int _MIN_FLASH_OPACITY = 48;
        private const int _MAX_FLASH_OPACITY = 96;
        private Animator _alphaAnimator;

        private TextWindow _name;
        private Rectangle _iconBounds;

        #endregion

        #region exposed props

        public FileItem FileItem
        {
            get { return this._fileItem; }
        }

        [DefaultSkinnable]
        public Window BackFolder
        {
            get { return this._backFolder; }
        }

        [DefaultSkinnable]
        public Window BackGraphic
        {
            get { return this._backGraphic; }
        }

        [DefaultSkinnable]
        public Window Highlight
        {
            get { return this._highlight; }
        }

        [DefaultSkinnable]
        public TextWindow NameTextObject
        {
            get { return this._name; }
        }

        [DefaultSkinnable]
        public double IconXPercent
        {
            get { return this._iconXPercent; }
            set { this._iconXPercent = value; }
        }

        [DefaultSkinnable]
        public double IconYPercent
        {
            get { return this._iconYPercent; }
            set { this._iconYPercent = value; }
        }

        [DefaultSkinnable]
        public double IconWidthPercent
        {
            get { return this._iconWidthPercent; }
            set { this._iconWidthPercent = value; }
        }

        [DefaultSkinnable]
        public double IconHeightPercent
        {
            get { return this._iconHeightPercent; }
            set { this._iconHeightPercent = value; }
        }

        [DefaultSkinnable]
        public double IconNamePadding
        {
            get { return this._iconNamePadding; }
            set { this._iconNamePadding = value; }
        }

        #endregion

        #region constructors

        /// <summary>
        /// Parameterless tiles get the back windows but no FileItem, so Render draws them like back
        /// links and their name label stays blank.
        /// </summary>
        public FileGridItem()
        {
            this._backFolder = new Window();
            this.Add(this._backFolder);
            this._backGraphic = new Window();
            this._backFolder.Add(this._backGraphic);
            this.AddCommonElements();
        }


        public FileGridItem(DirectoryInfo di, bool parent)
            : this(di, parent, null)
        {
        }

        /// <summary>
        /// The back windows are built only for a parent link, which later makes Render skip the
        /// icon. A null di stands for the My Computer entry. A supplied name replaces the default
        /// only when it is non-empty, so null and an empty string keep the directory's own name.
        /// </summary>
        public FileGridItem(DirectoryInfo di, bool parent, string displayName)
        {
            // make back folder (back folder window), add to self
            if (parent)
            {
                this._backFolder = new Window();
                this.Add(this._backFolder);

                this._backGraphic = new Window();
                this._backFolder.Add(this._backGraphic);
            }

            // create FileItem inside the folder
            if (di == null)
                this._fileItem = new MyComputerFileItem(parent);
            else
                this._fileItem = new FileItem(di, parent);

            if (displayName != null && displayName.Length > 0) this._fileItem.DisplayName = displayName;

            this.AddCommonElements();
        }

        /// <summary>
        /// Files never get back windows, so Render always draws them with an icon from the
        /// thumbnail cache.
        /// </summary>
        public FileGridItem(FileInfo fi)
        {
            // create file item
            this._fileItem = new FileItem(fi);
            this.AddCommonElements();
        }

        /// <summary>
        /// Shared tail of every constructor. It must run after _fileItem is set, because the name
        /// label copies DisplayName once here and this class does not refresh it.
        /// </summary>
        private void AddCommonElements()
        {
            // add name
            this._name = new TextWindow();

            if (this._fileItem != null) this._name.Text = this._fileItem.DisplayName;

            this.Add(this._name);

            // prepare icon bounds
            this._iconBounds = new Rectangle();

            // add highlight and hide it
            this._highlight = new Window();
            this.Add(this._highlight);

            // Stays hidden until Selected is set to true.
            this._highlight.Visible = false;

            // add a flashy blinky animator
            this._alphaAnimator = new Animator(_MIN_FLASH_OPACITY, _MAX_FLASH_OPACITY);
            this._alphaAnimator.AnimationSpan = new TimeSpan(_FLASH_TIME);

            // if the class is exactly FileGridItem, go ahead and apply the defaults
            // otherwise, system will call applyDefaults if its a subclass
            if (typeof(FileGridItem) == this.GetType()) this.ApplyDefaults();
        }

        #endregion

        #region base overrides

        /// <summary>
        /// Opacity animates only while the highlight is showing. It takes the value the animator's
        /// Oscillate gives for the current frame time.
        /// </summary>
        public override void FrameMove(DateTime currentTime)
        {
            base.FrameMove(currentTime);

            if (this._highlight.Visible)
                this._highlight.WindowAlpha = this._alphaAnimator.Oscillate(currentTime);
        }

        public override void Render()
        {
            // back links render without an icon
            if (this._backGraphic != null)
            {
                // Back links stop here, so no thumbnail lookup happens for them.
                base.Render();
                return;
            }
            
            // Without a FileItem nothing is drawn at all, not even the base content.
            if (this._fileItem == null) return;

            SSTexture icon;
            // The cache is keyed by FullPath. For a shortcut that is the resolved target, and for
            // the My Computer entry it is the literal "My Computer". The icon is drawn before
            // base.Render, so anything the base draws lands over it.
            SingletonThumbnailCache.Instance.Get(this._fileItem.FullPath, out icon);

            // draw icon
            this.DrawTextureToScale(icon, this._iconBounds, Color.FromArgb(this.WindowAlpha, Color.White), true);

            // render the rest
            base.Render();
        }

        /// <summary>
        /// Keeps the highlight window in step with selection, toggling it before the base setter
        /// runs.
        /// </summary>
        public override bool Selected
        {
            get { return base.Selected; }
            set 
            {
                this._highlight.Visible = value;
                base.Selected = value;
            }
        }

        #endregion
    }

    #region File Items

    /// <summary>
    /// File/directory abstraction class.  Makes file/directory ops quicker
    /// and easier, and introduces support for .lnk files.
    /// </summary>
    public class FileItem
    {
        #region constants

        /// <summary>
        /// Extension_Dir is the empty extension, which Path.GetExtension returns for a path without
        /// one. The shortcut constructor uses it to decide that a missing target is a directory.
        /// </summary>
        public const string Extension_Lnk = ".lnk";
        public const string Extension_Exe = ".exe";
        public const string Extension_Dir = "";

        #endregion

        #region member vars

        protected FileInfo      _fileInfo;          // refers ot actual file
        protected DirectoryInfo _directoryInfo;     // refers to actual directory
        protected string        _dereferencedPath;  // in case of .lnk, resolved path
        protected string        _displayName;       // name of file to display
        protected bool          _isFile;            // file or directory?
        protected bool          _isLink;            // lnk or raw target?
        protected bool          _isBackLink;        // is this a link back to parent directory?

        #endregion

        #region exposed props

        public virtual string FullPath
        {
            get { return this._dereferencedPath; }
        }

        public virtual string DisplayName
        {
            get { return this._displayName; }
            set { this._displayName = value; }
        }

        public virtual bool IsFile
        {
            get { return this._isFile; }
        }

        public virtual bool IsLink
        {
            get { return this._isLink; }
        }

        public bool IsBackLink
        {
            get { return this._isBackLink; }
        }

        public DirectoryInfo DirectoryInfo
        {
            get { return this._directoryInfo; }
        }

        public FileInfo FileInfo
        {
            get { return this._fileInfo; }
        }

        #endregion

        #region constructors

        /// <summary>
        /// Base state for subclasses such as MyComputerFileItem: no file or directory info, an
        /// empty path and name, and every flag false.
        /// </summary>
        protected FileItem()
        {
            this._fileInfo = null;
            this._directoryInfo = null;
            this._dereferencedPath = String.Empty;
            this._displayName = String.Empty;
            this._isFile = false;
            this._isLink = false;
            this._isBackLink = false;
        }

        public FileItem(DirectoryInfo di)
            : this(di, false)
        {}

        /// <summary>
        /// di must not be null, because its FullName and Name are read at once. Callers in this
        /// file send a null directory to MyComputerFileItem instead.
        /// </summary>
        public FileItem(DirectoryInfo di, bool isBackLink)
        {
            this._fileInfo = null;
            this._directoryInfo = di;
            this._dereferencedPath = di.FullName;
            this._displayName = di.Name;
            this._isFile = false;
            this._isLink = false;
            this._isBackLink = isBackLink;
        }

        /// <summary>
        /// There are three outcomes. A non-.lnk file wraps itself. A shortcut whose resolved Path
        /// is empty is kept as a plain file but still flagged as a link. Otherwise the target is
        /// classified as a directory or a file. In every shortcut case the display name stays the
        /// .lnk file's own name, e.g. "Game.lnk".
        /// </summary>
        public FileItem(FileInfo fi)
        {
            // ToLower makes the test ignore case, so "Photo.LNK" is treated as a shortcut.
            if (fi.Extension.ToLower() != FileItem.Extension_Lnk)
            {
                this._fileInfo = fi;
                this._directoryInfo = null;
                this._dereferencedPath = fi.FullName;
                this._displayName = fi.Name;
                this._isFile = true;
                this._isLink = false;
                this._isBackLink = false;
                return;
            }

            this._isLink = true;
            ShellShortcut shortcut = new ShellShortcut(fi.FullName);
            string truePath = shortcut.Path;
            if (truePath == String.Empty)
            {
                this._fileInfo = fi;
                this._directoryInfo = null;
                this._dereferencedPath = fi.FullName;
                this._displayName = fi.Name;
                this._isFile = true;
                return;
            }

            // A target counts as a directory if it exists as one, or if it is missing and has no
            // extension. For example, a dangling "D:\Music" becomes a directory, while a dangling
            // "D:\song.mp3" becomes a file.
            if (Directory.Exists(truePath) || (!File.Exists(truePath) && Path.GetExtension(truePath).ToLower() == FileItem.Extension_Dir))
            {
                this._fileInfo = null;
                this._directoryInfo = new DirectoryInfo(truePath);
                this._dereferencedPath = truePath;
                this._displayName = fi.Name;
                this._isFile = false;
            }
            else
            {
                this._fileInfo = new FileInfo(truePath);
                this._directoryInfo = null;
                this._dereferencedPath = truePath;
                this._displayName = fi.Name;
                this._isFile = true;
            }
        }

        #endregion
    }

    /// <summary>
    /// Pseudo-entry with no file-system object behind it. FullPath and DisplayName are both the
    /// fixed text, and IsFile and IsLink are forced false, so executing it always raises
    /// DirectoryNavigated.
    /// </summary>
    public class MyComputerFileItem : FileItem
    {
        #region constants

        public const string MY_COMPUTER_PATH = "My Computer";

        #endregion

        #region exposed props

        public override bool IsFile
        {
            get { return false; }
        }

        public override bool IsLink
        {
            get { return false; }
        }

        #endregion

        #region constructors

        public MyComputerFileItem() : this(false) { }

        /// <summary>
        /// parent marks it as a back link; the protected base constructor has already cleared every
        /// other field.
        /// </summary>
        public MyComputerFileItem(bool parent)
        {
            this._dereferencedPath = MyComputerFileItem.MY_COMPUTER_PATH;
            this._displayName = MyComputerFileItem.MY_COMPUTER_PATH;
            this._isBackLink = parent;
        }

        #endregion
    }

    #endregion
}
