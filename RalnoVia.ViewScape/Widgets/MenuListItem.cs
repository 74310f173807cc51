/*
 * Defines a text list item that describes what a menu entry does: show a named window, launch an
 * application through a Launcher, or exit the application, along with graphic, mesh and check
 * settings. Setting ShouldShowWindow, ShouldLaunchApplication or ShouldExitApplication to true
 * clears the other two flags. WindowToShow and AppLauncher turn on their own flag and clear only
 * each other's. MenuItemActivatedArgs wraps an IMenuItemInfo for event handlers.
 */
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Util;

namespace RalnoVia.ViewScape.Widgets
{
	public class MenuItemActivatedArgs
	{
		private IMenuItemInfo _menuInfo;
		public IMenuItemInfo MenuInfo
		{
			get { return _menuInfo; }
		}

		public MenuItemActivatedArgs( IMenuItemInfo menuInfo )
		{
			_menuInfo = menuInfo;
		}
	}

	public class MenuListItem : TextListItem, IMenuItemInfo
	{
		private string _displayGraphic;
		private string _displayMesh;
		private string _windowToShow;
		private Launcher _appLauncher;
		private bool _shouldShowWindow;
		private bool _shouldLaunchApp;
		private bool _shouldExitApp;
		private CheckType _checkParameter;

		public string DisplayText
		{
			get { return base.Text; }
			set { base.Text = value; }
		}

		public string DisplayGraphic
		{
			get { return _displayGraphic; }
			set { _displayGraphic = value; }
		}

		public string DisplayMesh
		{
			get { return _displayMesh; }
			set { _displayMesh = value; }
		}

		public string WindowToShow
		{
			get { return _windowToShow; }
			set
			{
				_windowToShow = value;
				// Any assignment clears the flag first; only a non-empty name turns it back on and
				// turns launching off, and _shouldExitApp is left as it was.
				_shouldShowWindow = false;

				if( _windowToShow != null && _windowToShow != string.Empty )
				{
					_shouldShowWindow = true;
					_shouldLaunchApp = false;
				}
			}
		}

		public Launcher AppLauncher
		{
			get { return _appLauncher; }
			set
			{
				_appLauncher = value;
				// A null launcher turns launching off; a non-null one turns it on and turns window
				// showing off, again leaving _shouldExitApp unchanged.
				_shouldLaunchApp = false;

				if( _appLauncher != null )
				{
					_shouldLaunchApp = true;
					_shouldShowWindow = false;
				}
			}
		}

		public bool ShouldShowWindow
		{
			get { return _shouldShowWindow; }
			set
			{
				_shouldShowWindow = value;

				if( _shouldShowWindow )
				{
					_shouldLaunchApp = false;
					_shouldExitApp = false;
				}
			}
		}

		public bool ShouldLaunchApplication
		{
			get { return _shouldLaunchApp; }
			set
			{
				_shouldLaunchApp = value;

				if( _shouldLaunchApp )
				{
					_shouldShowWindow = false;
					_shouldExitApp = false;
				}
			}
		}

		public bool ShouldExitApplication
		{
			get { return _shouldExitApp; }
			set
			{
				_shouldExitApp = value;

				if( _shouldExitApp )
				{
					_shouldLaunchApp = false;
					_shouldShowWindow = false;
				}
			}
		}

		public CheckType CheckParameter
		{
			get { return _checkParameter; }
			set { _checkParameter = value; }
		}

		public MenuListItem()
		{
			InitPrivateMembers();
		}

		public MenuListItem( string displayText, string displayGraphic, string windowToShow ) : base( displayText )
		{
			InitPrivateMembers();

			_displayGraphic = displayGraphic;
			// The value goes through the property so the action flags follow it; null or "" leaves
			// no action set.
			WindowToShow = windowToShow;
		}

		public MenuListItem( string displayText, string displayGraphic, Launcher appLauncher ) : base( displayText )
		{
			InitPrivateMembers();

			_displayGraphic = displayGraphic;
			AppLauncher = appLauncher;
		}

		public MenuListItem( string displayText, string displayGraphic, bool shouldExitApplication ) : base ( displayText )
		{
			InitPrivateMembers();

			_displayGraphic = displayGraphic;
			ShouldExitApplication = shouldExitApplication;
		}

		private void InitPrivateMembers()
		{
			_checkParameter = CheckType.None;

			// Defaults are applied only for an exact MenuListItem, so a subclass's fields are not
			// touched before its own constructor runs.
			if( typeof( MenuListItem ) == GetType() )
			{
				ApplyDefaults();
			}
		}

		/// <summary>
		/// value must be non-null: its Label, Image and Mesh are copied into the display properties
		/// right after the base setter stores it.
		/// </summary>
		public override RalnoVia.Menus.MenuItem MenuItem
		{
			set
			{
				base.MenuItem = value;
				DisplayText = value.Label;
				DisplayGraphic = value.Image;
				DisplayMesh = value.Mesh;
			}
		}
	}
}
