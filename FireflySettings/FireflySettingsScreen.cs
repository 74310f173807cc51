/*
 * Builds and runs a settings screen for the Firefly remote with three views (an option list, a
 * Yes/No channel confirmation and a text window of pairing steps), of which only one is visible at
 * a time. The option list holds rows for OSD, remote channel and startup, then one row per remote
 * button; the button rows are filled from the global profile on each Activate, and a change to one
 * is saved to that profile at once. Changing the channel row is not applied directly: moving off
 * the row, pressing Back/Cancel or exiting while it differs from Config opens the confirmation
 * first. Config changes made elsewhere are copied back into the three setting rows through
 * SettingsChanged.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.IO;

using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Widgets;

using RalnoVia.Commands;
using RalnoVia.Util;
using RalnoVia.Util.Helpers;
using RalnoVia.Firefly.Remote;
using RalnoVia.Firefly.Core;
using RalnoVia.ViewScape.Services;
using RalnoVia.Firefly.Settings;
using RalnoVia.Apps;

namespace RalnoVia.Plugins.FireflySettings
{
	/// <summary>
	/// The manual setup screen
	/// </summary>
	public class FireflySettingsScreen : ScreenBase
	{
		/// <summary>
		/// The options list within the screen.
		/// </summary>
		public OptionList Settings
		{
			get { return _settings; }
		}

		/// <summary>
		/// The confirmation menu within the screen.
		/// </summary>
		public MenuBox ConfirmMenu
		{
			get { return _confirm; }
		}

		/// <summary>
		/// The setup instructions within the screen.
		/// </summary>
		public TextWindow Instructions
		{
			get { return _instructions; }
		}
        
		/// <summary>
		/// Main option list; rows are added in the order OSD, Remote Channel, Startup With Windows,
		/// Standby, then each push button of the remote.
		/// </summary>
		private OptionList		_settings		= null;	
		private OptionListItem	_optionOSD		= null;
		private OptionListItem	_optionChannel	= null;
		private OptionListItem	_optionStartup	= null;
		/// <summary>
		/// Yes/No confirmation for a channel change; its item IDs are 0 for "Yes" and 1 for "No",
		/// which _confirm_Executed relies on.
		/// </summary>
		private MenuBox			_confirm		= null;
		private TextWindow		_instructions	= null;
		/// <summary>
		/// Maps each FireflyButton to its row, so FillActions can refill every button row.
		/// </summary>
		private HybridDictionary	_fireflyButtonToOption	= null;
		/// <summary>
		/// Maps each button row to a dictionary from description text to the Action array it stands
		/// for, with "None" mapped to null; option_SelectorValueChanged looks the chosen text up
		/// here.
		/// </summary>
		private HybridDictionary	_optionToActions		= null;

		/// <remarks>Indicates that actions are being selected through the UI <b>not</b> by user input.</remarks>
		private bool _synchronizing							= false;
		/// <summary>
		/// Global profile loaded by FillActions; while it is null, button changes are ignored and
		/// the button rows get no choices.
		/// </summary>
		private DefaultProfile	_global						= null;
		
		/// <summary>
		/// constructor.
		/// </summary>
		public FireflySettingsScreen()
		{
			_fireflyButtonToOption	= new HybridDictionary();
			_optionToActions		= new HybridDictionary();

			// set up input filter for this screen                          
			Assembly	executingAssembly	= Assembly.GetExecutingAssembly();
			FileInfo	executingFile		= new FileInfo( executingAssembly.Location );
			// Input bindings are read from InputBindings.xml in the same folder as this assembly.
			SingletonInputManager.Instance.Initialize( Path.Combine( executingFile.DirectoryName, "InputBindings.xml" ) );

			// _OKCommand is static, so each new screen adds one more handler to the same command.
			_OKCommand.Execute += new CommandExecuteHandler( _OKCommand_Execute );

			_confirm = new MenuBox();
			_confirm.Visible = false;
			_confirm.MessageBox.Multiline = true;
			_confirm.AddMenuItem( "Yes" );
			_confirm.AddMenuItem( "No" );
			_confirm.Executed += new MenuBoxEventHandler( _confirm_Executed );
			_confirm.Canceled += new MenuBoxEventHandler(_confirm_Cancelled);
			Add( _confirm );

			_instructions = new TextWindow();
			_instructions.Visible = false;
			Add( _instructions );

			_settings = new OptionList();
			_settings.DefaultItemTextHeightPercent = 0.4;
			_settings.VisibleItems = 5;
			Add( _settings );

			_optionOSD = new OptionListItem( "On Screen Display" );
			_optionOSD.Selector.DefaultItemTextHeightPercent = 0.5;
			_optionOSD.AddSelectorItem( "on", bool.TrueString );
			_optionOSD.AddSelectorItem( "off", bool.FalseString );

			_settings.AddItem( _optionOSD );
			_optionOSD.SelectorValueChanged += new SelectorValueChangedEventHandler( optionOSD_SelectorValueChanged );

			_optionChannel = new OptionListItem( "Remote Channel" );
			_optionChannel.Selector.DefaultItemTextHeightPercent = 0.5;
			_optionChannel.AddSelectorItem( "all channels", "0" );
			// Channel values run from "0" for all channels to FireflyRemote.MaxRemoteChannel. Each
			// value is the plain number as a string, so it matches
			// Config.Instance.Channel.ToString() in SynchronizeSettings and CheckChannel.
			for( uint i = 1; i <= FireflyRemote.MaxRemoteChannel; i++ )
			{
				_optionChannel.AddSelectorItem( i.ToString(), i.ToString() );
			}

			_settings.AddItem( _optionChannel );
			// Any change of the highlighted row runs CheckChannel, so leaving a changed channel
			// row brings up the confirmation.
			_settings.SelectedIndexChanged += new EventHandler( this._settings_SelectedIndexChanged );

			_optionStartup = new OptionListItem( "Startup With Windows" );
			_optionStartup.Selector.DefaultItemTextHeightPercent = 0.5;
			_optionStartup.AddSelectorItem( "on", bool.TrueString );
			_optionStartup.AddSelectorItem( "off", bool.FalseString );

			_settings.AddItem( _optionStartup );
			_optionStartup.SelectorValueChanged += new SelectorValueChangedEventHandler( optionStartup_SelectorValueChanged );

			// The remote instance is used only to list its push buttons; Standby is added ahead of
			// them.
			FireflyRemote remote = new NewX10Remote();
			AddFireflyButtonOption( FireflyButton.Standby );
			foreach ( FireflyButton button in remote.getButtons( FireflyButtonType.PUSH ) )
			{
				AddFireflyButtonOption( button );
			}
			_settings.Focus();

			// Listen for configuration changes
			Config.Instance.SettingsChanged += new Delegates.EmptyHandler(Instance_SettingsChanged);
		}

		/// <summary>
		/// Adds an option for assigning an action to a remote button
		/// </summary>
		/// <param name="button"></param>
		private void AddFireflyButtonOption( FireflyButton button )
		{
			// The row text is the enum name plus " Button"; option_SelectorValueChanged splits it
			// on the space to get the button back, so the two must stay in step.
			OptionListItem		item	= new OptionListItem( button.ToString() + " Button" );
			_settings.AddItem( item );
			_fireflyButtonToOption[button]	= item;
			item.SelectorValueChanged += new SelectorValueChangedEventHandler( option_SelectorValueChanged );
		}

		/// <summary>
		/// Hide all the parts of the UI
		/// </summary>
		private void HideAll()
		{
			_settings.Visible		= false;
			_instructions.Visible	= false;
			_confirm.Visible		= false;
		}

		/// <summary>
		/// Display the confirmation UI
		/// </summary>
		private void ShowConfirm()
		{
			string current;
			current = Config.Instance.Channel.ToString();
			// Channel 0 is shown by its selector name; for example, going from 0 to 3 asks "from
			// 'all channels' to '3'".
			if ( Config.Instance.Channel == 0 )
				current = "all channels";
			_confirm.Message = "Are you sure you want to change your remote channel from '" + current + "' to '" + _optionChannel.Selector.SelectedName + "' ?";

			HideAll();
			_confirm.Visible = true;
			_confirm.Focus();

			// Temporary hack to remove DataEntry input bindings
			if ( SingletonInputManager.Instance.CurrentContext == "FireflySettings.Instructions" )
				SingletonInputManager.Instance.PopContext();
		}
		
		/// <summary>
		/// Show the normal settings user interface
		/// </summary>
		private void ShowSettings()
		{
			// Rows are reset from Config before they are shown, so a channel change that was
			// refused returns to the stored value.
			SynchronizeSettings();
			HideAll();
			_settings.Visible = true;
			_settings.Focus();

			// Temporary hack to remove DataEntry input bindings
			if ( SingletonInputManager.Instance.CurrentContext == "FireflySettings.Instructions" )
				SingletonInputManager.Instance.PopContext();
		}

		/// <summary>
		/// Show the setup instructions UI
		/// </summary>
		private void ShowInstructions()
		{
			HideAll();
			_instructions.Text = "1.  Press and hold the Firefly button on your remote until the LED begins to flash slowly. Release the Firefly button before the LED finishes flashing. The number of flashes is the current remote ID.\n\n2.  Enter \"" + Config.Instance.Channel + "\" using the numbers on the remote.\n\n3.  Press and release the Firefly button. The LED will flash " + 
				Config.Instance.Channel + " times.\n\n4.  Press the OK button to make these instructions disappear. If these instructions do not disappear please try again.";
			_instructions.Visible = true;
			_instructions.Focus();

			// The context is pushed only if it is not already on top, so calling this twice does
			// not stack it, and the single PopContext in ShowSettings or ShowConfirm removes it.
			if ( SingletonInputManager.Instance.CurrentContext != "FireflySettings.Instructions" )
				SingletonInputManager.Instance.PushContext( "FireflySettings.Instructions" );
		}

		/// <remarks>Make the UI look like it should based on configuration.</remarks>
		private void SynchronizeSettings()
		{
			_optionOSD.Selector.SelectedValue		= Config.Instance.DisplayOSD.ToString();
			_optionChannel.Selector.SelectedValue	= Config.Instance.Channel.ToString();
			_optionStartup.Selector.SelectedValue	= Config.Instance.StartupWithWindows.ToString();
		}

		private void FillActions()
		{
			// While this flag is set, setting SelectedValue below fires
			// option_SelectorValueChanged, which returns early, so filling the rows does not write
			// the profile back.
			_synchronizing = true;
			DefaultProfile.LoadDefaultProfile( out _global, Shared._globalProfile );
			_optionToActions.Clear();

			foreach ( FireflyButton button in _fireflyButtonToOption.Keys )
			{
				HybridDictionary	actions		= new HybridDictionary();
				OptionListItem		item		= (OptionListItem) _fireflyButtonToOption[button];
			
				item.Selector.Clear();
				// "None" is offered for every button except Standby; Standby also gets it when no
				// profile loaded, though with no profile no choices are added at all.
				if ( ( button != FireflyButton.Standby ) || ( _global == null ) )
					actions["None"] = null;

				if ( _global != null )
				{
					RalnoVia.Firefly.Core.Action[]	global	= _global.GetMap( button );
					string			current	= string.Empty;

					// The current entry's label is the stored description if there is one,
					// otherwise one built from the actions; an empty or null map gives "None".
					if ( ( global != null ) && ( global.Length > 0 ) )
					{
						if ( _global.ContainsDescription( button ) )
							current = _global.GetDescription( button );
						else
							current = Setup.GetDescription( global );
					}
					else
						current = "None";

					// Assigning by key replaces any existing entry, so when current is "None" the
					// null entry becomes the profile's map, with no duplicate key.
					actions[current] = global;

					Setup.GetActions( actions, button );
					_optionToActions[item] = actions;
		
					// Have to make SelectorItems.
					foreach ( string text in actions.Keys )
					{
						SelectorItem	selectorItem	= new SelectorItem( text, text );
						selectorItem.DefaultImage = "";
						selectorItem.HighlightImage = selectorItem.DefaultImage;
						// Force the text layout and wrapping because SelectorItem doesn't have the methods.
						selectorItem.HorizontalAlign				= HAlignment.Left;
						selectorItem.TextWindow.Multiline			= true;
						selectorItem.TextWindow.FontSize			= 20;
						item.Selector.AddSelectorItem( selectorItem );

						if ( text == current )
							item.Selector.SelectedValue = text;
					}
				}
			}
			_synchronizing = false;
		}

		private bool CheckChannel()
		{
			bool show = false;

			// The confirmation is offered only while the screen is visible and the selected
			// channel string differs from the stored one; for example, selected "4" with Config at
			// 2 opens it, while "2" returns false and nothing happens.
			show = ( ( Visible ) && ( _optionChannel != null ) &&
				( _optionChannel.Selector.SelectedValue != null ) && 
				( _optionChannel.Selector.SelectedValue.ToString() != Config.Instance.Channel.ToString() ) );

			if ( show == false )
				return false;

			ShowConfirm();
			return true;
		}
		
		/// <summary>
		/// Screen is being shown.
		/// </summary>
		public override void Activate()
		{
			// The button rows are rebuilt each time the screen is shown, so edits made to the
			// global profile elsewhere appear here.
			base.Activate();
			FillActions();
			ShowSettings();
		}

		/// <summary>
		/// Handle OnKeyDown.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			base.OnKeyDown(sender, e);
			if ( e.Handled == true )
				return;

			if (  e.KeyCode == Keys.Escape )
			{
				((SoundCache) SingletonSoundCache.Instance).PlaySound( DefaultSoundList.Cancel );
				// The cancel sound plays and the key is marked handled even if RaiseExitEvent
				// holds the exit back for the confirmation.
				RaiseExitEvent();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Handle Back/Cancel
		/// </summary>
		/// <param name="msg"></param>
		public override void OnSSMsg( SSMsgEvent msg )
		{
			if ( ( msg.Message == SSMsg.Back ) || ( msg.Message == SSMsg.Cancel ) )
			{
				// Back or Cancel is consumed only when the confirmation is opened; otherwise the
				// base screen handles it.
				if ( CheckChannel() == true )
				{
					msg.Handled = true;
					return;
				}
			}
			base.OnSSMsg(msg);
		}

		/// <summary>
		/// Handle RaiseExit - usually MSG_EXIT.
		/// </summary>
		protected override void RaiseExitEvent()
		{
			if ( CheckChannel() )
				return;
			base.RaiseExitEvent();
		}

		/// <param name="sender">Null.</param>
		/// <param name="args">New desired On Screen Display value.</param>
		private void optionOSD_SelectorValueChanged( object sender, SelectorValueChangedEventArgs args )
		{
			// The selector values are bool.TrueString and bool.FalseString, so bool.Parse gets
			// "True" or "False".
			Config.Instance.DisplayOSD = bool.Parse( args.SelectedValue );
		}

		/// <param name="sender">Null.</param>
		/// <param name="args">New desired Startup With Windows value.</param>
		private void optionStartup_SelectorValueChanged( object sender, SelectorValueChangedEventArgs args )
		{
			Config.Instance.StartupWithWindows = bool.Parse( args.SelectedValue );
		}

		private void _settings_SelectedIndexChanged(object sender, EventArgs e)
		{
			CheckChannel();
		}

		/// <remarks>Someone change the user interface selection for one of the buttons.</remarks>
		private void option_SelectorValueChanged( object sender, SelectorValueChangedEventArgs args )
		{
			if ( ( _synchronizing == true ) || ( _global == null ) )
				return;

			// For example, "Standby Button" splits into "Standby", which is parsed without regard
			// to case.
			string buttonName = ((TextListItem)(OptionListItem) sender).Text;
			string[] name = buttonName.Split(' ');

			FireflyButton button = (FireflyButton) Enum.Parse( typeof( FireflyButton ), name[0], true );
			IDictionary		actions		= (IDictionary) _optionToActions[sender];
			// Picking "None" gives a null map, which is passed to SetMap unchanged.
			RalnoVia.Firefly.Core.Action[]		map			= (RalnoVia.Firefly.Core.Action[]) actions[args.SelectedValue];

			_global.SetMap( button, map );
			_global.SetDescription( button, args.SelectedName );
			// Each change is saved at once to the profile name plus the profile extension.
			_global.Save( Shared._globalProfile + Shared._profileExtension );
		}

		/// <summary>
		/// User responds to confirmation
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _confirm_Executed(object sender, MenuBoxEventArgs e)
		{
			switch ( e.ID )
			{
				// YES
				case 0:
				{
					// The selected value is a plain number string, with "0" for all channels, so
					// invariant parsing reads it.
					uint current = uint.Parse( _optionChannel.Selector.SelectedValue, NumberFormatInfo.InvariantInfo );

					// This is worked out before Config is updated, since afterwards the two
					// channels would be equal; for example, Config 2 and selection 4 shows the
					// pairing steps, while selection 0 stores 0 and goes back to the settings.
					bool showInstructions = ( ( current != Config.Instance.Channel ) && ( current != 0 ) );

					Config.Instance.Channel = current;

					if ( showInstructions == true )
						ShowInstructions();
					else
						ShowSettings();
					break;
				}

				// NO case
				default:
				{
					ShowSettings();
					break;
				}
			}
		}

		/// <summary>
		/// User cancels the confirmation UI
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _confirm_Cancelled(object sender, MenuBoxEventArgs e)
		{
			ShowSettings();
		}

		/// <summary>
		/// User pushes OK on the instructions.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void _OKCommand_Execute(object sender, CommandExecuteArgs args)
		{
			ShowSettings();
		}

		/// <summary>
		/// Configuration settings have changed.
		/// </summary>
		private void Instance_SettingsChanged()
		{
			SynchronizeSettings();
		}

		/// <summary>
		/// Registered when the class is first used, so the constructor can attach its handler.
		/// </summary>
		private static readonly Command _OKCommand = SingletonCommandManager.Instance.Register( "FireflySetup.OKButtonPressed" );
	}
}
