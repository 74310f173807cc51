using System;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using RalnoVia.Apps;
using RalnoVia.Util;
using RalnoVia.Util.Helpers;
using RalnoVia.Firefly.Util;
using RalnoVia.Firefly.Core;
using RalnoVia.Firefly.Remote;
using RalnoVia.Firefly.Settings;

namespace RalnoVia.Firefly.Core
{
	/// <summary>
	/// FireflyMain is the main processing unit in Firefly. It, all at once, controls
	/// the remote, loading of profiles, executes the button presses accordingly, and
	/// notifies consumers of the button changes.
	/// 
	/// It loads most profiles via static methods (hence we do not set up our plug-ins
	/// to use a FireflyMain variable), but it does make sure that our default, global, and
	/// mouse profiles are always loaded first so that they are available to regular profiles
	/// when they go to create a Profile. So, LoadProfiles automatically creates the three profiles
	/// and loads them in before hand (even though it can not set their values until UI initialization).
	/// 
	/// FireflyMain implements the singleton pattern.
	/// </summary>
	public class FireflyMain
	{
		#region Singleton

		//This is for the singleton pattern
		protected static volatile FireflyMain m_ffmInstance = null;
		
		#endregion

		#region Events and Delegates
		
		public delegate void LoadingHandler(double dPercent);
		/// <summary>
		/// We broadcast a LoadingHandler when any of our components are about to take a non-trivial amount of time
		/// to complete. We need to give the caller an oppurtunity to respond to let the user know that
		/// it is not frozen (for example, to update a status bar).
		/// </summary>
		public event LoadingHandler Loading;

		public delegate void ModeChangedHandler(Mode mOldMode, Mode mNewMode);
		/// <summary>
		/// We broadcast a change in Modes whenever the mode is changed.
		/// </summary>
		public event ModeChangedHandler ModeChanged;

		public delegate void DeviceHandler(bool bPluggedIn);
		/// <summary>
		/// We broadcast a change in the attached device state.
		/// </summary>
		public event DeviceHandler Device;
		
		public delegate void ButtonPressedHandler(FireflyButton eButton, FireflyButtonState eState, bool bShowOSD, String sDescription, bool bActionPerformed);
		/// <summary>
		/// ButtonPressedHandler provides anyone interested in the remote's action the means by what the hooked
		/// them self onto the FireflyMain.
		/// </summary>
		public event ButtonPressedHandler ButtonPressed;

		public delegate void ProfileChangedHandler(ProfileBase pbNew, FileSystemEventArgs fsea);
		/// <summary>
		/// Broadcast whenever any profile (including the default/global/mouse) changes.
		/// </summary>
		public event ProfileChangedHandler ProfileChanged;
		#endregion
		
		#region Constructors

		/// <summary>
		/// Since FireflyMain is a singleton, you must use Instance to create it.
		/// </summary>
		protected FireflyMain()
		{
			m_alExcludedWindows = new ArrayList();

			m_pc = new ProfileCollection();

			m_frSource = new NewX10Remote();
			m_frSource.Init();

			// Subscribe to remote events
			m_frSource.ButtonPressed	+= new FireflyRemote.ButtonPressedHandler(OnFireflyButton);
			m_frSource.Device			+= new FireflyRemote.DeviceHandler(OnDevice);

			// Subscribe to application events
			Config.Instance.SettingsChanged	+= new RalnoVia.Util.Helpers.Delegates.EmptyHandler(OnSettingsChanged);
			Config.Instance.ProfileChanged	+= new FileSystemEventHandler(OnProfileChanged);

			// Tell the remote about the current settings
			m_frSource.Channel = Config.Instance.Channel;
		}
		#endregion

		#region Members

		/// <summary>
		/// Returns the singleton object for FireflyMain.
		/// </summary>
		public static FireflyMain Instance
		{
			get
			{
				if ( m_ffmInstance == null )
				{
					m_ffmInstance = new FireflyMain();
				}
				return m_ffmInstance;
			}
		}

		/// <summary>
		/// Determines if the remote's "dongle" (the box connected via USB) is still plugged in.
		/// </summary>
		public bool DonglePresent
		{
			get
			{
				return m_frSource.DonglePresent();
			}
		}

		/// <summary>
		/// Returns/Sets the mode 
		/// </summary>
		public Mode Mode
		{
			get
			{
				return m_mMode;
			}
			set
			{
				if ( value != m_mMode )
				{
					if ( ModeChanged != null )
					{
						foreach( ModeChangedHandler hndlr in ModeChanged.GetInvocationList() )
						{
							try
							{
								hndlr.Invoke( m_mMode, value );
							}
							catch( Exception e )
							{
								AppException.PrintException( e );
							}
						}
					}
					m_mMode = value;
				}
			}
		}

		/// <summary>
		/// Returns the FireflyRemote object being used by FireflyMain
		/// </summary>
		public FireflyRemote Remote
		{
			get
			{
				return m_frSource;
			}
		}

		/// <summary>
		/// Returns the global profile that is used to handle remote buttons
		/// when a regular button is not found.
		/// </summary>
		public DefaultProfile GlobalProfile
		{
			get
			{
				lock(this)
				{
					return m_pGlobal;
				}
			}
		}
		#endregion

		#region Default UI Methods
		/// <summary>
		/// ToggleDefaultUI called by the ToggleFireflyAction to determine
		/// whether to bring up the built-in (minimal) user-interface or not.
		/// Uses the registered default UI window and its show handler to know
		/// if/how to act.
		/// </summary>
		public bool ToggleDefaultUI(IntPtr ipForegroundWindow)
		{
			if ( m_sduih == null || m_ipDefaultUI == IntPtr.Zero )
			{
				Trace.WriteLine("FireflyMain:ToggleDefaultUI can't do anything");
				return false;
			}

			WINDOWPLACEMENT wndplm = new WINDOWPLACEMENT();
			Win32.GetWindowPlacement(m_ipDefaultUI, ref wndplm);		
			if ( 11 == wndplm.showCmd ||
				0 == wndplm.showCmd ||
				6 == wndplm.showCmd ||
				2 == wndplm.showCmd ||
				7 == wndplm.showCmd
				)
			{
				Trace.WriteLine("FireflyMain:ToggleDefaultUI show the UI");
				m_sduih(true);
			}
			else if ( ipForegroundWindow == m_ipDefaultUI )
			{
				Trace.WriteLine("FireflyMain:ToggleDefaultUI hide the UI");
				m_sduih(false);
			}
			else
			{
				Trace.WriteLine("FireflyMain:ToggleDefaultUI grabfocus the UI");
				Win32.GrabFocus( m_ipDefaultUI );
			}
			return true;
		}
		#endregion

		#region Help Methods
		/// <summary>
		/// ToggleHelp called by the ToggleHelpAction to determine whether to
		/// bring up the built-in (minimal) user-interface help screen or not.
		/// </summary>
		public bool ToggleHelp(IntPtr ipHwnd)
		{
			ProfileBase pb = null;
			lock(this)
			{
				// First try to grab the exact profile
				pb = m_pc.GetCurrent(ipHwnd);
				// OK, if we had no matching profile, grab the default
				if ( null == pb )
				{
					pb = m_pDefault;
				}
			}

			if ( m_thh == null || pb == null)
			{
				Trace.WriteLine("FireflyMain:ToggleHelp can't do anything");
				return false;
			}

			if ( m_thh != null )
			{
				m_thh( pb );
			}
			return true;
		}
		#endregion

		#region Mouse Mode Methods

		/// <summary>
		/// ToggleMouseMode switches between the normal mode and the mouse mode.
		/// </summary>
		public bool ToggleMouseMode()
		{
			if ( Mode == Mode.NORMAL )
			{
				Mode = Mode.MOUSE;
			}
			else
			{
				Mode = Mode.NORMAL;
			}
			return true;
		}
		#endregion

		#region UI Methods
		/// <summary>
		/// Registers/Sets the user-interface for action. It provides FireflyMain with all the
		/// information it needs. The IntPtr is the User-Interface's HWND. The delegate is
		/// provided for the toggle action to get us to the appropriate UI state (shown or not, but
		/// for the built-in UI we prefer to just hide the UI).
		/// </summary>
		public void RegisterDefaultUI(Form f, IntPtr ipIn, ShowDefaultUIHandler sduihIn, ToggleHelpHandler thh)
		{
			m_fDefault = f;
			m_sduih = sduihIn;
			m_thh = thh;
			m_ipDefaultUI = ipIn;
			RegisterUI(ipIn);
			m_fDefault.Invoke( new MethodInvoker(RaiseThreadPriority) );
		}

		private void RaiseThreadPriority()
		{
			System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.Highest;
		}

		/// <summary>
		/// Registers a UI with FireflyMain
		/// </summary>
		public void RegisterUI(IntPtr ipIn)
		{
			if ( false == m_alExcludedWindows.Contains(ipIn) )
			{
				m_alExcludedWindows.Add(ipIn);
			}
		}

		/// <summary>
		/// Unregisters the current UI with FireflyMain
		/// </summary>
		public void UnregisterUI(IntPtr ipIn)
		{
			m_alExcludedWindows.Remove(ipIn);
			if ( (IntPtr)ipIn == m_ipDefaultUI )
			{
				m_ipDefaultUI = IntPtr.Zero;
				m_sduih = null;
			}
		}
		#endregion

		#region Profile Methods

		private void LoadProfile(FileInfo fiIn)
		{
			Profile pTmp;
			LoadProfile( out pTmp, fiIn );
		}

		private void LoadProfile( out Profile p, FileInfo fiIn)
		{
			p = null;

			try
			{
				// First, try to load the XML document - we'll want to check multiple attributes
				XmlDocument xdLoad = Xml.WaitForFile(fiIn.FullName);

				// Instantiate the profile
				p = new Profile( xdLoad );
				// If the profile still doesn't have a name, use the filename
				if ( p.Name.Length == 0 )
				{
					// Actually, use the just the filename and nothing more.
					p.Name = Path.GetFileNameWithoutExtension(fiIn.FullName);
				}
				p.Source = fiIn;
				m_pc.Add(p, fiIn.FullName);
			}
			catch(Exception e)
			{
				AppException.PrintException( e, "In " + fiIn.FullName );
			}
		}

		/// <summary>
		/// LoadDefaultProfiles loads the global, default and mouse
		/// profiles into the FireflyMain.
		/// </summary>
		public void LoadDefaultProfiles()
		{
			// Create our default profiles (always autoloaded)
			DefaultProfile.LoadDefaultProfile(out m_pGlobal, Shared._globalProfile);
			DefaultProfile.LoadDefaultProfile(out m_pDefault, Shared._defaultProfile);
			DefaultProfile.LoadDefaultProfile(out m_pMouse, Shared._mouseProfile);
		}

		/// <summary>
		/// LoadProfiles loads the default, global, and mouse profiles
		/// (via LoadDefaultProfiles) and then loads the rest of the
		/// normal profiles and the plug-in profiles.
		/// 
		/// It notifies anyone who is listening with the loading handler
		/// when it completes a significant portion.
		/// </summary>
		public void LoadProfiles()
		{
			FileInfo[] fia = new FileInfo[0];
			try
			{
				DirectoryInfo di = new DirectoryInfo(Firefly.Util.Helpers.hApp.PluginsDirectory);
				fia = di.GetFiles("*.dll");
			}
			catch(Exception e)
			{
				AppException.PrintException(e);
			}

			FileInfo[] fia2 = new FileInfo[0];
			try
			{
				DirectoryInfo di2 = new DirectoryInfo(RalnoVia.Apps.Firefly.FireflyProfilesDirectory);
				fia2 = di2.GetFiles("*" + Shared._profileExtension);
			}
			catch(Exception e)
			{
				AppException.PrintException(e);
			}

			int iMax = 3 + fia2.Length + fia.Length;
			int cur = 0;

			// Technically, there is a small race condition - the receiver could take this up to
			// 100% before the receiver has to finish loading in our defaults, but that doesn't
			// take much time so the receiver likely won't care.
			LoadDefaultProfiles();
			SignalLoading( (double)(cur+=3)/(double)iMax );

			// OK, first load all the plug-ins and we'll overwrite any plug-ins that
			// have the same file name. This will allow a user to customize any plug-in.
			foreach( FileInfo fi in fia )
			{
				try
				{
					ProfileBase pTmp = new PluginProfile(fi.FullName);
					pTmp.Source = fi;
					m_pc.Add(pTmp, fi.FullName);
				}
				catch(Exception e)
				{
					AppException.PrintException(e);
				}
				SignalLoading( (double)(++cur)/(double)iMax );
			}

			// Now load all the user created/modified profiles
			foreach( FileInfo fi in fia2 )
			{
				if ( fi.Name.ToLower() != Shared._defaultProfile.ToLower()+Shared._profileExtension.ToLower() &&
					fi.Name.ToLower() != Shared._globalProfile.ToLower()+Shared._profileExtension.ToLower() &&
					fi.Name.ToLower() != Shared._mouseProfile.ToLower()+Shared._profileExtension.ToLower() )
				{
					LoadProfile(fi);
				}
				SignalLoading( (double)(++cur)/(double)iMax );
			}
		}

		// These methods are basically unused
		protected void LoadDefaultProfile()
		{
		}

		protected void LoadGlobalProfile()
		{
		}

		protected void LoadMouseProfile()
		{
		}
		#endregion

		#region Event-Notification Methods

		private void SignalLoading(double dPercent)
		{
			if ( Loading != null )
			{
				foreach( LoadingHandler hndlr in Loading.GetInvocationList() )
				{
					hndlr( dPercent );
				}
			}
		}

		protected void OnDevice(bool bIn)
		{
			if ( Device != null )
			{
				foreach( DeviceHandler hndlr in Device.GetInvocationList() )
				{
					try
					{
						hndlr( bIn );
					}
					catch(Exception e)
					{
						AppException.PrintException(e);
					}
				}
			}
		}

		/// <summary>
		/// FakeButtonPress is a helper method for debugging
		/// when logging and capturing the code becomes
		/// too cumbersome.
		/// </summary>
		public void FakeButtonPress(FireflyButton fbIn)
		{
			OnFireflyButton( fbIn, FireflyButtonState.Down );
			OnFireflyButton( fbIn, FireflyButtonState.ButtonUp );
		}

		public delegate void ShowDefaultUIHandler(bool bShow);
		public delegate void ToggleHelpHandler(ProfileBase pbCurrent);

		private void OnFireflyButton(FireflyButton fbIn, FireflyButtonState fbsIn)
		{
			// OnFireflyButtonHelper interacts with the UI which is easier if we always
			// hit it via the UI thread.
			if ( m_fDefault != null && m_fDefault.InvokeRequired )
			{
				object[] objs = new object[2];
				objs[0] = fbIn;
				objs[1] = fbsIn;
				m_fDefault.BeginInvoke( new FireflyRemote.ButtonPressedHandler(OnFireflyButton), objs );
				return;
			}
			OnFireflyButtonHelper( fbIn, fbsIn );
		}

		/// <summary>
		/// OnFireflyButton is called by the remote whenever a button is pressed on
		/// the remote. It takes the following steps:
		/// 
		/// 1. It finds the current foreground application
		/// 2. It checks to see if the foreground application is the Firefly.UI (in which
		/// case we don't want to do anything, since we are currently editing the profiles)
		/// 3. On a button press, it tells the system that there is user activity so the
		/// screensaver and power saving do not kick in
		/// 4. Check Mode (if the mode is set to MOUSE, we just go straight to the mouse and skip the regular
		/// processing - we don't want our regular mappings anyway; plus we then still have the defaults and the global)
		/// 5. Now, check to see if we could use it 
		/// 6. Now, we send a button press notification to everyone who is listening, including the current
		/// profile so that they may process it themselves.
		/// </summary>
		private void OnFireflyButtonHelper(FireflyButton fbIn, FireflyButtonState fbsIn)
		{
			IntPtr ipCurrent = Win32.GetForegroundWindow();

			bool bExcluded = m_alExcludedWindows.Contains(ipCurrent);

			String	strDescription	= "";
			bool	bShowOSD		= true;

			Trace.WriteLine("*** State:" + fbsIn.ToString() + " Button:" + fbIn.ToString() + " ***");

			//
			// The user may be giving commands without moving the mouse, so tell the system
			// that there is user activity, or the screensaver will come on.
			//
			if ( fbsIn == FireflyButtonState.Down )		// only once per button press
			{
				Win32.SetThreadExecutionState(ExecutionState.ES_SYSTEM_REQUIRED | ExecutionState.ES_DISPLAY_REQUIRED | ExecutionState.ES_USER_PRESENT);

				// Windows Screensaver
				uint ssEnabledBefore = 0, ssEnabled = 0, ssTime = 0;
				Win32.SystemParametersInfo( SPI.SPI_GETLOWPOWERACTIVE, 0, ref ssEnabledBefore, 0 );	// low-power mode
				Win32.SystemParametersInfo( SPI.SPI_GETPOWEROFFACTIVE, 0, ref ssEnabled, 0 );				// power off system
				Win32.SystemParametersInfo( SPI.SPI_GETSCREENSAVEACTIVE, 0, ref ssTime, 0 );				// screensaver active
				Win32.SystemParametersInfo(SPI.SPI_SETLOWPOWERACTIVE, 0, string.Empty, 0) ;					// low-power mode
				Win32.SystemParametersInfo(SPI.SPI_SETPOWEROFFACTIVE, 0, string.Empty, 0) ;					// power off system
				Win32.SystemParametersInfo(SPI.SPI_SETSCREENSAVEACTIVE, 0, string.Empty, 0);				// screensaver active
				Win32.SystemParametersInfo(SPI.SPI_SETLOWPOWERACTIVE, ssEnabledBefore, string.Empty, 0) ;
				Win32.SystemParametersInfo(SPI.SPI_SETPOWEROFFACTIVE, ssEnabled, string.Empty, 0);
				Win32.SystemParametersInfo(SPI.SPI_SETSCREENSAVEACTIVE, ssTime, string.Empty, 0);
			}

			bool bPerformedAction = false, bFwdToChildren = false;
			if ( Mode == Mode.MOUSE )
			{
				ExecuteDefault(
					m_pMouse,
					ipCurrent,
					fbIn,
					fbsIn,
					ref bShowOSD,
					ref strDescription,
					ref bPerformedAction
					);
			}
			else if ( !bExcluded )
			{
				Execute(
					ipCurrent,
					fbIn,
					fbsIn,
					ref bShowOSD,
					ref strDescription,
					ref bFwdToChildren,
					ref bPerformedAction
					);
			}

			// This tries matching the globals if no regular button could be found.
			if ( !bPerformedAction )
			{
				bool bTempOSD = false;
				String sTempDescription = "";

				FireflyButtonType eType = m_frSource.getButtonType(fbIn);

				ExecuteDefault(
					m_pGlobal,
					ipCurrent,
					fbIn,
					fbsIn,
					ref bTempOSD,
					ref sTempDescription,
					ref bPerformedAction
					);                // Found in Global Profile

				if ( true == bPerformedAction)
				{
					// Note, we let the subscribed-to handle defaults as well.
					strDescription = sTempDescription;
					bShowOSD = bTempOSD;
				}
				else if ( FireflyButtonType.USER_DEFINED == eType )
				{
					strDescription = "No Launcher Mapped";
					bShowOSD = true;
				}
			}

			// This is success or not - always return success!!!
			if ( ButtonPressed != null )
			{
				foreach( ButtonPressedHandler hndlr in ButtonPressed.GetInvocationList() )
				{
					try
					{
						hndlr(
							fbIn,
							fbsIn,
							bShowOSD,
							strDescription,
							bPerformedAction
							);
					}
					catch(Exception e)
					{
						AppException.PrintException(e);
					}
				}
			}
		}

		/// <summary>
		/// Execute called by OnButtonPressed passes the information on
		/// to the ProfileCollection for processing. Then, if no profile
		/// was found, we process the defaults.
		/// </summary>
		protected void Execute(
			IntPtr ipIn,
			FireflyButton fbIn,
			FireflyButtonState fbsIn,
			ref bool bShowOSD,
			ref String sDescription,
			ref bool bFoundProfile,
			ref bool bPerformedAction
			)
		{
			// Notice that we pass on to the profile that was found what it found.
			// We want the PrimaryUI to show the default (not the user's default),
			// unless the user states to show.
			m_pc.Execute(
				ipIn, 
				fbIn, 
				fbsIn, 
				ref bShowOSD,
				ref sDescription,
				ref bFoundProfile, 
				ref bPerformedAction
				);

			// We only want to execute default if we DID NOT find a matching pattern.
			// Not finding a match and not being able to be processed are different.
			if ( bFoundProfile == false )
			{
				// We notify the defaults for the exe'ing in a separate function
				ExecuteDefault(
					m_pDefault, 
					ipIn, 
					fbIn, 
					fbsIn, 
					ref bShowOSD,
					ref sDescription,
					ref bPerformedAction
					);
			}
		}

		/// <summary>
		/// ExecuteDefault called by Execute (in this invocation) and OnFireflyButtonHelper
		/// processes a button-press via a default profile.
		/// </summary>
		protected void ExecuteDefault(
			DefaultProfile dpDefault, 
			IntPtr ipIn,
			FireflyButton fbIn,
			FireflyButtonState fbsIn,
			ref bool bShowOSD,
			ref String sDescription,
			ref bool bAction
			)
		{
			if ( dpDefault != null )
			{
				bool bForwardToChildren = false;
				dpDefault.Execute(
					ipIn,
					fbIn,
					fbsIn,
					ref bShowOSD,
					ref sDescription,
					ref bForwardToChildren,
					ref bAction
					);

				// OSD is not allowed for non-user-definable buttons
				if ( FireflyButtonType.NO_TYPE != m_frSource.getButtonType(fbIn) )
				{
					bShowOSD = false;
				}
			}
			else
			{
				bAction = false;
				return;
			}
		}

		/// <summary>
		/// OnSettingsChanged is necessary to notify the remote to hear
		/// only on a channel that the user has selected.
		/// </summary>
		private void OnSettingsChanged()
		{
			m_frSource.Channel = Config.Instance.Channel;
		}

		private void OnProfileChanged(object o, FileSystemEventArgs fsea)
		{
			// The return value of this is new, deleted, or modified
			ProfileBase pb = null;

			lock(this)
			{
				// Special filenames handled here
				if ( fsea.Name.ToLower() == Shared._globalProfile.ToLower()+Shared._profileExtension.ToLower() )
				{
					// Handling our special filenames
					// Deleting our special files makes no sense
					if ( fsea.ChangeType == WatcherChangeTypes.Deleted )
					{
						return;
					}
					// Global profile always only so its the same thing as reloading
					DefaultProfile.LoadDefaultProfile(out m_pGlobal, Shared._globalProfile);
					pb = m_pGlobal;
				}
				else if ( fsea.Name.ToLower() == Shared._mouseProfile.ToLower()+Shared._profileExtension.ToLower() )
				{
					// Handling our special filenames
					// Deleting our special files makes no sense
					if ( fsea.ChangeType == WatcherChangeTypes.Deleted )
					{
						return;
					}

					// Mouse profile always only so its the same thing as reloading
					DefaultProfile.LoadDefaultProfile(out m_pMouse, Shared._mouseProfile);
					pb = m_pMouse;
				}
				else if ( fsea.Name.ToLower() == Shared._defaultProfile.ToLower()+Shared._profileExtension.ToLower() )
				{
					// Handling our special filenames
					// Deleting our special files makes no sense
					if ( fsea.ChangeType == WatcherChangeTypes.Deleted )
					{
						return;
					}

					// Default profile always only so its the same thing as reloading
					DefaultProfile.LoadDefaultProfile(out m_pDefault, Shared._defaultProfile);
					pb = m_pDefault;
				}
				else
				{
					// A regular, normal profile - delete or renew
					m_pc.Remove(fsea.FullPath);
					if ( fsea.ChangeType != WatcherChangeTypes.Deleted )
					{
						Profile p;
						LoadProfile(out p, new FileInfo(fsea.FullPath));
						pb = p;
					}
				}
			}

			// Do this outside the lock because we don't want double locking
			if ( ProfileChanged != null )
			{
				foreach( ProfileChangedHandler hndlr in ProfileChanged.GetInvocationList() )
				{
					try
					{
						hndlr(pb, fsea);
					}
					catch(Exception e)
					{
						AppException.PrintException(e);
					}
				}
			}
		}
		#endregion

		#region Fields

		private Mode m_mMode = Mode.NORMAL;
		private ProfileCollection m_pc = null;
		private DefaultProfile m_pDefault = null;
		private DefaultProfile m_pGlobal = null;
		private DefaultProfile m_pMouse = null;
		private FireflyRemote m_frSource = null;
		private IntPtr m_ipDefaultUI = IntPtr.Zero;
		private ArrayList m_alExcludedWindows = null;
		private Form m_fDefault = null;
		private ShowDefaultUIHandler m_sduih = null;
		private ToggleHelpHandler m_thh = null;

		#endregion
	}
}
