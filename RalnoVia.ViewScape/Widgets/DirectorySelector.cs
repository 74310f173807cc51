/*
 * A window that lists directory paths in a TextList and, in Select mode, lets the user tick them
 * with per-row checkboxes. Assigning Directories, or reading it the first time, rebuilds the rows
 * through UpdateDirectories, which in Select mode puts optional Done and Select All rows and a
 * separator before the paths. Activating a row toggles its checkbox and keeps the Select All box
 * in step, activating Done raises DirectoriesSelected, and a cancel key raises Canceled.
 * SelectedDirectories then returns the ticked paths. Mode and the text and image properties must
 * be set before Directories, because the rows are built only then.
 */
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.ViewScape.Widgets
{
    public class DirectorySelector : AnimationWindow
    {
        #region Fields

        private TextList _directoryList;
        /// <summary>
        /// Path strings shown as rows; an empty string stands for the root entry, labelled with
        /// RootDirectoryName and RootDirectoryImage.
        /// </summary>
        private ArrayList _directories;
        /// <summary>
        /// Set only by UpdateDirectories in Select mode and cleared to null in View mode; handlers
        /// compare rows against these references to tell special rows from paths.
        /// </summary>
        private DirectorySelectionItem _selectAllItem;
        private DirectorySelectionItem _doneItem;
        private TextWindow _selectedDirectoryText;
        private string _selectAllText = string.Empty;
        private string _selectAllImage = string.Empty;
        private string _doneText = string.Empty;
        private string _doneImage = string.Empty;
        private string _rootDirectoryName = string.Empty;
        private string _rootDirectoryImage = string.Empty;
        private DirectorySelectorMode _mode = DirectorySelectorMode.View;
        /// <summary>
        /// Composite format with {0} for the highlighted entry, e.g. "Folder: {0}" gives "Folder:
        /// (None)" on a special row.
        /// </summary>
        private string _selectedDirectoryFormat = string.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// The list's handlers are attached before it is added, so activation and highlight changes
        /// are handled from the first input.
        /// </summary>
        public DirectorySelector()
        {
            _directoryList = new TextList();
            _directoryList.ItemActivated += new ItemActivatedEventHandler(OnItemActivated);
            _directoryList.SelectedIndexChanged += new System.EventHandler(OnSelectedIndexChanged);
            Add(_directoryList);
            _directoryList.Focus();

            _selectedDirectoryText = new TextWindow();
            Add(_selectedDirectoryText);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The list that displays the items that can be selected.
        /// </summary>
        public TextList DirectoryList
        {
            get
            {
                return _directoryList;
            }
        }

        public TextWindow SelectedDirectoryText
        {
            get
            {
                return this._selectedDirectoryText;
            }
        }

        public string SelectedDirectoryFormat
        {
            get
            {
                return _selectedDirectoryFormat;
            }
            set
            {
                _selectedDirectoryFormat = value != null ? value : string.Empty;
            }
        }

        /// <summary>
        /// First read creates an empty list and builds the rows, which in Select mode are only the
        /// special rows. Changing the returned ArrayList in place does not refresh the rows; assign
        /// it again to rebuild. The setter needs a non-null list, since UpdateDirectories
        /// enumerates it.
        /// </summary>
        public ArrayList Directories
        {
            get
            {
                if (_directories == null)
                {
                    _directories = new ArrayList();
                    UpdateDirectories();
                }
                return _directories;
            }
            set
            {
                _directories = value;
                UpdateDirectories();
            }
        }

        public string SelectAllText
        {
            get
            {
                return _selectAllText;
            }
            set
            {
                _selectAllText = value == null ? string.Empty : value;
            }
        }

        public string SelectAllImage
        {
            get
            {
                return _selectAllImage;
            }
            set
            {
                _selectAllImage = value == null ? string.Empty : value;
            }
        }

        public string DoneText
        {
            get
            {
                return _doneText;
            }
            set
            {
                _doneText = value == null ? string.Empty : value;
            }
        }

        public string DoneImage
        {
            get
            {
                return _doneImage;
            }
            set
            {
                _doneImage = value == null ? string.Empty : value;
            }
        }

        public string RootDirectoryName
        {
            get
            {
                return _rootDirectoryName;
            }
            set
            {
                _rootDirectoryName = value == null ? string.Empty : value;
            }
        }

        public string RootDirectoryImage
        {
            get
            {
                return _rootDirectoryImage;
            }
            set
            {
                _rootDirectoryImage = value == null ? string.Empty : value;
            }
        }

        /// <summary>
        /// Always empty in View mode because checkboxes are hidden there. Otherwise rows are walked
        /// in display order, special rows skipped, and the root row maps back to an empty string,
        /// so the result has the same form as Directories.
        /// </summary>
        public ArrayList SelectedDirectories
        {
            get
            {
                if (_mode == DirectorySelectorMode.View)
                {
                    return new ArrayList();
                }
                ArrayList directories = new ArrayList();
                foreach (DirectorySelectionItem item in _directoryList.Items)
                {
                    if (item != _selectAllItem && item != _doneItem && item.Checked)
                    {
                        if (item.DirectoryInfo == null)
                        {
                            directories.Add(string.Empty);
                        }
                        else
                        {
                            directories.Add(item.DirectoryInfo.FullName);
                        }
                    }
                }
                return directories;
            }
        }

        /// <summary>
        /// Changing Mode does not rebuild the rows; it shapes the next Directories assignment,
        /// while the View-mode checks in SelectedDirectories and OnItemActivated apply at once.
        /// </summary>
        public DirectorySelectorMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when the Folder Selection action was canceled.
        /// </summary>
        public event System.EventHandler Canceled;

        /// <summary>
        /// Raised when the Folder Selection action is completed.
        /// </summary>
        public event System.EventHandler DirectoriesSelected;

        #endregion
        
        #region Overrides

        /// <summary>
        /// A cancel key is consumed only when Canceled has a subscriber; otherwise it goes on to
        /// the base handling.
        /// </summary>
        public override void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (GlobalKeys.Cancel.Contains(e.KeyData) && Canceled != null)
            {
                Canceled(this, System.EventArgs.Empty);
                e.Handled = true;
                return;
            }
            base.OnKeyDown (sender, e);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Rebuilds all rows from scratch. In Select mode the order is Done, Select All, separator,
        /// then one row per path, each special row present only if its text is non-empty.
        /// </summary>
        private void UpdateDirectories()
        {
            _directoryList.Clear();

            if (_mode == DirectorySelectorMode.Select)
            {
                if (_doneText != string.Empty)
                {
                    _doneItem = new DirectorySelectionItem(_doneText, _doneImage);
                    // Done is an action row, so its checkbox is hidden.
                    _doneItem.CheckBox.Visible = false;
                    _directoryList.AddItem(_doneItem);
                }

                if (_selectAllText != string.Empty)
                {
                    _selectAllItem = new DirectorySelectionItem(_selectAllText, _selectAllImage);
                    // Clicking the Select All box directly copies its new state to all path rows.
                    _selectAllItem.CheckBox.Click += new System.EventHandler(SelectAllCheckBoxClicked);
                    _directoryList.AddItem(_selectAllItem);
                }
            
                // The separator appears only when at least one special row was added above it.
                if (_doneText != string.Empty || _selectAllText != string.Empty)
                {
                    _directoryList.AddItem(new SeparatorListItem());
                }
            }
            else
            {
                _selectAllItem = null;
                _doneItem = null;
            }

            foreach (string s in _directories)
            {
                DirectorySelectionItem item = null;

                if (s == string.Empty)
                {
                    // This constructor leaves DirectoryInfo null, which the other handlers take to
                    // mean the root entry.
                    item = new DirectorySelectionItem(_rootDirectoryName, _rootDirectoryImage);
                }
                else
                {
                    // Path rows show the full path, with EllipsesFormat.Path applied when it is
                    // too long.
                    item = new DirectorySelectionItem(new DirectoryInfo(s), true);
                }
                item.Ellipses = EllipsesFormat.Path;
                item.DisplayArrow = false;
                if (_mode == DirectorySelectorMode.Select)
                {
                    item.CheckBox.Click += new System.EventHandler(ItemCheckBoxClicked);
                }
                else  // DirectorySelectorMode.View
                {
                    item.CheckBox.Visible = false;
                }
                _directoryList.AddItem(item);
            }
        }

        /// <summary>
        /// Ignored in View mode. The index is looked up in Items, and rows that are not selection
        /// items, such as the separator, fail the cast and are skipped.
        /// </summary>
        private void OnItemActivated(object sender, ItemActivatedArgs args)
        {
            if (_mode == DirectorySelectorMode.View)
            {
                return;
            }
            DirectorySelectionItem item = _directoryList.Items[args.ActivatedIndex] as DirectorySelectionItem;
            if (item == null)
            {
                return;
            }
            if (item == _doneItem)
            {
                if (DirectoriesSelected != null)
                {
                    DirectoriesSelected(this, System.EventArgs.Empty);
                }
            }
            else
            {
                // After flipping the box, the matching handler is called with the checkbox as
                // sender, so the Select All state and the path rows stay consistent.
                item.CheckBox.Checked = ! item.CheckBox.Checked;
                if (item == _selectAllItem)
                {
                    SelectAllCheckBoxClicked(item.CheckBox, System.EventArgs.Empty);
                }
                else
                {
                    ItemCheckBoxClicked(item.CheckBox, System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Updates the caption for the highlighted row. E.g. with format "Selected: {0}", the root
        /// row gives "Selected: " followed by RootDirectoryName, and a path row gives its full
        /// path.
        /// </summary>
        private void OnSelectedIndexChanged(object sender, System.EventArgs e)
        {
            DirectorySelectionItem item = _directoryList.SelectedItem as DirectorySelectionItem;
            if (item == null || item == _selectAllItem || item == _doneItem)
            {
                _selectedDirectoryText.Text = string.Format(_selectedDirectoryFormat, "(None)");
                return;
            }
            if (item.DirectoryInfo == null)
            {
                _selectedDirectoryText.Text = string.Format(_selectedDirectoryFormat, _rootDirectoryName);
            }
            else
            {
                _selectedDirectoryText.Text = string.Format(_selectedDirectoryFormat, item.DirectoryInfo.FullName);
            }
        }

        /// <summary>
        /// Keeps Select All consistent: ticking a path sets Select All only if every path row is
        /// now ticked (e.g. 3 of 3), and unticking always clears it. Does nothing when there is no
        /// Select All row.
        /// </summary>
        private void ItemCheckBoxClicked(object sender, System.EventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox == null || _selectAllItem == null)
            {
                return;
            }
            if (checkBox.Checked)
            {
                bool allChecked = true;
                foreach (DirectorySelectionItem item in _directoryList.Items)
                {
                    if (item != _selectAllItem && item != _doneItem &&
                        ! item.CheckBox.Checked)
                    {
                        allChecked = false;
                        break;
                    }
                }
                _selectAllItem.CheckBox.Checked = allChecked;
            }
            else
            {
                _selectAllItem.CheckBox.Checked = false;
            }
        }

        /// <summary>
        /// Copies the Select All state to every row except Done and the Select All row itself.
        /// </summary>
        private void SelectAllCheckBoxClicked(object sender, System.EventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox == null)
            {
                return;
            }
            bool isChecked = checkBox.Checked;
            foreach (DirectorySelectionItem item in _directoryList.Items)
            {
                if (item != _selectAllItem && item != _doneItem)
                {
                    item.Checked = isChecked;
                }
            }
        }

        #endregion

        /// <summary>
        /// A directory row with its own checkbox child. Each constructor adds the checkbox, then
        /// applies defaults keyed to DirectoryNavigatorItem, since the base constructors skip
        /// ApplyDefaults for derived types.
        /// </summary>
        private class DirectorySelectionItem : DirectoryNavigatorItem
        {
            private CheckBox _checkBox;
            /// <summary>
            /// Share of row height taken from both the top and the bottom of the checkbox.
            /// </summary>
            private double _checkBoxPadding = 0.3;

            #region Constructors

            public DirectorySelectionItem() : base()
            {
                _checkBox = new CheckBox();
                Add(_checkBox);
                ApplyDefaults(this, typeof(DirectoryNavigatorItem));
            }

            public DirectorySelectionItem(string image) : base(image)
            {
                _checkBox = new CheckBox();
                Add(_checkBox);
                ApplyDefaults(this, typeof(DirectoryNavigatorItem));
            }

            public DirectorySelectionItem(string text, string image) : base(text, image)
            {
                _checkBox = new CheckBox();
                Add(_checkBox);
                ApplyDefaults(this, typeof(DirectoryNavigatorItem));
            }

            public DirectorySelectionItem(DirectoryInfo di) : base(di)
            {
                _checkBox = new CheckBox();
                Add(_checkBox);
                ApplyDefaults(this, typeof(DirectoryNavigatorItem));
            }

            public DirectorySelectionItem(DirectoryInfo di, bool useFullPath) : base(
                di, useFullPath)
            {
                _checkBox = new CheckBox();
                Add(_checkBox);
                ApplyDefaults(this, typeof(DirectoryNavigatorItem));
            }

            #endregion

            #region Properties

            public CheckBox CheckBox
            {
                get
                {
                    return this._checkBox;
                }
            }

            public bool Checked
            {
                get
                {
                    return _checkBox.Checked;
                }
                set
                {
                    _checkBox.Checked = value;
                }
            }

            [DefaultSkinnable]
            public double CheckBoxPadding
            {
                get
                {
                    return _checkBoxPadding;
                }
                set
                {
                    // Raises the dirty event only on a real change.
                    if (_checkBoxPadding != value)
                    {
                        _checkBoxPadding = value;
                        RaiseDirtyEvent();
                    }
                }
            }

            #endregion

            #region Overrides

            /// <summary>
            /// Makes a square checkbox, vertically centred and placed one box width in from the
            /// right edge, in coordinates local to the item. E.g. height 40 and padding 0.25: 40 *
            /// 0.25 * 2 = 20, so the size is 20, y = 10 and x = width - 40.
            /// </summary>
            protected override void SetBoundsInternal(int x, int y, int width, int height)
            {
                int cbSize = height - (int)(height * _checkBoxPadding * 2f);
                _checkBox.Bounds = new Rectangle(width - cbSize * 2, (height - cbSize) / 2, cbSize, cbSize);
                base.SetBoundsInternal (x, y, width, height);
            }

            #endregion
        }
    }
}
