/*
 * Shows the media player's current playlist as a numbered list beside a visualization panel, and
 * lets the user play, remove, search, save, load and clear tracks through registered commands. The
 * constructor builds the child widgets and subscribes to widget events, to player events from
 * SingletonWMPlayer and to the static commands, and DisposeCore detaches the player and command
 * handlers. Playlist and CD change events only set _needToSyncList, which FrameMove checks under a
 * lock and turns into a SyncList rebuild, while new media only refreshes the playing-track icons
 * through SyncSelected. _playingSelected is raised around plays and playlist loads started here so
 * the NewMedia handler skips its icon update. _areVisualsFullScreen switches the visuals between
 * filling the screen and their normal bounds, and rendering, key handling, frame updates and
 * fade-out all consult it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.MediaPlayer.Interop;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.Commands;
using RalnoVia.Configuration;

namespace RalnoVia.BeyondMedia
{
	public class MusicPlayerScreen : ScreenBase
	{
		#region Constants
		
		/// <summary>
		/// Shown by _emptyMessage whenever SyncList finds no player playlist, or finds only null
		/// media in it.
		/// </summary>
		private const string _EMPTY_MSG				= "There are no songs in the current playlist.";
		/// <summary>
		/// Pieces of the heading SyncList writes to _browseByText: with 3 tracks and a playlist
		/// named "Mix" they join as "Current Playlist: 3 Tracks - Mix", and with 1 track the
		/// singular ending gives "Current Playlist: 1 Track".
		/// </summary>
		private const string _CURRENT_PLAYLIST_START	= "Current Playlist";
		private const string _CURRENT_PLAYLIST_MIDDLE	= ": ";
		private const string _CURRENT_PLAYLIST_END_ONE	= " Track";
		private const string _CURRENT_PLAYLIST_END	= " Tracks";
		
		/// <summary>
		/// Menu text that LoadPlaylistMenu_Executed turns back into an empty playlist name before
		/// asking the player for that playlist.
		/// </summary>
		private const string _UNKNOWN_ID			= "Unknown";
		
		#endregion
		
		#region Members
		
		private TextList _playlist;
		private ListSearcher _listSearcher;
		private PlayerVisuals _visuals;
		private TextWindow _emptyMessage;
		private TextWindow _browseByText;
		private TextEntry _enterPlaylistName;
		private MenuBox _loadPlaylistMenu;
		
		/// <summary>
		/// Image names applied to playlist rows: the first marks the playing track, the second
		/// marks the playing track when it is also the selected row, and rows that aren't playing
		/// get an empty image.
		/// </summary>
		private string _playingImage;
		private string _playingSelectedImage;
		/// <summary>
		/// Passed to each row's constructor in SyncList, and pushed to existing rows by the setter
		/// below.
		/// </summary>
		private double _playingImagePadding;
		
		#endregion

		#region Properties
		
		public TextList Playlist
		{
			get { return _playlist; }
		}
		
		public ListSearcher ListSearcher
		{
			get { return _listSearcher; }
		}
		
		public PlayerVisuals Visuals
		{
			get { return _visuals; }
		}
		
		public TextWindow EmptyMessage
		{
			get { return _emptyMessage; }
		}
		
		public TextWindow BrowseByText
		{
		    get { return _browseByText; }
		}
		
		public TextEntry EnterPlaylistName
		{
			get { return _enterPlaylistName; }
		}
		
		public MenuBox LoadPlaylistMenu
		{
			get { return _loadPlaylistMenu; }
		}
		
		[DefaultSkinnable]
		public string PlayingImage
		{
			get { return _playingImage; }
			set { _playingImage = value; }
		}
		
		[DefaultSkinnable]
		public string PlayingSelectedImage
		{
			get { return _playingSelectedImage; }
			set { _playingSelectedImage = value; }
		}
		
		[DefaultSkinnable]
		public double PlayingImagePadding
		{
			get { return _playingImagePadding; }
			// Stores the padding and applies it to rows already in the list; rows built later get
			// it from SyncList.
			set
			{
				_playingImagePadding = value;
				if(null != _playlist)
				{
					for(int ii = 0; ii < _playlist.Items.Count; ++ii)
					{
						TextImageListItem item = _playlist.Items[ii] as TextImageListItem;
						if(null == item)
						{
							return;
						}
						item.ImagePadding = _playingImagePadding;
					}
				}
			}
		}
		
		/// <summary>
		/// Write-only; the current key list and the new text go to InputHelpers.ParseKeys, and its
		/// result replaces _toggleFullScreenKeys, which the constructor seeds with F.
		/// </summary>
		public string ToggleFullScreenKeys
		{
			set
			{
				_toggleFullScreenKeys = InputHelpers.ParseKeys(_toggleFullScreenKeys, value);
			}
		}
		
		/// <summary>
		/// Handled the same way as the toggle keys; OnKeyDown tests this list first, so a key
		/// present in both lists acts as exit.
		/// </summary>
		public string ExitKeys
		{
			set
			{
				_exitKeys = InputHelpers.ParseKeys(_exitKeys, value);
			}
		}
		
		#endregion
		
		#region Fields
		
		//fullscreen AudioActive
		private bool _areVisualsFullScreen = false;
		//playing selected song
		private bool _playingSelected = false;
		//need to call SyncList
		private bool _needToSyncList = false;
		//fullscreen switch keys
		private ArrayList _toggleFullScreenKeys = new ArrayList();
		/// <summary>
		/// Seeded with GlobalKeys.Exit by the constructor.
		/// </summary>
		private ArrayList _exitKeys = new ArrayList();
		
		#endregion
		
		#region Public Static Commands
		
		/// <summary>
		/// Commands are static and registered by name with the singleton manager, so each screen
		/// instance subscribes in the constructor and must detach in DisposeCore, or the shared
		/// command keeps a reference to it.
		/// </summary>
		public static readonly Command ToggleFSVisualsCommand = SingletonCommandManager.Instance.Register("MusicPlayerScreen.ToggleFSVisuals");
		
		public static readonly RalnoVia.Commands.Command PlayItem = SingletonCommandManager.Instance.Register("MusicPlayerScreen.PlayItem");
		
		public static readonly RalnoVia.Commands.Command RemoveItem = SingletonCommandManager.Instance.Register("MusicPlayerScreen.RemoveItem");
		
		public static readonly RalnoVia.Commands.Command SavePlaylist = SingletonCommandManager.Instance.Register("MusicPlayerScreen.SavePlaylist");
		
		public static readonly RalnoVia.Commands.Command LoadPlaylist = SingletonCommandManager.Instance.Register("MusicPlayerScreen.LoadPlaylist");
	    
	    public static readonly RalnoVia.Commands.Command ClearPlaylist = SingletonCommandManager.Instance.Register("MusicPlayerScreen.ClearPlaylist");
	    
	    public static readonly RalnoVia.Commands.Command SearchList = SingletonCommandManager.Instance.Register("MusicPlayerScreen.SearchList");
    
		#endregion

		#region Constructors

		/// <summary>
		/// Creates the widgets and adds them as children; the playlist takes initial focus, the
		/// name entry is modal and hidden, and the load menu and searcher stay hidden until their
		/// commands show them.
		/// </summary>
		public MusicPlayerScreen()
		{				

			_playlist = new TextList();			
			Add(_playlist);
			_playlist.Focus();
			
			_visuals = new PlayerVisuals();			
			Add(_visuals);
			_visuals.BringToFront();
		
			_emptyMessage = new TextWindow();
			_emptyMessage.Text = _EMPTY_MSG;
			Add(_emptyMessage);
			
			_browseByText = new TextWindow();
			Add(_browseByText);
			
			_loadPlaylistMenu = new MenuBox();
			_loadPlaylistMenu.Visible = false;
			Add(_loadPlaylistMenu);

			// F is the default full-screen toggle key; ToggleFullScreenKeys can change the list
			// later.
			_toggleFullScreenKeys.Add(Keys.F);
			_exitKeys.AddRange(GlobalKeys.Exit);
			
			_enterPlaylistName = new TextEntry();			
			_enterPlaylistName.Visible = false;
			_enterPlaylistName.Modal = true;
			Add(_enterPlaylistName);				
			_enterPlaylistName.BringToFront();
																
			_listSearcher = new ListSearcher();
			Add(_listSearcher);
			_listSearcher.Visible = false;
			
			//handle events
			_listSearcher.ItemSelected	+= new EventHandler(OnSearchItemSelected);
			_listSearcher.Cancel += new EventHandler(OnSearchCanceled);
			_playlist.SelectedIndexChanged += new System.EventHandler(Playlist_SelectedIndexChanged);
			_playlist.ItemActivated += new ItemActivatedEventHandler(Playlist_ItemActivated);
			_playlist.ItemPlayed += new ItemActivatedEventHandler(Playlist_ItemPlayed);
			
			_visuals.ToggleVisualsFullScreen += new EventHandler(Visuals_ToggleVisualsFullScreen);
			
			_enterPlaylistName.Cancel += new EventHandler(EnterPlaylistName_Cancel);
			_enterPlaylistName.Accept += new EventHandler(EnterPlaylistName_Accept); 
			
			_loadPlaylistMenu.Executed += new MenuBoxEventHandler(LoadPlaylistMenu_Executed);
			_loadPlaylistMenu.Canceled += new MenuBoxEventHandler(LoadPlaylistMenu_Canceled);
			
			//register for wmp event
			SingletonWMPlayer.Instance.NewMedia += new EventHandler(WMPlayer_NewMedia);
			// These handlers stay attached to the shared player until DisposeCore removes them.
			SingletonWMPlayer.Instance.NewPlaylist += new EventHandler(WMPlayer_NewPlaylist);
			SingletonWMPlayer.Instance.CDChange += new CDChangeHandler(WMPlayer_CDChange);
			
			//register for command events
			PlayItem.Execute += new CommandExecuteHandler(PlayItem_Execute);
			RemoveItem.Execute += new CommandExecuteHandler(RemoveItem_Execute);
			SavePlaylist.Execute += new CommandExecuteHandler(SavePlaylist_Execute);
			LoadPlaylist.Execute += new CommandExecuteHandler(LoadPlaylist_Execute);
	        ClearPlaylist.Execute += new CommandExecuteHandler(ClearPlaylist_Execute);
			ToggleFSVisualsCommand.Execute += new CommandExecuteHandler(ToggleFSVisualsCommand_Execute);		    
			SearchList.Execute += new CommandExecuteHandler(SearchList_Execute);
				    			  
			//fix video window
			NeverPaintOverOverlay = true;
		}
		
		#endregion
		
		#region Public Methods
		
		/// <summary>
		/// Leaves full-screen mode first so the flag, focus and HUD mode return to normal, then
		/// hides the visuals directly.
		/// </summary>
		public override void FadeOut()
		{
			base.FadeOut();
			
			//must turn off fs visualization so the video when off doesn't show
			//through
			if(_areVisualsFullScreen)
			{
				ToggleVisualsFullScreen();
			}
			
			//visualizer may not be our child
			_visuals.Visible = false;
		}
		
		/// <summary>
		/// Same steps as the parameterless overload, after the timed base fade.
		/// </summary>
		public override void FadeOut(int ticks)
		{
			base.FadeOut (ticks);
			
			//must turn off fs visualization so the video when off doesn't show
			//through
			if(_areVisualsFullScreen)
			{
				ToggleVisualsFullScreen();
			}
			
			//visualizer may not be our child
			_visuals.Visible = false;
		}

		/// <summary>
		/// When full screen is on, ToggleVisualsFullScreen turns it off and restores bounds, HUD
		/// mode and focus; otherwise those same steps run here directly. SyncList then rebuilds the
		/// rows, since the player event handlers ignore events while Visible is false.
		/// </summary>
		public override void Activate()
		{
			base.Activate ();
			if(_areVisualsFullScreen)
			{
				ToggleVisualsFullScreen();
			}
			else
			{
				_visuals.AdjustBounds();
			    SingletonMiniMusicHud.Instance.SetMode(MiniHudMode.Active);
				_playlist.Focus();
			}
			
			SyncList();
		}
		
		/// <summary>
		/// Resets the HUD mode and hides all three NowPlaying option groups that SyncList may have
		/// shown.
		/// </summary>
		public override void Deactivate()
		{
			base.Deactivate();
		    SingletonMiniMusicHud.Instance.SetMode(MiniHudMode.Active);
			HideOptions();
		}

		/// <summary>
		/// Runs the deferred SyncList requested by player events on the frame thread, under the
		/// same lock the NewMedia and play handlers use.
		/// </summary>
		public override void FrameMove(DateTime currentTime)
		{
			base.FrameMove(currentTime);
			
			lock(this)
			{
				if(_needToSyncList)
				{
					SyncList();
					_needToSyncList = false;
				}
			}
		
			//if the visualization is active, keep spoofing system PM
			//assuming AM for now
			if(!_areVisualsFullScreen || !SingletonWMPlayer.Instance.IsPlayingAudio())
			{
				return;
			}

			// The default mode raises the video-active event; the SystemPMOverride setting can
			// name another VideoActiveMode, matched without regard to case, and a value naming no
			// member makes Enum.Parse throw.
			VideoActiveMode mode = VideoActiveMode.VideoAndSlideShow;
			
			//if overriding as interuptable, re-activate
			//wasn't over-riden or over-riderelse
			string interuptString;
			if(SingletonConfig.Instance.GetPropertyAsString("SystemPMOverride", out interuptString))
			{
				mode = (VideoActiveMode)System.Enum.Parse(typeof(VideoActiveMode), interuptString, true);
			}
			
			//try to bump PM
			if(mode == VideoActiveMode.VideoAndSlideShow)
			{
				RaiseVideoActiveEvent();
			}
			
			// The screen saver hide command fires on every frame while full-screen visuals play
			// audio, whatever the mode.
			StandardCommands.Application.HideScreenSaver.Fire();
		}
		
		/// <summary>
		/// After normal rendering, full-screen mode paints the black texture over the whole screen
		/// bounds; nothing extra is drawn if the cache holds no black texture.
		/// </summary>
		public override void Render()
		{
			base.Render();

			//black out if fullscreen vis is active
			if(!_areVisualsFullScreen)
			{
				return;
			}
			
			SSTexture texture = SingletonTextureCache.Instance.BlackTexture;
			if(null == texture)
			{
				return;
			}
			
			DrawTexture(texture, Bounds);
		}		
		
		/// <summary>
		/// Keys already handled by children are ignored. In full-screen mode an exit key only
		/// leaves full screen, so leaving the screen from full screen takes two presses; the cancel
		/// sound plays in both cases.
		/// </summary>
		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			base.OnKeyDown(sender, e);
			
			if(e.Handled)
			{
				return;
			}
			
			//abort
			if(_exitKeys.Contains(e.KeyData))
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
				e.Handled = true;
				
				//if fs, toggle off first
				if(_areVisualsFullScreen)
				{
					ToggleVisualsFullScreen();
				}
				//else exit
				else
				{
					RaiseExitEvent();
				}
				return;
			}
			
			//fs modes need to be handled at the screen lovel because
			//full screen window takes everything
			if(_toggleFullScreenKeys.Contains(e.KeyData))
			{
				ToggleVisualsFullScreen();
				e.Handled = true;
			}
		}
		
		#endregion

		#region Protected Methods
		
		/// <summary>
		/// Keeps full-screen visuals matching the screen's new bounds; in normal mode the visuals
		/// keep the bounds AdjustBounds gave them.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			base.SetBoundsCore (x, y, width, height);
	
			//if fs, adjust visualization windows
			if(!_areVisualsFullScreen)
			{
				return;
			}
			
			_visuals.Bounds = Bounds;
		}

		/// <summary>
		/// Removing handlers with new delegate instances works because delegates compare equal when
		/// their target and method match. Any exception here is logged and not rethrown.
		/// </summary>
		protected override void DisposeCore()
		{
			base.DisposeCore();
			
			try
			{
				SingletonWMPlayer.Instance.NewMedia -= new EventHandler(WMPlayer_NewMedia);
				SingletonWMPlayer.Instance.NewPlaylist -= new EventHandler(WMPlayer_NewPlaylist);
				SingletonWMPlayer.Instance.CDChange -= new CDChangeHandler(WMPlayer_CDChange);    		
		        PlayItem.Execute -= new CommandExecuteHandler(PlayItem_Execute);
		        RemoveItem.Execute -= new CommandExecuteHandler(RemoveItem_Execute);
		        SavePlaylist.Execute -= new CommandExecuteHandler(SavePlaylist_Execute);    		
		        LoadPlaylist.Execute -= new CommandExecuteHandler(LoadPlaylist_Execute);    		
		        ClearPlaylist.Execute -= new CommandExecuteHandler(ClearPlaylist_Execute);  
		        ToggleFSVisualsCommand.Execute -= new CommandExecuteHandler(ToggleFSVisualsCommand_Execute);    		
		        SearchList.Execute -= new CommandExecuteHandler(SearchList_Execute);    			  
			}
			catch(Exception e)
			{
				Logging.WriteLog("MusicPlayerScreen.Dispose failed to detach event handlers " + e);
			}
		}
		
		#endregion
				
		#region Member Functions
		
		/// <summary>
		/// Sync's the list party to the playlist and current media
		/// </summary>
		private void SyncList()
		{
			// Rebuilds the rows from the player's playlist: everything is hidden and the option
			// groups cleared first, then rows are created, then one group is made visible. The row
			// number counts only non-null media, so with a null entry at index 1 the third media
			// is shown as 2.
			_browseByText.Text = _CURRENT_PLAYLIST_START;
			_playlist.Clear();
			
			_playlist.Visible =  false;
			_emptyMessage.Visible = false;
			_visuals.Visible = false;
			
			//kill any and all submenus
			HideOptions();
			
			IWMPPlaylist playlist = SingletonWMPlayer.Instance.Playlist;
			if(null == playlist)
			{
				_emptyMessage.Visible = true;
				ShowEmptyOptions();
				return;
			}
				
			// Set when any row's source URL starts with "wmpcd:"; one such row switches the
			// options to the CD group below.
			bool hasCDs = false;
			
			//numbered list for display
			int pos = 1;
			for(int ii = 0; ii < playlist.count; ++ii)
			{
				IWMPMedia media = playlist[ii];
				if(null == media)
				{
					continue;
				}
				
				//order is important here, 
				//set image to none
				string text = pos.ToString() +" - "+media.name;
				++pos;
				// Each row stores the media's source URL as its value, which WMPlayer_CDChange
				// later parses; its text reads like "1 - name".
				TextImageListItem item = new TextImageListItem(text, _playingImage, media.sourceURL, _playingImagePadding);
				_playlist.AddItem(item);
				// The constructor receives the playing image, so the row is blanked here; only the
				// current media gets an image below.
				item.Image = "";
				
				//set the image to playing if necessary
				if(SingletonWMPlayer.Instance.CurrentMedia.get_isIdentical(media))
				{				
					_playlist.SelectedIndex = ii;
					//the setter of the select list item  chanes images
					//so set unselected now							
					item.Image = _playingSelectedImage;
				}			
			
				//see if any cds
				if(media.sourceURL.StartsWith("wmpcd:"))
				{
					hasCDs = true;
				}
			}
			
			//special case for no tracks
			if(_playlist.Items.Count < 1)
			{
				// No rows means the player playlist was empty or held only null media; the list
				// and visuals stay hidden.
				_emptyMessage.Visible = true;
				ShowEmptyOptions();
				return;
			}
		
			ShowAllOptions();
			
			// ShowCDOptions hides the AllOptions group just shown, so a playlist with a CD track
			// ends up with only the CD group.
			if(hasCDs)
			{
				ShowCDOptions();
			}
	
			_playlist.Visible = true;
 
 			string browseByText = _CURRENT_PLAYLIST_START + _CURRENT_PLAYLIST_MIDDLE;
 			browseByText += _playlist.Items.Count.ToString();
 			if(_playlist.Items.Count == 1)
 			{
 				browseByText += _CURRENT_PLAYLIST_END_ONE;
 			}
 			else
 			{
 				browseByText += _CURRENT_PLAYLIST_END;
 			}
 			
 			// The playlist name is appended only when it is non-empty.
 			if( null != playlist.name && playlist.name != String.Empty)
 			{
 				browseByText += " - " + playlist.name;
 			}
 			
 			_browseByText.Text = browseByText;
 			
			// The visuals are shown only when the list has rows.
			_visuals.Visible = true;

		}
		
		/// <summary>
		/// Each of these helpers fires show or hide for all three NowPlaying groups by name,
		/// leaving one group visible, or none for HideOptions.
		/// </summary>
		private void ShowEmptyOptions()
		{
			StandardCommands.Application.ShowOptionGroupCommand.Fire(new CommandExecuteArgs("NowPlaying.EmptyOptions"));
			StandardCommands.Application.HideOptionGroupCommand.Fire(new CommandExecuteArgs("NowPlaying.AllOptions"));
			StandardCommands.Application.HideOptionGroupCommand.Fire(new CommandExecuteArgs("NowPlaying.CDOptions"));
		}
		
		private void ShowCDOptions()
		{
			StandardCommands.Application.ShowOptionGroupCommand.Fire(new CommandExecuteArgs("NowPlaying.CDOptions"));
			StandardCommands.Application.HideOptionGroupCommand.Fire(new CommandExecuteArgs("NowPlaying.AllOptions"));
			StandardCommands.Application.HideOptionGroupCommand.Fire(new CommandExecuteArgs("NowPlaying.EmptyOptions"));
		}
		
		private void ShowAllOptions()
		{
			StandardCommands.Application.HideOptionGroupCommand.Fire(new CommandExecuteArgs("NowPlaying.EmptyOptions"));
			StandardCommands.Application.ShowOptionGroupCommand.Fire(new CommandExecuteArgs("NowPlaying.AllOptions"));
			StandardCommands.Application.HideOptionGroupCommand.Fire(new CommandExecuteArgs("NowPlaying.CDOptions"));
		}
		
		private void HideOptions()
		{
			StandardCommands.Application.HideOptionGroupCommand.Fire(new CommandExecuteArgs("NowPlaying.EmptyOptions"));
			StandardCommands.Application.HideOptionGroupCommand.Fire(new CommandExecuteArgs("NowPlaying.AllOptions"));
			StandardCommands.Application.HideOptionGroupCommand.Fire(new CommandExecuteArgs("NowPlaying.CDOptions"));
		}
			
		/// <summary>
		/// Updates the image for the currently selected item
		/// </summary>
		private void SyncSelected()
		{
			// Used for NewMedia: blanks each row's image and marks rows whose media matches the
			// player's current media, using the selected variant when that row is also selected.
			// Playlist entries and rows are matched by the same index ii.
			IWMPPlaylist playlist = SingletonWMPlayer.Instance.Playlist;
			if(null == playlist)
			{
				return;
			}
		    
			//update image for currnetly selected
			for(int ii = 0; ii < playlist.count; ++ii)
			{
				IWMPMedia media = playlist[ii];
				if(null == media)
				{
					continue;
				}
				TextImageListItem item = _playlist.Items[ii] as TextImageListItem;
				if(null == item)
				{
					continue;
				}
				//return to unselected
				item.Image = "";
				
				if(SingletonWMPlayer.Instance.CurrentMedia.get_isIdentical(media))
				{				
					item.Image = _playingImage;
					if(ii == _playlist.SelectedIndex)
					{
						item.Image = _playingSelectedImage;
					}
				}			
			}
		}
		
		/// <summary>
		/// Asks the player to play the selected row's index, then marks that row with the
		/// selected-playing image and blanks all others without waiting for NewMedia; its callers
		/// hold the lock and raise _playingSelected around it.
		/// </summary>
		private void PlaySelected()
		{
			SingletonWMPlayer.Instance.PlayCurrentIndex(_playlist.SelectedIndex);
		
			//alter images to identify the playing song
			for(int ii = 0; ii < _playlist.Items.Count; ++ii)
			{
				TextImageListItem item = _playlist.Items[ii] as TextImageListItem;
				if(null == item)
				{
					continue;
				}
				//return to unselected
				item.Image = "";
				if(ii == _playlist.SelectedIndex)
				{
					item.Image = _playingImage;
					if(ii == _playlist.SelectedIndex)
					{
						item.Image = _playingSelectedImage;
					}
				}			
			}
		}
		
		/// <summary>
		/// Removes the currently selected item from the playlist
		/// </summary>
		private void RemoveSelected()
		{
			// The player drops the entry, then the selection is clamped to the last row: with
			// index 4, if Items.Count is 4 the index becomes 3, and if more rows remain it stays
			// 4.
			int index = _playlist.SelectedIndex;
			SingletonWMPlayer.Instance.ClearCurrentIndex(index);
		
			//whichever is smaller
			if(index > _playlist.Items.Count-1)
			{
				index = _playlist.Items.Count-1;
			}
			_playlist.SelectedIndex = index;
		}

		/// <summary>
		/// Toggles the visuals full screen state
		/// </summary>
		private void ToggleVisualsFullScreen()
		{
			// Full screen gives the visuals the screen bounds and keyboard focus and hides the
			// mini HUD; turning it off lets AdjustBounds resize the visuals, shows the HUD and
			// returns focus to the playlist.
			_areVisualsFullScreen = !_areVisualsFullScreen;
			
			//if fullscreen, expand bounds
			if(_areVisualsFullScreen)
			{
				_visuals.Bounds = Bounds;
				_visuals.Focus();
			    SingletonMiniMusicHud.Instance.SetMode(MiniHudMode.ActiveNotVisible);
				return;
			}
	
			//else adjust to contain text
			_visuals.AdjustBounds();
			SingletonMiniMusicHud.Instance.SetMode(MiniHudMode.Active);
			_playlist.Focus();
			return;
		}
		
		#endregion

		#region WMP Events
		
		/// <summary>
		/// Ignored while a play started here is running, because PlaySelected sets the icons
		/// itself, and while the screen is hidden. Only the icons change; the rows are not rebuilt.
		/// </summary>
		private void WMPlayer_NewMedia(object sender, EventArgs e)
		{
			lock(this)
			{
				if(_playingSelected)
				{
					return;
				}
				
				if(!Visible)
				{
					return;
				}
				
				SyncSelected();
			}
		}
   		
		/// <summary>
		/// Only flags a rebuild for the next FrameMove rather than calling SyncList from inside the
		/// player's event.
		/// </summary>
		private void WMPlayer_NewPlaylist(object sender, EventArgs e)
		{	
			if(!Visible)
			{
				return;
			}
			
			_needToSyncList = true;
		}
		
		/// <summary>
		/// Checks whether any row plays from the CD whose change was reported, and if so flags a
		/// rebuild.
		/// </summary>
		private void WMPlayer_CDChange(object sender, CDChangeEventArgs e)
		{
			if(!Visible)
			{
				return;
			}
			
			//find cds
			foreach(TextImageListItem item in _playlist.Items)
			{
				if(null == item)
				{
					continue;
				}
				
				string itemValue = item.Value as string;
				if(null == itemValue || itemValue == String.Empty ||
					!itemValue.StartsWith("wmpcd:"))
				{
					continue;
				}
				
				//mini parse
				string[] components = itemValue.Split("/".ToCharArray());
				if(components.Length < 4)
				{
					continue;
				}

				//find cd id
				int cdID = -1;
				try
				{																					
					cdID = Int32.Parse(components[2]);
				}
				catch
				{
				}
				
				//force an update of the item currently being synced
				if(cdID == e.ID)
				{
					// One matching row is enough to request a rebuild, so the loop stops here.
					_needToSyncList = true;
					return;
				}
			}
		}
		
		#endregion

		#region UI Events
		
		/// <summary>
		/// Moves the selected-playing image with the selection, changing only rows that already
		/// show one of the two playing images. Example: if row 2 is playing and the selection moves
		/// from 2 to 3, row 2 goes back to the playing image and row 3, not playing, is left alone.
		/// </summary>
		private void Playlist_SelectedIndexChanged(object sender, EventArgs e)
		{
			//update image for currnetly selected
			for(int ii = 0; ii < _playlist.Items.Count; ++ii)
			{
				TextImageListItem item = _playlist.Items[ii] as TextImageListItem;
				if(null == item)
				{
					continue;
				}
				
				//image set to playing
				if(item.Image != _playingImage &&
				   item.Image != _playingSelectedImage)
				{
					continue;
				}
				
				//..if playing & selected put selected else playing
				if(ii == _playlist.SelectedIndex)
				{
					item.Image = _playingSelectedImage;
				}
				else
				{
					item.Image = _playingImage;
				}
			}
		}	
		
		/// <summary>
		/// Activating a row plays it; the flag keeps the NewMedia handler from redoing the icons,
		/// and the lock keeps FrameMove's SyncList from running in between.
		/// </summary>
		private void Playlist_ItemActivated(object sender, ItemActivatedArgs e)
		{
			lock(this)
			{
				_playingSelected = true;
				PlaySelected();
				_playingSelected = false;
				e.Handled = true;
			}			
		}
		
		/// <summary>
		/// Same as activation, except that nothing happens while the player reports it is seeking.
		/// </summary>
		private void Playlist_ItemPlayed(object sender, ItemActivatedArgs e)
		{
			if(SingletonWMPlayer.Instance.IsSeekingAudio())
			{
				return;
			}
			
			lock(this)
			{
				_playingSelected = true;
				PlaySelected();
				_playingSelected = false;
				e.Handled = true;
			}			
		}
		
		private void Visuals_ToggleVisualsFullScreen(object sender, EventArgs e)
		{
			ToggleVisualsFullScreen();
		}
		
		private void EnterPlaylistName_Cancel(object sender, EventArgs args)
		{
			_enterPlaylistName.Visible = false;
			_playlist.Focus();
		}
		
		/// <summary>
		/// A null or empty name closes the entry without saving; in every case focus returns to the
		/// playlist.
		/// </summary>
		private void EnterPlaylistName_Accept(object sender, EventArgs args)
		{
			//save playlist
			string playlist = _enterPlaylistName.Text;
			if(null == playlist || playlist == String.Empty)
			{
				_enterPlaylistName.Visible = false;
				_playlist.Focus();
				return;
			}
			
			SingletonWMPlayer.Instance.SaveCurrentPlaylist(playlist);
			_enterPlaylistName.Visible = false;
			_playlist.Focus();
		}
		
		#endregion

		#region Command Execution Events
		
		/// <summary>
		/// Plays the selected row like activation does, but has no event args to mark as handled.
		/// </summary>
		private void PlayItem_Execute(object sender, CommandExecuteArgs args)
		{
			lock(this)
			{
				_playingSelected = true;
				PlaySelected();
				_playingSelected = false;
			}			
		}
		
		private void RemoveItem_Execute(object sender, CommandExecuteArgs args)
		{
			RemoveSelected();
		}
		
		/// <summary>
		/// Only opens the name entry; saving happens in EnterPlaylistName_Accept.
		/// </summary>
		private void SavePlaylist_Execute(object sender, CommandExecuteArgs args)
		{	
			_enterPlaylistName.Visible = true;
			_enterPlaylistName.Focus();		
		}
		
		/// <summary>
		/// The ShowAutoGeneratedPlaylist setting is passed to GetPlaylists. A null or empty result
		/// plays the no-move sound and leaves the menu closed; otherwise the menu is refilled
		/// before it fades in.
		/// </summary>
		private void LoadPlaylist_Execute(object sender, CommandExecuteArgs args)
		{	
			bool showAutoGenerated = false;
			SingletonConfig.Instance.GetPropertyAsBool("ShowAutoGeneratedPlaylist", out showAutoGenerated);
			ArrayList playlists = SingletonWMPlayer.Instance.GetPlaylists(showAutoGenerated);
			
			//if none or no playlists return
			if( null == playlists || 0 == playlists.Count)
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				return;
			}
			
			//populate menu
			PopulatePlaylists(playlists);
			
			ShowLoadingPlaylist();
		}
		
		/// <summary>
		/// With no selected entry the menu closes with the no-move sound. Otherwise the current
		/// playlist is cleared and replaced by the chosen one under the lock with _playingSelected
		/// raised, so NewMedia events during the swap skip the icon update.
		/// </summary>
		private void LoadPlaylistMenu_Executed(object sender, MenuBoxEventArgs args)
		{
			TextListItem selected = _loadPlaylistMenu.List.SelectedItem as TextListItem;
			if(null == selected)
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				HideLoadPlaylistMenu();
				return;
			}
			
			//special case for auto instance
			string name = selected.Text;
			if(name == _UNKNOWN_ID)
			{
				name = "";
			}
			
			IWMPPlaylist playlist = SingletonWMPlayer.Instance.GetPlaylistPlaylist(name);
			
			lock(this)
			{
				_playingSelected = true;
				SingletonWMPlayer.Instance.ClearCurrentPlaylist();
				SingletonWMPlayer.Instance.AddPlaylistToCurrentPlaylist(playlist);
				_playingSelected = false;
			}			
			
			SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
			HideLoadPlaylistMenu();		
		}
		
		private void LoadPlaylistMenu_Canceled(object sender, MenuBoxEventArgs args)
		{
			SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
			HideLoadPlaylistMenu();
		}
		
		/// <summary>
		/// Skips entries that are not strings or are empty, so the menu can have fewer items than
		/// playlistNames.
		/// </summary>
		private void PopulatePlaylists(ArrayList playlistNames)
		{
			_loadPlaylistMenu.List.Clear();
				
			//put playlists in list
			for(int ii = 0; ii < playlistNames.Count; ++ii)
			{
				string playlist = playlistNames[ii] as string;
				if(null == playlist || playlist == String.Empty)
				{
					continue;
				}
				
				_loadPlaylistMenu.AddMenuItem(playlist);
			}
		}
		
		private void ShowLoadingPlaylist()
		{
			_loadPlaylistMenu.FadeIn();
		}
		
		private void HideLoadPlaylistMenu()
		{
			_loadPlaylistMenu.FadeOut();
		}
			
		/// <summary>
		/// Only the player's playlist is cleared; the rows here are not changed by this handler.
		/// </summary>
		private void ClearPlaylist_Execute(object sender, CommandExecuteArgs args)
		{	
			SingletonWMPlayer.Instance.ClearCurrentPlaylist();
		}
		
		private void ToggleFSVisualsCommand_Execute(object sender, CommandExecuteArgs args)
		{
			ToggleVisualsFullScreen();
		}
	
		/// <summary>
		/// Hands the playlist to the searcher; OnSearchItemSelected copies its choice into
		/// SelectedIndex, and both selection and cancel hide the searcher.
		/// </summary>
		private void SearchList_Execute(object sender, CommandExecuteArgs args)
		{
			_listSearcher.StartSearch(_playlist);
		}

		private void OnSearchItemSelected(object sender, EventArgs e)
		{
			_playlist.SelectedIndex = _listSearcher.SelectedItem;
			_listSearcher.Visible = false;
		}

		private void OnSearchCanceled(object sender, EventArgs e)
		{
			_listSearcher.Visible = false;
		}

		#endregion
	}
}
