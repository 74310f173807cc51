using System;
using System.Collections;
using System.Windows.Forms;

using Microsoft.MediaPlayer.Interop;

using RalnoVia.Commands;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;

namespace RalnoVia.BeyondMedia
{
	/// <summary>
	/// The root screen for the music album grid screen.
	/// </summary>
	public class MusicAlbumScreen : ScreenBase, IDisposable
	{
		#region Constants
		/// <summary>
		/// The start of the text for the item number textwindow
		/// </summary>
		private const string _ITEMNUM_START = "Album";

		/// <summary>
		/// The filler in the text for the item number textwindow
		/// </summary>
		private const string _ITEMNUM_FILLER = "of";

		/// <summary>
		/// The beginning text for the browse by textwindow
		/// </summary>
		private const string _BROWSEBY_TEXT_START = "Browse By Album";

		/// <summary>
		/// The middle text for the browse by textwindow
		/// </summary>
		private const string _BROWSEBY_TEXT_MIDDLE = " - ";

		/// <summary>
		/// The id value for a blank album id
		/// </summary>
		private const string _UNKNOWN_ID = "Unknown";

		#endregion // Constants
		#region Events and Commands
		/// <summary>
		/// Command which plays the current item in the grid.
		/// </summary>
		public static readonly Command PlayItem = SingletonCommandManager.Instance.Register("MusicAlbumScreen.PlayItem");

		/// <summary>
		/// Command which just adds the current item in the grid to the playlist.
		/// </summary>
		public static readonly Command AddItem = SingletonCommandManager.Instance.Register("MusicAlbumScreen.AddItem");

		/// <summary>
		/// Command which adds and plays the current item in the grid.
		/// </summary>
		public static readonly Command AddAndPlayItem = SingletonCommandManager.Instance.Register("MusicAlbumScreen.AddAndPlayItem");

		/// <summary>
		/// Command which starts search of the list.
		/// </summary>
		public static readonly Command SearchList = SingletonCommandManager.Instance.Register("MusicAlbumScreen.SearchList");
		#endregion // Events and Commands
		#region Members
		private AlbumGrid _albumGrid;
		private ListSearcher _listSearcher;
		private TextWindow _itemNumText;
		private TextWindow _detailsText;
		private TextWindow _browseByText;
		private AnimationWindow _playlistInstructions;

		private bool _didFinalTextSync = false;
		private bool _needPlaylistSync = true;
		private bool _showInstructions;

		private string _partiallyQueuedAlbumImage = "SSBM_MusicScreen_PartiallyQueuedAlbum";
		private string _fullyQueuedAlbumImage = "SSBM_MusicScreen_FullyQueuedAlbum";
		/// <summary>
		/// This is replaced wholesale by the QueueKeys setter. It starts with Z, which the
		/// constructor adds.
		/// </summary>
		private ArrayList _queueKeys = new ArrayList();

		private enum QueueStatus {
			NotQueued,
			PartiallyQueued,
			FullyQueued,
		}
		
		// Attach the virtual property for queue-status
		private static readonly DependencyProperty QueueStatusProperty = DependencyProperty.RegisterAttached(
			"QueueStatus", typeof(QueueStatus), typeof(MusicAlbumScreen), QueueStatus.NotQueued
		);
		#endregion // Members
		#region Construction
		/// <summary>
		/// Initializes a new instance of the <see cref="MusicAlbumScreen"/> class.
		/// </summary>
		public MusicAlbumScreen() : base()
		{
			SingletonWMPlayer.Instance.NewPlaylist += new EventHandler(OnNewPlaylist);

			// Create the grid which will display the items.
			_albumGrid = new AlbumGrid();
			this.Add(_albumGrid);

			// Make sure that the album grid has focus by default, as it is the only interactive widget.
			_albumGrid.Focus();

			_detailsText = new TextWindow();
			this.Add(_detailsText);

			_itemNumText = new TextWindow();
			this.Add(_itemNumText);

			_browseByText = new TextWindow();
			this.Add(_browseByText);

			_listSearcher = new ListSearcher();
			this.Add(_listSearcher);
			// The searcher starts hidden and is hidden again when a search either selects an item
			// or is canceled.
			_listSearcher.Visible = false;
			_listSearcher.ItemSelected += new EventHandler(OnSearchItemSelected);
			_listSearcher.Cancel += new EventHandler(OnSearchCanceled);

			_albumGrid.Selected += new Grid.SelectedEventHandler(AlbumGrid_Selected);
			_albumGrid.Executed += new Grid.ExecutedEventHandler(AlbumGrid_Executed);
			_albumGrid.Played += new Grid.PlayedEventHandler(AlbumGrid_Played);
			_albumGrid.Exit += new EventHandler(AlbumGrid_Exit);

			// These commands are static and shared, so they hold a reference to this instance
			// until DisposeCore detaches the handlers.
			PlayItem.Execute += new CommandExecuteHandler(PlayItem_Execute);
			AddItem.Execute += new CommandExecuteHandler(AddItem_Execute);
			AddAndPlayItem.Execute += new CommandExecuteHandler(AddAndPlayItem_Execute);
			SearchList.Execute += new CommandExecuteHandler(SearchList_Execute);

			// Set up the default queue key
			_queueKeys.Add(Keys.Z);
		}
		#endregion // Construction
		#region Accessors
		/// <summary>
		/// Gets the album grid widget, which contains the albums on the music album screen.
		/// </summary>
		public AlbumGrid AlbumGrid
		{
			get { return _albumGrid; }
		}

		/// <summary>
		/// Gets the list searcher, which is used to search for albums by their starting letters.
		/// </summary>
		public ListSearcher ListSearcher
		{
			get { return _listSearcher; }
		}

		/// <summary>
		/// Gets the title of the currently selected album.
		/// </summary>
		public string CurrentAlbumTitle
		{
			get { return _albumGrid.GetSelectedAlbumName(); }
		}

		/// <summary>
		/// Gets the TextWindow for the "first line" of text stating the item number - where in the grid the user currently is.
		/// </summary>
		public TextWindow ItemNumText
		{
			get { return _itemNumText; }
		}

		/// <summary>
		/// Gets the TextWindow for the "second line" of text stating the name of the currently selected album.
		/// </summary>
		public TextWindow DetailsText
		{
			get { return _detailsText; }
		}

		/// <summary>
		/// Gets the TextWindow for the "title" of the current screen which states 'Browse By Album - AlbumName'.
		/// </summary>
		public TextWindow BrowseByText
		{
			get { return _browseByText; }
		}

		/// <summary>
		/// Gets or sets the animated window which contains the instructions for playback controls.
		/// </summary>
		public AnimationWindow PlaylistInstructions
		{
			get { return _playlistInstructions; }
			set {
				// The old window is removed before it is replaced, so at most one instruction
				// window is ever in the child list. Assigning null just removes it.
				this.Remove(_playlistInstructions);
				_playlistInstructions = value;
				if (_playlistInstructions == null) 
					return;
				this.Add(_playlistInstructions);
			}
		}

		/// <summary>
		/// Gets or sets the texture ID of the image to be overlayed on partially queued albums.
		/// </summary>
		public string PartiallyQueuedAlbumImage {
			get { return _partiallyQueuedAlbumImage; }
			// Null is stored as an empty string, so QueuedStateImage is never assigned null from
			// this value.
			set { _partiallyQueuedAlbumImage = (value != null) ? value : string.Empty; }
		}

		/// <summary>
		/// Gets or sets the texture ID of the image to be overlayed on fully queued albums.
		/// </summary>
		public string FullyQueuedAlbumImage {
			get { return _fullyQueuedAlbumImage; }
			set { _fullyQueuedAlbumImage = (value != null) ? value : string.Empty; }
		}

		/// <summary>
		/// Public accessor for the queue keys to snag from Theme.xml
		/// </summary>
		public string QueueKeys {
			set {
				// The current list is passed in, so the default Z key set in the constructor is
				// what ParseKeys receives.
				_queueKeys = InputHelpers.ParseKeys(_queueKeys, value);
			}
		}
		#endregion // Accessors
		#region Screen Activation
		/// <summary>
		/// Called when the screen becomes active.
		/// </summary>
		public override void Activate()
		{
			base.Activate();

			// Reset the texture cache and the precached item.
			// Note add/remove could happen while not active
			SingletonAlbumCache.Instance.ClearPrecacheRequests();
			// The cache is cleared on both activation and deactivation, so albums added or removed
			// while the screen was inactive are not shown from stale entries.
			SingletonAlbumCache.Instance.Clear();

            // Do we show playlist instructions?
            SingletonConfig.Instance.GetPropertyAsBool("ShowPlaylistInstructions", out _showInstructions);
        
			// Start loading albums.
			_albumGrid.StartLoadingAlbumGrid();

			// Set the initial text.
			SyncTexts();

			// Sync the playlist on the first frame move,
			// so we don't catch information from the previous playlist.
			_needPlaylistSync = true;
		}

		/// <summary>
		/// Called when the screen is no longer active.
		/// </summary>
		public override void Deactivate()
		{
			base.Deactivate();

			// Reset the texture cache and the precached item.
			// Note add/remove could happen while not active
			SingletonAlbumCache.Instance.ClearPrecacheRequests();
			SingletonAlbumCache.Instance.Clear();

			// Stop loading albums.
			_albumGrid.PauseLoadingAlbumGrid();
		}
		#endregion // Screen Activation
		#region Screen Updating
		/// <summary>
		/// Handles global keys being pressed.
		/// </summary>
		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			// Call the base class implementation to resend the event after
			// handling it here.
			base.OnKeyDown(sender, e);

			// Keys already consumed by the base class or the focused grid are not treated as queue
			// keys.
			if (e.Handled)
				return;

			// Handle other keys
			if (_queueKeys.Contains(e.KeyData)) {
				if (TryToAddCurrentAlbum()) {
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
				}
				else {
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				}
				// The key is consumed even when adding fails, so the failure sound is its only
				// effect.
				e.Handled = true;
			}
		}
		
		/// <summary>
		/// Called when a frame occurs.
		/// </summary>
		/// <param name="currentTime">The current time.</param>
		public override void FrameMove(DateTime currentTime)
		{
			base.FrameMove(currentTime);

			// Sync the playlist if it has changed.
			if (_needPlaylistSync)
				SyncPlaylist();

			// Show playlist instructions only if it's not playing
			if (_playlistInstructions != null) {
				// The instructions show only while playback is stopped and the configuration
				// enables them. Any other state hides them on every frame.
				if (SingletonWMPlayer.Instance.IsStopped() && _showInstructions) {
					_playlistInstructions.Visible = true;
				}
				else {
					_playlistInstructions.Visible = false;
				}
			}

			// Do once we're done loading the album list
			if (_albumGrid.AreAlbumsLoaded) {
				// The final sync runs only once per instance. After that, the texts change only
				// when the grid raises Selected.
				if (_didFinalTextSync) 
					return;

				// when the album grid is ready, update the item fields once more;
				// we might have guessed something wrong.
				_didFinalTextSync = true;
				// Texts set in Activate were computed while albums were still loading, so the
				// count and the selected name may be out of date until this runs.
				SyncTexts();
			}
		}
		#endregion // Screen Updating
		#region IDisposable Members
		/// <summary>
		/// Releases the unmanaged resources and disposes of the managed resources used by the <see cref="T:RalnoVia.BeyondMedia.MusicAlbumScreen"></see>.
		/// </summary>
		protected override void DisposeCore()
		{
			base.DisposeCore();
			// Detach failures are logged and swallowed, so disposal always completes after
			// base.DisposeCore.
			try
			{
				// Remove event handlers to reduce errors during deactivation
				PlayItem.Execute -= new CommandExecuteHandler(PlayItem_Execute);
				AddItem.Execute -= new CommandExecuteHandler(AddItem_Execute);
				AddAndPlayItem.Execute -= new CommandExecuteHandler(AddAndPlayItem_Execute);
				SearchList.Execute -= new CommandExecuteHandler(SearchList_Execute);
			}
			catch(Exception ex)
			{
				Logging.WriteLog("MusicAlbumScreen.Dispose failed to detach event handlers " + ex);
			}
		}
		#endregion // IDisposable Members
		#region Implementation
		/// <summary>
		/// Syncs the playlist with the list of albums.
		/// </summary>
		private void SyncPlaylist()
		{
			// Don't update until albums have loaded.
			if (!_albumGrid.AreAlbumsLoaded)
				return;

			// If there are no albums, do nothing.
			if (_albumGrid.Count == 0)
				return;

			// Get the current playlist.
			IWMPPlaylist playlist = SingletonWMPlayer.Instance.Playlist;
			if (playlist == null)
			{
				SyncEmptyPlaylist();
				return;
			}

			// Get the items count.
			int playlistCount = playlist.count;
			if (playlistCount == 0)
			{
				SyncEmptyPlaylist();
				return;
			}

			// Copy the URL of each item, as well as the AlbumIDs for albums with items in the play list
			Hashtable playlistItems = new Hashtable(playlistCount, CaseInsensitiveHashCodeProvider.Default, CaseInsensitiveComparer.Default);
			Hashtable playlistAlbumIds = new Hashtable(CaseInsensitiveHashCodeProvider.Default, CaseInsensitiveComparer.Default);
			for (int i = 0; i < playlistCount; i++)
			{
				IWMPMedia media = playlist[i];
				if (media == null)
					continue;

				// The table is used as a set keyed by source URL, so only the key matters and
				// duplicate playlist entries collapse into one. URLs compare case-insensitively.
				playlistItems[media.sourceURL] = null;

				// Get the album ID of this item.
				string albumID = media.getItemInfo("AlbumID");
				if (albumID != null)
					playlistAlbumIds[albumID] = null;
			}

			// Walk through the album items, seeing which of them are in the playlist,
			//  and set their queued status
			int albumCount = _albumGrid.Count;
			for (int i = 0; i < albumCount; i++)
			{
				AlbumItem albumItem = _albumGrid.GetItem(i) as AlbumItem;
				if (albumItem == null)
					continue;

				string albumID = albumItem.AlbumID;
				// Clear the album ID if it is "Unknown" to avoid duplicate queue states
				if (albumID == _UNKNOWN_ID)
					albumID = string.Empty;

				// Every album is reset to not queued before the lookup, so an album whose songs
				// have left the playlist loses its overlay, and an album whose playlist lookup
				// fails stays not queued.
				albumItem.SetValue(QueueStatusProperty, QueueStatus.NotQueued);
				albumItem.QueuedStateImage = string.Empty;

				// If there are no items in the playlist for this album, continue.
				if (!playlistAlbumIds.Contains(albumID))
					continue;

				// for each getting the albumIDs of the entire playlist,
				// get the playlist with the albumID
				IWMPPlaylist albumPlaylist = SingletonWMPlayer.Instance.GetAlbumPlaylist(albumID);
				
				// If retrieving the playlist for the album fails, continue.
				if (albumPlaylist == null)
					continue;

				// Ok, let's see:
				bool partiallyQueued = false;
				int songCount = albumPlaylist.count;
				for (int j = 0; j < songCount; j++)
				{
					IWMPMedia media = albumPlaylist[j];
					// An album counts as fully queued only when every song URL it returns is
					// already in the playlist; one missing song is enough to mark it partial, so
					// with 9 of 10 songs queued it shows the partial overlay.
					if (media != null && !playlistItems.Contains(media.sourceURL)) {
						partiallyQueued = true;
						break;
					}
				}

				// set the partially queued image if it's not a complete match
				if (partiallyQueued) {
					albumItem.SetValue(QueueStatusProperty, QueueStatus.PartiallyQueued);
					albumItem.QueuedStateImage = _partiallyQueuedAlbumImage;

				// otherwise set the fully queued image
				} else  {
					albumItem.SetValue(QueueStatusProperty, QueueStatus.FullyQueued);
					albumItem.QueuedStateImage = _fullyQueuedAlbumImage;
				}
			} // foreach item in grid
			
			// Done syncing?
			_needPlaylistSync = false;
		} // end SyncPlaylist

		/// <summary>
		/// Called when the playlist is empty and we need to reset everything to not being queued.
		/// </summary>
		private void SyncEmptyPlaylist() 
		{
			// Clear each item's properties and display
			int albumCount = _albumGrid.Count;
			for (int i = 0; i < albumCount; i++)
			{
				AlbumItem albumItem = _albumGrid.GetItem(i) as AlbumItem;
				if (albumItem == null)
					continue;

				albumItem.SetValue(QueueStatusProperty, QueueStatus.NotQueued);
				albumItem.QueuedStateImage = string.Empty;
			}
		
			// Done syncing?
			_needPlaylistSync = false;
		} // end SyncEmptyPlaylist

		/// <summary>
		/// Syncs the texts displayed by the GUI.
		/// </summary>
		private void SyncTexts()
		{
			// If the album list is empty, clear all the texts.
			if (_albumGrid.Count < 1)
			{
				// With no albums, the title keeps only the fixed prefix with no separator, and the
				// other two lines are blanked.
				_browseByText.Text = _BROWSEBY_TEXT_START;
				_detailsText.Text = "";
				_itemNumText.Text = "";
				return;
			}

			// Otherwise, get the name of the current album.
			string albumName = CurrentAlbumTitle;

			// Update the texts.
			_browseByText.Text = _BROWSEBY_TEXT_START + _BROWSEBY_TEXT_MIDDLE + albumName;
			_detailsText.Text = albumName;
			// SelectedIndex is zero-based, so index 2 in a grid of 12 shows "Album 3 of 12".
			_itemNumText.Text = _ITEMNUM_START + " " + (_albumGrid.SelectedIndex + 1) + " " + _ITEMNUM_FILLER + " " + _albumGrid.Count;
		}

		/// <summary>
		/// Gets the current playlist.
		/// </summary>
		/// <returns>The current playlist, null if it does not exist.</returns>
		private IWMPPlaylist GetCurrentPlaylist()
		{
			// If the album grid does not have anything in it, there's
			// no playlist to return.
			if (_albumGrid.Count == 0)
				return null;

			// Get the albumID; an unknown album uses the empty id
			string albumID = _albumGrid.GetSelectedAlbumID();
			if (albumID == _UNKNOWN_ID)
				albumID = "";

            // Get the playlist; if empty, return null
            IWMPPlaylist playlist = SingletonWMPlayer.Instance.GetAlbumPlaylist(albumID);
			// Both a missing playlist and an empty one return null, which lets callers rely on a
			// non-null result having at least one item.
			if (playlist == null || playlist.count == 0)
				return null;

			return playlist;
		}

		/// <summary>
		/// Tries to add the current playlist to the current playlist being played in Windows Media Player.
		/// </summary>
		/// <returns>True, if the playlist would be added successfully, otherwise false.</returns>
		private bool TryToAddCurrentAlbum()
		{
			// Grab the playlist; if we fail, bail.
			IWMPPlaylist playlist = GetCurrentPlaylist();
			if (playlist == null || playlist.count == 0)
				return false;

			// Add the playlist to the current playlist.
			return SingletonWMPlayer.Instance.AddPlaylistToCurrentPlaylist(playlist);
		}

		/// <summary>
		/// Tries to play the currently selected item in the album grid.
		/// </summary>
		/// <returns>True if the item can be played, otherwise false.</returns>
		private bool TryToPlayCurrentItem()
		{
			// Get the current playlist.
			IWMPPlaylist playlist = GetCurrentPlaylist();
			if (playlist == null)
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				// When the selected album has no songs, the current playlist is cleared as well as
				// the failure sound being played.
				SingletonWMPlayer.Instance.ClearCurrentPlaylist();
				return false;
			}

			// Play the playlist in the player.
			SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
			return SingletonWMPlayer.Instance.PlayPlaylist(playlist);
		}

		/// <summary>
		/// Called when the user has selected an album in the grid.
		/// </summary>
		private void AlbumGrid_Selected(object sender, GridEventArgs gea)
		{
			// Update the texts.
			SyncTexts();
		}

		/// <summary>
		/// Called when the user has opened an album in the grid.
		/// </summary>
		private void AlbumGrid_Executed(object sender, GridEventArgs gea)
		{
			string artistName = _albumGrid.GetSelectedAlbumID();
			// Despite its name, artistName holds the selected album ID. It is passed to the songs
			// screen along with the "Album" label.
			ShowScreen showScreenCommand = new ShowScreen("SongsScreen", new object[] { _ITEMNUM_START, artistName });
			showScreenCommand.Execute();
		}

		/// <summary>
		/// Called when the user has pushed the play hotkey of the album grid
		/// </summary>
		private void AlbumGrid_Played(object sender, GridEventArgs args) {
			TryToPlayCurrentItem();
		}

		/// <summary>
		/// Called when the user has pushed the exit hotkey of the album grid.
		/// </summary>
		private void AlbumGrid_Exit(object sender, EventArgs e)
		{
			RaiseExitEvent();
		}

		/// <summary>
		/// Called when the user selects the play-item command.
		/// </summary>
		private void PlayItem_Execute(object sender, CommandExecuteArgs args)
		{
			TryToPlayCurrentItem();
		}

		/// <summary>
		/// Called when the user selects the add-item command.
		/// </summary>
		private void AddItem_Execute(object sender, CommandExecuteArgs args)
		{
			// Get the current playlist.
			IWMPPlaylist playlist = GetCurrentPlaylist();
			if (playlist == null)
				return;

			// Add it to the player.
			SingletonWMPlayer.Instance.AddPlaylistToCurrentPlaylist(playlist);
		}

		/// <summary>
		/// Called when the user selects the add and play item command.
		/// </summary>
		private void AddAndPlayItem_Execute(object sender, CommandExecuteArgs args)
		{
			// Get the current playlist.
			IWMPPlaylist playlist = GetCurrentPlaylist();
			if (playlist == null)
				return;

			// Add all the items and play the first one.
			SingletonWMPlayer.Instance.AddPlaylistToCurrentPlaylist(playlist);
			// GetCurrentPlaylist never returns an empty playlist, so index 0 always exists here.
			IWMPMedia media = playlist[0];
			if (media == null)
				return;
			SingletonWMPlayer.Instance.PlayCurrentURL(media.sourceURL);
		}

		/// <summary>
		/// Called when the user selects the search-list command.
		/// </summary>
		private void SearchList_Execute(object sender, CommandExecuteArgs args)
		{
			_listSearcher.StartSearch(_albumGrid);
		}

		/// <summary>
		/// Called when the user has finished their search.
		/// </summary>
		private void OnSearchItemSelected(object sender, EventArgs e)
		{
			_albumGrid.SelectedIndex = _listSearcher.SelectedItem;
			_listSearcher.Visible = false;
		}

		/// <summary>
		/// Called when the user has canceled their search.
		/// </summary>
		private void OnSearchCanceled(object sender, EventArgs e)
		{
			_listSearcher.Visible = false;
		}
		
		/// <summary>
		/// New play list here. May need information
		/// </summary>
		private void OnNewPlaylist(object sender, EventArgs e)
		{
			// This only raises the flag. The actual sync runs on the next FrameMove, so several
			// playlist changes between frames cost one pass over the grid.
			_needPlaylistSync = true;
		}
		#endregion // Implementation
    }
}
