/*
 * Lets the user build a list of media directories on a setup wizard page, loading it from a
 * configuration property array and writing it back on Commit. The main menu leads to a selector
 * for viewing or picking directories to remove, a browser for picking one to add, and two modal
 * confirmation boxes. PerformAction finds the active view by checking which one is visible, and
 * sets _canGoNext and _canGoBack, which OnNext and OnBack hand back to the wizard. Every addition
 * goes through Add(string), including directories the media searcher reports after Load registers
 * OnDirectoryFound, and a status window appears once the searcher has added any.
 */
using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Drawing;

using RalnoVia.Configuration;
using RalnoVia;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.BeyondMedia.SetupWizard
{
    /// <summary>
    /// Implements ILoaded so that the directory browser can be moved to the front once deferred
    /// loading ends.
    /// </summary>
    public class ConfigureDirectoryPage : WizardPage, RalnoVia.Serialization.ILoaded
    {
        /// <summary>
        /// Working list of directory strings. An empty string is accepted by Add without the
        /// existence and nesting checks, and Commit skips it when writing.
        /// </summary>
        private ArrayList _directories = new ArrayList();
        private TextList _mainMenu;
        private DirectorySelector _directorySelector;
        private DirectoryBrowser _directoryBrowser;
        private AnimationWindow _searchStatusWindow;
        private MenuBox _confirmDirectoryRemove;
        private MenuBox _confirmDirectoryAdd;
        /// <summary>
        /// Attached property read from each main-menu item in PerformAction to decide what
        /// selecting it does. The default None falls to the default branch and only plays the
        /// no-move sound.
        /// </summary>
        public DependencyProperty ActionProperty = DependencyProperty.RegisterAttached("Action", typeof(DirectoryBrowserAction), typeof(ConfigureDirectoryPage), DirectoryBrowserAction.None);
        private string _directoriesSetting = string.Empty;
        private string _directoryName = string.Empty;
        private string _mediaType = string.Empty;
        /// <summary>
        /// Both flags are reset at the start of every PerformAction and read right after it by
        /// OnNext, OnBack and OnMainMenuItemActivated.
        /// </summary>
        private bool _canGoNext = false;
        private bool _canGoBack = false;
        /// <summary>
        /// Directories chosen in the selector, held while the remove confirmation is open. The
        /// confirm, cancel and box-canceled handlers all clear it.
        /// </summary>
        private ArrayList _directoriesToRemove = new ArrayList();
        /// <summary>
        /// Counts only directories from the searcher that Add accepted. A nonzero count makes
        /// ShowMainMenu fade the status window back in.
        /// </summary>
        private int _searchDirectoriesFound = 0;
        private string _manageSubHeading = string.Empty;
        private string _reviewSubHeading = string.Empty;
        private string _removeSubHeading = string.Empty;
        private string _addSubHeading = string.Empty;

        public ConfigureDirectoryPage()
        {
            _mainMenu = new TextList();
            _mainMenu.ItemActivated += OnMainMenuItemActivated;
            Add(_mainMenu);
            _mainMenu.Focus();

            _directorySelector = new DirectorySelector();
            _directorySelector.Visible = false;
            _directorySelector.Canceled += OnDirectorySelectorCanceled;
            Add(_directorySelector);

            _directoryBrowser = new DirectoryBrowser();
            _directoryBrowser.Visible = false;
            _directoryBrowser.Canceled += OnDirectoryBrowserCanceled;
            _directoryBrowser.DirectorySelected += OnDirectoryBrowserSelected;
            Add(_directoryBrowser);

            _confirmDirectoryRemove = new MenuBox();
            _confirmDirectoryRemove.Visible = false;
            _confirmDirectoryRemove.Canceled += OnConfirmDirectoryRemoveCanceled;
            _confirmDirectoryRemove.Modal = true;
            Add(_confirmDirectoryRemove);

            _confirmDirectoryAdd = new MenuBox();
            _confirmDirectoryAdd.Visible = false;
            _confirmDirectoryAdd.Canceled += OnConfirmDirectoryAddCanceled;
            _confirmDirectoryAdd.Modal = true;
            Add(_confirmDirectoryAdd);
        }

        public string DirectoriesSetting
        {
            get { return _directoriesSetting; }
            set { _directoriesSetting = (value != null ? value : string.Empty); }
        }

        public TextList MainMenu
        {
            get { return _mainMenu; }
        }
            
        public DirectorySelector DirectorySelector
        {
            get { return _directorySelector; }
        }

        public AnimationWindow SearchStatusWindow
        {
            get { return _searchStatusWindow; }
            // The previous window is removed before the new one is added. The new window starts
            // hidden until the searcher adds a directory.
            set
            {
                Remove(_searchStatusWindow);
                _searchStatusWindow = value;
                _searchStatusWindow.Visible = false;
                Add(_searchStatusWindow);
            }
        }

        public MenuBox ConfirmDirectoryRemove
        {
            get { return _confirmDirectoryRemove; }
        }

        public MenuBox ConfirmDirectoryAdd
        {
            get { return _confirmDirectoryAdd; }
        }

        public DirectoryBrowser DirectoryBrowser
        {
            get { return _directoryBrowser; }
        }

        public string DirectoryName
        {
            get { return _directoryName; }
            set { _directoryName = value; }
        }

        public string MediaType
        {
            get { return _mediaType; }
            set { _mediaType = (value != null ? value : string.Empty); }
        }

        public string ManageSubHeading
        {
            get { return _manageSubHeading; }
            set { _manageSubHeading = (value != null ? value : string.Empty); }
        }

        public string ReviewSubHeading
        {
            get { return _reviewSubHeading; }
            set { _reviewSubHeading = (value != null ? value : string.Empty); }
        }

        public string RemoveSubHeading
        {
            get { return _removeSubHeading; }
            set { _removeSubHeading = (value != null ? value : string.Empty); }
        }

        public string AddSubHeading
        {
            get { return _addSubHeading; }
            set { _addSubHeading = (value != null ? value : string.Empty); }
        }

        private delegate void MethodInvoker();

        enum NavigationContext
        {
            Foward,
            Reverse,
            Selection,
        };

        /// <summary>
        /// Both flags start false, so any path that does not set one keeps the wizard on this page.
        /// On the main menu, Back is allowed only when neither confirmation box is showing, and
        /// Next only when the Done item is chosen. In the browser and selector views, Reverse and
        /// Forward switch views inside the page instead.
        /// </summary>
        private void PerformAction(NavigationContext context)
        {
            _canGoBack = false;
            _canGoNext = false;

            DependencyObject selectedItem;
            DirectoryBrowserAction action;
            ArrayList directories;

            //
            // Handle the main menu
            //
            if (_mainMenu.Visible)
            {
                // While a confirmation box is open, Back must not leave the page.
                if (!_confirmDirectoryRemove.Visible && !_confirmDirectoryAdd.Visible)
                {
                    _canGoBack = true;
                }

                switch (context)
                {
                    // Forward and Selection both act on the highlighted item. Reverse on the main
                    // menu does nothing here besides the _canGoBack decision above.
                    case NavigationContext.Foward:
                    case NavigationContext.Selection:
                        selectedItem = _mainMenu.SelectedItem;
                        if (selectedItem == null)
                        {
                            SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
                            break;
                        }

                        action = (DirectoryBrowserAction)selectedItem.GetValue(ActionProperty);
                        switch (action)
                        {
                            case DirectoryBrowserAction.View:
                                // Viewing and removing need at least one directory. With an empty
                                // list the no-move sound plays and the menu stays shown.
                                if (_directories.Count == 0)
                                {
                                    SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
                                    break;
                                }

                                HideMainMenu();
                                ShowDirectorySelector(DirectorySelectorMode.View);
                                break;

                            case DirectoryBrowserAction.Add:
                                HideMainMenu();
                                ShowDirectoryBrowser();
                                break;

                            case DirectoryBrowserAction.Remove:
                                if (_directories.Count == 0)
                                {
                                    SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
                                    break;
                                }

                                HideMainMenu();
                                ShowDirectorySelector(DirectorySelectorMode.Select);
                                break;
                            // Done is the only menu action that lets the wizard advance.
                            case DirectoryBrowserAction.Done:
                                _canGoNext = true;
                                break;
                            default:
                                SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
                                break;
                        }
                        break;
                }
            }

            //
            // Handle the directory browser
            //
            else if (_directoryBrowser.Visible)
            {
                switch (context)
                {
                    // Reverse from the browser returns to the menu and leaves _canGoBack false, so
                    // the wizard stays on this page.
                    case NavigationContext.Reverse:
                        HideDirectoryBrowser();
                        ShowMainMenu();
                        break;

                    case NavigationContext.Foward:
                        // The directory is added only when the user confirms, in
                        // ConfirmDirectoryAddition.
                        ShowConfirmDirectoryAdd();
                        break;
                }
            }

            //
            // Handle the directory selector
            //
            else if (_directorySelector.Visible)
            {
                switch (context)
                {
                    case NavigationContext.Reverse:
                        HideDirectorySelector();
                        ShowMainMenu();
                        break;

                    case NavigationContext.Foward:
                        directories = _directorySelector.SelectedDirectories;
                        // With nothing selected, Forward just returns to the menu without asking
                        // for confirmation.
                        if (directories.Count == 0)
                        {
                            HideDirectorySelector();
                            ShowMainMenu();
                            break;
                        }

                        // The pending list is appended to here and emptied by whichever handler
                        // closes the remove confirmation.
                        _directoriesToRemove.AddRange(directories);
                        ShowConfirmDirectoryRemove();
                        break;
                }
            }
        }

        private int DirectoriesStartIndex
        {
            get { return _mainMenu.Items.Count - _directories.Count; }
        }

        /// <summary>
        /// Returns true only when the directory is appended. Duplicates are found by exact string
        /// equality. A non-empty path must exist, and must not lie under an entry already listed.
        /// Any listed entries under the new path are dropped. Example: with C:\Media listed, adding
        /// C:\Media\Music returns false, while adding C:\ removes C:\Media and appends C:\.
        /// </summary>
        private bool Add(string directoryToAdd)
        {
            if (_directories.Contains(directoryToAdd))
            {
                return false;
            }

            if (directoryToAdd != string.Empty)
            {
                if (!Directory.Exists(directoryToAdd))
                {
                    return false;
                }

                for (int i = 0; i < _directories.Count; i++)
                {
                    string directoryInList = _directories[i] as string;
                    // Empty entries cannot cover anything, so they are skipped in the nesting
                    // checks.
                    if (directoryInList == null || directoryInList == string.Empty)
                    {
                        continue;
                    }

                    // Return if adding a subdir
                    if (IsUnder(directoryToAdd, directoryInList))
                    {
                        return false;
                    }
                     
                    // Delete subdir
                    if (IsUnder(directoryInList, directoryToAdd))
                    {
                        // Stepping i back after RemoveAt makes the loop revisit the entry that
                        // shifted into slot i.
                        _directories.RemoveAt(i);
                        i--;
                    }
                }
            }

            _directories.Add(directoryToAdd);
            return true;
        }

        /// <summary>
        /// True when path equals parent or lies beneath it, using a case-sensitive prefix test. A
        /// parent ending in a separator covers any path with that prefix, so C:\ covers C:\Media.
        /// </summary>
        private static bool IsUnder(string path, string parent)
        {
            if (!path.StartsWith(parent))
            {
                return false;
            }

            if (path.Length == parent.Length || parent.EndsWith(Path.DirectorySeparatorChar.ToString()) || parent.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                return true;
            }

            // Path starts with parent and differs in length, so the character right after the
            // prefix decides. With parent C:\Media, C:\Media\Music gives '\' and returns true, and
            // C:\Media2 gives '2' and returns false.
            char next = path[parent.Length];
            return next == Path.DirectorySeparatorChar || next == Path.AltDirectorySeparatorChar;
        }

        private void Remove(string directory)
        {
            if (!_directories.Contains(directory))
            {
                return;
            }

            // ArrayList.Remove removes only the first matching entry. Add keeps entries unique, so
            // that is the only one.
            _directories.Remove(directory);
        }

        /// <summary>
        /// Applies every pending removal, empties the pending list, closes the modal box, and
        /// returns to the menu if the selector is still showing.
        /// </summary>
        public void ConfirmDirectoryRemoval(object sender, EventArgs e)
        {
            foreach (string directory in _directoriesToRemove)
            {
                Remove(directory);
            }
            _directoriesToRemove.Clear();

            HideConfirmDirectoryRemove();
            if (_directorySelector.Visible)
            {
                HideDirectorySelector();
                ShowMainMenu();
            }
        }

        public void CancelDirectoryRemoval(object sender, EventArgs e)
        {
            _directoriesToRemove.Clear();
            HideConfirmDirectoryRemove();
        }

        /// <summary>
        /// The browser's selected directory goes through Add. If Add rejects it as a duplicate,
        /// nested or missing directory, the list is unchanged and the menu reappears with no
        /// message.
        /// </summary>
        public void ConfirmDirectoryAddition(object sender, EventArgs e)
        {
            HideConfirmDirectoryAdd();
            HideDirectoryBrowser();
            Add(_directoryBrowser.SelectedDirectory);
            ShowMainMenu();
        }

        public void CancelDirectoryAddition(object sender, EventArgs e)
        {
            HideConfirmDirectoryAdd();
        }

        /// <summary>
        /// DirectoriesSetting and MediaType must be set before Load runs, because they name the
        /// stored array and the searcher's media type. Each stored value passes through Add, so
        /// duplicate, nested or missing entries are dropped while loading.
        /// </summary>
        public override void Load()
        {
            PropertyArray propertyArray;
            ArrayList tempDirectories = new ArrayList();
            if (SingletonConfig.Instance.GetPropertyArray(_directoriesSetting, out propertyArray))
            {
                // A missing property array leaves the list empty.
                tempDirectories = (ArrayList)propertyArray.Values.Clone();
            }

            foreach (string directory in tempDirectories)
            {
                Add(directory);
            }

            SingletonMediaSearcher.Instance.AddDirectoryHandler(_mediaType, new MediaItemFoundHandler(OnDirectoryFound));
        }

        /// <summary>
        /// An empty list clears an existing array without creating a new one. Otherwise the array
        /// is created if needed and rewritten from the list, skipping empty entries.
        /// </summary>
        public override void Commit()
        {
            PropertyArray propertyArray;

            if (_directories.Count == 0)
            {
                if (SingletonConfig.Instance.GetPropertyArray(_directoriesSetting, out propertyArray))
                {
                    propertyArray.Values.Clear();
                }

                return;
            }

            if (!SingletonConfig.Instance.GetPropertyArray(_directoriesSetting, out propertyArray))
            {
                propertyArray = SingletonConfig.Instance.AddPropertyArray(_directoriesSetting);
            }

            propertyArray.Values.Clear();
            foreach (string directory in _directories)
            {
                if (directory != string.Empty)
                {
                    propertyArray.Values.Add(directory);
                }
            }
        }

        /// <summary>
        /// Entering the page always allows Back and restores the main sub-heading.
        /// </summary>
        public override void Activate()
        {
            _canGoBack = true;
            WizardFrame.SubHeading.Text = _manageSubHeading;
        }

        public override bool OnNext()
        {
            PerformAction(NavigationContext.Foward);

            if (!_canGoNext)
            {
                return false;
            }

            return true;
        }

        public override bool OnBack()
        {
            PerformAction(NavigationContext.Reverse);

            if (!_canGoBack)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds nothing when no directories are listed. Otherwise it adds a heading line at indent
        /// 1, then each path at indent 2, each followed by a break, and returns true in both cases.
        /// </summary>
        public override bool SummarizeActions(ArrayList items)
        {
            if (_directories.Count == 0)
            {
                return true;
            }

            RalnoVia.ViewScape.Widgets.TextPane.TextFormatter indent;
            RalnoVia.ViewScape.Widgets.TextPane.TextFormatter font;

            indent = new RalnoVia.ViewScape.Widgets.TextPane.Indent(1);
            font = new RalnoVia.ViewScape.Widgets.TextPane.Font(Color.BurlyWood);
            font.AddText(_summaryFormat);

            indent.AddItem(font);

            items.Add(indent);
            items.Add(new RalnoVia.ViewScape.Widgets.TextPane.Break());

            foreach (string path in _directories)
            {
                indent = new RalnoVia.ViewScape.Widgets.TextPane.Indent(2);
                font = new RalnoVia.ViewScape.Widgets.TextPane.Font(Color.Cornsilk);
                font.AddText(path);

                indent.AddItem(font);

                items.Add(indent);
                items.Add(new RalnoVia.ViewScape.Widgets.TextPane.Break());
            }

            return true;
        }

        //
        // Misc menu handlers
        //
        private void ShowMainMenu()
        {
            _mainMenu.FadeIn();
            _mainMenu.Focus();

            // The status window comes back only if the searcher has added directories.
            if (_searchDirectoriesFound != 0)
            {
                _searchStatusWindow.FadeIn();
            }

            WizardFrame.SubHeading.Text = _manageSubHeading;
        }

        private void HideMainMenu()
        {
            _mainMenu.FadeOut();
            if (_searchStatusWindow.Visible)
            {
                _searchStatusWindow.FadeOut();
            }
        }

        private void ShowDirectoryBrowser()
        {
            ShowDirectoryBrowser(null);
        }

        /// <summary>
        /// Passing null gives the browser no preselected directory.
        /// </summary>
        private void ShowDirectoryBrowser(DirectoryInfo di)
        {
            _directoryBrowser.SelectedDirectoryInfo = di;
            _directoryBrowser.FadeIn();
            _directoryBrowser.Focus();

            WizardFrame.SubHeading.Text = _addSubHeading;
        }

        private void HideDirectoryBrowser()
        {
            _directoryBrowser.FadeOut();
        }

        private void ShowConfirmDirectoryRemove()
        {
            // Resets the highlighted choice to the first item on every opening.
            _confirmDirectoryRemove.SetSelectedItem(0);
            _confirmDirectoryRemove.FadeIn();
            // Each EnterModal here is paired with the LeaveModal in HideConfirmDirectoryRemove.
            WizardFrame.EnterModal();
        }

        private void HideConfirmDirectoryRemove()
        {
            _confirmDirectoryRemove.FadeOut();
            WizardFrame.LeaveModal();
        }

        private void ShowConfirmDirectoryAdd()
        {
            _confirmDirectoryAdd.SetSelectedItem(0);
            _confirmDirectoryAdd.FadeIn();
            WizardFrame.EnterModal();
        }

        private void HideConfirmDirectoryAdd()
        {
            _confirmDirectoryAdd.FadeOut();
            WizardFrame.LeaveModal();
        }

        private void ShowDirectorySelector(DirectorySelectorMode mode)
        {
            // The same selector serves viewing and removal. The mode chooses the behavior and the
            // sub-heading.
            _directorySelector.Mode = mode;
            _directorySelector.Directories = _directories;
            _directorySelector.FadeIn();
            _directorySelector.Focus();

            if (mode == DirectorySelectorMode.Select)
            {
                WizardFrame.SubHeading.Text = _removeSubHeading;
            }
            else
            {
                WizardFrame.SubHeading.Text = _reviewSubHeading;
            }
        }

        private void HideDirectorySelector()
        {
            _directorySelector.FadeOut();
        }

        //
        // Event handlers
        //
        private void OnMainMenuItemActivated(object sender, ItemActivatedArgs args)
        {
            // Activating an item takes the Selection path. When it is Done, the page advances the
            // wizard itself, since no Next press is involved.
            PerformAction(NavigationContext.Selection);

            if (_canGoNext)
            {
                WizardFrame.NavigateNext();
            }
        }

        /// <summary>
        /// The type argument is ignored. Only paths that Add accepts are counted, and the first one
        /// shows the status window.
        /// </summary>
        private void OnDirectoryFound(string type, string path)
        {      
            if (Add(path))
            {
                _searchDirectoriesFound++;

                if (!_searchStatusWindow.Visible)
                {
                    _searchStatusWindow.FadeIn();
                }
            }
        }

        /// <summary>
        /// Canceling the box directly discards pending removals, the same as
        /// CancelDirectoryRemoval.
        /// </summary>
        private void OnConfirmDirectoryRemoveCanceled(object sender, MenuBoxEventArgs e)
        {
            _directoriesToRemove.Clear();
            HideConfirmDirectoryRemove();
        }

        private void OnConfirmDirectoryAddCanceled(object sender, MenuBoxEventArgs e)
        {
            HideConfirmDirectoryAdd();
        }

        private void OnDirectoryBrowserCanceled(object sender, EventArgs e)
        {
            HideDirectoryBrowser();
            ShowMainMenu();
        }

        private void OnDirectorySelectorCanceled(object sender, EventArgs e)
        {
            HideDirectorySelector();
            ShowMainMenu();
        }

        private void OnDirectoryBrowserSelected(object sender, EventArgs e)
        {
            ShowConfirmDirectoryAdd();
        }
	/// <summary>
	/// Moves the directory browser to the front of the page's children after deferred loading ends.
	/// </summary>
	void RalnoVia.Serialization.ILoaded.EndDeferLoad()
	{
		base.BringToFront(_directoryBrowser);
	}
	void RalnoVia.Serialization.ILoaded.DeferLoad()
	{
	}
    }
 }
