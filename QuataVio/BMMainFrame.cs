/*
 * Acts as the top-level frame of the media interface: it hosts plugin-supplied screens and
 * overlays, an options menu, a hotbar, a music HUD, exit and update prompts and a screen saver,
 * and moves the user between screens. Navigation runs through NavigateToScreen and NavigateBack,
 * which call DisplayScreen to find a child by ID, hide the other dynamic screens and activate the
 * target, while a stack of screen IDs records history and a table maps default screen kinds to
 * screen IDs. Several of the command, hotbar, key and mouse handlers lead into these paths.
 * FrameMove drives per-frame work: the screen saver idle check, throttled trial and update-screen
 * syncing, and showing a pitched update offer. A skin reload resets shared singletons and plugins,
 * tears the frame's windows down and runs the constructor's initialization again.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using SysDiag = System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;
using RalnoVia.Performance;
using RalnoVia.Serialization;
using RalnoVia.Commands;
using RalnoVia.Menus;
using RalnoVia.Configuration;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Util;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.Registration;
using RalnoVia.Apps;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;

namespace RalnoVia.BeyondMedia
{
	public class BMMainFrame : MainFrame
	{
		#region Constructor(s)
		
		/// <summary>
		/// The option command handlers are attached before InitializeMemberVariables because that
		/// method ends by firing ShowOptionGroupCommand for "MainFrame.Options"; the rest are
		/// attached afterwards. The main menu is shown first with history cleared, so an update
		/// screen or forced key-entry screen opened next sits on top of it, and going back from
		/// them returns to the main menu.
		/// </summary>
		public BMMainFrame(AppForm parentForm)
			: base(parentForm)
		{
			using (new PerformanceMonitor())
			{
				// _lastAction is the start of the screen saver idle period and _lastModeCheck the
				// base of the five-second trial poll; both start at construction time.
				_lastAction = DateTime.Now;
				_lastModeCheck = DateTime.Now;

				// Turn on listening
				StandardCommands.Application.ToggleOptionsCommand.Execute += new CommandExecuteHandler(ToggleOptionsCommand_Execute);
				StandardCommands.Application.ShowOptionGroupCommand.Execute += new CommandExecuteHandler(ShowOptionGroupCommand_Execute);
				StandardCommands.Application.HideOptionGroupCommand.Execute += new CommandExecuteHandler(HideOptionGroupCommand_Execute);
				StandardCommands.Application.FindOptionCommand.Execute += new CommandExecuteHandler(FindOptionCommand_Execute);


				InitializeMemberVariables();

				StandardCommands.Application.ShowScreen.Execute += new CommandExecuteHandler(OnChangeScreen);
				StandardCommands.Application.ShowDefaultScreen.Execute += new CommandExecuteHandler(OnShowDefaultScreen);
				BackCommand.Execute += new CommandExecuteHandler(BackCommand_Execute);
				HomeCommand.Execute += new CommandExecuteHandler(HomeCommand_Execute);

				SingletonHotbar.Instance.Click += new HotbarClickHandler(OnHotbarClicked);
				SingletonHotbar.Instance.Activate(HotbarDirections.All);

				StandardCommands.Application.ShowScreenSaver.Execute += new CommandExecuteHandler(OnShowScreenSaver);
				StandardCommands.Application.HideScreenSaver.Execute += new CommandExecuteHandler(OnHideScreenSaver);

				ShowDefaultScreen(ScreenDefaultType.MainMenu);
				// Passing false keeps the start ID rather than the shutdown ID, so leaving this
				// update screen goes back to the previous screen when key entry isn't forced.
				TryToShowUpdateScreen(false);
				// Runs after the update screen attempt; if that screen is already visible this
				// returns false instead of opening it again, and it throws when key entry is
				// required but the update screen can't be shown.
				TryToForceKeyEntry();
				PaintChildrenOverOverlay = true;
			}
		}

		#endregion

		/// <summary>A frame that is disposed (the form closes, or a new device makes a new frame) stops handling the commands.</summary>
		protected override void DisposeCore()
		{
			// Removal with freshly created delegates works because delegate equality compares
			// target and method, so each line detaches the handler the constructor attached.
			StandardCommands.Application.ToggleOptionsCommand.Execute -= new CommandExecuteHandler(ToggleOptionsCommand_Execute);
			StandardCommands.Application.ShowOptionGroupCommand.Execute -= new CommandExecuteHandler(ShowOptionGroupCommand_Execute);
			StandardCommands.Application.HideOptionGroupCommand.Execute -= new CommandExecuteHandler(HideOptionGroupCommand_Execute);
			StandardCommands.Application.FindOptionCommand.Execute -= new CommandExecuteHandler(FindOptionCommand_Execute);
			StandardCommands.Application.ShowScreen.Execute -= new CommandExecuteHandler(OnChangeScreen);
			StandardCommands.Application.ShowDefaultScreen.Execute -= new CommandExecuteHandler(OnShowDefaultScreen);
			BackCommand.Execute -= new CommandExecuteHandler(BackCommand_Execute);
			HomeCommand.Execute -= new CommandExecuteHandler(HomeCommand_Execute);
			SingletonHotbar.Instance.Click -= new HotbarClickHandler(OnHotbarClicked);
			StandardCommands.Application.ShowScreenSaver.Execute -= new CommandExecuteHandler(OnShowScreenSaver);
			StandardCommands.Application.HideScreenSaver.Execute -= new CommandExecuteHandler(OnHideScreenSaver);
			base.DisposeCore();
		}

		#region Public Properties
		/// <summary>
		/// These forward to process-wide singletons, so every frame instance exposes the same HUD,
		/// searcher and hotbar objects.
		/// </summary>
		public MiniMusicHud MusicHud { get { return SingletonMiniMusicHud.Instance; } }
		public MediaSearcher MediaSearcher { get { return SingletonMediaSearcher.Instance; } }		
		public RalnoVia.ViewScape.Widgets.Hotbar Hotbar { get { return SingletonHotbar.Instance; } }
		public RalnoVia.ViewScape.Widgets.MenuBox ExitConfirmation { get { return _exitConfirmation; } }
		public RalnoVia.ViewScape.Widgets.TextWindow TrialMessage { get { return _trialMessage; } }
		public RalnoVia.ViewScape.Widgets.OptionMenu OptionsMenu { get { return _optionsMenu; } }
		public RalnoVia.ViewScape.Widgets.MenuBox UpdateBox { get { return _updateBox; } }

		/// <summary>
		/// The directory where overlay clips will be saved to when in edit mode
		/// </summary>
		public string OverlayClipDirectory
		{
			get { return _overlayClipDirectory; }
			set { _overlayClipDirectory = value; }
		}

		/// <summary>
		/// Each Keys setter passes the current list and the text to InputHelpers.ParseKeys and
		/// stores whichever list comes back; OnKeyDownInternal tests incoming KeyData against these
		/// lists. InitializeMemberVariables clears each of the sixteen lists and writes its
		/// defaults, so a value set through these properties is lost at the next skin reload unless
		/// set again.
		/// </summary>
		public string IncreaseVolumeKeys
		{
			set { _increaseVolumeKeys = InputHelpers.ParseKeys(_increaseVolumeKeys, value); }
		}

		public string DecreaseVolumeKeys
		{
			set { _decreaseVolumeKeys = InputHelpers.ParseKeys(_decreaseVolumeKeys, value); }
		}

		public string MuteEffectsKeys
		{
			set { _muteEffectsKeys = InputHelpers.ParseKeys(_muteEffectsKeys, value); }
		}

		public string MuteVolumeKeys
		{
			set { _muteVolumeKeys = InputHelpers.ParseKeys(_muteVolumeKeys, value); }
		}

		public string JumpToHomeKeys
		{
			set { _jumpToHomeKeys = InputHelpers.ParseKeys(_jumpToHomeKeys, value); }
		}

		public string JumpToTVKeys
		{
			set { _jumpToTVKeys = InputHelpers.ParseKeys(_jumpToTVKeys, value); }
		}

		public string JumpToVideoKeys
		{
			set { _jumpToVideoKeys = InputHelpers.ParseKeys(_jumpToVideoKeys, value); }
		}

		public string JumpToMusicKeys
		{
			set { _jumpToMusicKeys = InputHelpers.ParseKeys(_jumpToMusicKeys, value); }
		}

		public string JumpToPhotoKeys
		{
			set { _jumpToPhotoKeys = InputHelpers.ParseKeys(_jumpToPhotoKeys, value); }
		}

		public string JumpToPlayDVDKeys
		{
			set { _jumpToPlayDVDKeys = InputHelpers.ParseKeys(_jumpToPlayDVDKeys, value); }
		}

		public string JumpToRecordDVDKeys
		{
			set { _jumpToRecordDVDKeys = InputHelpers.ParseKeys(_jumpToRecordDVDKeys, value); }
		}

		public string JumpToSettingsKeys
		{
			set { _jumpToSettingsKeys = InputHelpers.ParseKeys(_jumpToSettingsKeys, value); }
		}

		public string JumpToGuideKeys
		{
			set { _jumpToGuideKeys = InputHelpers.ParseKeys(_jumpToGuideKeys, value); }
		}

		/// <summary>
		/// The exit box reads this list only inside InitializeSkin, where its keys are added as
		/// cancel keys.
		/// </summary>
		public string ExitConfirmationKeys
		{
			set { _confirmationCancelKeys = InputHelpers.ParseKeys(_confirmationCancelKeys, value); }
		}

		/// <summary>
		/// The reload-skin and save-overlay lists get no defaults during initialization, so those
		/// two actions stay off until keys are set through these properties.
		/// </summary>
		public string ReloadSkinKeys
		{
			set { _reloadSkinKeys = InputHelpers.ParseKeys(_reloadSkinKeys, value); }
		}

		public string SaveOverlayClipKeys
		{
			set { _saveOverlayClipKeys = InputHelpers.ParseKeys(_saveOverlayClipKeys, value);}
		}

		#endregion

		#region Delegate Properties
		/// <summary>
		/// Raised by RaiseLaunchEvent with a Launcher describing an external program; with no
		/// subscriber, launch requests do nothing.
		/// </summary>
		public LaunchEventHandler Launch;
		#endregion
		#region Public Methods(s)
		public bool ShowDefaultScreen(ScreenDefaultType screenType)
		{
			return ShowDefaultScreen(screenType, null, 0, 0);
		}

		public bool ShowDefaultScreen(ScreenDefaultType screenType, object screenArgs)
		{
			return ShowDefaultScreen(screenType, screenArgs, 0, 0);
		}

		public bool ShowDefaultScreen(ScreenDefaultType screenType, int fadeOutTicks, int fadeInTicks)
		{
			return ShowDefaultScreen(screenType, null, fadeOutTicks, fadeInTicks);
		}

		/// <summary>
		/// Looks up the screen ID that AddDynamicScreen registered for screenType. It returns false
		/// when no screen claimed that type, when the ID is empty, or when that screen is already
		/// current, which lets callers play a no-move sound. Otherwise it navigates with clearState
		/// true, emptying back history, and returns true whatever NavigateToScreen reports.
		/// </summary>
		public bool ShowDefaultScreen(ScreenDefaultType screenType, object screenArgs, int fadeOutTicks, int fadeInTicks)
		{
			string screenName = _screenDefaults[screenType] as string;

			if (screenName == null || screenName == String.Empty)
				return false;

			// If they're already on this screen, don't navigate
			if (screenName == _currentScreenID)
				return false;

			NavigateToScreen(screenName, screenArgs, true, fadeOutTicks, fadeInTicks);
			return true;
		}

		/// <summary>
		/// A feature value that is present and false suppresses the screen; a missing value lets it
		/// through. The one UpdateScreen object is renamed to the shutdown ID when shutDown is
		/// true, and UpdateScreen_Exit later reads that ID to choose between quitting and going
		/// back. History is kept, so the prior screen ID is pushed before it opens.
		/// </summary>
		public bool TryToShowUpdateScreen(bool shutDown)
		{
			// Try to show the update screen if we should
			bool shouldShowUpdateScreen;
			bool valueFound = SingletonFeatureManager.Instance.
				GetFeatureAsBool(FeatureIndex.ShouldShowUpdateScreen, out shouldShowUpdateScreen);

			// If this is false, it was valid, so we're going to trust it... 
			// otherwise, we'll let it through if it's invalid
			if ((valueFound) && (!shouldShowUpdateScreen))
				return false;

			if (_updateScreen == null)
				return false;

			// Start with the default, can't exit unless they upgrade
			_updateScreen.ID = _START_UPDATE_ID;
			if (shutDown)
				_updateScreen.ID = _SHUTDOWN_UPDATE_ID;

			// DisplayScreen finds the screen by its current ID, which is why the ID is set before
			// this call; a screen that is already visible makes this return false.
			return NavigateToScreen(_updateScreen.ID, null, false);
		}

		/// <summary>
		/// Unlike TryToShowUpdateScreen, a missing update screen here is an error: when key entry
		/// is forced and the screen is absent or can't be displayed, the failure is logged and an
		/// ApplicationException thrown. It reuses whatever ID the update screen currently carries.
		/// </summary>
		public bool TryToForceKeyEntry()
		{
			bool shouldForceKeyEntry;
			bool valueFound = SingletonFeatureManager.Instance.
				GetFeatureAsBool(FeatureIndex.ShouldForceKeyEntry, out shouldForceKeyEntry);

			if ((valueFound) && (!shouldForceKeyEntry))
				return false;

			if (_updateScreen == null)
			{
				Logging.WriteLog("Error: User is in an invalid state, but the upgrade screen doesn't exist.");
				throw new ApplicationException("Error: User is in an invalid state, but the upgrade screen doesn't exist.");
			}

			// Already showing means no navigation is needed, so this returns false rather than
			// throwing.
			if (_updateScreen.Visible)
				return false;

			if (!NavigateToScreen(_updateScreen.ID, null, false))
			{
				Logging.WriteLog("Error: User is in an invalid state, but the upgrade screen can not be displayed.");
				throw new ApplicationException("Error: User is in an invalid state, but the upgrade screen can not be displayed.");
			}

			return true;
		}

		/// <summary>
		/// Adds an overlay that sits outside screen navigation and makes it visible. Exceptions are
		/// logged and swallowed; because the list add comes first, a failure in base.Add leaves the
		/// window in _topLevelWindows, where ClearMemberVariables later removes and disposes it.
		/// </summary>
		public void AddTopLevelWindow(Window w)
		{
			if (w == null)
				return;

			try
			{
				_topLevelWindows.Add(w);
				base.Add(w);
				w.Visible = true;
			}
			catch (Exception e)
			{
				Logging.WriteLog("AddTopLevelWindow failed to add the window: " + w.ID);
				Logging.WriteLog(e.ToString());
			}
		}

		/// <summary>
		/// The window leaves the list and the children; nothing here disposes it.
		/// </summary>
		public void RemoveTopLevelWindow(Window w)
		{
			if (w == null)
				return;
			_topLevelWindows.Remove(w);
			base.Remove(w);
		}

		/// <summary>
		/// Stores the offer only; the next FrameMove sees _updateVersion set and calls
		/// ShowUpdateBox, which clears it. A null or empty version or URL just traces why and
		/// leaves any earlier pending offer untouched.
		/// </summary>
		public void PitchUpdate(string latestVersion, 
									string updateURL, bool beta)
		{
			if (latestVersion == null || latestVersion == String.Empty)
			{
				SysDiag.Trace.WriteLine("Unable to pitch update since the latest version was invalid");
				return;
			}

			if (updateURL == null || updateURL == String.Empty)
			{
				SysDiag.Trace.WriteLine("Unable to pitch update since the update URL was invalid");
				return;
			}

			SysDiag.Trace.WriteLine(String.Format("Pitching download of version {0} from URL {1}.  Beta={2}", 
																latestVersion, updateURL, beta));

			_updateURL = updateURL;
			_updateIsBeta = beta;
			_updateVersion = latestVersion;
		}

		/// <summary>
		/// Reloads the current skin, and the current menu items from plugins
		/// </summary>
		public void Reload()
		{
			// Passing the current ID lets SignalSkinChanges bring the same screen back after the
			// frame is rebuilt.
			SignalSkinChanges(_currentScreenID);
			SingletonMenuManager.Instance.Reload("MainMenu");
		}

		#endregion



		/// <summary>
		/// Sorts objects handed to the frame as children: a ScreenSaver replaces any attached
		/// saver, a ScreenBase becomes a dynamic screen with the default Screen_Exit handler, and
		/// anything else is ignored here.
		/// </summary>
		protected override void AddChildCore(object o)
		{
			ScreenSaver s = o as ScreenSaver;
			if (s != null)
			{
				AttachScreenSaver(s);
				return;
			}

			ScreenBase b = o as ScreenBase;
			if (b == null)
				return;

			AddDynamicScreen(b);
			return;
		}
		
		/// <summary>
		/// Reads ScreenSaverMs from config; a missing value or one at or below zero disables the
		/// saver. Milliseconds become 100-ns ticks for comparison with the time since _lastAction:
		/// 60000 ms gives 600,000,000 ticks, so the saver fires once more than a minute has passed.
		/// Firing goes through the ShowScreenSaver command, which reaches OnShowScreenSaver.
		/// </summary>
		private bool CheckAndShowScreenSaver()
		{
			long ssTime;
			if (!SingletonConfig.Instance.GetPropertyAsLong("ScreenSaverMs", out ssTime))
				ssTime = 0;

			// If they disable it, don't show it
			if (ssTime <= 0)
				return false;
			
			ssTime *= TimeSpan.TicksPerMillisecond;
			if (DateTime.Now.Ticks - _lastAction.Ticks > ssTime)
			{
				StandardCommands.Application.ShowScreenSaver.Fire();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Checks whether the trial period is over and disables features appropriately.
		/// </summary>
		private void UpdateTrialElements()
		{
			UpdateTrialElements(false);
		}

		/// <summary>
		/// Throttles trial syncing to once per _MODE_CHECK_INTERVAL seconds unless forceUpdate is
		/// set: 5 × 10,000,000 gives 50,000,000 ticks, so a call 3 s after the last check returns
		/// early and one 6 s after runs. InitializeMemberVariables forces it so the update screen
		/// and trial window exist before plugin screens load.
		/// </summary>
		private void UpdateTrialElements(bool forceUpdate)
		{
			// Poll for the mode change every 5 secs, or whatever it's set to
			long tsSpan = _MODE_CHECK_INTERVAL * TimeSpan.TicksPerSecond;
			if ((DateTime.Now.Ticks - _lastModeCheck.Ticks <= tsSpan)
				&& (!forceUpdate))
				return;

			_lastModeCheck = DateTime.Now;
			
			SyncUpdateScreen();
			SyncTrialMessageWindow();
		}


		#region Application Launches


		/// <summary>
		/// Builds a launch request for the TV application from registry values under HKLM. When the
		/// GUI executable path is null it falls back to the client variant's key, and when that is
		/// null too it only logs. The #...# tokens go into the command line as written and reach
		/// the Launcher inside the event.
		/// </summary>
		private void LaunchBeyondTV()
		{
			// Launch BeyondTV as a standalone or as a client (default on fail)
			string btvKey = @"Software\RalnoVia Media\Beyond TV";
			if (BeyondTV.BTVGUIExecutablePath == null)
			{
				if (BeyondTV.BTVLinkExecutablePath == null)
				{
					Logging.WriteLog("There was a problem launching Beyond TV.  Please check your Beyond TV installation.");
					return;
				}
				else
					btvKey = @"Software\RalnoVia Media\Beyond TV Link";
			}

			Launcher l = new Launcher();
			l.RegPath = new RegistryValue(Registry.LocalMachine, btvKey, "InstallDir");
			l.RegExeName = new RegistryValue(Registry.LocalMachine, btvKey, "GUIExecutable");
			l.CommandLine = "/beyondmedia /displaymode #DISPLAYMODE# /mode #DISPLAYMODE# ";
			l.CommandLine += "/xpos #XPOSITION# /ypos #YPOSITION# ";
			l.CommandLine += "/width #WIDTH# /height #HEIGHT# ";
			l.CommandLine += "/border #BORDER#";

			LaunchEventArgs args = new LaunchEventArgs(l);
			RaiseLaunchEvent(args);
		}

		
		/// <summary>
		/// Opens the TV application at its guide screen; unlike the launcher above it has no client
		/// fallback and passes no position or size tokens.
		/// </summary>
		private void LaunchBeyondTVGuide()
		{
			if (BeyondTV.BTVGUIExecutablePath == null)
			{
				Logging.WriteLog("There was a problem launching Beyond TV from the MainFrame.");
				return;
			}

			Launcher l = new Launcher();
			l.RegPath = new RegistryValue(Registry.LocalMachine, 
											"Software\\RalnoVia Media\\Beyond TV", "InstallDir");
			l.RegExeName = new RegistryValue(Registry.LocalMachine, 
												"Software\\RalnoVia Media\\Beyond TV", "GUIExecutable");
			l.CommandLine = "/beyondmedia /displaymode #DISPLAYMODE# /mode #DISPLAYMODE# /startscreen guide ";

			LaunchEventArgs args = new LaunchEventArgs(l);
			RaiseLaunchEvent(args);
		}

		/// <summary>
		/// Does nothing when the DVD recording application isn't detected. Building the request and
		/// raising the event share one try block, so an exception, including one from a Launch
		/// subscriber, is logged with its message instead of leaving the key handler.
		/// </summary>
		private void LaunchQuickDVD()
		{
			if (!QuickDVD.HasQuickDVD())
				return;

			try
			{
				Launcher l = new Launcher();
				l.RegFullExecutablePath = new RegistryValue(Registry.LocalMachine, "Software\\ArcSoft\\QuickDVD\\2.0", "AppName");
				l.CommandLine = "/mode #DISPLAYMODE# /xpos #XPOSITION# /ypos #YPOSITION#";
				LaunchEventArgs args = new LaunchEventArgs(l);
				RaiseLaunchEvent(args);
			}
			catch (Exception e)
			{
				Logging.WriteLog("There was an unknown problem starting QuickDVD: " + e.Message);
			}
		}


		#endregion

		private bool DisplayScreen(string screenID, object args)
		{
			return DisplayScreen(screenID, args, 0, 0);
		}

		/// <summary>
		/// Finds the first child that is a ScreenBase with the given ID, under the child list lock,
		/// and returns false if none exists or it is already visible. ScreenArgs is assigned before
		/// the first Load so loading can see them. The hide loop covers the target too when it is a
		/// dynamic screen, so FadeIn must come after it. _currentScreenID isn't touched here;
		/// callers update it after a true return.
		/// </summary>
		private bool DisplayScreen(string screenID, object args, int fadeOutTicks, 
										int fadeInTicks)
		{
			ScreenBase s = null;

			lock (_childWindowsArray)
			{
				foreach (Window w in _childWindowsArray)
				{
					if (w.ID == screenID)
					{
						s = w as ScreenBase;
						if (s != null)
							break;
					}
				}
			}

			if (s == null)
				return false;

			if (s.Visible)
				return false;

			// Set the context to the screen id
			SingletonInputManager.Instance.CurrentContext = screenID;
			s.ScreenArgs = args;

			// Load the screen if it's never been loaded before
			if (!s.IsLoaded)
				s.Load();

			// Toggle visible property on all base screens
			HideBaseScreens(fadeOutTicks);

			// Toggle active/inactive on all screens
			if (_currentScreen != null)
				_currentScreen.Deactivate();
			// The old screen gets Deactivate before the new one becomes current and gets Activate.
			_currentScreen = s;
			s.Activate();

			// Send focus to the new screen
			s.Focus();

			// Fade screen in
			s.FadeIn(fadeInTicks);
			
			return true;
		}

		/// <summary>
		/// Animated windows fade out over fadeTicks (zero from the short overloads) while other
		/// dynamic screens hide at once; only _dynamicScreens is walked, so overlays, the HUD and
		/// the hotbar keep their visibility.
		/// </summary>
		private void HideBaseScreens(int fadeTicks)
		{
			// could cause a problem if we change this to iterate through child windows array
			foreach (Window w in _dynamicScreens)
			{
				if (w is AnimationWindow)
				{
					AnimationWindow a = (AnimationWindow)w;
					a.FadeOut(fadeTicks);
					continue;
				}
				
				w.Visible = false;
			}
		}

		#region Initialization
		/// <summary>
		/// Shared by the constructor and skin reloads. The collections come first because
		/// UpdateTrialElements(true) may add the update screen and trial window through
		/// AddDynamicScreen and AddTopLevelWindow. Plugin screens and overlays load next, then the
		/// fixed windows, default keys and the skin, whose parse needs _optionsMenu and the filled
		/// cancel list. The closing BringToFront calls leave the exit confirmation above the HUD,
		/// overlays and hotbar.
		/// </summary>
		private void InitializeMemberVariables()
		{
			using (PerformanceMonitor perfMon = new PerformanceMonitor())
			{
				_topLevelWindows = new ArrayList();
				_dynamicScreens = new ArrayList();
				_screenDefaults = new Hashtable();
				_screenNav = new Stack();
				// A fresh stack on each run, so a reload drops earlier back history.
				_currentScreenID = null;
				_currentScreen = null;

				UpdateTrialElements(true);

				LoadDynamicScreens();

				// These two windows can live outside of the normal windows creation
				// and should never go away
				Add(SingletonMiniMusicHud.Instance);

				_optionsMenu = new OptionMenu();
				Add(_optionsMenu);
				_optionsMenu.Visible = false;

				Add(SingletonHotbar.Instance);

				/////// Exit Confirmation setup
				_exitConfirmation = new MenuBox();
				Add(_exitConfirmation);
				_exitConfirmation.Message = "Are you sure you want to exit Beyond Media?";
				// AddMenuItem hands back each item's ID; ExitConfirmation_Executed compares
				// args.ID with _noID and _yesNoShowID to act on the choice.
				_exitConfirmation.AddMenuItem("Yes", out _yesID);
				_exitConfirmation.AddMenuItem("Yes, and don't show this message again", out _yesNoShowID);
				_exitConfirmation.AddMenuItem("No", out _noID);

				_exitConfirmation.Visible = false;
				
				_exitConfirmation.Canceled += new MenuBoxEventHandler(ExitConfirmation_Canceled);
				_exitConfirmation.Executed += new MenuBoxEventHandler(ExitConfirmation_Executed);

				/////// Update Installation Setup
				_updateBox = new MenuBox();
				Add(_updateBox);
				_updateBox.Message = "There is a new version of Beyond Media Available";
				_updateBox.AddMenuItem("Yes", out _updateYesID);
				_updateBox.AddMenuItem("No", out _updateNoID);
				_updateBox.Visible = false;

				_updateBox.Canceled += new MenuBoxEventHandler(UpdateBox_Canceled);
				_updateBox.Executed += new MenuBoxEventHandler(UpdateBox_Executed);


				// Setup keys for jump functionality
				_increaseVolumeKeys.Clear();
				// Matching uses KeyData, which carries modifier flags, so Shift plus a listed key
				// doesn't match a bare entry here.
				_increaseVolumeKeys.Add(Keys.Oemplus);
				_increaseVolumeKeys.Add(Keys.Add);

				_decreaseVolumeKeys.Clear();
				_decreaseVolumeKeys.Add(Keys.OemMinus);
				_decreaseVolumeKeys.Add(Keys.Subtract);

				_muteEffectsKeys.Clear();
				_muteEffectsKeys.Add(Keys.Q);

				_muteVolumeKeys.Clear();
				_muteVolumeKeys.Add(Keys.M);

				// Home
				_jumpToHomeKeys.Clear();
				_jumpToHomeKeys.Add(Keys.Home);
				
				// Music
				_jumpToMusicKeys.Clear();
				_jumpToMusicKeys.Add(Keys.F4);
				
				// TV
				_jumpToTVKeys.Clear();
				_jumpToTVKeys.Add(Keys.F5);

				// Video
				_jumpToVideoKeys.Clear();
				_jumpToVideoKeys.Add(Keys.F6);

				// Guide
				_jumpToGuideKeys.Clear();
				_jumpToGuideKeys.Add(Keys.F7);

				// Photo
				_jumpToPhotoKeys.Clear();
				_jumpToPhotoKeys.Add(Keys.F8);

				// Play DVD
				_jumpToPlayDVDKeys.Clear();
				_jumpToPlayDVDKeys.Add(Keys.F9);

				// Record DVD
				_jumpToRecordDVDKeys.Clear();
				_jumpToRecordDVDKeys.Add(Keys.F10);

				// Settings
				_jumpToSettingsKeys.Clear();
				_jumpToSettingsKeys.Add(Keys.F11);
				
				
				// Exit Confirmation
				_confirmationCancelKeys.Clear();
				// The cancel set comes from GlobalKeys and is copied into the exit box by
				// InitializeSkin.
				_confirmationCancelKeys.AddRange(GlobalKeys.Cancel);

				// Reload Skin
				_reloadSkinKeys.Clear();

				// Save Overlay Mode
				_saveOverlayClipKeys.Clear();


				Logging.WriteLog("Initializing the main frame skin");
				// Runs after _optionsMenu and _exitConfirmation exist, since it parses into the
				// options menu and registers cancel keys on the exit box.
				InitializeSkin();

				// The HUD starts hidden; FrameMove lets it run its own frame logic while hidden.
				SingletonMiniMusicHud.Instance.Visible = false;
				SingletonMiniMusicHud.Instance.BringToFront();

				foreach (Window w in _topLevelWindows)
				{
					w.BringToFront();
				}

				SingletonHotbar.Instance.Visible = false;
				SingletonHotbar.Instance.BringToFront();
				SingletonHotbar.Instance.ShowGroup("MainButtons");

				_exitConfirmation.BringToFront();

				// Fired rather than called directly, so it reaches ShowOptionGroupCommand_Execute,
				// which the constructor subscribed before this method first ran and which stays
				// subscribed across reloads.
				StandardCommands.Application.ShowOptionGroupCommand.Fire(new CommandExecuteArgs("MainFrame.Options"));
			}
		}

		/// <summary>
		/// Keeps one saver: an existing one is removed first, and null just detaches. A new saver
		/// is added hidden and appears through the ShowScreenSaver command.
		/// </summary>
		private void AttachScreenSaver(ScreenSaver ss)
		{
			if (_screenSaver != null)
			{
				this.Remove(_screenSaver);
				_screenSaver = null;
			}

			if (ss == null)
				return;
				
			_screenSaver = ss;
			Add(ss);
			ss.Visible = false;
		}

		/// <summary>
		/// Tears down what InitializeMemberVariables built. Trial objects go first, so the update
		/// screen and trial window leave _dynamicScreens and _topLevelWindows before the loops
		/// remove and dispose what remains. The options menu, exit box and update box are removed
		/// but not disposed; InitializeMemberVariables creates new ones.
		/// </summary>
		private void ClearMemberVariables()
		{
			// These windows require specific memory release
			RemoveTrialObjects();

			// Dispose of the top level windows
			foreach (Window w in _topLevelWindows)
			{
				Remove(w);
				IDisposable d = w as IDisposable;
				if (d != null)
					d.Dispose();
			}

			_topLevelWindows.Clear();
			
			// Dispose of the dynamic screens
			foreach (ScreenBase w in _dynamicScreens)
			{
				Remove(w);
				IDisposable d = w as IDisposable;
				if (d != null)
					d.Dispose();
			}

			_dynamicScreens.Clear();

			_screenDefaults.Clear();
			
			_currentScreenID = null;
			_currentScreen = null;

			// These windows can live outside of the normal windows creation
			// and should never go away
			if (_optionsMenu != null)
				Remove(_optionsMenu);
			
			if (_exitConfirmation != null)
				Remove(_exitConfirmation);
			if (_updateBox != null)
				Remove(_updateBox);
			
			// Detaches the current saver; a new one can arrive later through AddChildCore.
			AttachScreenSaver(null);

			// Because we just cleared out all the whole skin,
			// we need to deactivate the last recently used mouse area
			this.RaiseDeactivateMouseEvent();
		}

		/// <summary>
		/// Rebuilds shared rendering and plugin state for a skin change: the skin path is the
		/// SkinFile setting joined to the skins directory, texture, mesh and font caches are
		/// emptied, and the skin layer is disposed and initialized again from that path. The plugin
		/// repository is disposed and filled from a new PluginsLoader; a load failure is only
		/// traced and the reload carries on.
		/// </summary>
		private void ResetSingletons()
		{
			string skinFile;
			SingletonConfig.Instance.GetPropertyAsString("SkinFile", out skinFile);
			string skinFilePath = Path.Combine(Apps.BeyondMedia.SkinsDirectory, skinFile);

			// kill all these cached textures for real textures to load
			SingletonSkinLayer.Instance.Dispose();
			SingletonTextureCache.Instance.Clear();
			SingletonTextureCache.Instance.ClearDiskCache();
			SingletonMeshCache.Instance.Clear();
			SingletonSkinLayer.Instance.Initialize(skinFilePath, Apps.BeyondMedia.SkinsDirectory);
			SingletonFontManager.Instance.Clear();

			// Reset the hotbar
			SingletonHotbar.Instance.ResetSkin();

			// Reset the mini music hud
			SingletonMiniMusicHud.Instance.ResetSkin();

			// clear up any child domains that may have a handle on memory
			SingletonPluginRepository.Instance.Dispose();

			// Reload plugins
			PluginsLoader loader;
			ScreenInfoList lsi;

			using (PerformanceMonitor monitor = new PerformanceMonitor("Loading plugins on skin change"))
			{
				loader = new PluginsLoader();
				try
				{
					lsi = loader.LoadPlugins();
					SingletonPluginRepository.Instance.Initialize(lsi.GetScreens(), lsi.GetMenuItems(),
																	loader.GetSettingsMenuItems(),
																	loader.GetSettingsOptionLists(),
																	loader.GetOverlays());
					
				}
				catch (Exception e)
				{
					SysDiag.Trace.WriteLine("Failed to load plugins on skin change" + "\r\n" + e);
				}		
			}
		}

		/// <summary>
		/// Shared state is reset before the old windows are torn down, and
		/// InitializeMemberVariables then pulls the new plugin screens. The screen ID comes in as a
		/// parameter because ClearMemberVariables sets _currentScreenID to null. Re-navigating with
		/// history kept pushes that null, so a later Back pops null, clears history and shows the
		/// main menu.
		/// </summary>
		private void SignalSkinChanges(string currentScreen)
		{
			ResetSingletons();
			ClearMemberVariables();
			InitializeMemberVariables();
			Bounds = Bounds;	// Cause the window to adjust its children's bounds
			NavigateToScreen(currentScreen, null, false);	// Bring back up the current screen
		}

		/// <summary>
		/// Parses Options.xml from the app data folder into the options menu and MainFrame.xml from
		/// the skin's screen path into this frame; a screen path of "Blue" gives the skins
		/// directory, then Blue, then MainFrame.xml. The cancel keys are added after parsing to the
		/// exit box built earlier in the same initialization.
		/// </summary>
		private void InitializeSkin()
		{
			using (PerformanceMonitor monitor = new PerformanceMonitor())
			{
				Parser.LoadFile( Path.Combine(Apps.BeyondMedia.AppDataDirectory, "Options.xml"), _optionsMenu);

				// File path
				string file = Path.Combine(Apps.BeyondMedia.SkinsDirectory, SingletonSkinLayer.Instance.ScreenPath);
				file = Path.Combine(file, "MainFrame.xml");
				Parser.LoadFile(file, this);

				foreach (Keys k in _confirmationCancelKeys)
				{
					_exitConfirmation.AddCancelKey(k);
				}
			}
		}
		#endregion

		#region Dynamic Screens
		private void AddDynamicScreen(ScreenBase baseScreenObject)
		{
			AddDynamicScreen(baseScreenObject, null);
		}

		/// <summary>
		/// Registers a screen: it joins _dynamicScreens, becomes a hidden child, gets an exit
		/// handler (Screen_Exit unless one is given) and, when its ScreenDefault isn't None,
		/// becomes the target for that default type. A later screen with the same type overwrites
		/// the mapping. Exceptions are logged and swallowed, which can leave a screen partly
		/// registered.
		/// </summary>
		private void AddDynamicScreen(ScreenBase baseScreenObject, EventHandler exitHandler)
		{
			try
			{
				if (exitHandler == null)
					exitHandler = new EventHandler(Screen_Exit);

				_dynamicScreens.Add(baseScreenObject);
				Add(baseScreenObject);
				baseScreenObject.Exit += exitHandler;
				baseScreenObject.Visible = false;

				if (!baseScreenObject.ScreenDefault.Equals(ScreenDefaultType.None))
					_screenDefaults[baseScreenObject.ScreenDefault] = baseScreenObject.ID;
			}
			catch (Exception e)
			{
				Logging.WriteLog("AddDynamicScreen failed on screen: " + baseScreenObject.ID);
				Logging.WriteLog(e.ToString());
			}
		}

		private void RemoveDynamicScreen(ScreenBase baseScreenObject)
		{
			RemoveDynamicScreen(baseScreenObject, null);
		}

		/// <summary>
		/// Undoes the registration: the mapping for the screen's default type goes, the Screen_Exit
		/// handler is detached, and the screen leaves the children and the list. The screen isn't
		/// disposed here.
		/// </summary>
		private void RemoveDynamicScreen(ScreenBase baseScreenObject, EventHandler exitHandler)
		{
			if (!baseScreenObject.ScreenDefault.Equals(ScreenDefaultType.None))
				_screenDefaults.Remove(baseScreenObject.ScreenDefault);
			
			baseScreenObject.Exit -= new EventHandler(Screen_Exit);
			Remove(baseScreenObject);
			_dynamicScreens.Remove(baseScreenObject);
		}

		/// <summary>
		/// Pulls screens and overlays from the plugin repository; each item has its own try block,
		/// so one failing item is logged and the rest still load.
		/// </summary>
		private void LoadDynamicScreens()
		{
			ScreenBase[] screens = SingletonPluginRepository.Instance.GetScreens();

			foreach (ScreenBase s in screens)
			{
				try
				{
					AddDynamicScreen(s);
				}
				catch (Exception e)
				{
					Logging.WriteLog("LoadDynamicScreens failed to load the screen: " + s.ID);
					Logging.WriteLog(e.ToString());
				}
			}

			Window[] tlw = SingletonPluginRepository.Instance.GetOverlays();
			bool visible;
			foreach (Window w in tlw)
			{
				try
				{
					// AddTopLevelWindow forces Visible to true, so the overlay's starting
					// visibility is saved and put back around it.
					visible = w.Visible;
					AddTopLevelWindow(w);
					w.Visible = visible;
				}
				catch (Exception e)
				{
					Logging.WriteLog("LoadDynamicScreens failed to load the top level window: " + w.ID);
					Logging.WriteLog(e.ToString());
				}
			}
		}

		/// <summary>
		/// Handles the ShowScreen command: args.Data must be a ShowScreen with a screen name, or
		/// nothing happens. Unlike default screens, history is kept, so Back returns to the screen
		/// that was current.
		/// </summary>
		private void OnChangeScreen(object sender, CommandExecuteArgs args)
		{
			if (args == null)
				return;

			ShowScreen show = args.Data as ShowScreen;
			if (show == null)
				return;

			if (show.Screen == null)
				return;

			NavigateToScreen(show.Screen, show.ScreenArgs, false, 2500000, 5000000);	// 250 ms fadeout, 500 ms fadein
			return;
		}

		/// <summary>
		/// Handles ShowDefaultScreen command data with zero fade durations.
		/// </summary>
		private void OnShowDefaultScreen(object sender, CommandExecuteArgs args)
		{
			if (args == null)
				return;

			ShowDefaultScreen show = args.Data as ShowDefaultScreen;

			if (show == null)
				return;

			ShowDefaultScreen(show.DefaultScreen, show.ScreenArgs);
		}
		#endregion

		#region Hotbar

		/// <summary>
		/// Screens see SSMsg.Back first and can mark it handled to keep the frame out. Otherwise
		/// NavigateBack decides and the sound reflects the result: Cancel when a screen changed,
		/// NoMove when nothing did, as when the main menu is current and history is empty.
		/// </summary>
		private void BackCommand_Execute(object sender, CommandExecuteArgs args)
		{
			// Give screens a chance to override this command
			SSMsgEvent evt = new SSMsgEvent();
			evt.Message = SSMsg.Back;
			OnSSMsg(evt);
			if (evt.Handled)
				return;

			if (NavigateBack())
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
				return;
			}

			SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
		}

		/// <summary>
		/// Same pattern as Back; ShowDefaultScreen returns false when the main menu is already
		/// current, which gives the NoMove sound.
		/// </summary>
		private void HomeCommand_Execute(object sender, CommandExecuteArgs args)
		{
			// Give screens a chance to override this command
			SSMsgEvent evt = new SSMsgEvent();
			evt.Message = SSMsg.Home;
			OnSSMsg(evt);
			if (evt.Handled)
				return;	// the screen running on top will handle the action

			if (ShowDefaultScreen(ScreenDefaultType.MainMenu))
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
				return;
			}

			SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
		}
		#endregion

		#region Options

		/// <summary>
		/// An int in args.Data becomes the fade duration; null data or another type uses the menu's
		/// default fade. Opening brings the menu to the front first so it draws above other
		/// windows.
		/// </summary>
		private void ToggleOptionsCommand_Execute(object sender, CommandExecuteArgs args)
		{
			if (_optionsMenu == null)
				return;

			if (_optionsMenu.Visible)
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);

				if (args == null || args.Data == null)
					_optionsMenu.FadeOut();
				else if (!(args.Data is int))
					_optionsMenu.FadeOut();
				else
					_optionsMenu.FadeOut((int)args.Data);
			}
			else
			{
				_optionsMenu.BringToFront();
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);

				if (args == null || args.Data == null)
					_optionsMenu.FadeIn();
				else if (!(args.Data is int))
					_optionsMenu.FadeIn();
				else
					_optionsMenu.FadeIn((int)args.Data);
			}
		}

		/// <summary>
		/// Expects a group name string; any other data is ignored.
		/// </summary>
		private void ShowOptionGroupCommand_Execute(object sender, CommandExecuteArgs args)
		{
			string s = args.Data as string;
			
			if (s == null)
				return;

			_optionsMenu.ShowGroup(s);
		}

		private void HideOptionGroupCommand_Execute(object sender, CommandExecuteArgs args)
		{
			string s = args.Data as string;

			if (s == null)
				return;

			_optionsMenu.HideGroup(s);
		}

		/// <summary>
		/// Expects a two-element string array whose strings go in order to GetItemByID; the match
		/// is handed back in args.ReturnData, and other data leaves ReturnData untouched.
		/// </summary>
		private void FindOptionCommand_Execute(object sender, CommandExecuteArgs args)
		{
			string[] s = args.Data as string[];

			if (s == null)
				return;

			if (s.Length != 2)
				return;

			args.ReturnData = _optionsMenu.GetItemByID(s[0], s[1]);
		}

		#endregion

		#region Navigation

		/// <summary>
		/// Pops the previous screen ID; an empty stack, a null entry or a screen that can't be
		/// displayed all fall back to the main menu with a 250 ms fade out and 500 ms fade in.
		/// Trace: main menu shown, ShowScreen to A pushes the main menu ID; Back pops it and shows
		/// the main menu, emptying the stack; a second Back finds it empty and ShowDefaultScreen
		/// returns false because the main menu is current. Nothing is pushed here, so going back
		/// keeps no forward history.
		/// </summary>
		private bool NavigateBack()
		{
			if (_screenNav.Count == 0)
				return ShowDefaultScreen(ScreenDefaultType.MainMenu, 2500000, 5000000);

			string s = _screenNav.Pop() as string;
			if (s == null)
			{
				_screenNav.Clear();
				return ShowDefaultScreen(ScreenDefaultType.MainMenu, 2500000, 5000000);
			}

			// The flag is set before DisplayScreen so it is already in place when the screen loads
			// and activates.
			SetNavigationDirection(s, false);
			if (!DisplayScreen(s, null, 2500000, 5000000))
			{
				_screenNav.Clear();
				return ShowDefaultScreen(ScreenDefaultType.MainMenu, 2500000, 5000000);
			}
			
			_currentScreenID = s;

			return true;
		}

		private bool NavigateToScreen(string screenID, object screenArgs, bool clearState)
		{
			return NavigateToScreen(screenID, screenArgs, clearState, 0, 0);
		}

		/// <summary>
		/// Marks the target as reached forwards, displays it and, only on success, updates history:
		/// clearState empties the stack, otherwise the outgoing ID, possibly null, is pushed. A
		/// failed display leaves history and _currentScreenID as they were.
		/// </summary>
		private bool NavigateToScreen(string screenID, object screenArgs, bool clearState, 
										int fadeOutTicks, int fadeInTicks)
		{
			// Open page
			SetNavigationDirection(screenID, true);
			if (!DisplayScreen(screenID, screenArgs, fadeOutTicks, fadeInTicks))
				return false;

			// Keep track of what pages we've visited since the desktop
			if (clearState)
				_screenNav.Clear();
			else
				_screenNav.Push(_currentScreenID);
			_currentScreenID = screenID;

			return true;
		}
		#endregion


		#region Trial Related Windows

		private void RemoveTrialObjects()
		{
			RemoveTrialMessageWindow();
			RemoveUpdateScreen();
		}


		/// <summary>
		/// Same rule as TryToShowUpdateScreen: only a present, false feature value removes the
		/// screen; otherwise it is created if missing. It is registered here, not shown.
		/// </summary>
		private void SyncUpdateScreen()
		{
			// Should we show an instruction screen?
			bool shouldShowUpdateScreen;
			bool valueFound = SingletonFeatureManager.Instance.
				GetFeatureAsBool(FeatureIndex.ShouldShowUpdateScreen, out shouldShowUpdateScreen);

			// If this is false, it was valid, so we're going to trust it... otherwise, we'll let it through if it's invalid
			if ((valueFound) && (!shouldShowUpdateScreen))
			{
				RemoveUpdateScreen();
				return;
			}

			AddUpdateScreen();
		}

		/// <summary>
		/// Built once, with UpdateScreen_Exit as its exit handler instead of Screen_Exit, and sized
		/// to the frame because it can be added after the last bounds change.
		/// </summary>
		private void AddUpdateScreen()
		{
			if (_updateScreen != null)
				return;

			_updateScreen = new UpdateScreen();

			// Start with the default, can't exit unless they upgrade
			_updateScreen.ID = _START_UPDATE_ID;

			AddDynamicScreen(_updateScreen, new EventHandler(UpdateScreen_Exit));
			_updateScreen.Bounds = this.Bounds;
		}

		/// <summary>
		/// Unregisters and disposes the update screen and clears the field so AddUpdateScreen can
		/// build a new one.
		/// </summary>
		private void RemoveUpdateScreen()
		{
			if (_updateScreen == null)
				return;

			RemoveDynamicScreen(_updateScreen, new EventHandler(UpdateScreen_Exit));
			_updateScreen.Dispose();
			_updateScreen = null;
		}

		/// <summary>
		/// The flag starts false; while the feature leaves it false the trial window is removed,
		/// and when true the window is created or its text refreshed.
		/// </summary>
		private void SyncTrialMessageWindow()
		{
			// While in the critical trial period, show the trial message window
			bool isCritPeriod = false;
			SingletonFeatureManager.Instance.GetFeatureAsBool(FeatureIndex.ShouldShowTrialDaysLeft, out isCritPeriod);

			if (!isCritPeriod)
			{
				RemoveTrialMessageWindow();
				return;
			}

			AddTrialMessageWindow();
		}

		/// <summary>
		/// Text is the remaining day count followed by _TRIAL_MSG_END, so 3 days gives "3 trial
		/// days left"; an existing window only has its text refreshed, which keeps the count
		/// current through the polling in UpdateTrialElements.
		/// </summary>
		private void AddTrialMessageWindow()
		{
			if (_trialMessage != null)
			{
				_trialMessage.Text = SingletonFeatureManager.
									Instance.TrialDaysRemaining.ToString()
									+ _TRIAL_MSG_END;
				return;
			}

			_trialMessage = new TextWindow();
			_trialMessage.Text = SingletonFeatureManager.
									Instance.TrialDaysRemaining.ToString()
									+ _TRIAL_MSG_END;

			AddTopLevelWindow(_trialMessage);
		}

		/// <summary>
		/// The window leaves the list and the children but isn't disposed here.
		/// </summary>
		private void RemoveTrialMessageWindow()
		{
			if (_trialMessage == null)
				return;

			RemoveTopLevelWindow(_trialMessage);
			_trialMessage = null;
		}


		/// <summary>
		/// Needs the box and a pending version and URL; otherwise it returns false and the offer
		/// stays pending. The message is the beta or normal lead text followed by a line with the
		/// running version (Version and Build joined by a dot) and the offered one. Clearing
		/// _updateVersion makes FrameMove show the box once per PitchUpdate; _updateURL stays for
		/// UpdateBox_Executed.
		/// </summary>
		private bool ShowUpdateBox()
		{
			// Make sure we're all set to go
			if (_updateBox == null ||
				_updateVersion == null ||
				_updateURL == null)
				return false;

			// Setup the current version
			string currentVersion = Apps.BeyondMedia.Version +
									"." + Apps.BeyondMedia.Build;

			// Setup message, is there a beta?
			_updateBox.Message = _UPDATE_PRETEXT;
			if (_updateIsBeta)
				_updateBox.Message = _UPDATE_BETA_PRETEXT;

			_updateBox.Message += String.Format("\nYou have version {0}.  " +
											"Would you like to download version {1}?",
											currentVersion, _updateVersion);

			_updateBox.BringToFront();
			_updateBox.FadeIn();
			SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);

			// If the fadein doesn't fail for some reason,
			// we know its displaying, so set back to null
			_updateVersion = null;

			return true;
		}

		#endregion

		#region Core Overrides
		/// <summary>
		/// Sets NavigatingForward on the first ScreenBase child with the given ID, under the child
		/// list lock; an unknown ID changes nothing.
		/// </summary>
		private void SetNavigationDirection(string screenId, bool navigatingForward)
		{
			ScreenBase s;
			lock (_childWindowsArray)
			{
				foreach (Window w in _childWindowsArray)
				{
					s = null;
					if (w.ID != screenId)
						continue;

					s = w as ScreenBase;
					if (s == null)
						continue;

					s.NavigatingForward = navigatingForward;
					break;
				}
			}
		}
		/// <summary>
		/// Starts a separate browser process with the update URL as its only argument.
		/// </summary>
		private void NavigateToUpdateLink(string URL)
		{
			SysDiag.Process p = new SysDiag.Process();
			p.StartInfo.FileName = "iexplore.exe";
			p.StartInfo.Arguments = URL;
			p.Start();
		}

		/// <summary>
		/// While the saver is visible and not fading out it alone gets the frame; when the idle
		/// check fires the saver, the rest of that frame is skipped too, and with no saver attached
		/// the idle check doesn't run. SystemPMOverride, parsed case-insensitively with
		/// VideoAndSlideShow as the default, decides whether a video-active event goes out each
		/// frame; a name that isn't a VideoActiveMode member makes Enum.Parse throw.
		/// </summary>
		public override void FrameMove(DateTime currentTime)
		{
			lock (this)
			{
				if (_screenSaver != null)
				{
					if (_screenSaver.Visible && !_screenSaver.FadingOut)
					{
						_screenSaver.FrameMove(currentTime);
						return;
					}
					else if (CheckAndShowScreenSaver())
						return;
				}
			}

			// Ping the video player
			string pmmode;
			VideoActiveMode opmmode = VideoActiveMode.VideoAndSlideShow;
			if (SingletonConfig.Instance.GetPropertyAsString("SystemPMOverride", out pmmode))
			{
				opmmode = (VideoActiveMode)Enum.Parse(typeof(VideoActiveMode), pmmode, true);
			}

			if (opmmode == VideoActiveMode.Always)
				RaiseVideoActiveEvent();

			base.FrameMove(currentTime);

			// Show the mini music controller if it has music
			if (!SingletonMiniMusicHud.Instance.Visible)
				SingletonMiniMusicHud.Instance.FrameMove(currentTime);

			// Handle all the trial elements
			UpdateTrialElements();

			if (_updateVersion == null)
				return;

			// Do not show the update box until the update version is set.
			ShowUpdateBox();
		}

		/// <summary>
		/// After the base sets its own bounds, every dynamic screen gets the same rectangle so
		/// screens fill the frame; SignalSkinChanges relies on this through Bounds = Bounds.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			base.SetBoundsCore(x, y, width, height);

			Rectangle r = new Rectangle(x, y, width, height);

			foreach (ScreenBase s in _dynamicScreens)
			{
				s.Bounds = r;
			}
		}

		/// <summary>
		/// Reload and overlay-save keys return at once; the remaining checks are separate ifs, so a
		/// key in several lists triggers each matching action. With the default lists F4 alone
		/// opens the music screen but Shift+F4 matches nothing, since KeyData includes modifiers.
		/// The overlay save also needs a non-empty clip directory, and the mini HUD gets the key
		/// last unless it was marked handled.
		/// </summary>
		protected override void OnKeyDownInternal(object sender, KeyEventArgs e)
		{
			// Reload Skin used to reset all components and reload the skin and 
			// plugins
			if (_reloadSkinKeys.Contains(e.KeyData))
			{
				SignalSkinChanges(_currentScreenID);
				return;
			}

			// Overlay mode
			if ((_saveOverlayClipKeys.Contains(e.KeyData)) &&
				(_overlayClipDirectory != null) &&
				(_overlayClipDirectory != String.Empty))
			{
				SaveCoveredRegion(_overlayClipDirectory);
				return;
			}

			// Pass on volume
			if (_increaseVolumeKeys.Contains(e.KeyData))
			{
				SingletonSoundCache.Instance.IncreaseVolume();
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
			}

			if (_decreaseVolumeKeys.Contains(e.KeyData))
			{
				SingletonSoundCache.Instance.DecreaseVolume();
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
			}

			if (_muteEffectsKeys.Contains(e.KeyData))
			{
				// The toggled effects mute is saved to config as "True" or "False", while the
				// master mute below isn't saved.
				SingletonSoundCache.Instance.MuteSoundEffects =
					!SingletonSoundCache.Instance.MuteSoundEffects;
				SingletonConfig.Instance.SetProperty("MuteSoundEffects",
					SingletonSoundCache.Instance.MuteSoundEffects.ToString());
			}

			if (_muteVolumeKeys.Contains(e.KeyData))
			{
				SingletonSoundCache.Instance.Mute =
					!SingletonSoundCache.Instance.Mute;
			}

			// Jump to functionality
			if (_jumpToHomeKeys.Contains(e.KeyData))
				HomeCommand.Fire();

			// TV
			if (_jumpToTVKeys.Contains(e.KeyData))
				LaunchBeyondTV();

			// Videos
			if (_jumpToVideoKeys.Contains(e.KeyData))
			{
				// These jumps use a 250 ms fade out and 500 ms fade in and play Cancel when
				// ShowDefaultScreen returns false, as when no screen registered that default type
				// or it is already current.
				if (ShowDefaultScreen(ScreenDefaultType.VideoBrowser,
										2500000, 5000000))
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
				else
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
			}

			// Music
			if (_jumpToMusicKeys.Contains(e.KeyData))
			{
				if (ShowDefaultScreen(ScreenDefaultType.Music,
										2500000, 5000000))
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
				else
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
			}

			// Photos
			if (_jumpToPhotoKeys.Contains(e.KeyData))
			{
				if (ShowDefaultScreen(ScreenDefaultType.Photos,
										2500000, 5000000))
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
				else
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
			}

			// Play DVD
			if (_jumpToPlayDVDKeys.Contains(e.KeyData))
			{
				if (ShowDefaultScreen(ScreenDefaultType.DVD,
										2500000, 5000000))
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
				else
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
			}

			// Record DVD
			if (_jumpToRecordDVDKeys.Contains(e.KeyData))
			{
				LaunchQuickDVD();
			}

			// Settings
			if (_jumpToSettingsKeys.Contains(e.KeyData))
			{
				if (ShowDefaultScreen(ScreenDefaultType.Settings,
										2500000, 5000000))
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
				else
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
			}

			// Guide
			if (_jumpToGuideKeys.Contains(e.KeyData))
				LaunchBeyondTVGuide();

			// Pass on to the mini music hud
			if (!e.Handled)
				SingletonMiniMusicHud.Instance.OnKeyDown(sender,e);
		}

		/// <summary>
		/// Acts on button release; buttons other than these two pass through without effect.
		/// </summary>
		protected override void OnMouseUpInternal(object sender, MouseEventArgs e)
		{
			// XButton1 = Back
			if (e.Button == MouseButtons.XButton1)
			{
				BackCommand.Fire();
			}
			// Right Click = Toggle Options
			else if (e.Button == MouseButtons.Right)
			{
				StandardCommands.Application.ToggleOptionsCommand.Fire();
			}
		}


		#endregion Core Overrides

		#region Media Overrides

		/// <summary>
		/// Forwards disc insertion to the screen registered as the DVD default, provided it is in
		/// _dynamicScreens and is a DVDScreen; otherwise the event is dropped.
		/// </summary>
		public override void OnMediaInserted()
		{
			string name = _screenDefaults[ScreenDefaultType.DVD] as string;
			if (name == null)
				return;

			ScreenBase screen = null;
			foreach (ScreenBase s in _dynamicScreens)
			{
				if (s.ID == name)
				{
					screen = s;
					break;
				}
			}

			if (screen == null)
				return;

			DVDScreen ds = screen as DVDScreen;
			if (ds == null)
				return;

			ds.DVDPlayer.OnMediaInserted();
		}

		/// <summary>
		/// Same lookup as OnMediaInserted, forwarding removal instead.
		/// </summary>
		public override void OnMediaRemoved()
		{
			string name = _screenDefaults[ScreenDefaultType.DVD] as string;
			if (name == null)
				return;

			ScreenBase screen = null;
			foreach (ScreenBase s in _dynamicScreens)
			{
				if (s.ID == name)
				{
					screen = s;
					break;
				}
			}

			if (screen == null)
				return;

			DVDScreen ds = screen as DVDScreen;
			if (ds == null)
				return;

			ds.DVDPlayer.OnMediaRemoved();
		}

		#endregion


		#region Command Overrides

		/// <summary>
		/// Exit passes up to two gates: when ConfirmOnExit is true the box opens with No
		/// preselected and a 500 ms fade, and ExitConfirmation_Executed handles the answer;
		/// otherwise the shutdown update screen may take over, and only when neither happens does
		/// the base exit run.
		/// </summary>
		protected override void OnApplicationExit(object sender, CommandExecuteArgs args)
		{
			// Handle whether we should take user to update screen or exit confirmation
			bool b;
			SingletonConfig.Instance.GetPropertyAsBool("ConfirmOnExit", out b);
			if (b)
			{
				_exitConfirmation.SetSelectedItem(_noID);
				_exitConfirmation.FadeIn(5000000);
				return;
			}

			if (TryToShowUpdateScreen(true))
				return;

			// Nope, send exit message
			base.OnApplicationExit(sender, args);
		}

		#endregion

		#region Messages


		/// <summary>
		/// With MouseEnabled false, SetCursor messages get the No cursor and a show-cursor event
		/// and stop here without reaching the base; with it true they set the default cursor and
		/// continue. Other messages pass straight to the base.
		/// </summary>
		public override void OnSSMsg(SSMsgEvent msg)
		{
			bool enabled;
			SingletonConfig.Instance.GetPropertyAsBool("MouseEnabled", out enabled);
			if ((msg.Message == SSMsg.SetCursor) && !enabled)
			{
				RaiseSetCursorEvent(Cursors.No);
				RaiseShowCursorEvent();
				return;
			}
			else if (msg.Message == SSMsg.SetCursor)
				RaiseSetCursorEvent(Cursors.Default);

			base.OnSSMsg(msg);
		}
		#endregion Messages

		#region Event Handlers

		/// <summary>
		/// Default exit handler for plugin screens: leaving a screen works like Back.
		/// </summary>
		private void Screen_Exit(object sender, EventArgs e)
		{
			NavigateBack();
		}

		/// <summary>
		/// Runs the full reload with the current screen, the same path as the reload-skin key.
		/// </summary>
		private void wSettingsMenu_SkinChanged(object sender, EventArgs e)
		{
			SignalSkinChanges(_currentScreenID);
		}

		/// <summary>
		/// The four known MainButtons buttons are handled here; clicks from other groups or other
		/// buttons go to screens as an SSHotbarEvent through OnSSMsg.
		/// </summary>
		private void OnHotbarClicked(HotbarClickEventArgs e)
		{
			if (e.GroupID == "MainButtons")
			{
				if (e.ButtonID == "Home")
				{
					HomeCommand.Fire();
					return;
				}
				else if (e.ButtonID == "Back")
				{
					BackCommand.Fire();
					return;
				}
				else if (e.ButtonID == "MaximizeRestore")
				{
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Jump);
					this.RaiseToggleFullScreenEvent();
					return;
				}
				else if (e.ButtonID == "Options")
				{
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
					StandardCommands.Application.ToggleOptionsCommand.Fire();
					return;
				}
			}

			SSHotbarEvent s = new SSHotbarEvent(e);
			OnSSMsg(s);
		}

		private void UpdateBox_Canceled(object sender, MenuBoxEventArgs args)
		{
			SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
			_updateBox.FadeOut();
		}

		/// <summary>
		/// The box fades out for either answer; any item other than No opens the stored update URL.
		/// </summary>
		private void UpdateBox_Executed(object sender, MenuBoxEventArgs args)
		{
			_updateBox.FadeOut();
			if (args.ID == _updateNoID)
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
				return;
			}

			SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
			this.NavigateToUpdateLink(_updateURL);
		}
		/// <summary>
		/// Cancelling fades the box out over 250 ms with no sound and no exit.
		/// </summary>
		private void ExitConfirmation_Canceled(object o, MenuBoxEventArgs args)
		{
			_exitConfirmation.FadeOut(2500000);
		}

		/// <summary>
		/// Any answer other than No exits; the "don't show again" item first writes ConfirmOnExit
		/// as "False" so OnApplicationExit skips the box next time. The shutdown update screen can
		/// still take over before the exit event is raised.
		/// </summary>
		private void ExitConfirmation_Executed(object o, MenuBoxEventArgs args)
		{
			_exitConfirmation.FadeOut(2500000);

			if (args.ID == _noID)
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
				return;
			}

			// Handle whether or not the confirmation is enabled next time
			if (args.ID == _yesNoShowID)
			{
				SingletonConfig.Instance.SetProperty("ConfirmOnExit", false.ToString());
			}

			SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);

			if (TryToShowUpdateScreen(true))
				return;
    		
			// Nope, send exit message
			RaiseExitEvent();
		}

		

		/// <summary>
		/// Decides what leaving the update screen means: a missing or still-forced key-entry
		/// feature exits the program, as does a screen opened with the shutdown ID; otherwise it
		/// goes back like any screen. A forced screen therefore offers no way back into the
		/// interface.
		/// </summary>
		private void UpdateScreen_Exit(object sender, EventArgs args)
		{
			bool shouldForceKeyEntry;
			bool valueFound = SingletonFeatureManager.Instance.
				GetFeatureAsBool(FeatureIndex.ShouldForceKeyEntry, out shouldForceKeyEntry);

			// No valid value, or key entry is still forced: exit
			if ((!valueFound) || (shouldForceKeyEntry))
			{
				RaiseExitEvent();
				return;
			}

			// Shut down request?	
			if (_updateScreen.ID == _SHUTDOWN_UPDATE_ID)
			{
				RaiseExitEvent();
				return;
			}

			NavigateBack();
		}
		/// <summary>
		/// Fades the saver in and raises it above the other children; with no saver attached the
		/// command is ignored. The lock pairs with the one around the saver checks in FrameMove.
		/// </summary>
		private void OnShowScreenSaver(object sender, CommandExecuteArgs e)
		{
			lock (this)
			{
				if (_screenSaver == null)
					return;

				_screenSaver.FadeIn();
				_screenSaver.BringToFront();
			}
		}

		/// <summary>
		/// In this class only this handler and the constructor set _lastAction, so the idle
		/// countdown restarts from each hide.
		/// </summary>
		private void OnHideScreenSaver(object sender, CommandExecuteArgs e)
		{
			lock (this)
			{
				if (_screenSaver == null)
					return;

				_screenSaver.FadeOut();
				_lastAction = DateTime.Now;
			}
		}


		#endregion Event Handlers
		#region Event Senders
		/// <summary>
		/// Invokes the Launch delegate on the calling thread; the subscriber decides what to do
		/// with the Launcher.
		/// </summary>
		private void RaiseLaunchEvent(LaunchEventArgs args)
		{
			if (Launch == null)
				return;

			Launch(this, args);
		}
		#endregion event senders
		#region Member Variables
		 
		// Members
		private ArrayList _topLevelWindows;
		/// <summary>
		/// Plugin screens plus the update screen; DisplayScreen hides these on each switch and
		/// SetBoundsCore sizes them.
		/// </summary>
		private ArrayList _dynamicScreens;
		/// <summary>
		/// Maps a ScreenDefaultType to the ID of the screen that claimed it; filled by
		/// AddDynamicScreen.
		/// </summary>
		private Hashtable _screenDefaults;
		/// <summary>
		/// Back history of screen IDs, most recent on top; it can hold null when navigation runs
		/// with no current screen.
		/// </summary>
		private Stack _screenNav;
		/// <summary>
		/// _currentScreenID is updated by the navigation methods after a successful display, while
		/// _currentScreen is set inside DisplayScreen; both are nulled on teardown.
		/// </summary>
		private string _currentScreenID;
		private ScreenBase _currentScreen;
		
		// Commands
		public static readonly Command BackCommand = SingletonCommandManager.Instance.Register("Navigation.Back");
		/// <summary>
		/// Registered by name with the command manager when the class is first used; keys and
		/// hotbar clicks fire these rather than calling navigation directly.
		/// </summary>
		public static readonly Command HomeCommand = SingletonCommandManager.Instance.Register("Navigation.Home");

		// Launch arguments
		private const string TV_ARGS = "/mode fs /startscreen home";
		private const string VIDEO_ARGS = "/mode fs /startscreen library";
		private const string CLOSE_INTERFACE_ARGS = "/mode none";

		// Exit Confirmation
		private MenuBox _exitConfirmation;
		/// <summary>
		/// Item IDs returned by AddMenuItem for the exit box.
		/// </summary>
		private int _yesID;
		private int _yesNoShowID;
		private int _noID;

		// Update
		private const string _START_UPDATE_ID = "UpdateScreen";
		/// <summary>
		/// One UpdateScreen object switches between these two IDs; the ID it carries tells
		/// UpdateScreen_Exit whether leaving should quit.
		/// </summary>
		private const string _SHUTDOWN_UPDATE_ID = "ShutDownUpdateScreen";
		private UpdateScreen _updateScreen;

		// Trial Message
		private TextWindow _trialMessage;

		// MAIN Menus
		private OptionMenu _optionsMenu;

		// Update Box
		private MenuBox _updateBox;
		private int _updateYesID;
		private int _updateNoID;
		/// <summary>
		/// Non-null only between PitchUpdate and the ShowUpdateBox call that displays the offer.
		/// </summary>
		private string _updateVersion;
		private bool _updateIsBeta;
		private string _updateURL;

		// Helpers
		private ScreenSaver _screenSaver;
		/// <summary>
		/// Start of the current idle period for the screen saver.
		/// </summary>
		private DateTime _lastAction;
		/// <summary>
		/// Time of the last trial sync, compared against _MODE_CHECK_INTERVAL.
		/// </summary>
		private DateTime _lastModeCheck;

		// Localized strings
		private const string _UPDATE_PRETEXT = "There is a new version of Beyond Media available.";
		private const string _UPDATE_BETA_PRETEXT = "There is a new beta version of Beyond Media available.";
		private const string _TRIAL_MSG_END = " trial days left";
		/// <summary>
		/// Seconds between trial syncs in UpdateTrialElements.
		/// </summary>
		private const int _MODE_CHECK_INTERVAL = 5;

		/// <summary>
		/// Key lists tested by OnKeyDownInternal; each starts empty and gets its defaults in
		/// InitializeMemberVariables.
		/// </summary>
		private ArrayList _increaseVolumeKeys = new ArrayList();
		private ArrayList _decreaseVolumeKeys = new ArrayList();
		private ArrayList _muteEffectsKeys = new ArrayList();
		private ArrayList _muteVolumeKeys = new ArrayList();
		private ArrayList _jumpToHomeKeys = new ArrayList();
		private ArrayList _jumpToTVKeys = new ArrayList();
		private ArrayList _jumpToVideoKeys = new ArrayList();
		private ArrayList _jumpToMusicKeys = new ArrayList();
		private ArrayList _jumpToPhotoKeys = new ArrayList();
		private ArrayList _jumpToPlayDVDKeys = new ArrayList();
		private ArrayList _jumpToRecordDVDKeys = new ArrayList();
		private ArrayList _jumpToSettingsKeys = new ArrayList();
		private ArrayList _jumpToGuideKeys = new ArrayList();
		private ArrayList _confirmationCancelKeys = new ArrayList();
		private ArrayList _reloadSkinKeys = new ArrayList();
		private ArrayList _saveOverlayClipKeys = new ArrayList();

		/// <summary>
		/// The directory where overlay clips will be
		/// saved to if in Edit Mode
		/// </summary>
		private string _overlayClipDirectory;
		#endregion
	}
}
