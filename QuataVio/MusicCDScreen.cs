using System;
using System.Collections;
using System.Windows.Forms;

using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;

namespace RalnoVia.BeyondMedia
{
    /// <summary>
    /// This is the music screen for RalnoVia BeyondTV BeyondMedia "Browse By CD" screen
    /// </summary>
    public partial class MusicCDScreen : ScreenBase
    {
        private const string _BROWSE_BY_TEXT = "Browse By CD";
        private const string _EMPTY_TEXT = "No CDs were detected";
        private const string _HEADER_TEXT = "Music CDs";
        private const string _UNKNOWN_DISPLAY_NAME = " - (Unknown Artist) Unknown Album";

        private readonly TimeSpan _TITLE_CHECK_INTERVAL = new TimeSpan(10000000L * 5L); // 5 seconds

        /// <summary>
        /// Gets the list that holds the available CDs
        /// </summary>
        public TextList CDList
        {
            get { return _cdList; }
        }
        private TextList _cdList;

        /// <summary>
        /// Gets the text window that displays the screen title
        /// </summary>
        public TextWindow BrowseByText
        {
            get { return _browseByText; }
        }
        private TextWindow _browseByText;

        /// <summary>
        /// Gets the text window that is displayed when the CD list is empty
        /// </summary>
        public TextWindow EmptyText
        {
            get { return _emptyText; }
        }
        private TextWindow _emptyText;

        /// <summary>
        /// Gets the text window that displays the header text
        /// </summary>
        public TextWindow HeaderText
        {
            get { return _headerText; }
        }
        private TextWindow _headerText;
        /// <summary>
        /// The key(s) that exit this screen.
        /// </summary>
        public string ExitKeys
        {
            set { _exitKeys = InputHelpers.ParseKeys(_exitKeys, value); }
        }

        /// <summary>
        /// Initializes the screen
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            RefreshCDList(false);
        }

        /// <summary>
        /// Handles key strokes
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event arguments</param>
        public override void OnKeyDown(object sender, KeyEventArgs e)
        {
            base.OnKeyDown(sender, e);
            if (e.Handled)
                return;

            if (_exitKeys.Contains(e.KeyData))
            {
                SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
                RaiseExitEvent();
            }
        }

        /// <summary>
        /// Runs screen logic per frame
        /// </summary>
        /// <param name="currentTime">The current timestamp</param>
        public override void FrameMove(DateTime currentTime)
        {
            base.FrameMove(currentTime);
            if (_needCDTitles && DateTime.Now - _lastTitleCheck >= _TITLE_CHECK_INTERVAL)
                RefreshCDList(true);
        }
        private bool _needCDTitles = false;
        private DateTime _lastTitleCheck;

        #region CD Management
        /// <summary>
        /// Adds the current CDs
        /// </summary>
        private void RefreshCDList(bool keepSelection)
        {
            _emptyText.Visible = true;
            _needCDTitles = false;
            _lastTitleCheck = DateTime.Now;
            int oldSelection = -1;
            string value = string.Empty;
            if (keepSelection)
            {
                oldSelection = _cdList.SelectedIndex;
                TextListItem selectedItem = _cdList.SelectedItem;
                if (selectedItem != null)
                    value = selectedItem.Value as string;
            }
            _cdList.Clear();

            ArrayList CDs = SingletonWMPlayer.Instance.GetCDs();
            if (CDs == null || CDs.Count < 1)
                return;

            foreach (string drive in CDs)
            {
                string displayName = SingletonWMPlayer.Instance.GetDisplayNameForCD(drive);
                if (displayName == null || displayName == string.Empty)
                {
                    displayName = drive + _UNKNOWN_DISPLAY_NAME;
                    _needCDTitles = true;
                }
                _cdList.AddTextItem(displayName, drive);
            }

            _emptyText.Visible = false;
            if (!keepSelection)
                return;

            // Try to put the selection back where it was
            if (oldSelection < 0 || oldSelection >= _cdList.Items.Count)
                return;

            if (value == string.Empty)
            {
                _cdList.SelectedIndex = oldSelection;
                return;
            }

            TextListItem item = _cdList.Items[oldSelection] as TextListItem;
            if (item == null)
                return;

            string itemDrive = item.Value as string;
            if (itemDrive == value)
                _cdList.SelectedIndex = oldSelection;
        }
        #endregion
        #region List Events
        /// <summary>
        /// Loads the CD
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event arguments</param>
        private void CDList_ItemActivated(object sender, ItemActivatedArgs e)
        {
            if (_cdList.Items.Count <= e.ActivatedIndex)
                return;

            TextListItem item = _cdList.Items[e.ActivatedIndex] as TextListItem;
            if (item == null)
                return;

            if (!SingletonWMPlayer.Instance.LoadPlaylistForCD(item.Value as string))
            {
                SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
                return;
            }
            SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
            ShowScreen navigation = new ShowScreen("NowPlaying");
            navigation.Execute();
        }
        /// <summary>
        /// Loads and plays the CD
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event arguments</param>
        private void CDList_ItemPlayed(object sender, ItemActivatedArgs e)
        {
            if (_cdList.Items.Count <= e.ActivatedIndex)
                return;

            TextListItem item = _cdList.Items[e.ActivatedIndex] as TextListItem;
            if (item == null)
                return;

            if (!SingletonWMPlayer.Instance.LoadPlaylistForCD(item.Value as string))
            {
                SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
                return;
            }
            SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
            SingletonWMPlayer.Instance.Play();
            ShowScreen navigation = new ShowScreen("NowPlaying");
            navigation.Execute();
        }
        #endregion
        #region WMPlayer Events
        /// <summary>
        /// Flags the CD list for a refresh
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event arguments</param>
        private void OnCDChange(object sender, CDChangeEventArgs e) 
        {
            _needCDTitles = true;
        }
        #endregion

        #region Screen Controller
        private ArrayList _exitKeys;
        #endregion
    }
}
