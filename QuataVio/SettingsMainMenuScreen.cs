/*
 * A settings screen that switches by fading between a main text menu, a search menu, option lists,
 * a music search dialog, a modal text entry and a description window, with an animated image
 * beside the main menu. The constructor ties instance handlers to static commands, which Dispose
 * detaches. Option lists come in through AddChildCore, from the skin or from plugins in Load. They
 * are stored by lowercase ID and opened by the ShowOptions command. Edited values stay in the
 * lists' selectors until SyncSettings copies changes into the configuration and saves. Exit keys
 * and the Stop and ExitFullScreen messages step back through GoBack.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using RalnoVia.Commands;
using RalnoVia.Configuration;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;

namespace RalnoVia.BeyondMedia
{
	/// <summary>
	/// The commands are static, so every instance adds its handlers to the same shared commands and
	/// must be disposed through IDisposable to remove them.
	/// </summary>
	public class SettingsMainMenuScreen : ScreenBase, IDisposable
	{
		private const string _SEARCH_DIALOG_DEFAULT_TEXT = "Searching for music files...";
		/// <summary>
		/// Fade durations passed to FadeOut and FadeIn; screens fade in over twice the fade-out
		/// time.
		/// </summary>
		private const int _FADE_OUT_TICKS = 2500000;
		private const int _FADE_IN_TICKS = 5000000;

		#region Commands
		/// <summary>Occurs when the user selects a music search option from the Settings button's search menu.</summary>
		public static readonly Command SearchForMusic = SingletonCommandManager.Instance.Register("Settings.SearchForMusic");
		/// <summary>Occurs when the user selects the local music search option from the Settings button's search menu.</summary>
		public static readonly Command SearchMyMusic = SingletonCommandManager.Instance.Register("Settings.SearchMyMusic");
		/// <summary>Occurs when the user selects the music search option from the Settings button's search menu.</summary>
		public static readonly Command ShowMusicSearchMenu = SingletonCommandManager.Instance.Register("Settings.ShowMusicSearchMenu");
		/// <summary>Shows the option list whose ID is passed as the command data.</summary>
		public static readonly Command ShowOptions = SingletonCommandManager.Instance.Register("Settings.ShowOptions");
		/// <summary>Shows the text entry for the selected option.</summary>
		public static readonly Command ShowTextEntry = SingletonCommandManager.Instance.Register("Settings.ShowTextEntry");
		#endregion

		#region DependencyProperties
		/// <summary>Can be attached to an OptionListItem to change the setting it modifies.</summary>
		public static readonly DependencyProperty SettingProperty = DependencyProperty.RegisterAttached("Setting", typeof(string), typeof(SettingsMainMenuScreen));
		#endregion

		private TextList _settingsMenu;
		private TextList _searchMenu;
		private MusicSearchDialog _musicSearchDialog;
		private TextEntry _textEntry;
		private TextWindow _description;
		private OptionList _currentOptionList;
		private Window _menuImage;
		private Animator _menuImageAnimator;
		/// <summary>
		/// Maps each option list's lowercase ID to the list; a later list with the same ID replaces
		/// the earlier entry.
		/// </summary>
		private Hashtable _optionListMap = new Hashtable();
		private ArrayList _exitKeys = new ArrayList();
		/// <summary>
		/// Option list geometry is copied into each list only when AddChildCore adds it, so these
		/// values must be set before the lists are added; changing them later moves nothing.
		/// </summary>
		private int _listX, _listY, _listWidth, _listHeight;


		#region Skin
		/// <summary>Gets or sets the x-coordinate of the option listthroughout.</summary>
		public int ListX
		{
			get { return this._listX; }
			set { this._listX = value; }
		}
		/// <summary>Gets or sets the y-coordinate of the upper-left corner of the option list throughout the settings menu.</summary>
		public int ListY
		{
			get { return this._listY; }
			set { this._listY = value; }
		}
		/// <summary>Gets or sets the pixel width of the option list throughout the settings menu.</summary>
		public int ListWidth
		{
			get { return this._listWidth; }
			set { this._listWidth = value; }
		}
		/// <summary>Gets or sets the pixel height of the option list throughout the settings menu.</summary>
		public int ListHeight
		{
			get { return this._listHeight; }
			set { this._listHeight = value; }
		}
		#endregion

		#region Properties
		/// <summary>Provides access to the animated image displayed to the right of the settings menu.</summary>
		public Window MenuImage
		{
			get { return this._menuImage; }
		}
		/// <summary>Provides access to the animator object used to animate the menu image.</summary>
		public Animator MenuImageAnimator
		{
			get { return this._menuImageAnimator; }
		}
		/// <summary>Provides access to the settings menu.</summary>
		public TextList MainMenu
		{
			get { return this._settingsMenu; }
		}
		/// <summary>Provides access to the search menu.</summary>
		public TextList SearchMenu
		{
			get { return this._searchMenu; }
		}
		/// <summary>Provides access to the MusicSearchDialog.</summary>
		public MusicSearchDialog MusicSearchDialog
		{
			get { return this._musicSearchDialog; }
		}
		/// <summary>Provides acccess to the text entry control.</summary>
		public TextEntry TextEntry
		{
			get { return this._textEntry; }
		}
		/// <summary>Provides access to the description window.</summary>
		public TextWindow Description
		{
			get { return this._description; }
		}
		/// <summary>Sets the list of keys for exiting the options screen.</summary>
		public String ExitKeys
		{
			// Write-only; the result of parsing the given key string against the current list
			// replaces the stored exit keys.
			set { this._exitKeys = InputHelpers.ParseKeys(this._exitKeys, value); }
		}
		#endregion

		#region Events
		/// <summary>
		/// Restarts the image animation and shows the selected item's menu image, or clears the
		/// background when the item has no menu item.
		/// </summary>
		private void SettingsMenu_SelectedIndexChanged(object sender, EventArgs args)
		{
			TextListItem item = _settingsMenu.SelectedItem;
			object value = item.Value;
			
			_menuImageAnimator.Reset(DateTime.Now);
			if (item.MenuItem != null)
			{
				_menuImage.Background = item.MenuItem.Image;
			}
			else
			{
				_menuImage.Background = "";
			}
		}
		#endregion

		#region Constructors
		public SettingsMainMenuScreen() : base()
		{
			// Instance handlers on static commands: each constructed screen stays reachable from
			// the commands until Dispose runs.
			SearchMyMusic.Execute += new CommandExecuteHandler(OnSearchMyMusic);
			SearchForMusic.Execute += new CommandExecuteHandler(OnSearchMusic);
			ShowMusicSearchMenu.Execute += new CommandExecuteHandler(OnShowMusicSearchMenu);
			ShowTextEntry.Execute += new CommandExecuteHandler(OnShowTextEntry);
			ShowOptions.Execute += new CommandExecuteHandler(OnShowOptions);

			_menuImageAnimator = new Animator();
			_menuImage = new AnimationWindow();
			_menuImage.StretchBackground = false;
			this.Add(_menuImage);

			_settingsMenu = new TextList();
			this.Add(_settingsMenu);
			_settingsMenu.Focus();
			_settingsMenu.SelectedIndexChanged += new EventHandler(SettingsMenu_SelectedIndexChanged);

			_searchMenu = new TextList();
			this.Add(_searchMenu);
			_searchMenu.Visible = false;

			_musicSearchDialog = new MusicSearchDialog();
			this.Add(_musicSearchDialog);
			_musicSearchDialog.Visible = false;
			_musicSearchDialog.MessageText = _SEARCH_DIALOG_DEFAULT_TEXT;

			_textEntry = new TextEntry();
			// Modal, and hidden until OnShowTextEntry shows it; Accept and Cancel both hide it
			// again and give focus back to the current option list.
			_textEntry.Modal = true;
			_textEntry.Visible = false;
			this.Add(_textEntry);
			_textEntry.Accept += new EventHandler(OnTextEntryAccept);
			_textEntry.Cancel += new EventHandler(OnTextEntryCancel);

			_description = new TextWindow();
			_description.Visible = false;
			this.Add(_description);

			// Starts from the global exit keys; the ExitKeys setter can change this set later.
			_exitKeys.AddRange(GlobalKeys.Exit);
			// Keeps the search dialog drawn above the menus added before it.
			_musicSearchDialog.BringToFront();
		}
		#endregion

		#region public AdjustBounds()
		public override void AdjustBounds()
		{
			base.AdjustBounds();

			// Reposition the animation window.
			int width, height;
			GetBaseDimensions(out width, out height);
			// Scales the image animation from the top-level control's bounds and the screen's base
			// dimensions.
			this._menuImageAnimator.AdjustBounds(TopLevelControl.Bounds, width, height);
		}
		#endregion
		#region public OnKeyDown(sender, e), public OnSSMsg(msg)
		/// <param name="sender">The control generating the keystroke.</param>
		/// <param name="e">The key event arguments.</param>
		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			base.OnKeyDown(sender, e);
			if (e.Handled) return;
			// At the main menu an exit key leaves the screen; in any submenu it steps back one
			// level through GoBack.
			if (this._exitKeys.Contains(e.KeyData))
			{
				if (_settingsMenu.Visible)
				{
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
					RaiseExitEvent();
				}
				else
				{
					GoBack();
				}
				e.Handled = true;
			}
		}

		public override void OnSSMsg(SSMsgEvent msg)
		{
			base.OnSSMsg(msg);
			
			if (msg.Handled)
				return;
			
			switch (msg.Message)
			{
				// Stop is only consumed when a submenu is showing; at the main menu it stays
				// unhandled so other receivers can act on it.
				case SSMsg.Stop:
					if (Visible == false)
						return;
					
					//If the menu is not visible, goback once
					if (_settingsMenu.Visible == false)
					{
						msg.Handled = true;
						GoBack();
					}
					
					break;
					
				// Steps back as many times as needed to reach the main menu, and leaves the
				// message unhandled.
				case SSMsg.ExitFullScreen:
					if (Visible == false)
						return;
					
					//Continue going back until settings menu is visible.
					while (_settingsMenu.Visible == false)
						GoBack();
					
					break;
			}
		}
		#endregion

		#region public FrameMove()
		public override void FrameMove(DateTime currentTime)
		{
			base.FrameMove(currentTime);

			// Change the images.
			if (_menuImage.Visible)
			{
				// The image's bounds come from the animator on every frame, but a redraw is only
				// requested while the animation is still active.
				this._menuImage.Bounds = this._menuImageAnimator.Animate(currentTime);
				if (this._menuImageAnimator.Active(currentTime))
					RaiseDirtyEvent();
			}
		}
		#endregion

		#region protected override AddChildCore(child)
		protected override void AddChildCore(object child)
		{
			// Children that are not option lists are added normally, with no geometry or mapping.
			OptionList item = child as OptionList;
			if (item == null)
			{
				base.AddChildCore(child);
				return;
			}
			
			// An option list with a null or empty ID is dropped: it is neither added as a child
			// nor mapped.
			if (item.ID == null || item.ID == String.Empty) return;
			try
			{
				item.Visible = false;
				item.X = this._listX;
				item.Y = this._listY;
				item.Width = this._listWidth;
				item.Height = this._listHeight;
				item.SelectedIndexChanged += new EventHandler(OnOptionsListSelectedIndexChanged);
				this._optionListMap[item.ID.ToLower()] = item;
				base.AddChildCore(child);
			}
			catch (Exception e)
			{
				// A failure is only logged, so the list may be partly set up and already mapped
				// without having been added.
				Logging.WriteLog(String.Format("SettingsMainMenuScreen.AddChildCore failed to add an option list: {0}", item.ID));
				Logging.WriteLog(e.ToString());
			}
		}
		#endregion

		#region event EventHandler SkinChanged
		private event EventHandler _skinChanged = null;
		/// <summary>
		/// Add and remove are synchronized, so subscriptions from several threads do not race.
		/// </summary>
		public event EventHandler SkinChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]add{ _skinChanged += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]remove{ _skinChanged -= value; }
		}
		protected void RaiseSkinChangedEvent()
		{
			// Raised by SyncSettings when the SkinFile setting changes.
			if (_skinChanged == null) return;
			_skinChanged(this, EventArgs.Empty);
		}
		#endregion

		#region Event handlers
		private void OnShowMusicSearchMenu(object sender, CommandExecuteArgs args)
		{
			ShowSearchMenu();
		}
		private void OnSearchMyMusic(object sender, CommandExecuteArgs args)
		{
			// Settings are saved first so that edits to the music directories in an option list
			// are in the configuration before they are read below.
			SyncSettings();
			PropertyArray arr = null;
			// Without a MusicDirectories array, a refusal sound plays and no search starts.
			if (!SingletonConfig.Instance.GetPropertyArray("MusicDirectories", out arr))
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				return;
			}
			
			_musicSearchDialog.StartSearch(arr.Values);
			_musicSearchDialog.Visible = true;
		}
		private void OnSearchMusic(object sender, CommandExecuteArgs args)
		{
			// Syncronize the settings.
			SyncSettings();
			
			// Only a string in the command data starts a search; any other data still syncs the
			// settings but does nothing more.
			if (args != null && args.Data is string)
			{
				_musicSearchDialog.StartSearch((string) args.Data);
				_musicSearchDialog.Visible = true;
			}
		}
		private void OnShowOptions(object sender, CommandExecuteArgs args)
		{
			// The data must be exactly a string; the ID is lowercased, so "Audio" and "audio" open
			// the same list, and an unknown ID is ignored.
			if (args == null || args.Data == null || args.Data.GetType() != typeof(String)) return;
			
			OptionList option;
			string id = (string) args.Data;
			option = _optionListMap[id.ToLower()] as OptionList;
			if (option == null) return;
			
			HideBaseScreens(_FADE_OUT_TICKS);
			option.Focus();
			option.FadeIn(_FADE_IN_TICKS);
			_description.FadeIn(_FADE_IN_TICKS);
			// Remembered so the text entry and GoBack from the search menu know which list to
			// return to.
			_currentOptionList = option;
			
			// Set the description right away
			UpdateDescriptionText(option);
		}
		private void OnOptionsListSelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateDescriptionText(sender as OptionList);
		}
		/// <summary>
		/// Writes the text only to the selected item's selector; the configuration is updated
		/// later, when SyncSettings runs.
		/// </summary>
		private void OnTextEntryAccept(object sender, EventArgs args)
		{
			_textEntry.Visible = false;
			
			// Get the settings object for the specified list
			if (_currentOptionList == null) return;
			_currentOptionList.Focus();
			
			OptionListItem item = _currentOptionList.SelectedItem as OptionListItem;
			if (item == null) return;
			// When the item has no configuration name, the entry is hidden but its text is kept
			// for the next time it opens.
			if (item.ConfigName == String.Empty) return;
			item.SelectOption(_textEntry.Text);
			_textEntry.Text = "";
		}
		private void OnTextEntryCancel(object sender, EventArgs args)
		{
			_textEntry.Visible = false;
			
			if (_currentOptionList == null) return;
			_currentOptionList.Focus();
		}
		private void OnShowTextEntry(object sender, CommandExecuteArgs args)
		{
			// The text entry only opens while an option list is current and its selection is an
			// OptionListItem.
			if (_currentOptionList == null) return;
			
			OptionListItem item = _currentOptionList.SelectedItem as OptionListItem;
			if (item == null) return;
			
			_textEntry.Focus();
			_textEntry.Visible = true;
		}
		/// <summary>
		/// Attached-property setter for SettingProperty: looks up setting info by name and gives it
		/// to the item; other objects are ignored.
		/// </summary>
		public static void SetSetting(DependencyObject o, String name)
		{
			if (!(o is OptionListItem)) return;
			OptionListItem item = o as OptionListItem;
			item.Setting = SingletonConfig.Instance.GetSettingInfo(name);
		}
		#endregion

		#region private GoBack()
		/// <summary>
		/// Goes back to the previous screen.
		/// </summary>
		private void GoBack()
		{
			SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
			// From the search menu, when it is not already fading out and an option list was
			// opened earlier, Back returns to that list without saving; otherwise it saves and
			// returns to the main menu.
			if (_searchMenu != null && _searchMenu.Visible && !_searchMenu.FadingOut 
				&& _currentOptionList != null)
			{
				ShowMenu(_FADE_OUT_TICKS, _FADE_IN_TICKS, _currentOptionList);
			}
			else
			{
				SyncSettings();
				ShowSettingsMenu(_FADE_OUT_TICKS, _FADE_IN_TICKS);
			}
		}
		#endregion

		#region private HideBaseScreens()
		private void HideBaseScreens()
		{
			HideBaseScreens(0);
		}
		/// <summary>
		/// Fades out every mapped option list and the fixed menus; the image is hidden at once, not
		/// faded.
		/// </summary>
		private void HideBaseScreens(int fadeOutTicks)
		{
			foreach (DictionaryEntry entry in this._optionListMap)
				((OptionList) entry.Value).FadeOut(fadeOutTicks);
			
			_searchMenu.FadeOut(fadeOutTicks);
			_settingsMenu.FadeOut(fadeOutTicks);
			_description.FadeOut(fadeOutTicks);
			_menuImage.Visible = false;
		}
		#endregion

		#region private ShowMenu()
		/// <summary>
		/// Hides everything first, so only the given list ends up fading in and holding focus.
		/// </summary>
		private void ShowMenu(int fadeOutTicks, int fadeInTicks, TextList list)
		{
			HideBaseScreens(fadeOutTicks);

			list.FadeIn(fadeInTicks);
			list.Focus();
		}
		#endregion

		#region private ShowSettingsMenu()
		private void ShowSettingsMenu()
		{
			ShowSettingsMenu(0,0);
		}
		private void ShowSettingsMenu(int fadeOutTicks, int fadeInTicks)
		{
			// Restarts the image animation; the image is shown after ShowMenu because
			// HideBaseScreens hides it.
			this._menuImageAnimator.Reset(DateTime.Now);
			ShowMenu(fadeOutTicks, fadeInTicks, _settingsMenu);
			_menuImage.Visible = true;
		}
		#endregion

		#region private ShowSearchMenu()
		private void ShowSearchMenu()
		{
			HideBaseScreens(_FADE_OUT_TICKS);
			_searchMenu.Focus();
			_searchMenu.FadeIn(_FADE_IN_TICKS);
		}
		#endregion

		#region private SyncSettings()
		private void SyncSettings()
		{
			bool changes = false;
			// Collects changes across all lists so the configuration is saved at most once.
			foreach (DictionaryEntry entry in this._optionListMap)
			{
				OptionList list = entry.Value as OptionList;
				if (list == null) continue;
				foreach (OptionListItem item in list.Items)
				{
					String path = item.ConfigName;
					String itemValue = item.Selector.SelectedValue;
					// Items with no configuration name or no selected value are skipped.
					if (path == String.Empty || itemValue == null) continue;

					Object o;
					SingletonConfig.Instance.GetValue(path, typeof(Object), out o);
					// String.Equals(object) is true only for a string with the same characters, so
					// a stored value of another type counts as a change and is overwritten with
					// the string.
					if (!itemValue.Equals(o))
					{
						changes = true;
						SingletonConfig.Instance.SetValue(path, itemValue);
						// The value is read back as a bool so the sound cache's mute flag follows
						// the new setting at once.
						if (path == "MuteSoundEffects")
						{
							bool b;
							SingletonConfig.Instance.GetPropertyAsBool(path, out b);
							SingletonSoundCache.Instance.MuteSoundEffects = b;
						}
						else if (path == "SkinFile")
						{
							// A changed skin file is reported through SkinChanged.
							RaiseSkinChangedEvent();;
						}
					}
				}
			}
			if (changes) SingletonConfig.Instance.Save();
		}
		#endregion

		#region private UpdateDescriptionText()
		private void UpdateDescriptionText(OptionList list)
		{
			// With no list, or a selection that is not an OptionListItem, the description is
			// cleared.
			if (list == null)
			{
				_description.Text = String.Empty;
				return;
			}
			
			OptionListItem item = list.SelectedItem as OptionListItem;
			if (item == null)
			{
				_description.Text = String.Empty;
				return;
			}
			
			_description.Text = item.Description;
		}
		#endregion

		#region void IDisposable.Dispose()
		/// <summary>
		/// Explicit implementation, so it can only be called through IDisposable; removing new
		/// delegates works because delegates compare equal by target and method.
		/// </summary>
		void IDisposable.Dispose()
		{
			try
			{
				SearchMyMusic.Execute -= new RalnoVia.Commands.CommandExecuteHandler(OnSearchMyMusic);
				SearchForMusic.Execute -= new RalnoVia.Commands.CommandExecuteHandler(OnSearchMusic);
				ShowMusicSearchMenu.Execute -= new RalnoVia.Commands.CommandExecuteHandler(OnShowMusicSearchMenu);
				ShowTextEntry.Execute -= new RalnoVia.Commands.CommandExecuteHandler(OnShowTextEntry);
				ShowOptions.Execute -= new RalnoVia.Commands.CommandExecuteHandler(OnShowOptions);
			}
			catch (Exception e)
			{
				Logging.WriteLog("SettingsMainMenuScreen.Dispose failed to detach event handlers\r\n" + e);
			}
		}
		#endregion

		protected override void InitializeSkin()
		{
			base.InitializeSkin();
			// Runs after the base skin setup, so any selector value that differs from the stored
			// configuration is written to it.
			SyncSettings();
		}
		public override void Activate()
		{
			base.Activate();
			// Each activation returns to the main menu at once, with no fade.
			ShowSettingsMenu();
		}
		public override void Load()
		{
			base.Load();
			
			// Plugin option lists go through AddChildCore, so they get the same geometry, hiding
			// and mapping as lists declared in the skin.
			OptionList[] lists = SingletonPluginRepository.Instance.GetSettingsOptionLists();
			foreach (OptionList l in lists)
			{
				try
				{
					this.AddChildCore(l);
				}
				catch (Exception e)
				{
					Logging.WriteLog(String.Format("SettingsMainMenuScreen.Load failed to add an option list: {0}", l.ID));
					Logging.WriteLog(e.ToString());
				}
			}
			
			// Brought forward after the plugin lists are added, so the text entry is drawn above
			// them.
			BringToFront(_textEntry);
		}
	}
}
