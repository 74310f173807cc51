/*
 * Lists the top-level windows of running applications and brings the chosen one to the front.
 * UpdateMenu reconciles the menu with a fresh snapshot from TopLevelRunningApps: it keeps entries
 * whose window handle is still present, drops the rest and appends new windows. It runs on
 * Activate, and from FrameMove while the screen is visible once more than SecondsTillRefresh
 * seconds have passed since _lastUpdated. SyncText copies the selected entry's text and position
 * into two text windows whenever the selection changes or the menu is rebuilt. When there are no
 * windows, the menu is hidden and an empty-message text shows instead.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using RalnoVia.Util;
using RalnoVia.Util.Helpers;
using Microsoft.DirectX.Direct3D;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.ViewScape.Services;
using RalnoVia.Apps;

namespace RalnoVia.BeyondMedia
{
	public class RunningApplicationsScreen : ScreenBase
	{
		/// <summary>
		/// SecondsTillRefresh enforces this lower bound, so smaller values, including zero or
		/// negatives, are raised to 5.
		/// </summary>
		private const int _MINIMUM_REFRESH_SECONDS = 5;
		private int _secondsTillRefresh;
		/// <summary>
		/// This starts at DateTime.MinValue so that the first visible FrameMove finds the interval
		/// long past and refreshes.
		/// </summary>
		private DateTime _lastUpdated;

		private GenericList _menu;
		private TextWindow _itemText = null;
		private TextWindow _itemNumText = null;
		private TextWindow _emptyText = null;
		private TopLevelRunningApps _runningApps;

		private ArrayList _exitKeys = new ArrayList();

		public int SecondsTillRefresh
		{
			get { return _secondsTillRefresh; }
			set 
			{
				if ( value < _MINIMUM_REFRESH_SECONDS )
					_secondsTillRefresh = _MINIMUM_REFRESH_SECONDS;
				else
					_secondsTillRefresh = value;
			}
		}
		public GenericList Menu
		{
			get { return _menu; }
		}
		public TextWindow ItemText
		{
			get { return _itemText; }
		}
		public TextWindow ItemNumText
		{
			get { return _itemNumText; }
		}
		public TextWindow EmptyText
		{
			get { return _emptyText; }
		}
		public string ExitKeys
		{
			set { _exitKeys = InputHelpers.ParseKeys( _exitKeys, value ); }
		}

		public RunningApplicationsScreen()
		{
			_itemText = new TextWindow();
			Add(_itemText);
			_itemNumText = new TextWindow();
			Add(_itemNumText);

			_emptyText = new TextWindow();
			_emptyText.Text = "No other running applications are present.";
			_emptyText.Visible = false;
			Add(_emptyText);

			_menu = new GenericList();
			_menu.ItemActivated += new ItemActivatedEventHandler( Menu_ItemActivated );
			_menu.SelectedIndexChanged += new EventHandler( Menu_SelectedIndexChanged );
			Add(_menu);
			_menu.Focus();

			_runningApps = new TopLevelRunningApps();
			_secondsTillRefresh = _MINIMUM_REFRESH_SECONDS;
			_lastUpdated = DateTime.MinValue;

			_exitKeys.AddRange( GlobalKeys.Exit );
		}

		#region Overridables

		public override void Activate()
		{
			base.Activate();
			UpdateMenu();
		}

		public override void FrameMove( DateTime currentTime )
		{
			if ( !Visible )
			{
				base.FrameMove( currentTime );
				return;
			}

			// The comparison is strictly greater-than, so with the default of 5 a refresh happens
			// on the first frame more than 5 seconds after the last one.
			if ( (currentTime-_lastUpdated).TotalSeconds > _secondsTillRefresh )
			{
				UpdateMenu();
			}
			
			base.FrameMove(currentTime);
		}

		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			base.OnKeyDown(sender, e);

			if( e.Handled == true )
			{
				return;
			}

			if( _exitKeys.Contains( e.KeyData ) )
			{
				SingletonSoundCache.Instance.PlaySound( DefaultSoundList.Cancel );
				RaiseExitEvent();
				e.Handled = true;
				return;
			}
		}
		#endregion

		private void UpdateMenu()
		{
			this._runningApps.RefreshList();

			TopLevelWindowInfo[] rootWindows = this._runningApps.GetRunningApplications();
			// This copy of the snapshot loses each window as it is matched, so whatever remains
			// after the removal pass is new and gets appended.
			ArrayList unassignedWindows = new ArrayList( rootWindows );
			bool empty = rootWindows.Length == 0;

			// remove closed items
			for ( int i = _menu.Items.Count-1; i >= 0; i-- )
			{
				TextIconListItem menuItem = _menu.Items[i] as TextIconListItem;
				if ( menuItem == null )
				{
					_menu.Items.RemoveAt(i);
					continue;
				}
				TopLevelWindowInfo dataItem = menuItem.Value as TopLevelWindowInfo;
				if ( dataItem == null )
				{
					_menu.Items.RemoveAt(i);
					continue;
				}
				bool stillActive = false;

				for ( int j = unassignedWindows.Count-1; j >= 0; j-- )
				{
					TopLevelWindowInfo window = unassignedWindows[j] as TopLevelWindowInfo;
					if ( window == null )
					{
						unassignedWindows.RemoveAt(j);
						continue;
					}
					// Matching is by window handle only, so a window whose title changed keeps its
					// old entry text.
					if ( window.Handle == dataItem.Handle )
					{
						unassignedWindows.Remove(window);
						stillActive = true;
						break;
					}
				}
				if ( !stillActive )
					_menu.RemoveItem(menuItem);
			}
			
			// no applications
			if ( empty )
			{
				_menu.Visible = false;
				_emptyText.Visible = true;
				this.SyncText();
				_lastUpdated = DateTime.Now;
				return;
			}

			// add new items
			_menu.Visible = true;
			_emptyText.Visible = false;
			foreach ( TopLevelWindowInfo window in unassignedWindows )
			{
				TextIconListItem item = new TextIconListItem( window.WindowText, window.GetIcon(), window );
				this._menu.AddItem( item );
			}

			this.SyncText();
			_lastUpdated = DateTime.Now;
		}

		#region Event Handling
		private void SyncText()
		{
			TextIconListItem item = _menu.SelectedItem as TextIconListItem;
			if ( item == null )
				return;

			_itemText.Text = item.Text;
			// The position shown is one-based, so SelectedIndex 0 of 3 items shows "Item 1 of 3".
			_itemNumText.Text = "Item "+(_menu.SelectedIndex+1)+" of "+_menu.Items.Count;
		}

		private void Menu_SelectedIndexChanged( Object o, EventArgs e )
		{
			SyncText();
		}

		private void Menu_ItemActivated(Object o, ItemActivatedArgs args)
		{
			if ( args == null )
				return;
			TextIconListItem item = _menu.Items[args.ActivatedIndex] as TextIconListItem;
			if ( item == null )
				return;
			TopLevelWindowInfo window = item.Value as TopLevelWindowInfo;
			if ( window == null )
				return;

			// The handle may have closed since the last refresh. In that case only the snapshot is
			// refreshed and a sound plays, and the entry stays on the menu until UpdateMenu runs.
			IntPtr hwnd = window.Handle;
			// check to see if the handle still exists
			if( Win32.IsWindow(hwnd) == false )
			{
				// refresh the list
				_runningApps.RefreshList();
				SingletonSoundCache.Instance.PlaySound( DefaultSoundList.NoMove );
				return;
			}
			
			// Try and grab focus in a very forceful way
			Win32.GrabFocus(hwnd);
			
			// get the window state
			WINDOWPLACEMENT wndPl = new WINDOWPLACEMENT();
			Win32.GetWindowPlacement(hwnd,ref wndPl);
			// check to see if this window has been minimized or has to be shown 
			if (	wndPl.showCmd == (uint)ShowWindowCommands.ForceMinimize || 
				wndPl.showCmd == (uint)ShowWindowCommands.Hide || 
				wndPl.showCmd == (uint)ShowWindowCommands.Minimize ||
				wndPl.showCmd == (uint)ShowWindowCommands.ShowMinimized ||
				wndPl.showCmd == (uint)ShowWindowCommands.ShowMinNoActive )
			{
				// Un minimize the window
				Win32.ShowWindow(hwnd,(int)ShowWindowCommands.Restore);
			}

			SingletonSoundCache.Instance.PlaySound( DefaultSoundList.Select );
			SyncText();
		}
		#endregion // Event Handling
	}
}
