using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using RalnoVia.Configuration;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.ViewScape.Input;
using Microsoft.Win32;
using AxMicrosoft.MediaPlayer.Interop;

namespace RalnoVia.BeyondMedia
{
	/// <summary>
	/// Show the music browsing screen with artists, albums, genres, etc.
	/// </summary>
	public class MusicScreen : ScreenBase
	{
		#region UI Messaging
		
		// text displayed in the browse-by text
		private const string _BROWSEBY_START     = "Browse By ";

		// text displayed when the user has no media library
		private const string _NOMEDIA_MESSAGE    = "Your media library does not contain any music.  Would you like to search for music now?";

		// menu items for various UI
		private const string _YES                = "Yes";
		private const string _NO                 = "No";

		// text to display in the search dialog
		private const string _SEARCHING_TEXT     = "Searching for music files...";
		
		// text to display if WMP is not running (permissions issue)
		private const string _INACTIVE_WARNING   = "The music player is not active due to permissions issues.  Please check your log for more error information.";

		// common UI text
		private const string _OK                 = "Ok";

		#endregion // UI Messaging 

		#region UI Elements

		// elements in the main UI
		private TextList        _mainMenu;
		private TextWindow      _browseByText;

		// menu asking if the user wants to search
		private MenuBox         _askAboutSearchMenu;
		private int             _yesId;
		private int             _noId;
	
		// UI shown if the player is inactive
		private MenuBox			_inactivePlayerWarning;

		// menu shown while searching for media files
		private MusicSearchDialog _musicSearchDialog;
		
		/// <summary>
		/// Gets the main menu list.
		/// </summary>
		public TextList MainMenu { get { return _mainMenu; } }

		/// <summary>
		/// Gets the browse by text window.
		/// </summary>
		public TextWindow BrowseByText { get { return _browseByText; } }

		/// <summary>
		/// Gets the ask about search menu.
		/// </summary>
		public MenuBox AskAboutSearchMenu { get { return _askAboutSearchMenu; } }

		/// <summary>
		/// Gets the warning dialog for an inactive player.
		/// </summary>
		public MenuBox InactivePlayerWarning { get { return _inactivePlayerWarning; } }

		/// <summary>
		/// Get the window that indicates a library search is occurring.
		/// </summary>
		public MusicSearchDialog MusicSearchDialog { get { return _musicSearchDialog; } }
		
		#endregion // UI Elements

		// whether we are actively monitoring the file system for music
		private bool          _monitoring = false;

		// whether we have asked about searching already if the music library
		// is empty upon showing this screen
		private bool		  _askedAboutSearching = false;

		// whether we have warned about an inactive player yet
		private bool          _warnedInactive = false;

		// the file system watchers being used for monitoring
		private ArrayList			 _fileSystemWatchers;
		// the files added that have not yet been notified
		private ArrayList             _addedFiles;
		// the directories added that have not yet been notified
		private ArrayList             _addedDirectories;

		// a timer to added even if no new files come in during the interval
		private Timer				 _timer;
		private static readonly TimeSpan LibraryModificationTimeout = TimeSpan.FromSeconds( 1.5 );

		// remapping the base class keys
		private ArrayList _exitKeys = new ArrayList();
		public string ExitKeys { set { _exitKeys = InputHelpers.ParseKeys( _exitKeys, value ); } }

		/// <summary>
		/// Initializes a new instance of the <see cref="MusicScreen"/> class.
		/// </summary>
		public MusicScreen()
		{
			// music collection
			_addedFiles       = new ArrayList();
			_addedDirectories = new ArrayList();

			// file system watchers for library management
			_fileSystemWatchers = new ArrayList();
			
			// initialize tiemr
			_timer = new Timer();
			_timer.Interval = (int)LibraryModificationTimeout.TotalMilliseconds;
			_timer.Tick += new EventHandler( OnTimerTick );

			// Initialize all UI elements
			_mainMenu = new TextList();
			this.Add( _mainMenu );
			_mainMenu.Focus();

			_browseByText = new TextWindow();
			this.Add( _browseByText );
			SetBrowseByText();

			_askAboutSearchMenu = new MenuBox();
			this.Add( _askAboutSearchMenu );
			_askAboutSearchMenu.Message = _NOMEDIA_MESSAGE;
			_askAboutSearchMenu.AddMenuItem( _YES, out _yesId );
			_askAboutSearchMenu.AddMenuItem( _NO, out _noId );
			_askAboutSearchMenu.Visible = false;
			_askAboutSearchMenu.Executed += new MenuBoxEventHandler( AskAboutSearchMenu_Executed );
			_askAboutSearchMenu.Canceled += new MenuBoxEventHandler( AskAboutSearchMenu_Canceled );
			
			_inactivePlayerWarning = new MenuBox();
			this.Add( _inactivePlayerWarning );
			_inactivePlayerWarning.Visible = false;
			_inactivePlayerWarning.Message = _INACTIVE_WARNING;
			_inactivePlayerWarning.AddMenuItem( _OK );
			_inactivePlayerWarning.Executed += new MenuBoxEventHandler( InactivePlayerWarning_Executed );
			_inactivePlayerWarning.Canceled += new MenuBoxEventHandler( InactivePlayerWarning_Canceled );

			_musicSearchDialog = new MusicSearchDialog();
			this.Add( _musicSearchDialog );
			_musicSearchDialog.Visible = false;
			_musicSearchDialog.MessageText = _SEARCHING_TEXT;
			
			_mainMenu.SelectedIndexChanged += new EventHandler( MainMenu_SelectedIndexChanged );
			
			// default remapped keys to base keys
			_exitKeys.AddRange( GlobalKeys.Exit );
			
			// Turn on monitoring if we need to
			bool monitoring;
			if( SingletonConfig.Instance.GetPropertyAsBool( "MonitorMusicDirectories", out monitoring ) )
			{
				if( monitoring )
					StartMonitoring();
			}

			// monitoring liast changes
			Setting setting;
			setting = SingletonConfig.Instance.GetSettingInfo( "MonitorMusicDirectories" );
			if( setting != null )
				setting.Changed += new EventHandler( OnMonitorMusicDirectoriesChanged );
			setting = SingletonConfig.Instance.GetSettingInfo( "MusicDirectories" );
			if( setting != null )
				setting.Changed += new EventHandler( OnMusicDirectoriesChanged );
			
			// don't paint the overlay behind this screen!
			NeverPaintOverOverlay = true;
		}

		/// <summary>
		/// Method called to activate a screen.
		/// </summary>
		public override void Activate()
		{
			// wrapped in a try..catch since the player sometimes fails to initialize
			try
			{
				// only initiate the UI phase once
				if( _warnedInactive && _askedAboutSearching )
					return;
				
				// if the player is not active, we need to warn the user
				if( !_warnedInactive && !SingletonWMPlayer.Instance.Active )
				{
					_warnedInactive = true;
					_askedAboutSearching = true;
					
					_inactivePlayerWarning.FadeIn();
					return;
				}

				// only ask about searching once
				if( _askedAboutSearching )
					return;
				_askedAboutSearching = true;

				// if there are already contents in the library, move on dude
				int count = SingletonWMPlayer.Instance._WMPlayer.mediaCollection.getByAttribute( "MediaType", "audio" ).count;
				if( count != 0 )
					return;

				// ask the user about searching for music
				_askAboutSearchMenu.FadeIn();
			}
			catch
			{}
		}

		/// <summary>
		/// Process key events.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public override void OnKeyDown( object sender, KeyEventArgs e )
		{
			base.OnKeyDown (sender, e);

			// if it was accepted, don't handle it!  wait.
			if( e.Handled )
				return;

			// if it is mapped to exit, remap as the exit event
			if( _exitKeys.Contains( e.KeyData ) )
			{
				SingletonSoundCache.Instance.PlaySound( DefaultSoundList.Cancel );
				RaiseExitEvent();
				e.Handled = true;
				return;
			}
		}

		/// <summary>
		/// Set the browse-by text depending on the main menu.
		/// </summary>
		private void SetBrowseByText()
		{
			if( _mainMenu.SelectedItem == null )
				_browseByText.Text = _BROWSEBY_START;
			else
				_browseByText.Text = _BROWSEBY_START + _mainMenu.SelectedItem.Text;
		}

		/// <summary>
		/// Ensure the item selected in the main menu has the id specified.
		/// </summary>
		/// <param name="id">ID of the menu item to select.</param>
		private void EnsureSelected( string id )
		{
			for( int i = 0; i < _mainMenu.Items.Count; i++ )
			{
				TextListItem item = _mainMenu.Items[i] as TextListItem;
				if( item == null )
					continue;

				if( item.Value as string == id )
				{
					_mainMenu.SelectedIndex = i;
					break;
				}
			}
		}

		#region Media Monitoring
		/// <summary>
		/// Start monitoring the music directories for changes.
		/// </summary>
		private void StartMonitoring()
		{
			if( _monitoring )
				return;

			PropertyArray directories;
			if( !SingletonConfig.Instance.GetPropertyArray( "MusicDirectories", out directories ) )
				return;

			_monitoring = true;
			foreach( string directory in directories.Values )
			{
				// dont even consider non-directory
				if( !Directory.Exists( directory ) )
					continue;

				FileSystemWatcher watcher = new FileSystemWatcher( directory );
				watcher.IncludeSubdirectories = true;
				watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName;
				watcher.Created += new FileSystemEventHandler( OnFileSystemWatcherCreated );
				watcher.Deleted += new FileSystemEventHandler( OnFileSystemWatcherDeleted );
				watcher.EnableRaisingEvents = true;
				_fileSystemWatchers.Add( watcher );
			}
		}

		/// <summary>
		/// Stop monitoring the music directories for changes.
		/// </summary>
		private void StopMonitoring()
		{
			if( !_monitoring )
				return;

			_monitoring = false;
			foreach( FileSystemWatcher watcher in _fileSystemWatchers )
			{
				watcher.Created -= new FileSystemEventHandler( OnFileSystemWatcherCreated );
				watcher.Deleted -= new FileSystemEventHandler( OnFileSystemWatcherDeleted );
				watcher.EnableRaisingEvents = false;
				watcher.Dispose();
			}
			_fileSystemWatchers.Clear();
		}

		/// <summary>
		/// Recursive method to add all the music files in a given directory.
		/// </summary>
		/// <param name="directory">Directory to look for music in.</param>
		private void AddFilesRecursive( string directory )
		{
			// dont even consider non-directory
			if( !Directory.Exists( directory ) )
				return;

			// go through the current directory
			ArrayList files = new ArrayList();
			string[] contents = Directory.GetFiles( directory );
			for( int i = 0; i < contents.Length; i++ )
			{
				string path = Path.Combine( directory, contents[i] );
				if( !SingletonWMPlayer.Instance.IsAudioFile( path ) )
					continue;
				if( SingletonWMPlayer.Instance.IsFileInLibrary( path ) )
					continue;
				files.Add( path );
			}
			
			// add all matching files to the library
			SingletonWMPlayer.Instance.AddFilesToLibrary( files );
			files.Clear();
			files = null;
			
			// go through all the subdirectories
			string[] subdirectories = Directory.GetDirectories( directory );
			for( int i = 0; i < subdirectories.Length; i++ )
				AddFilesRecursive( Path.Combine( directory, subdirectories[i] ) );
		}

		/// <summary>
		/// Called when our aggregation timer is setoff because it seems we were not receiving
		/// enough files.
		/// </summary>
		/// <param name="sender">The timer.</param>
		/// <param name="e">Event arguments.</param>
		private void OnTimerTick( object sender, EventArgs e )
		{
			lock( _addedFiles.SyncRoot )
			{
			lock( _addedDirectories.SyncRoot)
			{
				if( _addedFiles.Count > 0 )
				{
					SingletonWMPlayer.Instance.AddFilesToLibrary( _addedFiles );
					_addedFiles.Clear();
				}

				if( _addedDirectories.Count > 0 )
				{
					foreach( string directory in _addedDirectories )
						AddFilesRecursive( directory );
					_addedDirectories.Clear();
				}
			
				_timer.Stop();
			}
			}
		}

		/// <summary>
		/// Reset the library change timer.
		/// </summary>
		private void ResetTimer()
		{
			// remove any existing counting
			if( _timer.Enabled )
				_timer.Stop();
			_timer.Start();
		}

		/// <summary>
		/// Called when the user has added a file or directory to be monitored.
		/// </summary>
		/// <param name="sender">The FileSystemWatcher that caused the event.</param>
		/// <param name="e">Event information.</param>
		private void OnFileSystemWatcherCreated( object sender, FileSystemEventArgs e )
		{
			Form form = MainForm as Form;
			if( form == null )
			{
				System.Diagnostics.Trace.WriteLine( "[MusicScreen] No form object to invoke with: " + e.FullPath );
				return;
			}

			// if the path is a directory, call our micro-reset method
			if( Directory.Exists( e.FullPath ) )
			{
				System.Diagnostics.Trace.WriteLine( "[MusicScreen] Directory addded: " + e.FullPath );
				lock( _addedDirectories.SyncRoot )
				{
					if( !_addedDirectories.Contains( e.FullPath ) )
					{
						_addedDirectories.Add( e.FullPath );
						form.BeginInvoke( new MethodInvoker( ResetTimer ) );
					}
				}
				return;
			}
			
			// ensure the endpoint is valid at all
			if( !File.Exists( e.FullPath ) )
			{
				System.Diagnostics.Trace.WriteLine( "[MusicScreen] Encountered invalid path: " + e.FullPath );
				return;
			}

			// if the path is not an audio file, just return
			if( !SingletonWMPlayer.Instance.IsAudioFile( e.FullPath ) )
				return;

			System.Diagnostics.Trace.WriteLine( "[MusicScreen] Audio file added: " + e.FullPath );
			lock( _addedFiles.SyncRoot )
			{
				if( !_addedFiles.Contains( e.FullPath ) )
				{
					_addedFiles.Add( e.FullPath );
					form.BeginInvoke( new MethodInvoker( ResetTimer ) );
				}
			}
		}

		private delegate void LibraryOperationHandler( string path );

		/// <summary>
		/// Remove the given media file from the library.
		/// </summary>
		/// <param name="path">Path to the file.</param>
		private void RemoveFromLibrary( string path )
		{
            SingletonWMPlayer.Instance.RemoveFileFromLibrary( path );
		}

		/// <summary>
		/// Called when a directory or file is deleted in one of the monitored paths.
		/// </summary>
		/// <param name="sender">The FileSystemWatcher object that caused the event.</param>
		/// <param name="e">Information for the deleted object.</param>
		private void OnFileSystemWatcherDeleted( object sender, FileSystemEventArgs e )
		{
			// if the deleted item was a directory, just return
			if( Directory.Exists( e.FullPath ) )
				return;

			// get a form to invoke the deleted path with
			Form form = MainForm as Form;
			if( form == null )
				return;
			
			// see if this extension has a perceived type of audio
			string extension = Path.GetExtension( e.FullPath );
			RegistryKey key = Registry.ClassesRoot.OpenSubKey( extension );
			if( key == null )
				return;
			bool deletedPathIsAudio = key.GetValue( "PerceivedType", string.Empty ).Equals( "audio" );
			key.Close();

			// if the extension was not audio, just return
			if( !deletedPathIsAudio )
				return;
			
			// invoke our delegate to delete the path
			form.BeginInvoke( new LibraryOperationHandler( RemoveFromLibrary ), new object[] { e.FullPath } );
		}
		#endregion // Media Monitoring
		
		#region Event Handling

		/// <summary>
		/// Called when the main menu's current selection is changed.
		/// </summary>
		/// <param name="sender">The main menu.</param>
		/// <param name="e">Event information.</param>
		private void MainMenu_SelectedIndexChanged( object sender, EventArgs e )
		{
			SetBrowseByText();
		}

		/// <summary>
		/// Called when the user has changed whether any music directories should be monitored.
		/// </summary>
		/// <param name="sender">The configuration setting object.</param>
		/// <param name="e">Information about the configuration change.</param>
		private void OnMonitorMusicDirectoriesChanged( object sender, EventArgs e )
		{
			bool monitor = false;
			if( !SingletonConfig.Instance.GetPropertyAsBool( "MonitorMusicDirectories", out monitor ) )
			{
				StopMonitoring();
				return;
			}

			if( monitor )
				StartMonitoring();
			else
				StopMonitoring();
		}
		
		/// <summary>
		/// When the user changes the music direcoties, we need to stop and restart director monitoring.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnMusicDirectoriesChanged( object sender, EventArgs e )
		{
			if( !_monitoring )
				return;
			
			StopMonitoring();
			StartMonitoring();
		}

		/// <summary>
		/// Called when the user has finished with our question about searching.
		/// </summary>
		/// <param name="sender">Event object.</param>
		/// <param name="e">Menu = AskedAboutSearch menu, Menu item = SearchMenu item.</param>
		private void AskAboutSearchMenu_Executed( object sender, MenuBoxEventArgs e )
		{
			_askAboutSearchMenu.FadeOut();

			if( e.ID == _yesId )
			{
				_musicSearchDialog.StartSearch();
				_musicSearchDialog.Visible = true;
			}
		}

		/// <summary>
		/// Called when the user cancels our dialog about asking to search.
		/// </summary>
		/// <param name="sender">Event object.</param>
		/// <param name="e">Menu = AskedAboutSearch menu.</param>
		private void AskAboutSearchMenu_Canceled( object sender, MenuBoxEventArgs e )
		{
			_askAboutSearchMenu.FadeOut();
		}

		/// <summary>
		/// Called when the user was remind of the player being inactive and has chosen whether
		/// they still wish to use it or not.
		/// </summary>
		/// <param name="sender">Event object.</param>
		/// <param name="e">Event information.</param>
		private void InactivePlayerWarning_Executed( object sender, MenuBoxEventArgs e )
		{
			SingletonSoundCache.Instance.PlaySound( DefaultSoundList.Select );
			_inactivePlayerWarning.FadeOut();
		}

		/// <summary>
		/// Called when the user was remind of the player being inactive and has chosen not
		/// to use it.
		/// </summary>
		/// <param name="sender">Event object.</param>
		/// <param name="e">Event information.</param>
		private void InactivePlayerWarning_Canceled( object sender, MenuBoxEventArgs e )
		{
			SingletonSoundCache.Instance.PlaySound( DefaultSoundList.Cancel );
			_inactivePlayerWarning.FadeOut();
		}
		#endregion // Event Handling
	}
}
