using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.MediaPlayer.Interop;

using RalnoVia.Configuration;
using RalnoVia.Commands;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;

namespace RalnoVia.BeyondMedia
{
	/// <summary>
	/// Screen that lists the items of a music category (artists, genres or playlists)
	/// </summary>
	public class MusicCategoryScreen : ScreenBase, IDisposable
	{
		public static readonly RalnoVia.Commands.Command PlayItem = SingletonCommandManager.Instance.Register ( "MusicCategoryScreen.PlayItem" );
		public static readonly RalnoVia.Commands.Command AddItem = SingletonCommandManager.Instance.Register ( "MusicCategoryScreen.AddItem" );
		public static readonly RalnoVia.Commands.Command AddAndPlayItem = SingletonCommandManager.Instance.Register ( "MusicCategoryScreen.AddAndPlayItem" );
		public static readonly RalnoVia.Commands.Command SearchList = SingletonCommandManager.Instance.Register ( "MusicCategoryScreen.SearchList" );

		enum QueueStatus { NotQueued, PartiallyQueued, FullyQueued };

		private const string _EMPTY_TEXT_START = "There are no items in the ";
		private const string _EMPTY_TEXT_END = " category.";
		private const string _BROWSEBY_START = "Browse By ";
		private const string _BROWSEBY_MIDDLE = " - ";
		private const string _UNKNOWN_ID = "Unknown";

		//DependencyProperty
		private static readonly DependencyProperty QueueStatusProperty = DependencyProperty.RegisterAttached("QueueStatus", typeof (QueueStatus), typeof (MusicCategoryScreen), QueueStatus.NotQueued);
		private	TextList			_categoryMenu = null;
		private ListSearcher		_listSearcher = null;
		private TextWindow			_browseByText = null;
		private TextWindow			_headerText = null;
		private TextWindow			_emptyText = null;	// displayed if the lsit is empty
		private AnimationWindow		_playlistInstructions = null;
		private bool				_showInstructions;
		private string				_categoryName = null;
		private bool				_needPlaylistSync = true;
		private string				_partiallyQueuedAlbumImage = "SSBM_MusicScreen_PartiallyQueuedAlbum";
		private string				_fullyQueuedAlbumImage = "SSBM_MusicScreen_FullyQueuedAlbum";

		private ArrayList _exitKeys = new ArrayList();
		private ArrayList _playKeys = new ArrayList();
		private ArrayList _queueKeys = new ArrayList();
		#region Properties
		public TextList Menu
		{
			get {return _categoryMenu;}
		}

		public ListSearcher ListSearcher
		{
			get {return _listSearcher;}
		}

		public TextWindow BrowseByText
		{
			get {return _browseByText;}
		}

		public TextWindow HeaderText
		{
			get {return _headerText;}
		}

		public TextWindow EmptyText
		{
			get {return _emptyText;}
		}

		public AnimationWindow PlaylistInstructions
		{
			get {return _playlistInstructions;}
			set 
			{
				Remove ( _playlistInstructions );
				_playlistInstructions = value;
				if ( _playlistInstructions == null )
				{
					return;
				}
				Add ( _playlistInstructions );
			}
		}

		public string PartiallyQueuedAlbumImage
		{
			get {return _partiallyQueuedAlbumImage;}
			set {_partiallyQueuedAlbumImage = ((value == null) ? String.Empty : value);}
		}
		public string FullyQueuedAlbumImage
		{
			get {return _fullyQueuedAlbumImage;}
			set {_fullyQueuedAlbumImage = ((value == null) ? String.Empty : value);}
		}
		public string ExitKeys
		{
			set {_exitKeys = InputHelpers.ParseKeys ( _exitKeys, value );}
		}
		public string PlayKeys
		{
			set {_playKeys = InputHelpers.ParseKeys ( _playKeys, value );}
		}
		public string QueueKeys
		{
			set {_queueKeys = InputHelpers.ParseKeys ( _queueKeys, value );}
		}
		#endregion Properties

		/// <summary>
		/// Constructor
		/// </summary>
		public MusicCategoryScreen ()
		{
			SingletonWMPlayer.Instance.NewPlaylist += new EventHandler ( OnNewPlaylist );

			_categoryMenu = new TextList ();
			Add ( _categoryMenu );
			_categoryMenu.Focus ();

			_browseByText = new TextWindow ();
			Add ( _browseByText );

			_emptyText = new TextWindow ();
			_emptyText.Visible = false;	// only show when there are no items
			Add ( _emptyText );

			_headerText = new TextWindow ();
			Add ( _headerText );

			_listSearcher = new ListSearcher ();
			Add ( _listSearcher );
			_listSearcher.Visible = false;

			_listSearcher.ItemSelected += new EventHandler ( OnSearchItemSelected );
			_listSearcher.Cancel += new EventHandler ( OnSearchCanceled );

			_categoryMenu.ItemActivated += new ItemActivatedEventHandler ( CategoryMenu_ItemActivated );
			_categoryMenu.SelectedIndexChanged += new EventHandler ( CategoryMenu_SelectedIndexChanged );

			PlayItem.Execute += new CommandExecuteHandler ( PlayItem_Execute );
			AddItem.Execute += new CommandExecuteHandler ( AddItem_Execute );
			AddAndPlayItem.Execute += new CommandExecuteHandler ( AddAndPlayItem_Execute );
			SearchList.Execute += new CommandExecuteHandler ( SearchList_Execute );

			_exitKeys.AddRange ( GlobalKeys.Exit );
			_playKeys.Add ( Keys.P );
			_queueKeys.Add ( Keys.Z );
		}

		/// <summary>
		/// Activates screen
		/// </summary>
		public override void Activate()
		{
			base.Activate();

			SingletonConfig.Instance.GetPropertyAsBool ( "ShowPlaylistInstructions", out _showInstructions );

			InitializeMenu ();

			_needPlaylistSync = true;
		}

		/// <summary>
		/// Handles key presses.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public override void OnKeyDown ( object sender, KeyEventArgs e )
		{
			base.OnKeyDown ( sender, e );

			// Swallow the event if someone else already handled it
			if ( e.Handled )
			{
				return;
			}

			// Exit
			if ( _exitKeys.Contains ( e.KeyData ) )
			{
				SingletonSoundCache.Instance.PlaySound ( DefaultSoundList.Cancel );
				RaiseExitEvent ();
				e.Handled = true;

			}

			// Play
			if ( _playKeys.Contains ( e.KeyData ) )
			{
				if ( TryToPlayCurrentItem () )
				{
					SingletonSoundCache.Instance.PlaySound ( DefaultSoundList.Move );
				}
				else
				{
					SingletonSoundCache.Instance.PlaySound ( DefaultSoundList.NoMove );
				}
				e.Handled = true;
				return;
			}

			// Queue
			if ( _queueKeys.Contains ( e.KeyData ) )
			{
				if ( TryToAddCurrentItem () )
				{
					SingletonSoundCache.Instance.PlaySound ( DefaultSoundList.Move );
				}
				else
				{
					SingletonSoundCache.Instance.PlaySound ( DefaultSoundList.NoMove );
				}
				e.Handled = true;
				return;
			}
		}

		/// <summary>
		/// Performs per-frame tasks (overriden from base)
		/// </summary>
		/// <param name="currentTime">The time of the current frame</param>
		public override void FrameMove(DateTime currentTime)
		{
			base.FrameMove(currentTime);

			if ( _needPlaylistSync )
			{
				SyncPlaylist ();
			}

			if ( _playlistInstructions != null )
			{
				if ( SingletonWMPlayer.Instance.IsStopped () && _showInstructions == true )
				{
					_playlistInstructions.Visible = true;
				}
				else
				{
					_playlistInstructions.Visible = false;
				}

			}//end if playlist isn't null
		}//end FrameMove

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void DisposeCore ()
		{
			base.DisposeCore();

			try
			{
				PlayItem.Execute -= new CommandExecuteHandler ( PlayItem_Execute );
				AddItem.Execute -= new CommandExecuteHandler ( AddItem_Execute );
				AddAndPlayItem.Execute -= new CommandExecuteHandler ( AddAndPlayItem_Execute );
				SearchList.Execute -= new CommandExecuteHandler ( SearchList_Execute );
			}
			catch ( Exception e )
			{
				Logging.WriteLog ( "MusicCategoryScreen.Dispose failed to detach event handlers " + e );
			}
		}

		/// <summary>
		/// Initializes the menu.
		/// </summary>
		private void InitializeMenu ()
		{
			if ( ScreenArgs == null )
			{
				return;
			}

			string category = ScreenArgs as string;

			if ( category == null )
			{
				return;
			}

			InitializeMenu ( category );
		}

		/// <summary>
		/// Initializes the menu.
		/// </summary>
		/// <param name="category">The item to initalize the menu with</param>
		private void InitializeMenu ( string category )
		{
			_categoryName = category;
			_headerText.Text = _categoryName;

			int oldSelectedIndex = _categoryMenu.SelectedIndex;
			_categoryMenu.Clear();

			//Get the necessary list of items
			ArrayList items;

			switch ( _categoryName )
			{
				case "Artist":
					items = SingletonWMPlayer.Instance.GetArtists ();
					break;

				case "Genre":
					items = SingletonWMPlayer.Instance.GetGenres ();
					break;

				case "Playlist":
					bool showAutoPlaylist;
					SingletonConfig.Instance.GetPropertyAsBool( "ShowAutoGeneratedPlaylist", out showAutoPlaylist);

					items = SingletonWMPlayer.Instance.GetPlaylists(showAutoPlaylist);
					break;

				default:
					items = SingletonWMPlayer.Instance.GetPlaylists(true);
					break;
			}

			//Add the items to the menu

			foreach ( string item in items )
			{
				TextImageListItem menuItem = new TextImageListItem ( item );
				_categoryMenu.AddItem ( menuItem );
			}

			if ( oldSelectedIndex >=0 &&  oldSelectedIndex < _categoryMenu.Items.Count )
			{
				_categoryMenu.SelectedIndex = oldSelectedIndex;
			}

			//check for empty list & set text
			if ( items.Count == 0 )
			{
				_browseByText.Visible = false;
				_categoryMenu.Visible = false;
				_emptyText.Visible = true;
				_emptyText.Text = _EMPTY_TEXT_START + _categoryName + _EMPTY_TEXT_END;
			}
			else	//list contained items
			{
				SetBrowseByText ();
				_categoryMenu.Visible = true;
				_emptyText.Visible= false;
			}

		}//end InitializeMenu

		/// <summary>
		/// Syncs the currntly showing menu to reflect what is queued in the Playlist
		/// This only handles the special categories that we care about 
		/// (Album, Genre, and Artist all get handled differently)
		/// </summary>
		private void SyncPlaylist ()
		{
			if ( _categoryMenu.Items.Count == 0 ) return;

			//get a list of valid names to look for (based on the category we're in)
			string validItemName = String.Empty;

			if ( _categoryName == "Artist" )
			{
				validItemName = "Author";
			}
			else if ( _categoryName == "Genre" )
			{
				validItemName = "Genre";
			}
			else if ( _categoryName == "Album" )
			{
				validItemName = "AlbumID";
			}

			if ( validItemName == String.Empty ) return;

			//get a list of all the items currently in the playlist
			IWMPPlaylist playlist = SingletonWMPlayer.Instance.Playlist;

			if ( playlist == null )
			{
				SyncEmptyPlaylist ();
				return;
			}

			int count = playlist.count;

			if ( count == 0 )
			{
				SyncEmptyPlaylist () ;
				return;
			}

			Hashtable playlistMap = new Hashtable ( count, System.StringComparer.CurrentCultureIgnoreCase );
			Hashtable playlistItemMap = new Hashtable ( System.StringComparer.CurrentCultureIgnoreCase );

			for ( int i = 0 ; i < count ; i++ )
			{
				IWMPMedia media = playlist[i];

				if ( media == null ) continue;

				playlistMap[media.sourceURL] = null;

				string playlistItemName = media.getItemInfo ( validItemName );

				if ( playlistItemName == null  ) continue;

				playlistItemMap[playlistItemName] = null;
			}

			//loop through the menu items
			int menuCount = _categoryMenu.Items.Count;

			for ( int i = 0 ; i < menuCount ; i++ )
			{
				TextImageListItem item = _categoryMenu.Items[i] as TextImageListItem;
				if ( item == null ) continue;

				//Default to NOT QUEUED
				item.SetValue ( QueueStatusProperty, QueueStatus.NotQueued );
				item.Image = String.Empty;

				//Get the object from our list that corresponds to this menu item
				string itemName = item.Text;
				if ( itemName == _UNKNOWN_ID ) itemName = String.Empty;

				//first see if we even know about this item, otherwise nothing else to do
				if ( playlistItemMap.Contains ( itemName ) == false )
				{
					continue;
				}

				//get the playlist that would be played if this item were to be selected
				IWMPPlaylist selectedPlaylist = GetPlaylist ( i );

				if ( selectedPlaylist == null )
				{
					continue;
				}

				//validate that every item would be played... if it would then we're fully queued
				int newItemCount = selectedPlaylist.count;
				bool partiallyQueued = false;

				for ( int mediaIndex = 0; mediaIndex < newItemCount ; mediaIndex++ )
				{
					IWMPMedia media = selectedPlaylist[mediaIndex];
					if ( media == null ) continue;

					if ( playlistMap.Contains ( media.sourceURL ) == false )
					{
						//found one that was not queued
						partiallyQueued = true;
						break;
					}
				}

				if ( partiallyQueued )
				{
					item.SetValue ( QueueStatusProperty, QueueStatus.PartiallyQueued );
					item.Image = _partiallyQueuedAlbumImage;
				}
				else
				{
					item.SetValue ( QueueStatusProperty, QueueStatus.FullyQueued );
					item.Image = _fullyQueuedAlbumImage;
				}
			}

			_needPlaylistSync = false;
		}

		/// <summary>
		/// Syncs the currently showing menu to reflect what is queued in the Playlist
		/// </summary>
		private void SyncSpecialCategoryItems()
		{

			//get a list of all the items currently in the playlist
			IWMPPlaylist playlist;
			playlist = SingletonWMPlayer.Instance.Playlist;

			if ( playlist == null )
			{
				SyncEmptyPlaylist ();
				return;
			}

			int count = playlist.count;

			if ( count == 0 )
			{
				SyncEmptyPlaylist () ;
				return;
			}

			Hashtable playlistMap = new Hashtable ( count, System.StringComparer.CurrentCultureIgnoreCase );

			for ( int i = 0 ; i < count ; i++ )
			{
				IWMPMedia media = playlist[i];

				if ( media == null ) continue;

				playlistMap[media.sourceURL] = null;
			}

			//loop through the menu items
			int menuCount = _categoryMenu.Items.Count;

			for ( int i = 0 ; i < menuCount ; i++ )
			{
				TextImageListItem item = _categoryMenu.Items[i] as TextImageListItem;
				if ( item == null ) continue;

				//get the playlist that would be played if this item were to be selected
				IWMPPlaylist selectedPlaylist = GetPlaylist ( i );

				if ( selectedPlaylist == null )
				{
					continue;
				}

				//validate that every item would be played... if it would then we're fully queued
				int newItemCount = selectedPlaylist.count;
				bool foundQueued = false;
				bool foundNotQueued = false;

				for ( int mediaIndex = 0; mediaIndex < newItemCount ; mediaIndex++ )
				{
					IWMPMedia media = selectedPlaylist[mediaIndex];

					if ( media == null ) continue;

					if ( playlistMap.Contains ( media.sourceURL ) == true ) 
					{
						foundQueued = true;
					}
					else
					{
						foundNotQueued = true;
					}

					if ( foundQueued && foundNotQueued )
						break;
				}

				if ( foundQueued && foundNotQueued )
				{
					item.SetValue ( QueueStatusProperty, QueueStatus.PartiallyQueued );
					item.Image = _partiallyQueuedAlbumImage;
				}
				else if ( foundQueued )
				{
					item.SetValue ( QueueStatusProperty, QueueStatus.FullyQueued );
					item.Image = _fullyQueuedAlbumImage;
				}
				else
				{
					item.SetValue ( QueueStatusProperty, QueueStatus.NotQueued );
					item.Image = String.Empty;
				}
			}

			_needPlaylistSync = false;
		}//end SyncSpecialCategoryItems

		/// <summary>
		/// Clears all the queued item indcators from the menu
		/// </summary>
		private void SyncEmptyPlaylist ()
		{
			int menuCount = _categoryMenu.Items.Count;

			for ( int i = 0 ; i < menuCount ; i++ )
			{
				//Get the object from our list that corresponds to this menu item
				TextImageListItem item = _categoryMenu.Items[i] as TextImageListItem;

				if ( item == null ) continue;

				//Default to NOT QUEUED
				item.SetValue ( QueueStatusProperty, QueueStatus.NotQueued );
				item.Image = String.Empty;
			}

			_needPlaylistSync = false;
		}//end SyncEmptyPlaylist

		/// <summary>
		/// Gets the list of songs that correspond to the current selection
		/// </summary>
		private IWMPPlaylist GetCurrentPlaylist ()
		{
			if ( _categoryMenu.Items.Count == 0 ) return null;

			//get the name of the currently selected item
			string selectedName = _categoryMenu.SelectedItem.Text;
			if ( selectedName == _UNKNOWN_ID ) selectedName = "";

			IWMPPlaylist playlist;

			if ( _categoryName == "Album" )
			{
				playlist = SingletonWMPlayer.Instance.GetAlbumPlaylist ( selectedName );
			}
			else if ( _categoryName == "Artist" )
			{
				playlist = SingletonWMPlayer.Instance.GetArtistPlaylist ( selectedName );
			}
			else if ( _categoryName == "Genre" )
			{
				playlist = SingletonWMPlayer.Instance.GetGenrePlaylist ( selectedName );
			}
			else //for playlists
			{
				playlist = SingletonWMPlayer.Instance.GetPlaylistPlaylist ( selectedName );
			}

			if ( playlist == null )
			{
				return null;
			}

			if ( playlist.count == 0 )
			{
				return null;
			}

			return playlist;

		}//end GetCurrentPlaylist

		/// <summary>
		/// Gets a list of songs that correspond to the selection at the given index
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		private IWMPPlaylist GetPlaylist ( int index )
		{
			if ( _categoryMenu.Items.Count == 0 ) return null;

			if ( index < 0 || index >= _categoryMenu.Items.Count ) return null;

			//get the name of the currently selected item
			string itemName = ((TextListItem)_categoryMenu.Items[index]).Text;
			if ( itemName == _UNKNOWN_ID ) itemName = "";

			IWMPPlaylist newPlaylist;

			if ( _categoryName == "Album" )
			{
				newPlaylist = SingletonWMPlayer.Instance.GetAlbumPlaylist ( itemName );
			}
			else if ( _categoryName == "Artist" )
			{
				newPlaylist = SingletonWMPlayer.Instance.GetArtistPlaylist ( itemName );
			}
			else if ( _categoryName == "Genre" )
			{
				newPlaylist = SingletonWMPlayer.Instance.GetGenrePlaylist ( itemName );
			}
			else	//for playlists
			{
				newPlaylist = SingletonWMPlayer.Instance.GetPlaylistPlaylist ( itemName );
			}

			if ( newPlaylist == null )
			{
				return null;
			}

			if ( newPlaylist.count == 0 )
			{
				return null;
			}

			return newPlaylist;
		}// end GetPlaylist

		/// <summary>
		/// Attempts to play the current item.
		/// </summary>
		private bool TryToPlayCurrentItem()
		{
			IWMPPlaylist playlist = GetCurrentPlaylist();

			if(playlist == null)
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				SingletonWMPlayer.Instance.ClearCurrentPlaylist();
				return false;
			}
			else
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
				return SingletonWMPlayer.Instance.PlayPlaylist(playlist);
			}			
		}

		/// <summary>
		/// Attempts to add the current item to the "CurrentPlaylist" (.ie.  the user queue)
		/// </summary>
		/// <returns></returns>
		private bool TryToAddCurrentItem()
		{
			IWMPPlaylist playlist = GetCurrentPlaylist();

			if ( playlist == null ) return false;

			if ( playlist.count == 0 ) return false;

			return SingletonWMPlayer.Instance.AddPlaylistToCurrentPlaylist ( playlist );
		}//end TryToAddCurrentItem

		/// <summary>
		/// Sets the Browse By text
		/// </summary>
		private void SetBrowseByText ()
		{
			_browseByText.Visible = true;

			string newBrowseByText = _BROWSEBY_START + _categoryName;
			_browseByText.Text = newBrowseByText;

			//add the current selection, if we have one
			string currentSelection = _categoryMenu.SelectedItem.Text;

			if ( currentSelection == null || currentSelection == String.Empty )
			{
				return;
			}

			newBrowseByText = newBrowseByText + _BROWSEBY_MIDDLE + currentSelection;
			_browseByText.Text = newBrowseByText;

		}//end SetBrowseByText

		/// <summary>
		/// Catches the ItemActivated event and shows the SongsScreen,
		/// filtered by event arguments.  
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void CategoryMenu_ItemActivated ( object sender, ItemActivatedArgs args )
		{
			TextListItem item = _categoryMenu.Items[args.ActivatedIndex] as TextListItem;

			if ( item == null ) return;

			string fieldValue = item.Text;
			if ( fieldValue == _UNKNOWN_ID ) fieldValue = "";

			object[] songAttributes = new object[]
									  {
										  _categoryName, 
										  fieldValue,
									  };

			ShowScreen showScreen = new ShowScreen ( "SongsScreen", songAttributes );

			showScreen.Execute ();
		}

		/// <summary>
		/// Catches the SelectedIndexChanged event and refreshes the browse by text.  
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void CategoryMenu_SelectedIndexChanged ( object sender, EventArgs args )
		{
			SetBrowseByText ();
		}

		/// <summary>
		/// Handles play commands.  
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void PlayItem_Execute ( object sender, CommandExecuteArgs args )
		{
			TryToPlayCurrentItem();
		}

		/// <summary>
		/// Handles add commands
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void AddItem_Execute ( object sender, CommandExecuteArgs args )
		{
			IWMPPlaylist playlist = GetCurrentPlaylist ();
			if ( playlist == null ) return;

			SingletonWMPlayer.Instance.AddPlaylistToCurrentPlaylist ( playlist );
		}

		/// <summary>
		/// Handle add and play commands
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void AddAndPlayItem_Execute ( object sender, CommandExecuteArgs args )
		{
			IWMPPlaylist playlist = GetCurrentPlaylist ();
			if ( playlist == null ) return;

			SingletonWMPlayer.Instance.AddPlaylistToCurrentPlaylist ( playlist );

			//find the first song to play
			IWMPMedia media = playlist[0];

			if ( media == null ) return;

			SingletonWMPlayer.Instance.PlayCurrentURL ( media.sourceURL );
		}

		/// <summary>
		/// Track when a new playlist has been loaded
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void OnNewPlaylist ( object sender, EventArgs args )
		{
			_needPlaylistSync = true;
		}

		/// <summary>
		/// Start list searching when the user presses the List Searcher button (likely .)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void SearchList_Execute ( object sender, CommandExecuteArgs args )
		{
			_listSearcher.StartSearch ( _categoryMenu );
		}

		/// <summary>
		/// Handles the ItemSelected event of the _listSearcher control.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSearchItemSelected ( object sender, EventArgs e )
		{
			_categoryMenu.SelectedIndex = _listSearcher.SelectedItem;
			_listSearcher.Visible = false;
		}

		/// <summary>
		/// Handles the Cancel event of the _listSearcher control.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSearchCanceled ( object sender, EventArgs e )
		{
			_listSearcher.Visible = false;
		}
	}
}
