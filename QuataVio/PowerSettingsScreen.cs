/*
 * Presents a list of power actions, asks for confirmation in a Yes/No box, and then carries out
 * the chosen action through Win32 calls. Activating a list item stores it in _selectedItem and
 * shows the box with No preselected. Only Yes runs ExecuteShutdownOption, which reads that stored
 * item to pick the call. The menu is filled once at construction, so it offers only the options
 * the system allowed then.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using RalnoVia.Util;
using RalnoVia.Util.Helpers;
using Microsoft.DirectX.Direct3D;

using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Input;

namespace RalnoVia.BeyondMedia
{
	public class PowerSettingsScreen : ScreenBase
	{
		/// <summary>
		/// These are the values stored on the menu entries, and ExecuteShutdownOption compares the
		/// selected item's value against them to choose the action.
		/// </summary>
		private const string _LOG_OFF = "LogOff";
		private const string _SHUTDOWN = "ShutDown";
		private const string _RESTART = "Restart";
		private const string _SUSPEND = "Suspend";
		private const string _HIBERNATE = "Hibernate";

		// planned shutdown, application reason
		private const uint _SHUTDOWN_REASON = 0x80040000;

		private TextList _menu;
		private MenuBox _confirmDialog;
		/// <summary>
		/// This is set when a menu item is activated and read later when Yes is chosen.
		/// </summary>
		private TextListItem _selectedItem = null;
		/// <summary>
		/// These ids come back from AddMenuItem and are matched against the executed item's ID to
		/// tell Yes from No.
		/// </summary>
		private int _yesID;
		private int _noID;
		private ArrayList _exitKeys = new ArrayList();
		
		public TextList Menu
		{
			get { return _menu; }
		}
		public MenuBox ConfirmDialog
		{
			get { return _confirmDialog; }
		}
		public string ExitKeys
		{
			set { _exitKeys = InputHelpers.ParseKeys( _exitKeys, value ); }
		}
		
		public PowerSettingsScreen()
		{
			_menu = new TextList();
			Add(_menu);
			_menu.Focus();
			_menu.ItemActivated += new ItemActivatedEventHandler(Menu_ItemActivated);

			_confirmDialog = new MenuBox();
			Add(_confirmDialog);
			_confirmDialog.Message = "";
			_confirmDialog.AddMenuItem("Yes",out _yesID);
			_confirmDialog.AddMenuItem("No",out _noID);
			_confirmDialog.Canceled += new MenuBoxEventHandler(ConfirmDialog_Canceled);
			_confirmDialog.Executed += new MenuBoxEventHandler(ConfirmDialog_Executed);
			_confirmDialog.Visible = false;

			this.BuildPowerSettings();

			_exitKeys.AddRange( GlobalKeys.Exit );
		}

		#region Overridables

		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			base.OnKeyDown(sender, e);

			// Only keys that the base screen left unhandled are checked against the exit keys.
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

		#region Private Methods
		private void BuildPowerSettings()
		{
			this._menu.AddTextItem("Log Off Your Computer",_LOG_OFF);
			// Shut down and restart share one check, while log off is listed with no check at all.
			if ( Win32.IsPwrShutdownAllowed() ) 
			{
				this._menu.AddTextItem("Shut Down Your Computer",_SHUTDOWN);
				this._menu.AddTextItem("Restart Your Computer",_RESTART);
			}
			if ( Win32.IsPwrSuspendAllowed() )
			{
				this._menu.AddTextItem("Suspend Your Computer",_SUSPEND);
			}
			if ( Win32.IsPwrHibernateAllowed() )
			{
				this._menu.AddTextItem("Hibernate Your Computer",_HIBERNATE);
			}
		}

		private void ExecuteShutdownOption()
		{
			if ( _selectedItem == null )
				return;

			// Log off is the default, so a value that matches none of the names and is neither
			// suspend nor hibernate ends in log off.
			EWX uFlags = EWX.EWX_LOGOFF;
			if ( (string)_selectedItem.Value == _LOG_OFF )
				uFlags = EWX.EWX_LOGOFF;
			if ( (string)_selectedItem.Value == _SHUTDOWN )
				uFlags = EWX.EWX_SHUTDOWN;
			if ( (string)_selectedItem.Value == _RESTART )
				uFlags = EWX.EWX_REBOOT;
			bool isSuspend = (string)_selectedItem.Value == _SUSPEND;
			bool isHibernate = (string)_selectedItem.Value == _HIBERNATE;

			// The privilege is requested before either branch. Suspend and hibernate go through
			// SetSystemPowerState with a flag telling which one, and everything else goes through
			// ExitWindowsEx.
			Win32.SetShutdownPrivilege();
			if ( isHibernate || isSuspend )
				Win32.SetSystemPowerState(isSuspend,true);
			else
				Win32.ExitWindowsEx((uint)uFlags,_SHUTDOWN_REASON);
		}
		#endregion // Private Methods

		#region Event Handling
		private void Menu_ItemActivated(Object o, ItemActivatedArgs args)
		{
			_selectedItem = _menu.Items[args.ActivatedIndex] as TextListItem;

			if ( _selectedItem == null )
				return;

			this._confirmDialog.Message = "Are you sure you want to "+_selectedItem.Text.ToLower()+"?";
			// No is preselected, so confirming without moving the selection cancels.
			this._confirmDialog.SetSelectedItem(this._noID);
			this._confirmDialog.FadeIn(5000000);
		}

		private void ConfirmDialog_Canceled(Object o, MenuBoxEventArgs args)
		{
			this._confirmDialog.FadeOut(2500000);
		}

		private void ConfirmDialog_Executed(Object o, MenuBoxEventArgs args)
		{
			if ( args.ID == _noID )
			{
				SingletonSoundCache.Instance.PlaySound( DefaultSoundList.Cancel );
				this._confirmDialog.FadeOut(2500000);
				return;
			}

			SingletonSoundCache.Instance.PlaySound( DefaultSoundList.Select );
			this.ExecuteShutdownOption();
			this._confirmDialog.FadeOut(2500000);
		}
		#endregion // Event Handling
	}
}
