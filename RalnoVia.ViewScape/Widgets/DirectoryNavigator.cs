namespace RalnoVia.ViewScape.Widgets
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using RalnoVia.ViewScape.Services;
	using RalnoVia.ViewScape.Input;

	/// <summary>
	/// DirectoryNavigator provides a convenient and powerful method of browsing through
	/// the vast number of directories on a typical computer.
	/// </summary>
	public class DirectoryNavigator : TextList
	{
		#region Constructors
		public DirectoryNavigator( )
		{
			if ( typeof( DirectoryNavigator ) == this.GetType( ) )
			{
				this.ApplyDefaults( );
			}
		}
		#endregion

		#region Win32 and Native Windows Calls
		private const int DRIVE_UNKNOWN = 0;
		private const int DRIVE_NO_ROOT_DIR = 1;
		private const int DRIVE_REMOVABLE = 2;
		private const int DRIVE_FIXED = 3;
		private const int DRIVE_REMOTE = 4;
		private const int DRIVE_CDROM = 5;
		private const int DRIVE_RAMDISK = 6;

		// shell32's PathIsSlow and kernel32's GetDriveType, answered by DriveInfo (whose DriveType values are
		// the DRIVE_* numbers above), which also works where those DLLs are absent (Mono on Linux).
		private static bool PathIsSlow( string pszFile, int attributes ) { return GetDriveType( Path.GetPathRoot( pszFile ) ) == DRIVE_REMOTE; }

		private static int GetDriveType( string lpRootPathName ) { try { return (int) new DriveInfo( lpRootPathName ).DriveType; } catch ( Exception ) { return 0; } }
		#endregion

		#region Public members
		#region Events
		/// <summary>
		/// Occurs when SelectedDirectory changes.
		/// </summary>
		public event EventHandler SelectedDirectoryChanged;

		/// <summary>
		/// Occurs when BrowsingDirectory changes.
		/// </summary>
		public event EventHandler BrowsingDirectoryChanged;
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets a value indicating whether the navigator is browsing a directory.
		/// </summary>
		/// <remarks>
		/// This method will always return true when BrowsingDirectory and BrowsingDirectoryInfo are not null.
		/// </remarks>
		public bool HasStartedBrowsing
		{
			get
			{
				return this._hasStartedBrowsing;
			}
		}

		#region Display Settings
		[DefaultSkinnable]
		public string RootDirectoryName
		{
			get
			{
				return this._rootDirectoryName;
			}
			set
			{
				this._rootDirectoryName = ( null != value ) ? value : string.Empty;
			}
		}

		[DefaultSkinnable]
		public string RootDirectoryImage
		{
			get
			{
				return this._rootDirectoryImage;
			}
			set
			{
				this._rootDirectoryImage = ( null != value ) ? value : string.Empty;
			}
		}

		/// <summary>
		/// The image of the 'back' item.
		/// </summary>
		[DefaultSkinnable]
		public string BackItemImage
		{
			get
			{
				return this._backItemImage;
			}
			set
			{
				this._backItemImage = ( null != value ) ? value : string.Empty;
				if ( null != this._backItem )
				{
					this._backItem.Image = value;
				}
			}
		}

		/// <summary>
		/// The format string of the 'back' item.  The first parameter of the string
		/// [{0}] is replaced by the name of the parent directory, the second [{1}] by the fully qualified path.
		/// </summary>
		[DefaultSkinnable]
		public string BackItemTextFormat
		{
			get
			{
				return this._backItemTextFormat;
			}
			set
			{
				this._backItemTextFormat = ( null != value ) ? value : string.Empty;
			}
		}

		/// <summary>
		/// The image of the 'select' item.
		/// </summary>
		[DefaultSkinnable]
		public string SelectItemImage
		{
			get
			{
				return this._selectItemImage;
			}
			set
			{
				this._selectItemImage = ( null != value ) ? value : string.Empty;
				if ( null != this._selectItem )
				{
					this._selectItem.Image = value;
				}
			}
		}

		/// <summary>
		/// The format string of the 'select' item.  The first parameter of the string
		/// [{0}] is replaced by the name of the selected directory.
		/// </summary>
		[DefaultSkinnable]
		public string SelectItemTextFormat
		{
			get
			{
				return this._selectItemTextFormat;
			}
			set
			{
				this._selectItemTextFormat = ( null != value ) ? value : string.Empty;
			}
		}
		#endregion

		/// <summary>
		/// The fully qualified directory selected by the user.
		/// </summary>
		public string SelectedDirectory
		{
			get
			{
				if ( null == this._selectedDirectory )
				{
					return string.Empty;
				}
				return this._selectedDirectory.FullName;
			}
			set
			{
				this.SelectDirectory( value );
			}
		}

		/// <summary>
		/// The directory selected by the user.
		/// </summary>
		public DirectoryInfo SelectedDirectoryInfo
		{
			get
			{
				return this._selectedDirectory;
			}
			set
			{
				this.SelectDirectory( value );
			}
		}

		/// <summary>
		/// The fully qualified directory the user is browsing.
		/// </summary>
		public string BrowsingDirectory
		{
			get
			{
				if ( null == this._browsingDirectory )
				{
					return string.Empty;
				}
				return this._browsingDirectory.FullName;
			}
			set
			{
				this.BrowseDirectory( value );
			}
		}

		/// <summary>
		/// The directory the user is browsing.
		/// </summary>
		public DirectoryInfo BrowsingDirectoryInfo
		{
			get
			{
				return this._browsingDirectory;
			}
			set
			{
				this.BrowseDirectory( value );
			}
		}



		/// <summary>
		/// Shows hidden directories.
		/// </summary>
		public bool ShowHiddenDirectories
		{
			get
			{
				return this._showHiddenDirectories;
			}
			set
			{
				if ( this._showHiddenDirectories != value )
				{
					this._showHiddenDirectories = value;
					this.RebuildRootItems( );
				}
			}
		}

		/// <summary>
		/// Shows network directories.  If set to true, performance will suffer since DirectoryNavigatorItem must calculate thumbnails.
		/// </summary>
		public bool ShowNetworkDirectories
		{
			get
			{
				return this._showNetworkDirectories;
			}
			set
			{
				if ( this._showNetworkDirectories != value )
				{
					this._showNetworkDirectories = value;
					this.RebuildRootItems( );
				}
			}
		}

		/// <summary>
		/// Shows removable drives.  If set to true, performance will suffer since DirectoryNavigatorItem must calculate thumbnails.
		/// </summary>
		public bool ShowRemovableDrives
		{
			get
			{
				return this._showRemovableDrives;
			}
			set
			{
				if ( this._showRemovableDrives != value )
				{
					this._showRemovableDrives = value;
					this.RebuildRootItems( );
				}
			}
		}

		/// <summary>
		/// Shows cdrom drives.
		/// </summary>
		public bool ShowCdromDrives
		{
			get
			{
				return this._showCdromDrives;
			}
			set
			{
				if ( this._showCdromDrives != value )
				{
					this._showCdromDrives = value;
					this.RebuildRootItems( );
				}
			}
		}

		/// <summary>
		/// Gets or sets the selected item.
		/// </summary>
		public new DirectoryNavigatorItem SelectedItem
		{
			get
			{
				return base.SelectedItem as DirectoryNavigatorItem;
			}
			set
			{
				base.SelectedItem = value;
			}
		}
		#endregion

		#region Public Methods
		public void Refresh( )
		{
			this.SelectDirectory( this._selectedDirectory );
		}
	
		/// <summary>
		/// Sets the specified directory to active in the navigator.
		/// </summary>
		/// <param name="directory">Fully qualified path to render in the browser window.</param>
		public void SelectDirectory( string directory )
		{
			if ( null == directory || string.Empty == directory )
			{
				this.SelectDirectory( (DirectoryInfo) null );
				return;
			}
			this.SelectDirectory( new DirectoryInfo( directory ) );
		}

		/// <summary>
		/// Sets the specified directory to active in the navigator.
		/// </summary>
		/// <param name="di">Directory to select and browse.</param>
		public void SelectDirectory( DirectoryInfo di )
		{
			if ( null == di )
			{
				this.BrowseDirectory( (DirectoryInfo) null );
				return;
			}

			this._deferEvents = true;
			this.BrowseDirectory( di.Parent );
			foreach ( DirectoryNavigatorItem item in this.Items )
			{
				if ( null != item.DirectoryInfo && item.DirectoryInfo.Name == di.Name )
				{
					this.SelectedItem = item;
					break;
				}
			}
			this._deferEvents = false;

			if ( null != this.SelectedDirectoryChanged )
			{
				this.SelectedDirectoryChanged( this, EventArgs.Empty );
			}

			if ( null != this.BrowsingDirectoryChanged )
			{
				this.BrowsingDirectoryChanged( this, EventArgs.Empty );
			}
		}

		/// <summary>
		/// Sets the top-view of the navigator to the specified directory.
		/// </summary>
		/// <param name="directory">Directory to move the navigator to.</param>
		public void BrowseDirectory( string directory )
		{
			if ( null == directory || string.Empty == directory )
			{
				this.BrowseDirectory( (DirectoryInfo) null );
				return;
			}
			this.BrowseDirectory( new DirectoryInfo( directory ) );
		}
		#endregion

		private void BrowseRootDirectories( )
		{
			if ( null == this._rootDirectoryItems )
			{
				System.Windows.Forms.Cursor originalCursor = System.Windows.Forms.Cursor.Current;
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

				this._rootDirectoryItems = new ArrayList( );
				string[] drives = Directory.GetLogicalDrives( );
				foreach ( string drive in drives )
				{
					int driveType = GetDriveType( drive );
					if ( !this._showRemovableDrives && DRIVE_REMOVABLE == driveType )
					{
						continue;
					}
					if ( !this._showCdromDrives && DRIVE_CDROM == driveType )
					{
						continue;
					}
					if ( !this._showNetworkDirectories && ( true == PathIsSlow( drive, -1 ) || DRIVE_REMOTE == driveType ) )
					{
						continue;
					}
					DirectoryInfo di = new DirectoryInfo( drive );
					if ( false == di.Exists )
					{
						continue;
					}
					DirectoryNavigatorItem item = new DirectoryNavigatorItem( di );
					this._rootDirectoryItems.Add( item );
				}
				System.Windows.Forms.Cursor.Current = originalCursor;
			}
			this._backItem = null;
			this._selectItem = new DirectoryNavigatorItem( this._selectItemImage );
			if ( this._selectItemTextFormat != string.Empty )
			{
				this._selectItem.Text = string.Format( this._selectItemTextFormat, this._rootDirectoryName );
			}
			this.AddItem( this._selectItem );

			this.SelectedItem = this._selectItem;
			foreach ( DirectoryNavigatorItem item in this._rootDirectoryItems )
			{
				this.AddItem( item );
				item.Background = item.DefaultImage;
			}
			this._selectedDirectory = null;
			this._browsingDirectory = null;
		}

		public void BrowseDirectory( DirectoryInfo directory )
		{
			this._hasStartedBrowsing = true;
			this.Clear( );
			this._loadingDirectory = true;

			if ( null == directory )
			{
				this.BrowseRootDirectories( );
			}
			else
			{
				this._backItem = new DirectoryNavigatorItem( this._backItemImage );
				if ( this._backItemTextFormat != string.Empty )
				{
					DirectoryInfo parent = directory.Parent;
					if ( null == parent )
					{
						this._backItem.Text = string.Format( this._backItemTextFormat, this._rootDirectoryName, this._rootDirectoryName );
					}
					else
					{
						this._backItem.Text = string.Format( this._backItemTextFormat, parent.Name, parent.FullName );
					}
				}
				this.AddItem( this._backItem );

				this._selectItem = new DirectoryNavigatorItem( this._selectItemImage );
				if ( this._selectItemTextFormat != string.Empty )
				{
					this._selectItem.Text = string.Format( this._selectItemTextFormat, directory.Name );
				}
				this.AddItem( this._selectItem );

				this.SelectedItem = this._backItem;
				DirectoryInfo[] dirs;
				try
				{
					dirs = directory.GetDirectories( );
				}
				catch ( UnauthorizedAccessException )
				{
					dirs = new DirectoryInfo[0];
				}
				catch ( IOException )
				{
					dirs = new DirectoryInfo[0];
				}
				foreach ( DirectoryInfo di in dirs )
				{
					if ( !di.Exists )
					{
						continue;
					}
					if ( false == this._showHiddenDirectories && ( ( di.Attributes & FileAttributes.Hidden ) == FileAttributes.Hidden ) )
					{
						continue;
					}
					// NOTE: I don't have a way to test if a path is a network drive.
					// Therefore, passing the full path might be do a long network roundtrip.
					if ( !this._showNetworkDirectories && true == PathIsSlow( di.FullName, -1 ) )
					{
						continue;
					}
					DirectoryNavigatorItem item = new DirectoryNavigatorItem( di );
					
					this.AddItem( item );
				}
				this._selectedDirectory = directory;
				this._browsingDirectory = directory;
			}
			if ( !this._deferEvents )
			{
				if ( null != this.SelectedDirectoryChanged )
				{
					this.SelectedDirectoryChanged( this, EventArgs.Empty );
				}

				if ( null != this.BrowsingDirectoryChanged )
				{
					this.BrowsingDirectoryChanged( this, EventArgs.Empty );
				}
			}
			this._loadingDirectory = false;
		}

		#region Inherited Members
		protected override void RaiseItemActivatedEvent( int index )
		{
			DirectoryNavigatorItem item = this.SelectedItem;
			if ( null == item )
			{
				return;
			}
			if ( item == this._backItem )
			{
				SingletonSoundCache.Instance.PlaySound( DefaultSoundList.Move );
				this.SelectDirectory( this._browsingDirectory );
				return;
			}
			else if ( item == this._selectItem )
			{
				SingletonSoundCache.Instance.PlaySound( DefaultSoundList.Select );
				base.RaiseItemActivatedEvent( index );
				return;
			}
			else
			{
				this.BrowseDirectory( item.DirectoryInfo );
				SingletonSoundCache.Instance.PlaySound( DefaultSoundList.Move );
			}
		}

		protected override void RaiseSelectedIndexChangedEvent( )
		{
			if ( this._loadingDirectory )
			{
				return;
			}
			DirectoryNavigatorItem item = (DirectoryNavigatorItem) this.SelectedItem;
			if ( null == item )
			{
				base.RaiseSelectedIndexChangedEvent( );
				return;
			}
			if ( item == this._selectItem || item == this._backItem )
			{
				this._selectedDirectory = this._browsingDirectory;
			}
			else
			{
				this._selectedDirectory = item.DirectoryInfo;
			}
			if ( null != this.SelectedDirectoryChanged )
			{
				this.SelectedDirectoryChanged( this, EventArgs.Empty );
			}
			base.RaiseSelectedIndexChangedEvent( );
		}

		public override void OnKeyDown( object sender, KeyEventArgs e )
		{
			// Go up to previous directory when backspace is pressed
			// from a position other than over the "select directory" item.
			if ( Keys.Back == e.KeyData )
			{
				if ( null != this._browsingDirectory )
				{
					SingletonSoundCache.Instance.PlaySound( DefaultSoundList.Move );
					this.SelectDirectory( this._browsingDirectory );
				}
				else
				{
					SingletonSoundCache.Instance.PlaySound( DefaultSoundList.NoMove ); 
				}
				e.Handled = true;
				return;
			}
			base.OnKeyDown( sender, e );
		}
		#endregion

		private void RebuildRootItems( )
		{
			if ( null == this._rootDirectoryItems )
			{
				return;
			}
			this._rootDirectoryItems = null;
			if ( null == this._browsingDirectory )
			{
				this.Refresh( );
			}
		}

		#region Private Fields
		/// <summary>
		/// Directory selected after user has indicated the selected item is me).
		/// </summary>
		private DirectoryInfo _selectedDirectory;

		/// <summary>
		/// Directory the user is browsing.
		/// </summary>
		private DirectoryInfo _browsingDirectory;

		/// <summary>
		/// A sharable array of root directory items which can be used
		/// whenever the user is browsing the root drives.
		/// </summary>
		private ArrayList _rootDirectoryItems;

		/// <summary>
		/// Display hidden directories.
		/// </summary>
		private bool _showHiddenDirectories = false;

		/// <summary>
		/// Network directories are expensive to browse since they are slow to render
		/// and calculate size info.
		/// </summary>
		private bool _showNetworkDirectories = false;

		/// <summary>
		/// Removable directories are expensive to browse since they are slow to render
		/// and calculate size info.
		/// </summary>
		private bool _showRemovableDrives = false;

		/// <summary>
		/// Display CD-ROM drives.
		/// </summary>
		private bool _showCdromDrives = false;
		#endregion

		#region skinnable members
		/// <summary>
		/// The back directory item.
		/// </summary>
		private DirectoryNavigatorItem _backItem = null;

		/// <summary>
		/// The select directory item.
		/// </summary>
		private DirectoryNavigatorItem _selectItem = null;

		private string _backItemImage = string.Empty;

		private string _selectItemImage = string.Empty;

		private string _backItemTextFormat = string.Empty;

		private string _selectItemTextFormat = string.Empty;

		/// <summary>
		/// Text displayed for the root directory item.
		/// </summary>
		private string _rootDirectoryName = "My Computer";

		/// <summary>
		/// Image displayed for the root directory item.
		/// </summary>
		private string _rootDirectoryImage = string.Empty;
		#endregion

		/// <summary>
		/// True if the SelectedDirectoryChanged shouldn't be raised.
		/// </summary>
		private bool _deferEvents = false;

		/// <summary>
		/// True if we're loading a directory item... SelectedDirectoryChanged won't be raised.
		/// </summary>
		private bool _loadingDirectory = false;

		/// <summary>
		/// True if BrowsingDirectory has been set.
		/// </summary>
		private bool _hasStartedBrowsing = false;
		#endregion
	}
}
