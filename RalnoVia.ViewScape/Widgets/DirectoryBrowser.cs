namespace RalnoVia.ViewScape.Widgets
{
	using System;
	using System.Windows.Forms;
	using System.IO;
	using RalnoVia.ViewScape.Input;

	/// <summary>
	/// Summary description for DirectoryBrowser.
	/// </summary>
	public class DirectoryBrowser : AnimationWindow
	{
		public DirectoryBrowser( )
		{
			this._heading = new TextWindow( );
			this.Add( this._heading );

			this._selectedDirectoryInfo = new TextWindow( );
			this.Add( this._selectedDirectoryInfo );

			this._navigator = new DirectoryNavigator( );
			this._navigator.X = 30;
			this._navigator.Y = 110;
			this._navigator.Width = 290;
			this._navigator.Height = 300;
			this._navigator.ItemActivated += new ItemActivatedEventHandler( this.OnItemActivated );
			this._navigator.SelectedDirectoryChanged += new EventHandler( this.OnSelectedDirectoryChanged );
			this.Add( this._navigator );
			this._navigator.Focus( );
		}
			
		/// <summary>
		/// The directory selected after the user has chosen via the OK button to select a directory.
		/// </summary>
		public string SelectedDirectory
		{
			get
			{
				return this._navigator.SelectedDirectory;
			}
			set
			{
				this._navigator.SelectDirectory( value );
				this.UpdateSelectedDirectoryText( );
			}
		}

		/// <summary>
		/// The directory selected after the user has chosen via the OK button to select a directory.
		/// </summary>
		public DirectoryInfo SelectedDirectoryInfo
		{
			get
			{
				return this._navigator.SelectedDirectoryInfo;
			}
			set
			{
				this._navigator.SelectedDirectoryInfo = value;
				this.UpdateSelectedDirectoryText( );
			}
		}

		/// <summary>
		/// Returns the inner navigator window.
		/// </summary>
		public DirectoryNavigator Navigator
		{
			get
			{
				return this._navigator;
			}
		}

		public TextWindow Heading
		{
			get
			{
				return this._heading;
			}
		}

		public TextWindow SelectedDirectoryText
		{
			get
			{
				return this._selectedDirectoryInfo;
			}
		}

		/// <summary>
		/// Gets/sets the string that's used as a format for the selected directory text.
		/// </summary>
		public string SelectedDirectoryFormat
		{
			set
			{
				// Null is stored as empty. An empty format makes UpdateSelectedDirectoryText skip,
				// so the last shown text stays as it is.
				this._selectedDirectoryInfoFormat = ( null != value ) ? value : string.Empty;
			}
			get
			{
				return this._selectedDirectoryInfoFormat;
			}
		}

		/// <summary>
		/// Gets/sets the heading text.
		/// </summary>
		public string HeadingText
		{
			set
			{
				this._heading.Text = value;
			}
			get
			{
				return this._heading.Text;
			}
		}

		/// <summary>
		/// This has the EventHandler signature, so it can be attached directly to another widget's
		/// event. Sender and e are ignored.
		/// </summary>
		public void Cancel( object sender, EventArgs e )
		{
			if ( null != this.Canceled )
			{
				this.Canceled( this, EventArgs.Empty );
			}
		}

		public override void OnKeyDown( object sender, KeyEventArgs e )
		{
			// Handle keys defined as global cancel keys.
			if ( GlobalKeys.Cancel.Contains( e.KeyData ) && null != this.Canceled )
			{
				this.Canceled( this, EventArgs.Empty );
				return;
			}
			base.OnKeyDown( sender, e );
		}

		private void UpdateSelectedDirectoryText( )
		{
			if ( this._selectedDirectoryInfoFormat != string.Empty )
			{
				string directory = this._navigator.SelectedDirectory;
				// An empty selection shows the navigator's root name instead of a blank path.
				if ( string.Empty == directory )
				{
					directory = this._navigator.RootDirectoryName;
				}
				// For example, format "Folder: {0}" with directory "C:\Music" gives "Folder:
				// C:\Music". A format that refers to an index above {0} makes string.Format throw
				// FormatException.
				this._selectedDirectoryInfo.Text = string.Format( this._selectedDirectoryInfoFormat, directory );
			}
		}
		/// <summary>
		/// The default "{0}" shows the bare directory string.
		/// </summary>
		private string _selectedDirectoryInfoFormat = "{0}";

		public event EventHandler Canceled;

		public event EventHandler DirectorySelected;

		private void OnItemActivated( object sender, ItemActivatedArgs e )
		{
			// Any activation raises DirectorySelected with empty args. Listeners read
			// SelectedDirectory to get the result.
			if ( null != this.DirectorySelected )
			{
				this.DirectorySelected( this, EventArgs.Empty );
			}
		}

		private void OnSelectedDirectoryChanged( object sender, EventArgs e )
		{
			this.UpdateSelectedDirectoryText( );
		}

		private DirectoryNavigator _navigator;

		private TextWindow _heading;

		private TextWindow _selectedDirectoryInfo;
	}
}
