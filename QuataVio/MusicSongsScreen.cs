using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.MediaPlayer.Interop;
using RalnoVia.Commands;
using RalnoVia.Configuration;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.BeyondMedia
{
   public class MusicSongsScreen : ScreenBase, IDisposable
   {
      public static readonly Command PlayItem = SingletonCommandManager.Instance.Register("MusicSongsScreen.PlayItem");
      public static readonly Command AddItem = SingletonCommandManager.Instance.Register("MusicSongsScreen.AddItem");
      public static readonly Command AddAndPlayItem = SingletonCommandManager.Instance.Register("MusicSongsScreen.AddAndPlayItem");
      public static readonly Command PlayAllItems = SingletonCommandManager.Instance.Register("MusicSongsScreen.PlayAllItems");
      public static readonly Command AddAllItems = SingletonCommandManager.Instance.Register("MusicSongsScreen.AddAllItems");
      public static readonly Command AddAndPlayAllItems = SingletonCommandManager.Instance.Register("MusicSongsScreen.AddAndPlayAllItems");
      public static readonly Command SearchList = SingletonCommandManager.Instance.Register("MusicSongsScreen.SearchList");

      private const string _ALBUM_DEFAULT_FILE = "SSBM_MusicScreen_DefaultAlbum";
      private const string _AUTHOR_ID = "Author";
      private const string _ALBUM_ID = "WM/AlbumTitle";
      private const string _UNKNOWN_ID = "Unknown";
      private const string _ARTIST_HEADER = "Artist:";
      private const string _ALBUM_HEADER = "Album:";
      private const string _DURATION_HEADER = "Duration:";
      private const string _EMPTY_MSG = "No songs were found";
      private const string _BROWSE_BY = "Browse By";

      private Window _albumArt;
      private Animator _albumArtAnimator;
      private TextWindow _browseByText;
      private TextWindow _artist;
      private TextWindow _artistHeader;
      private TextWindow _album;
      private TextWindow _albumHeader;
      private IWMPPlaylist _playlist;
      private TextWindow _durationHeader;
      private TextWindow _duration;
      private TextList _trackList;
      private ListSearcher _listSearcher;

      // messages and instructions for empty lists
      private TextWindow _emptyText;
      private AnimationWindow _playlistInstructions;
      private bool _showInstructions;
      // for queued images embedded in the text lists
      private string _queuedImage;
      private double _queuedImagePadding;      
      // set whenever the check marks need to be synced with the current playlist
      private bool _needPlaylistSync;

      private ArrayList _exitKeys = new ArrayList();
      private ArrayList _queueKeys = new ArrayList();
      
      public Window AlbumArt
      {
         get
         {
            return _albumArt;
         }
      }

      public Animator AlbumArtAnimator
      {
         get
         {
            return _albumArtAnimator;
         }
      }

      public TextWindow BrowseByText
      {
         get
         {
            return _browseByText;
         }
      }

      public TextWindow ArtistText
      {
         get
         {
            return _artist;
         }
      }

      public TextWindow ArtistHeader
      {
         get
         {
            return _artistHeader;
         }
      }

      public TextWindow AlbumText
      {
         get
         {
            return _album;
         }
      }

      public TextWindow AlbumHeader
      {
         get
         {
            return _albumHeader;
         }
      }

      public TextWindow DurationText
      {
         get
         {
            return _duration;
         }
      }

      public TextWindow DurationHeader
      {
         get
         {
            return _durationHeader;
         }
      }

      public TextList TrackList
      {
         get
         {
            return _trackList;
         }
      }

      public TextWindow EmptyText
      {
         get
         {
            return _emptyText;
         }
      }

      public AnimationWindow PlaylistInstructions
      {
         get
         {
            return _playlistInstructions;
         }
         set
         {
            Remove(_playlistInstructions);
            _playlistInstructions = value;

            if (_playlistInstructions == null)
            {
               return;
            }
            Add(_playlistInstructions);
         }
      }

      public string QueuedImage
      {
         get
         {
            return _queuedImage;
         }
         set
         {
            _queuedImage = value;
         }
      }

      public double QueuedImagePadding
      {
         get
         {
            return _queuedImagePadding;
         }
         set
         {
            _queuedImagePadding = value;
         }
      }

      public ListSearcher ListSearcher
      {
         get
         {
            return _listSearcher;
         }
      }

      // input injection for var keys
      public string ExitKeys
      {
         set
         {
            _exitKeys = InputHelpers.ParseKeys(_exitKeys, value);
         }
      }
      public string QueueKeys
      {
         set
         {
            _queueKeys = InputHelpers.ParseKeys(_queueKeys, value);
         }
      }

      /// <summary>
      /// ctor
      /// </summary>
      public MusicSongsScreen()
      {
         // album art
         _albumArt = new Window();
         _albumArt.Background = _ALBUM_DEFAULT_FILE;
         _albumArt.StretchBackground = false;

         // album art animations
         this.Add(_albumArt);

         // browse by text
         _browseByText = new TextWindow();
         Add(_browseByText);

         // artist header text
         _artistHeader = new TextWindow();
         _artistHeader.Text = _ARTIST_HEADER;
         Add(_artistHeader);

         // artist text
         _artist = new TextWindow();
         Add(_artist);

         // album text
         _albumHeader = new TextWindow();
         _albumHeader.Text = _ALBUM_HEADER;
         Add(_albumHeader);

         _album = new TextWindow();
         Add(_album);

         // duration header text
         _durationHeader = new TextWindow();
         _durationHeader.Text = _DURATION_HEADER;
         Add(_durationHeader);

         // duration text
         _duration = new TextWindow();
         Add(_duration);

         // track list
         _trackList = new TextList();
         Add(_trackList);
         _trackList.Focus();

         // list searcher
         _listSearcher = new ListSearcher();
         Add(_listSearcher);
         _listSearcher.Visible = false;
         _listSearcher.ItemSelected += new EventHandler(OnSearchItemSelected);
         _listSearcher.Cancel += new EventHandler(OnSearchCanceled);

         // album instuctions for empty playlist
         _emptyText = new TextWindow();
         _emptyText.Visible = false;
         _emptyText.Text = _EMPTY_MSG;

         Add(_emptyText);

         _albumArtAnimator = new Animator(new Rectangle(), new Rectangle());

         _trackList.ItemActivated += new ItemActivatedEventHandler(TrackList_ItemActivated);
         _trackList.ItemPlayed += new ItemActivatedEventHandler(TrackList_ItemPlayed);
         _trackList.SelectedIndexChanged += new System.EventHandler(TrackList_SelectedIndexChanged);

         PlayItem.Execute += new CommandExecuteHandler(PlayItem_Execute);
         AddItem.Execute += new CommandExecuteHandler(AddItem_Execute);
         AddAndPlayItem.Execute += new CommandExecuteHandler(AddAndPlayItem_Execute);
         PlayAllItems.Execute += new CommandExecuteHandler(PlayAllItems_Execute);
         AddAllItems.Execute += new CommandExecuteHandler(AddAllItems_Execute);
         AddAndPlayAllItems.Execute += new CommandExecuteHandler(AddAndPlayAllItems_Execute);
         SearchList.Execute += new CommandExecuteHandler(SearchList_Execute);

         SingletonWMPlayer.Instance.NewPlaylist += new EventHandler(WMPlayer_NewPlaylist);

         // determine the appropriate keys to exit the screen and to queue the current selection
         _exitKeys.AddRange(GlobalKeys.Exit);
         _queueKeys.Add(Keys.Z);  

         // we need to drop a playlist sync when the screen is first being displayed
         _needPlaylistSync = true;
      }
     

      public override void Activate()
      {
         base.Activate();

         if (_albumArtAnimator != null)
         {
            _albumArtAnimator.Reset(DateTime.Now);
         }

         // get whether or not to show the playlist instructions from the skin
         SingletonConfig.Instance.GetPropertyAsBool("ShowPlaylistInstructions", out _showInstructions);

         // update the menu when the screen is activated
         InitializeMenu();

         _needPlaylistSync = true;
      }

      public override void FrameMove(DateTime currentTime)
      {
         _albumArt.Bounds = _albumArtAnimator.Animate(currentTime);
         if (_albumArtAnimator.Active(currentTime) == true)
         {
            RaiseDirtyEvent();
         }

         // show the playlist instructions window if configured and no music is currently playing
         if (_playlistInstructions != null)
         {
            if (SingletonWMPlayer.Instance.IsStopped() == true && _showInstructions == true)
            {
               _playlistInstructions.Visible = true;
            }
            else
            {
               _playlistInstructions.Visible = false;
            }
         }

         // synchronize the check marks next to the currently queued items if needed
         if (_needPlaylistSync == true)
         {
            SyncCheckMarks();
         }

         base.FrameMove(currentTime);
      }

      public override void OnKeyDown(object sender, KeyEventArgs e)
      {
         base.OnKeyDown(sender, e);
         if (e.Handled == true)
         {
            return;
         }

         // inject a configurable menu exit key
         if (_exitKeys.Contains(e.KeyData))
         {
            SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
            RaiseExitEvent();
            e.Handled = true;
            return;
         }

         // inject a configurable or hard coded list queuing key
         if (_queueKeys.Contains(e.KeyData))
         {
            // the user may have pressed the queue key when there were no items in the list
            TextImageListItem textImageListItem = _trackList.SelectedItem as TextImageListItem;
            if (textImageListItem != null)
            {
               ToggleQueuingItem(textImageListItem);
               e.Handled = true;
            }
         }
      }

      protected override void SetBoundsCore(int x, int y, int width, int height)
      {
         base.SetBoundsCore(x, y, width, height);
      }

      public override void AdjustBounds()
      {
         base.AdjustBounds();

         int orgWidth, orgHeight;
         GetBaseDimensions(out orgWidth, out orgHeight);

         _albumArtAnimator.AdjustBounds(TopLevelControl.Bounds, orgWidth, orgHeight);
         _albumArtAnimator.Reset(DateTime.Now);
      }

      protected override void DisposeCore()
      {
         base.DisposeCore();

         // detach from singleton event handlers
         try
         {
            PlayItem.Execute -= new CommandExecuteHandler(PlayItem_Execute);
            AddItem.Execute -= new CommandExecuteHandler(AddItem_Execute);
            AddAndPlayItem.Execute -= new CommandExecuteHandler(AddAndPlayItem_Execute);
            PlayAllItems.Execute -= new CommandExecuteHandler(PlayAllItems_Execute);
            AddAllItems.Execute -= new CommandExecuteHandler(AddAllItems_Execute);
            AddAndPlayAllItems.Execute -= new CommandExecuteHandler(AddAndPlayAllItems_Execute);
            SearchList.Execute -= new CommandExecuteHandler(SearchList_Execute);

            SingletonWMPlayer.Instance.NewPlaylist -= new EventHandler(WMPlayer_NewPlaylist);
         }
         catch (Exception exception)
         {
            Logging.WriteLog("MusicSongsScreen.Dispose failed to detach event handlers " + exception);
         }
      }

      #region Implementation
      /// <summary>
      /// Sets the album art to the index at the passed playlist index.
      /// </summary>
      /// <param name="playlistIndex"> playlist index</param>
      private void SetAlbumArt(int playlistIndex)
      {
         // set the default text for the track title and album if there are no files.
         if (_playlist == null || _playlist.count == 0 || playlistIndex > _playlist.count - 1)
         {
            // set the albumart to the default art work if it is different from what is there
            if (_ALBUM_DEFAULT_FILE.CompareTo(_albumArt.Background) != 0)
            {
               _albumArtAnimator.Reset(DateTime.Now);
               _albumArt.Background = _ALBUM_DEFAULT_FILE;
            }

            _artist.Text = "";
            _album.Text = "";
            return;
         }

         try
         {
            IWMPMedia track = _playlist[playlistIndex];
            if (track == null)
            {
               _artist.Text = _UNKNOWN_ID;
               _album.Text = _UNKNOWN_ID;
               _duration.Text = "00:00";
               return;
            }

            // try to get the album art path from the singleton album cache
            string albumArtPath;
            try
            {
               albumArtPath = SingletonAlbumCache.Instance.GetAlbumArtPath(track);
               if (albumArtPath.CompareTo(_albumArt.Background) != 0)
               {
                  // attempt to add this texture to the GUI Manager's texture cache
                  AddTexture(albumArtPath);

                  _albumArtAnimator.Reset(DateTime.Now);
                  _albumArt.Background = albumArtPath;
               }
            }
            catch (Exception)
            {
               if (_ALBUM_DEFAULT_FILE.CompareTo(_albumArt.Background) != 0)
               {
                  _albumArtAnimator.Reset(DateTime.Now);
                  _albumArt.Background = _ALBUM_DEFAULT_FILE;
               }
            }

            string author = track.getItemInfo(_AUTHOR_ID);
            if (author == string.Empty)
            {
               author = _UNKNOWN_ID;
            }
            _artist.Text = author;

            string album = track.getItemInfo(_ALBUM_ID);
            if (album == string.Empty)
            {
               album = _UNKNOWN_ID;
            }
            _album.Text = album;

            _duration.Text = track.durationString;
         }
         catch (Exception)
         {
            // set the artist and duration to unknown
            _artist.Text = _UNKNOWN_ID;

            _duration.Text = "00:00";
         }
      }

      /// <summary>
      /// Attempts to add the currently selected item to the playlist.
      /// </summary>
      /// <returns></returns>
      private bool TryToAddCurrentItem()
      {
         string currFile = GetCurrentFilename();
         if (currFile == string.Empty)
         {
            return false;
         }

         ArrayList songList = new ArrayList();
         songList.Add(currFile);

         bool result = SingletonWMPlayer.Instance.AddFilesToCurrentPlaylist(songList);
         _needPlaylistSync = true;
         return result;
      }

      /// <summary>
      /// Returns the currently selected item in the list.
      /// </summary>
      /// <returns></returns>
      private string GetCurrentFilename()
      {
         return GetFilename(_trackList.SelectedIndex);
      }

      /// <summary>
      /// Returns the item at the given index in the list.
      /// </summary>
      /// <returns></returns>
      private string GetFilename(int index)
      {
         if (_trackList == null)
         {
            return string.Empty;
         }
         if (_trackList.Items.Count == 0)
         {
            return string.Empty;
         }
         if (index < 0 || index >= _trackList.Items.Count)
         {
            return string.Empty;
         }

         TextImageListItem item = _trackList.Items[index] as TextImageListItem;
         if (item == null)
         {
            return string.Empty;
         }

         // Complete hack: the WMP Beta 2 LAN browser returns playlist and CD items mixed with 
         // music items in the same playlist.  Playlist and CD items return a URL that starts with
         // "wmpcd:////cddbid://".  This URL, however, is fully resolvable and can be correctly 
         // accessed via pAudioCD collection.  Trying to use this URL to add or play items through
         // IWMPPlistyer or IWMPPlaylistArray fails, however, so that when a playlist or CD item is
         // is returned, we will return null so the caller can see that it is not a music item
         string path = item.Value as string;
         if (path != null && path.StartsWith("wmpcd:"))
         {
            return null;
         }

         return item.Value as string;
      }

      /// <summary>
      /// Checks the playlist that's playing and adds a checkmark icon next to each song in
      /// the track list that is in that playlist.
      /// </summary>
      private void SyncCheckMarks()
      {
         IWMPPlaylist playlist;
         IWMPMedia currMedia;
         double position;
         SingletonWMPlayer.Instance.GetCurrentPlaylistState(out playlist, out currMedia, out position);

         // without a current playlist nothing is queued, so clear all of the check marks
         if (playlist == null || playlist.count == 0)
         {
            ClearAllCheckMarks();
            _needPlaylistSync = false;
            return; 
         }

         // build up an arraylist what are the current source URLS in the playlist on the server
         ArrayList currentPlaylistURLS = new ArrayList();
         for (int playlistIndex = 0; playlistIndex < playlist.count ; playlistIndex++)
         {
            IWMPMedia media = playlist[playlistIndex];
            if (media == null)
            {
               continue;
            }

            currentPlaylistURLS.Add(media.sourceURL);
         }

         for (int trackIndex = 0; trackIndex < _trackList.Items.Count; trackIndex++)
         {
            TextImageListItem item = _trackList.Items[trackIndex] as TextImageListItem;

            // its sort of odd, but ignore playlist/index items when we are syncing
            if (item == null)
            {
               continue;
            }

            // the value in the list holds the source URL
            string itemSourceURL = item.Value as string;

            // this is a possibility in the case of playlists when they are first initially displayed. 
            // it will be set correctly once all playlists are loaded
            if (itemSourceURL == null || itemSourceURL == string.Empty)
            {
               item.IconWindow.Visible = false;
               continue; 
            }

            // visible or not, based in presence... 
            if (currentPlaylistURLS.Contains(itemSourceURL) == true)
            {
               item.IconWindow.Visible = true;
            }
            else
            {
               item.IconWindow.Visible = false;
            }
         }

         // syncing is complete
         _needPlaylistSync = false;
      }

      /// <summary>
      /// Clears all of the checkmark images next to the list items.
      /// </summary>
      private void ClearAllCheckMarks()
      {
         // a lot of defensive code here but this is the skin's list and its possible that the skin designer
         // has deleted the list (or changed its name), the track list is allowed to be blank, etc.
         if (_trackList == null || _trackList.Items.Count == 0)
         {
            return;
         }

         for (int i = 0; i < _trackList.Items.Count; i++)
         {
            TextImageListItem item = _trackList.Items[i] as TextImageListItem;
            if (item == null)
            {
               continue;
            }

            item.IconWindow.Visible = false;
         }
      }

      /// <summary>
      /// Attempts to play the file currently selected in the list.  If it is impossible because
      /// it is not in the current playlist, queues it up and attempts to play it again.
      /// </summary>
      private bool TryToPlayFile()
      {
         TextImageListItem item = _trackList.SelectedItem as TextImageListItem;
         if (item == null)
         {
            return false;
         }

         // the value in the list item holds the source path
         string fileName = item.Value as string;
         if (fileName == null || fileName == string.Empty)
         {
            return false;
         }

         // first try to just play the file
         if (SingletonWMPlayer.Instance.PlayCurrentURL(fileName) == true)
         {
            return true;
         }

         ArrayList fileList = new ArrayList();
         fileList.Add(fileName);

         // next attempt to add the file and then try to play it
         bool result = SingletonWMPlayer.Instance.AddFilesToCurrentPlaylist(fileList);
         result |= SingletonWMPlayer.Instance.PlayCurrentURL(fileName);
         _needPlaylistSync = true;
         return result;
      }

      /// <summary>
      /// Initializes the Music Navigator Menu from the arguments handed in by the WMPState object.
      /// </summary>
      private void InitializeMenu()
      {
         // no data, oh well...
         if (ScreenArgs == null)
         {
            return;
         }

         // ok, let's grab the browse by category type, item id, and display item...
         object[] screenArgs = ScreenArgs as object[];
         if (screenArgs == null)
         {
            return;
         }

         string category = screenArgs[0] as string;
         string itemID = screenArgs[1] as string;
         string displayName = null;
         if (screenArgs.Length > 2)
         {
            displayName = screenArgs[2] as string;
         }


         // if the category or item id are null, we're out of here...
         if (category == null || itemID == null)
         {
            return;
         }

         if (displayName == null)
         {
            displayName = itemID;
         }

         InitializeMenu(category, itemID, displayName);         
      }

      /// <summary>
      /// Initializes the menu with the specified menu category and item.
      /// </summary>
      /// <param name="category"> i.e. "Artist" or "Playlist" or "Album", etc..</param>
      /// <param name="itemID"> the item id for the category i.e. "Pink Floyd"</param>
      /// <param name="displayName"> display name for the item, i.e. "Unknown Album Title"</param>
      private void InitializeMenu(string category, string itemID, string displayName)
      {
         string displayText = _BROWSE_BY + " " + category + " - " + displayName;

         // for albums if its unknown we have the id from the server but
         // we need the displayname, this is a hack 
         if (category == "Album")
         {
            displayText = _BROWSE_BY + " " + category + " - " + SingletonWMPlayer.Instance.GetAlbumNameFromID(itemID);
         }

         if (itemID == null || itemID == string.Empty)
         {
            displayText += _UNKNOWN_ID;
         }

         _browseByText.Text = displayText;

         // show/enable or clear
         _album.Visible = false;
         _albumHeader.Visible = false;
         _artist.Visible = true;
         _artistHeader.Visible = true;

         // artist "" translates to _UNKNOWN_ARTIST
         if (itemID == _UNKNOWN_ID)
         {
            itemID = "";
         }

         // read the playlist based on the category
         IWMPPlaylist playlist;
         if (category == "Album")
         {
            playlist = SingletonWMPlayer.Instance.GetAlbumPlaylist(itemID);
         }
         else if (category == "Artist")
         {
            _album.Visible = true;
            _albumHeader.Visible = true;
            _artist.Visible = false;
            _artistHeader.Visible = false;

            playlist = SingletonWMPlayer.Instance.GetArtistPlaylist(itemID);
         }
         else if (category == "Genre")
         {
            playlist = SingletonWMPlayer.Instance.GetGenrePlaylist(itemID);
         }
         else if (category == "CD")
         {
            playlist = SingletonWMPlayer.Instance.GetPlaylistForCD(itemID);
         }
         else
         {
            playlist = SingletonWMPlayer.Instance.GetPlaylistPlaylist(itemID);
         }

         _trackList.Clear();

         // save the playlist until we need it later
         _playlist = playlist;

         // if the playlist has no songs then show the instructions window and set a message saying this
         if (playlist.count == 0)
         {
            _trackList.Visible = false;
            _emptyText.Visible = true;
            SetAlbumArt(0);
            return;
         }
         // otherwise update the list
         else
         {
            _trackList.Visible = true;
            _emptyText.Visible = false;
            for (int i = 0; i < playlist.count; i++)
            {
               IWMPMedia track = playlist[i];
               string trackName = (i + 1) + " - " + track.name;

               // make a new text image item and set it's icon to a queued image
               TextImageListItem textImageListItem = new TextImageListItem(trackName,
                                                                           _queuedImage,
                                                                           track.sourceURL, 
                                                                           _queuedImagePadding);
               _trackList.AddItem(textImageListItem);
            }

            // update the image with the first album art... this should be the selected track
            SetAlbumArt(_trackList.SelectedIndex);
         }
      }


      /// <summary>
      /// Plays the current playlist from the currently selected index.
      /// </summary>
      private void PlayThisPlaylist()
      {
         if (_playlist == null || _trackList == null)
         {
            return;
         }
         bool result = SingletonWMPlayer.Instance.PlayPlaylist(_playlist, _trackList.SelectedIndex, 0);
         if (result == true)
         {
            SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);

            // when playing an individual track, turn loop playing on
            SingletonWMPlayer.Instance.SetMode("loop", true);
            SingletonWMPlayer.Instance.Play();
         }
         else
         {
            SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
         }

         _needPlaylistSync = true;
      }

      /// <summary>
      /// Toggles whether the currently selected item is queued or not in the playlist.
      /// </summary>
      private void ToggleQueuingItem(TextImageListItem item)
      {
         string fileName = item.Value as string;
         if (fileName == null || fileName == string.Empty)
         {
            return;
         }

         SingletonWMPlayer.Instance.ToggleQueuingItem(fileName);
      }
      #endregion

      #region Event handling
      private void TrackList_ItemActivated(object sender, ItemActivatedArgs args)
      {
         TextImageListItem item = _trackList.Items[args.ActivatedIndex] as TextImageListItem;
         if (item == null)
         {
            return;
         }

         ToggleQueuingItem(item);
      }

      private void TrackList_ItemPlayed(object sender, ItemActivatedArgs args)
      {
         PlayThisPlaylist();
      }

      private void TrackList_SelectedIndexChanged(object sender, System.EventArgs e)
      {
         SetAlbumArt(_trackList.SelectedIndex);
      }
      #endregion

      #region Commands
      /// <summary>
      /// Command handler called when this screen is requested to play the selected file.
      /// </summary>
      private void PlayItem_Execute(object sender, CommandExecuteArgs args)
      {
         TryToPlayFile();
      }

      /// <summary>
      /// Command handler called when this screen is requested to add the selected file to
      /// the playlist.
      /// </summary>
      private void AddItem_Execute(object sender, CommandExecuteArgs args)
      {
         TryToAddCurrentItem();
      }

      /// <summary>
      /// Command handler called when this screen is requested to add the selected file to
      /// the playlist and play it.
      /// </summary>
      private void AddAndPlayItem_Execute(object sender, CommandExecuteArgs args)
      {
         string fileName = GetCurrentFilename();
         if (fileName == string.Empty)
         {
            return;
         }

         ArrayList fileList = new ArrayList();
         fileList.Add(fileName);

         // next attempt to add the file and then try to play it
         SingletonWMPlayer.Instance.AddFilesToCurrentPlaylist(fileList);
         SingletonWMPlayer.Instance.PlayCurrentURL(fileName);
         _needPlaylistSync = true;
      }

      /// <summary>
      /// Command handler called when this screen is requested to play all of the currently
      /// queued items.
      /// </summary>
      private void PlayAllItems_Execute(object sender, CommandExecuteArgs args)
      {
         PlayThisPlaylist();
      }
      
      /// <summary>
      /// Command handler called when this screen is requested to add all of the currently
      /// queued items.
      /// </summary>
      private void AddAllItems_Execute(object sender, CommandExecuteArgs args)
      {
         if (_playlist == null)
         {
            return;
         }

         SingletonWMPlayer.Instance.AddPlaylistToCurrentPlaylist(_playlist);
         _needPlaylistSync = true;
      }

      /// <summary>
      /// Command handler called when this screen is requested to add and play all of the
      /// currently queued items.
      /// </summary>
      private void AddAndPlayAllItems_Execute(object sender, CommandExecuteArgs args)
      {
         if (_playlist == null)
         {
            return;
         }

         SingletonWMPlayer.Instance.AddPlaylistToCurrentPlaylist(_playlist);
         _needPlaylistSync = true;

         // if there is not currently a file under the highlight, play the playlist...
         string filename = GetCurrentFilename();
         if (filename == string.Empty &&
            SingletonWMPlayer.Instance.IsPlayingAudio() == false)
         {
            SingletonWMPlayer.Instance.Play();
         }

         // try to have the WMP head to the most recently added file
         SingletonWMPlayer.Instance.PlayCurrentURL(filename);
      }

      /// <summary>
      /// Called whenever the playlist changes, so that we can sync the UI with the new playlsit
      /// only when the screen is visible.
      /// </summary>
      private void WMPlayer_NewPlaylist(object sender, EventArgs args)
      {
         // only sync the music songs playlist if we are visible
         if (this.Visible == false)
         {
            return;
         }

         _needPlaylistSync = true;
      }

      /// <summary>
      /// Command handler called when user wants to search the list
      /// </summary>
      private void SearchList_Execute(object sender, CommandExecuteArgs args)
      {
         _listSearcher.StartSearch(_trackList);
      }

      private void OnSearchItemSelected(object sender, EventArgs e)
      {
         _trackList.SelectedIndex = _listSearcher.SelectedItem;
         _listSearcher.Visible = false;
      }
      private void OnSearchCanceled(object sender, EventArgs e)
      {
         _listSearcher.Visible = false;
      }
      #endregion
   }
}
