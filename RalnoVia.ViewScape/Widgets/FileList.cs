/*
 * Shows file and directory entries as a text list and turns list activity into the same browsing
 * events as the grid view. FileList wraps each DirectoryInfo or FileInfo in a FileListItem that
 * holds a FileItem. Activation raises FileExecuted or DirectoryNavigated depending on whether the
 * selected entry is a file. Play requests are offered to the base list before BrowseItemPlayed,
 * and index changes become BrowseItemChanged. FileListItem rewrites its label every frame and
 * draws an icon from the thumbnail cache unless it is a back link.
 */
using System;
using System.Drawing;
using System.IO;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using RalnoVia.ViewScape.Services;
using RalnoVia.Util;

namespace RalnoVia.ViewScape.Widgets
{
    public class FileList : TextList, IBrowseView
    {
        #region members

        public FileList()
        {
            // if the class is exactly FileList, go ahead and apply defaults.
            // otherwise, the framework will call applyDefaults if its a subclass
            if (typeof(FileList) == this.GetType()) this.ApplyDefaults();
        }

        #endregion

        #region overrides

        /// <summary>
        /// The index argument is only passed on to the base. Routing uses the current SelectedItem,
        /// and entries that are not FileListItems raise nothing more.
        /// </summary>
        protected override void RaiseItemActivatedEvent(int index)
        {
            base.RaiseItemActivatedEvent(index);

            FileListItem curItem = this.SelectedItem as FileListItem;
            if (curItem == null) return;

            if (curItem.FileItem.IsFile)
                this.RaiseFileExecutedEvent(curItem.FileItem);
            else
                this.RaiseDirectoryNavigatedEvent(curItem.FileItem);
        }

        /// <summary>
        /// Base listeners get the first chance to handle the play. The browse event is given the
        /// selected entry explicitly, and a missing or foreign item counts as unhandled.
        /// </summary>
        protected override bool RaiseItemPlayedEvent(int index)
        {
            bool handled = base.RaiseItemPlayedEvent(index);
            if (handled) return true;

            FileListItem curItem = this.SelectedItem as FileListItem;
            if (curItem == null) return false;

            return this.RaiseBrowseItemPlayedEvent(curItem.FileItem);
        }

        protected override void RaiseSelectedIndexChangedEvent()
        {
            base.RaiseSelectedIndexChangedEvent();
            this.RaiseBrowseItemChangedEvent();
        }

        #endregion

        #region exposed props

        /// <summary>
        /// Reports 0 rather than throwing when no item list exists.
        /// </summary>
        public int Count
        {
            get
            {
                if (this.Items == null) return 0;
                return this.Items.Count;
            }
        }

        public int CurrentIndex
        {
            get { return this.SelectedIndex; }
            set { this.SelectedIndex = value; }
        }

        public FileItem CurrentItem
        {
            get
            {
                // An out-of-range or -1 selection, or an entry that is not a FileListItem, yields
                // null.
                if (this.Items == null) return null;

                if (this.SelectedIndex >= this.Items.Count) return null;
                if (this.SelectedIndex < 0) return null;

                FileListItem fli = this.Items[this.SelectedIndex] as FileListItem;
                if (fli == null) return null;
                return fli.FileItem;
            }
        }

        #endregion

        #region exposed methods

        /// <summary>
        /// Returns the new item's position after the base AddItem has placed it; a null di yields
        /// the My Computer entry.
        /// </summary>
        public int AddItem(DirectoryInfo di, bool parent, string displayName)
        {
            FileListItem fli = new FileListItem(di, parent, displayName);
            this.AddItem(fli);
            return this.Items.IndexOf(fli);
        }

        public int AddItem(DirectoryInfo di, bool parent)
        {
            return this.AddItem(di, parent, null);
        }

        public int AddItem(FileInfo fi)
        {
            FileListItem fli = new FileListItem(fi);
            this.AddItem(fli);
            return this.Items.IndexOf(fli);
        }

        /// <summary>
        /// An entry that is not a FileListItem is left in place and the call does nothing.
        /// Otherwise destination indexes the list as it stands after the removal.
        /// </summary>
        public void MoveItem(int current, int destination)
        {
            FileListItem fgi = this.Items[current] as FileListItem;
            if (fgi == null) return;

            this.Items.RemoveAt(current);
            this.Items.Insert(destination, fgi);
        }

        /// <summary>
        /// Indices outside 0..Count-1 throw IndexOutOfRangeException; a missing list or a foreign
        /// entry gives null.
        /// </summary>
        public FileItem GetFileItem(int index)
        {
            if (this.Items == null) return null;

            if (index < 0) throw new IndexOutOfRangeException();
            if (index >= this.Items.Count) throw new IndexOutOfRangeException();

            FileListItem fli = this.Items[index] as FileListItem;
            if (fli == null) return null;
            return fli.FileItem;
        }

        #endregion

        #region events

        public event BrowseEventHandler FileExecuted;

        public event BrowseEventHandler DirectoryNavigated;

        public event BrowseEventHandler BrowseItemChanged;

        public event BrowseEventHandler BrowseItemPlayed;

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
        /// Handled is whatever listeners set on the shared args; with no listeners the play is
        /// reported as unhandled.
        /// </summary>
        private bool RaiseBrowseItemPlayedEvent(FileItem item)
        {
            if (this.BrowseItemPlayed == null) return false;

            BrowseEventArgs args = new BrowseEventArgs(item);
            this.BrowseItemPlayed(this, args);
            return args.Handled;
        }

        private void RaiseBrowseItemChangedEvent()
        {
            if (this.BrowseItemChanged == null) return;
            this.BrowseItemChanged(this, new BrowseEventArgs(this.CurrentItem));
        }

        #endregion
    }

    //-------------------------------------------------------------------------

    /// <summary>
    /// Wrapper for FileItem data to be displayed in a FileList
    /// </summary>
    public class FileListItem : TextListItem
    {
        #region members

        /// <summary>
        /// The back windows are created only by the parameterless constructor and for parent links.
        /// Their presence drives both the "Back to" label and the icon-less render.
        /// </summary>
        private FileItem _fileItem;
        private Window _backFolder;
        private Window _backGraphic;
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

        #endregion

        #region constructors

        public FileListItem()
        {
            this._backFolder = new Window();
            this.Add(this._backFolder);
            this._backGraphic = new Window();
            this._backFolder.Add(this._backGraphic);
            this.AddCommonElements();
        }

        public FileListItem(DirectoryInfo di, bool parent)
            : this(di, parent, null)
        {
        }

        /// <summary>
        /// A null di stands for the My Computer entry, and only a non-empty displayName overrides
        /// the default name.
        /// </summary>
        public FileListItem(DirectoryInfo di, bool parent, string displayName)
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

        public FileListItem(FileInfo fi)
        {
            // create file item
            this._fileItem = new FileItem(fi);
            this.AddCommonElements();
        }

        /// <summary>
        /// Unlike the grid tile, no child windows are added here; the row text is set later in
        /// FrameMove.
        /// </summary>
        private void AddCommonElements()
        {
            // if the class is exactly FileListItem, go ahead and apply the defaults
            // otherwise, system will call applyDefaults if its a subclass
            if (typeof(FileListItem) == this.GetType()) this.ApplyDefaults();
        }

        #endregion

        #region base overrides

        /// <summary>
        /// Rewritten every frame, so a changed DisplayName shows at once. Back links get a prefix;
        /// for example, a parent named "Photos" reads "Back to Photos".
        /// </summary>
        public override void FrameMove(DateTime currentTime)
        {
            base.FrameMove(currentTime);
            if (this._fileItem != null)
            {
                this.Text = this._fileItem.DisplayName;
                if (this._backFolder != null) this.Text = "Back to " + this._fileItem.DisplayName;
            }
        }

        /// <summary>
        /// Other items draw the base row first and then the icon on top, the reverse of the grid
        /// tile's order.
        /// </summary>
        public override void Render()
        {
            // back links render without an icon
            if (this._backGraphic != null)
            {
                base.Render();
                return;
            }

            base.Render();
            
            SSTexture icon;
            // Icons are looked up by FullPath in the shared thumbnail cache, as in the grid tile.
            SingletonThumbnailCache.Instance.Get(this._fileItem.FullPath, out icon);

            // draw icon
            this.DrawTextureToScale(icon, this._iconBounds, Color.FromArgb(this.WindowAlpha, Color.White), true);
        }

        #endregion
    }

    //-------------------------------------------------------------------------
}
