using System;
using System.Collections;
using System.Windows.Forms;

using RalnoVia.Util;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// An animation container for browsers that can be navigated
	/// </summary>
	public class StartMenuBrowser : AnimationWindow, IStringList
	{
		/// <summary>
		/// Base of the range of interest for the tree structure.  The top-most parent of the directory info
		/// tree will be something that modifies either directly or indirectly this directory
		/// </summary>
		private string _baseName;

		/// <summary>
		/// Base name of the browser portion--used as its window name
		/// </summary>
		public string BaseName { get { return _baseName; } set { _baseName = value; } }

		/// <summary>
		/// The current directory contained in the tree, as reflected by the browser view contained herein
		/// </summary>
		private MultipleDirectoryInfo _multiDirectory;

		/// <summary>
		/// A collection of file extensions whose extension is hidden in the displayed names
		/// </summary>
		private ArrayList _hiddenExtensions;

		/// <summary>
		/// The browser view currently displayed, a window
		/// </summary>
		private IBrowseView _browser = null;


		/// <summary>
		/// Skinnable window for showing a the current directory associated with the browse
		/// </summary>
		/// <returns>The Window containing the directory name associated with this browser</returns>
		[ DefaultSkinnable() ]
		public TextWindow DirText { get { return _dirText; } }

		/// <summary>
		/// Skinnable window for showing the current item's name in the browse structure
		/// </summary>
		/// <returns>A Window that contains the name of the current item</returns>
		[ DefaultSkinnable() ]
		public TextWindow ItemText { get { return _itemText; } }

		/// <summary>
		/// Skinnable window for showing the item number in the current item set as text
		/// </summary>
		/// <returns>Window that displays the current item number:  Item 5 of 8</returns>
		[ DefaultSkinnable() ]
		public TextWindow ItemNumText { get { return _itemNumText; } }


		/// <summary>
		/// Window containing the current directory information
		/// </summary>
		private TextWindow _dirText = null;

		/// <summary>
		/// Window containing the current item information
		/// </summary>
		private TextWindow _itemText = null;
			
		/// <summary>
		/// Window containing the the item number information
		/// </summary>
		private TextWindow _itemNumText = null;

		/// <summary>
		/// The selected index from Browser.  
		/// </summary>
		public int SelectedIndex 
		{
			get 
			{
				if( _browser == null )
				{
					// This returns -1 when no view is shown. Setting the value has no effect until
					// a view exists.
					return -1;
				}

				return _browser.CurrentIndex;
			} 
			set 
			{
				if( _browser == null )
				{
					return;
				}

				_browser.CurrentIndex = value;
			}
		}

		/// <summary>
		/// The list of views available to this browser widget
		/// </summary>
		private ArrayList _views = null;

		/// <summary>
		/// A list of {@see System.Windows.Forms.Keys} that can be used to navigate backwards in the browser tree
		/// </summary>
		private ArrayList _backKeys = null;

		/// <summary>
		/// A list of {@see System.Windows.Forms.Keys} that can be used to navigate the list of views
		/// </summary>
		private ArrayList _viewKeys = null;
		
		/// <summary>
		/// Keys map to navigate backwards in the tree
		/// </summary>
		public string BackKeys { set { _backKeys = InputHelpers.ParseKeys(_backKeys, value); } }

		/// <summary>
		/// Keys to use navigate views
		/// </summary>
		public string ViewKeys { set { _viewKeys = InputHelpers.ParseKeys(_viewKeys, value); } }

		/// <summary>
		/// Default constructor.  Creates a blank window that contains no
		/// views.  Clients will need to specify Add and specify which classes
		/// to use as available views
		/// </summary>
		public StartMenuBrowser()
		{
			// Each text window is created and added in the constructor, so DirText, ItemText and
			// ItemNumText are never null and SyncText can write to them directly.
			_dirText = new TextWindow();
			Add( _dirText );

			_itemText = new TextWindow();
			Add( _itemText );

			_itemNumText = new TextWindow();
			Add( _itemNumText );

			_multiDirectory = new MultipleDirectoryInfo();

			_views = new ArrayList();
			_hiddenExtensions = new ArrayList();
			_backKeys = new ArrayList();
			_backKeys.AddRange(GlobalKeys.Exit);

			_viewKeys = new ArrayList();
			_viewKeys.Add( Keys.V);

			// Just initialize defaults now
			if( typeof(StartMenuBrowser) == this.GetType() )
			{
				ApplyDefaults();
			}
		}
        
		/// <summary>
		/// When a key is down, try to handle it.  If it was this key they specify to go back up, try to do that and
		/// indicate it's been handled.  Or check to see if they want to switch the viewer type and handle it if so.
		/// </summary>
		/// <param name="sender">The sender of the key down event</param>
		/// <param name="e">A {@see System.Window.Forms.KeyEventArgs} instance that has details about the key just pressed</param>
		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			base.OnKeyDown(sender, e);
			
			if( e.Handled ) return;
		
			// A back key is marked handled only when navigation actually moved up. At the top
			// level the key stays unhandled, and it can still fall through to the view-key check.
			if( _backKeys.Contains(e.KeyData) && TryToGoBack() )
			{
				e.Handled = true;
				return;
			}

			if( _viewKeys.Contains(e.KeyData) )
			{
				SwitchView();
				e.Handled = true;
				return;
			}

		}


		/// <summary>
		/// Add views dynamically (and filtering for a certain class if type is specified)
		/// </summary>
		/// <param name="child">The instance contained in skins as child container</param>
		protected override void AddChildCore(object child)
		{
			// Plain string children from a skin are taken as extensions to hide, not as windows.
			string extensionToHide = child as string;
			if( extensionToHide != null )
			{
				AddHiddenExtension( extensionToHide );
				return;
			}

			IBrowseView browseView = child as IBrowseView;

			if( browseView == null )	// If it's not a browse view, just return
			{
				base.AddChildCore (child);
				return;
			}

			Window window = child as Window;

			if( window == null )
			{
				Logging.WriteLog( "StartMenuBrowser: Unable to add a browsable viewer that isn't a window" );
				return;
			}

			this.Add( window );

			window.Visible = false;

			// The handlers are attached while the view is still hidden, so the view already
			// reports events by the time ShowView builds it.
			browseView.DirectoryNavigated += new BrowseEventHandler( this.OnDirectoryNavigated);
			browseView.FileExecuted += new BrowseEventHandler( this.OnFileExecuted );
			browseView.BrowseItemChanged += new BrowseEventHandler( this.OnBrowseItemChanged );

			// Only the first browse view added is shown. Later ones stay hidden until SwitchView
			// cycles to them.
			_views.Add( child );

			if( _browser != null )
			{
				return;
			}

			ShowView( browseView );
		}


		/// <summary>
		/// Other way to add extensions to hide
		/// </summary>
		/// <param name="text">An extension</param>
		protected override void AddTextCore(string text)
		{
			AddHiddenExtension( text );
		}
		
		/// <summary>
		/// Regenerate all views to reflect new _currentDirectory
		/// </summary>
		protected void BuildView()
		{
			ShowCurrentDirectory();
			// CurrentIndex is zero-based and the display is one-based, so index 4 of 8 items shows
			// "Item 5 of 8". This needs _browser to be non-null.
			SyncText( _browser.CurrentItem, _browser.CurrentIndex + 1,_browser.Count);

		}

		/// <summary>
		/// Show the current directory
		/// </summary>
		protected void ShowCurrentDirectory()
		{
			// The browser is cleared first, so the parent entry, then the directories, then the
			// files are added in that order.
			_browser.Clear();

			// Failures while adding the parent entry are swallowed, so the rest of the listing is
			// still built.
			try
			{
				System.IO.DirectoryInfo parentDirectory = _multiDirectory.Parent;

				int parentIndex = -1;
				if( parentDirectory != null )
					parentIndex = _browser.AddItem( parentDirectory, true );

				if( _multiDirectory.IsBaseDirectory(parentDirectory) )
				{
					FileItem parentItem = _browser.GetFileItem( parentIndex );
					if( parentItem != null )
					{
						parentItem.DisplayName = _baseName;
					}
				}
			}
			catch( Exception )
			{
			}

			bool showHiddenFiles = false;
			SingletonConfig.Instance.GetPropertyAsBool( "ShowHiddenFiles", out showHiddenFiles );

			// Each entry has its own try block, so one unreadable entry is skipped without
			// stopping the listing.
			foreach( System.IO.DirectoryInfo d in _multiDirectory.GetDirectories() )
			{
				try
				{
					// Check to see if this is a hidden directory and skip it if we're supposed to
					if( !showHiddenFiles && (d.Attributes & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden) continue;

					_browser.AddItem( d, false );
				} 
				catch( Exception )
				{
				}
			}
			
			foreach( System.IO.FileInfo f in _multiDirectory.GetFiles() )
			{
				try
				{
					// Check to see if this is a hidden file and skip it if we're supposed to
					if( !showHiddenFiles && (f.Attributes & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden) continue;

					int index = _browser.AddItem( f );

					// GetExtension keeps the leading dot, and both sides are lower-cased.
					// "Notes.TXT" matches a stored ".txt" but not "txt".
					string ext = System.IO.Path.GetExtension(f.Name).ToLower();

					if( _hiddenExtensions.Contains(ext) )
					{
						FileItem item = _browser.GetFileItem( index );
						item.DisplayName = System.IO.Path.GetFileNameWithoutExtension(f.Name);
					}
				} 
				catch( Exception )
				{
				}
			}
		}

		/// <summary>
		/// Given an item--a directory to navigate to--
		/// navigate down one level
		/// </summary>
		/// <param name="item">A FileItem that references a directory</param>
		protected void NavigateItem( FileItem item )
		{
			if( item == null ) return;
			
			// The view is rebuilt only after Navigate has changed the current directory.
			_multiDirectory.Navigate( new System.IO.DirectoryInfo(item.FullPath) );
			BuildView();
		}

		/// <summary>
		/// Execute a FileItem by firing it off to the user
		/// defined executable
		/// </summary>
		/// <param name="item">A FileItem that references a directory</param>
		protected void ExecuteItem( FileItem item ) 
		{
			if( item == null ) return;
			// Directory items are ignored here. Launch failures are logged and not rethrown.
			if( !item.IsFile ) return;
			
			try
			{
				System.Diagnostics.Process.Start( item.FullPath );
			}
			catch( System.Exception e )
			{
				Logging.WriteLog( "An exception occurred when trying to execute " +
					item.FullPath + ":\n" + e.Message );
			}
		}
		
		/// <summary>
		/// Navigate up a level
		/// </summary>
		/// <returns>Returns true if the current directory has a parent, and false otherwise</returns>
		protected bool TryToGoBack()
		{
			// When already at the top, nothing is rebuilt and false lets OnKeyDown leave the key
			// unhandled.
			bool result = _multiDirectory.NavigateUpOneLevel();
			if( result == true )
			{
				BuildView();
			}
			
			return result;
		}

		/// <summary>
		/// Show a different view from the collection in this widget
		/// </summary>
		protected void SwitchView()
		{
			
			if(  _views.Count <= 1 )
			{
				Logging.WriteLog( "Warning: Unable to switch file browser views without 2 or more different views defined." );
				return;
			}

			if( _browser == null )
			{
				Logging.WriteLog( "Warning: No browser view is set to switch from." );
				return;
			}

			// If the current view is not found in the list, this stays 0 and the next view shown
			// is index 1.
			int viewIndex = 0;

			if( _browser != null )
			{
				for( int i=0; i< _views.Count; ++i)
				{
					IBrowseView view = (IBrowseView)_views[i];
					if( view == null )
						continue;
				
					if( view == _browser )
					{
						viewIndex = i;
						break;
					}
				}
			}

			// This wraps around the list. With 3 views and the current one at index 2, (2 + 1) % 3
			// gives 0.
			++viewIndex;
			viewIndex %= _views.Count;
			
			this.ShowView( _views[viewIndex] as IBrowseView );


		}


		/// <summary>
		/// Show a different view for the current directory on the page
		/// </summary>
		/// <param name="view">The viewer to use.  It must be a Window</param>
		protected void ShowView( IBrowseView view )
		{
			if( view == null )
			{
				Logging.WriteLog( "StartMenuBrowser: Unable to connect to a null viewer" );
				return;
			}

			if( !(view is Window))
			{
				Logging.WriteLog( "StartMenuBrowser: Unable to connect to a non-window viewer" );
				return;
			}

			Window window;

			// Hide the current browser
			if(_browser != null)
			{
				// The old view is hidden before the new one is shown, so at most one view is
				// visible.
				window = _browser as Window;
				if(window != null) window.Visible = false;
			}

			Window newWindow = view as Window;

			if(newWindow == null)
			{
				Logging.WriteLog("Error: Cannot show a browser view that isn't a window.");
				return;
			}

			// Show the new browser and focus on it
			newWindow.Visible = true;
			newWindow.Focus();

			
			// _browser must be assigned before BuildView, because BuildView reads it.
			_browser = view;
			
			BuildView();
		}

		/// <summary>
		/// Synchronize the item text
		/// </summary>
		/// <param name="item">The File or Directory to write</param>
		/// <param name="itemNum">The item number</param>
		/// <param name="itemCount">The number of items currently displayed</param>
		protected void SyncText( FileItem item, int itemNum, int itemCount )
		{
			_itemText.Text = item.DisplayName;

			_itemNumText.Text = "Item " + itemNum + " of " + itemCount;

			string directory = _multiDirectory.NavigatedPath;

			// With base name "Menu" and navigated path "A\B", this shows "Menu\A\B". A null path
			// means the top level, where only the base name is shown.
			_dirText.Text = _baseName + "\\" + _multiDirectory.NavigatedPath;

			// Slightly more elegant formatting when at the top level
			if( directory == null )
			{
				_dirText.Text = _baseName;
				return;
			}
			
		}
				
		/// <summary>
		/// Add an extension to hide to the list already there
		/// </summary>
		/// <param name="extensionToHide">Some text that describes what file types to hide</param>
		private void AddHiddenExtension( string extensionToHide )
		{
			// Null and empty extensions are ignored. Entries are stored lower-case to match the
			// lower-cased lookup.
			if( extensionToHide == null || extensionToHide == String.Empty )
				return;

			_hiddenExtensions.Add( extensionToHide.ToLower() );
		}


		/// <summary>
		/// When a directory is navigated to, allow it 
		/// </summary>
		/// <param name="sender">The attaching service</param>
		/// <param name="bea">The args associated with this call</param>
		public void OnDirectoryNavigated(object sender, BrowseEventArgs bea)
		{
			NavigateItem( bea.Item );
		}

		/// <summary>
		/// When a file is executed, run that file
		/// </summary>
		/// <param name="sender">The attaching service</param>
		/// <param name="bea">The args associated with this call</param>
		public void OnFileExecuted(object sender, BrowseEventArgs bea)
		{
			// The text is synced before the launch, so it shows the executed item even if the
			// launch fails.
			SyncText( bea.Item, _browser.CurrentIndex + 1, _browser.Count );
			ExecuteItem( bea.Item );
		}

		/// <summary>
		/// When an item is selected, sync all the texts to reflect the current item
		/// </summary>
		/// <param name="sender">The attaching service</param>
		/// <param name="bea">The args associated with this call</param>
		public void OnBrowseItemChanged(object sender, BrowseEventArgs bea)
		{
			SyncText( bea.Item, _browser.CurrentIndex + 1, _browser.Count);
		}

		#region IStringList Implementation

		string[] IStringList.Strings
		{
			get
			{
				if (_browser is IStringList)
					return ((IStringList) _browser).Strings;
				else
					return new string[0];
			}
		}

		#endregion
	}
}
