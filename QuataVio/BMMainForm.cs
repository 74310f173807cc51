/*
 * Hosts the application's main Direct3D window and its whole start-up and shut-down path. Main
 * probes two named mutexes so that only one copy runs and none runs beside the setup wizard. It
 * then initializes the singleton configuration and caches, builds this form, creates the graphics
 * environment and runs it, and afterwards saves settings and disposes the singletons. The
 * device-object overrides pass the Direct3D and DirectSound devices to the cache, skin, font,
 * plugin, menu and sound singletons and to the main frame in a fixed order under lock(this). Two
 * background threads poll, one for license state, pitch-page downloads and the window title and
 * one for a weekly version check, and each is stopped through a flag handshake. Command-line pairs
 * arrive at start-up or are forwarded from a second copy through WM_COPYDATA, and are dispatched
 * to screens, players and window settings.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectSound;
using RalnoVia.Serialization;
using RalnoVia.Configuration;
using RalnoVia.BeyondMedia.net.ralnovia.bm;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Util;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.Action;
using RalnoVia.Commands;
using cStd = RalnoVia.Commands.StandardCommands;
using RalnoVia.Menus;
using RalnoVia.Registration;
using RalnoVia.Util.Helpers;
using RalnoVia.Util;
using RalnoVia.Performance;

namespace RalnoVia.BeyondMedia
{
	using BeyondMedia = RalnoVia.Apps.BeyondMedia;
	using BeyondTV = RalnoVia.Apps.BeyondTV;

	/// <summary>
	/// Main form of the application: owns the polling threads and the single-instance mutex, and
	/// coordinates the singletons' lifetime around the graphics device.
	/// </summary>
	public class BMMainForm : AppForm
	{
		/// <summary>
		/// Runs PollingProc; it is null before Initialize starts it and again after
		/// StopRegistrationStatusPolling, which makes a second stop call a no-op.
		/// </summary>
		private Thread					_registrationPolling;
		private Thread					_updatePolling;
		/// <summary>
		/// Set by MainFrame_OnExit so that the WM_CLOSE following a confirmed exit is no longer
		/// turned back into an Exit command by WndProc.
		/// </summary>
		private bool					_alreadyConfirmedExit	=	false;
		/// <summary>
		/// Handshake flag: the stop method sets it to true, and PollingProc clears it as its last
		/// step, which tells the waiting stop method that the thread has left its loop.
		/// </summary>
		private bool					_stopRegThread			=	false;
		/// <summary>
		/// Same handshake as _stopRegThread, but between StopUpdatePolling and UpdatePollingProc.
		/// </summary>
		private bool					_stopUpdateThread		=	false;

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public BMMainForm() : base("Beyond Media",
							BeyondMedia.Build,
							BeyondMedia.Version,
							BeyondMedia.LoadingImage,
							BeyondMedia.LoadingBarImage,
							BeyondMedia.LoadingBarRect)
		{
			// The monitor times the whole constructor; the splash screen is shown here so it is
			// visible while InitializeComponent and the later device set-up run.
			using (PerformanceMonitor performance = new PerformanceMonitor())
			{
				About.CopyrightInfo	=	"Copyright (c) 2004 RalnoVia Media.  All Rights Reserved\n\nPortions utilize Microsoft Windows Media Technologies.\nCopyright (c) 1999-2002 Microsoft Corporation.  All Rights Reserved";
				Logging.WriteLog("*****Beyond Media Started (Version: " + this.VersionNumber + " Build: " + this.BuildNumber + ") *****");
				ResourceManager rm = new ResourceManager(typeof(BMMainForm));
				Splash.Title = "Beyond Media is Loading";
				Splash.Status = "Beyond Media is loading...";
				Splash.Icon = (Icon)(rm.GetObject("$this.Icon"));
				Splash.Show();

				HelpFilePath = Path.Combine(Application.StartupPath, "Beyond_Media_HelpFile.chm");

				// Form_Load restores the saved window geometry and starts update polling;
				// Form_Closed writes the geometry back to the configuration.
				this.Closed += new EventHandler(Form_Closed);
				this.Load += new EventHandler(Form_Load);

				// Launch commands fired anywhere through this command object are routed to
				// LaunchApplication_Execute, which starts the program with this window's bounds.
				LaunchApplication.ExecuteCommand.Execute += new CommandExecuteHandler(LaunchApplication_Execute);

				InitializeComponent();
			}
		}

		static BMMainForm()
		{
			// A static constructor runs before Main, because Main is a static member of this type,
			// so logging is ready before the first check in Main.
			Logging.Initialize(BeyondMedia.LogDirectory, "BeyondMediaLog", "Beyond Media", BeyondMedia.Version, BeyondMedia.Build, "BeyondMediaLogMutex");
			// Makes the parser resolve namespaces through GetDefaultMapper, which adds this
			// assembly's NamespaceMap to the library default.
			Parser.GetDefaultMapper = new GetDefaultMapperDelegate(GetDefaultMapper);
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Both polling threads are stopped before the base disposes the form, because their loops
		/// read MainFrame and set the window text; any exception is swallowed so the using block in
		/// Main finishes.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					StopRegistrationStatusPolling();
					StopUpdatePolling();
				}

				base.Dispose(disposing);
			}
			catch
			{
			}
		}
		#endregion

		#region Device Objects
		/// <summary>
		/// Called with a new device; the order matters: caches get the device first, then the skin
		/// is loaded, then fonts, plugins, menus built from plugin items, the sound cache on the
		/// DirectSound device, and last the main frame. Splash progress runs from 55 to 95, and any
		/// failure is logged and rethrown.
		/// </summary>
		protected override void InitializeDeviceObjects()
		{
			using (PerformanceMonitor performance = new PerformanceMonitor())
			{
				lock (this)
				{
					try
					{
						base.InitializeDeviceObjects();

						Logging.WriteLog("BMMainForm.InitializeDeviceObjects initializing texture caches.");
						using(PerformanceMonitor performance1 = new PerformanceMonitor("Initializing mesh cache device objects"))
						{
							SingletonMeshCache.Instance.InitializeDeviceObjects(D3Device);	
						}
						SplashProgress(55);
						using(PerformanceMonitor performance1 = new PerformanceMonitor("Initializing texture cache device objects"))
						{
							SingletonTextureCache.Instance.InitializeDeviceObjects(D3Device);	
						}
						using(PerformanceMonitor performance1 = new PerformanceMonitor("Initializing photo cache device objects"))
						{
							SingletonFullPhotoCache.Instance.InitializeDeviceObjects(D3Device);
						}
						SplashProgress(60);
						using(PerformanceMonitor performance1 = new PerformanceMonitor("Initializing icon cache device objects"))
						{
							SingletonIconCache.Instance.InitializeDeviceObjects(D3Device);
						}
						using(PerformanceMonitor performance1 = new PerformanceMonitor("Initializing thumbnail cache device objects"))
						{
							SingletonThumbnailCache.Instance.InitializeDeviceObjects(D3Device);
						}
						SplashProgress(65);
						using(PerformanceMonitor performance1 = new PerformanceMonitor("Initializing album cache device objects"))
						{
							SingletonAlbumCache.Instance.InitializeDeviceObjects(D3Device);
						}
						using(PerformanceMonitor performance1 = new PerformanceMonitor("Initializing skin layer device objects"))
						{
							SingletonSkinLayer.Instance.InitializeDeviceObjects(D3Device);
						}
						SplashProgress(70);

						string path;
						{
							string	skin;
							// The configured skin file name is combined with the skins folder, so
							// a value of "Skin.xml" yields SkinsDirectory\Skin.xml; the folder
							// itself is also passed so the skin layer can resolve related files.
							SingletonConfig.Instance.GetPropertyAsString("SkinFile", out skin);
							path = BeyondMedia.SkinsDirectory;
							path = Path.Combine(path, skin);
						}
						using(PerformanceMonitor performance1 = new PerformanceMonitor("Initializing skin layer"))
						{
							SingletonSkinLayer.Instance.Initialize(path, BeyondMedia.SkinsDirectory);
						}

						Logging.WriteLog("BMMainForm.InitializeDeviceObjects initializing font manager.");
						using(PerformanceMonitor performance1 = new PerformanceMonitor("Initializing font manager"))
						{
							SingletonFontManager.Instance.InitializeDeviceObjects(D3Device);
						}
						SplashProgress(75);
						using(PerformanceMonitor performance1 = new PerformanceMonitor("Loading plugins"))
						{
							PluginsLoader plugins = new PluginsLoader();				
							try
							{
								// If plugin loading throws, the failure is only traced: the
								// repository is left without plugin content and start-up continues
								// to the menus.
								ScreenInfoList screenInfo	=	plugins.LoadPlugins();			
								SingletonPluginRepository.Instance.Initialize(screenInfo.GetScreens(),	//
									screenInfo.GetMenuItems(),									//
									plugins.GetSettingsMenuItems(),								//
									plugins.GetSettingsOptionLists(),							//
									plugins.GetOverlays());										//
							}												
							catch(Exception e)
							{				
								Trace.WriteLine("Failed to load plugins\r\n" + e);				
							}
						}
						SplashProgress(80);

						// The menu definitions are read from Menus.xml in the application data
						// folder.
						string menuPath = Path.Combine(BeyondMedia.AppDataDirectory, "Menus.xml");
						using(PerformanceMonitor performance1 = new PerformanceMonitor("Initializing menu manager"))
						{
							// MenuManager initialization should always be after PluginsLoader
							SingletonMenuManager.Instance.Initialize(menuPath);
						}

						using(PerformanceMonitor performance1 = new PerformanceMonitor("Initializing sound cache device objects"))
						{
							SingletonSoundCache.Instance.InitializeDeviceObjects(DSDevice);
						}
						// Resets the media player after the caches are rebuilt, so nothing is left
						// playing from before the device was recreated.
						SingletonWMPlayer.Instance.Stop();

						SplashProgress(85);

						// A frame is created only when none exists; DeleteDeviceObjects sets
						// MainFrame to null, so a device that is deleted and then created again
						// gets a fresh frame with its Launch handler wired again.
						BMMainFrame mainFrame	=	MainFrame as BMMainFrame;
						if(mainFrame == null)
						{
							using(PerformanceMonitor performance1 = new PerformanceMonitor("Creating MainFrame"))
							{
								mainFrame	=	new BMMainFrame(this);
								mainFrame.Launch	+=	new LaunchEventHandler(MainFrame_Launch);
								MainFrame	=	mainFrame;
							}
						}
						SplashProgress(90);
						using(PerformanceMonitor performance1 = new PerformanceMonitor("Initializing mainFrame device objects"))
						{
							mainFrame.InitializeDeviceObjects(D3Device);
						}

						// fire off BeyondTV
						bool launchBTV;
						// Launching at start-up needs both an installed BeyondTV and the
						// LaunchBTVOnStartup setting; a failure there is rethrown through the
						// catch below.
						SingletonConfig.Instance.GetPropertyAsBool("LaunchBTVOnStartup", out launchBTV);

						if(BeyondTV.HasBeyondTV() == true)	
							if(launchBTV	==	true)
								SilentLaunchBeyondTV();
					}
					catch (Exception m)
					{
						Logging.WriteLog("BMMainForm.InitializeDeviceObjects failed (" + m.ToString() + ")");
						throw m;
					}

					// Reached only when the try block succeeds, since the catch rethrows.
					SplashProgress(95);
				}
			}	
		}

		/// <summary>
		/// Tears down in roughly reverse order of creation: pending thumbnail precache requests are
		/// cleared before the caches, the frame is dropped so the next InitializeDeviceObjects
		/// rebuilds it, and the font manager goes last; exceptions are logged and not rethrown.
		/// </summary>
		protected override void  DeleteDeviceObjects(object sender, EventArgs args)
		{
			try
			{
				lock (this)
				{
					base.DeleteDeviceObjects(sender, args);
                    SingletonThumbnailCache.Instance.ClearPrecacheRequests();

					if(MainFrame != null)
					{
						MainFrame.DeleteDeviceObjects(sender, args);
						MainFrame	=	null;
					}
					SingletonWMPlayer.Instance.Stop();

					SingletonSoundCache.Instance.DeleteDeviceObjects(sender, args);
					SingletonThumbnailCache.Instance.DeleteDeviceObjects(sender, args);
					SingletonIconCache.Instance.DeleteDeviceObjects(sender, args);
					SingletonFullPhotoCache.Instance.DeleteDeviceObjects(sender, args);
					SingletonTextureCache.Instance.DeleteDeviceObjects(sender, args);
					SingletonMeshCache.Instance.DeleteDeviceObjects(sender, args);
					SingletonAlbumCache.Instance.DeleteDeviceObjects(sender, args);
					SingletonSkinLayer.Instance.DeleteDeviceObjects(sender, args);

					SingletonFontManager.Instance.DeleteDeviceObjects(sender, args);
				}
			}
			catch (Exception e)
			{
                Logging.WriteLog("BMMainForm::DeleteDeviceObjects() had an exception: " + e.Message);
			}
		}

		/// <summary>
		/// On device loss only the base, the main frame and the font manager are invalidated here;
		/// any exception is logged and swallowed so the device reset can go on.
		/// </summary>
		protected override void  InvalidateDeviceObjects(object sender, EventArgs args)
		{
			try
			{
				lock (this)
				{
					base.InvalidateDeviceObjects(sender, args);
					MainFrame.InvalidateDeviceObjects(sender, args);

					SingletonFontManager.Instance.InvalidateDeviceObjects(sender, args);
				}
			}
			catch (Exception e)
			{
                Logging.WriteLog("BMMainForm::InvalidateDeviceObjects() had an exception: " + e.Message);
			}
		}

		/// <summary>
		/// Restores fonts before the frame, then sizes the frame to the back buffer; a 1024x768
		/// back buffer gives the bounds (0, 0, 1024, 768). Splash progress 100 ends the loading
		/// display.
		/// </summary>
		protected override void  RestoreDeviceObjects(object sender, EventArgs args)
		{
			using (PerformanceMonitor performance = new PerformanceMonitor())
			{
				lock (this)
				{
					try
					{
						base.RestoreDeviceObjects(sender, args);

						SingletonFontManager.Instance.RestoreDeviceObjects(sender, args);

						MainFrame.RestoreDeviceObjects(sender, args);
						MainFrame.Bounds = new Rectangle(0, 0, D3Device.PresentationParameters.BackBufferWidth, D3Device.PresentationParameters.BackBufferHeight);

						SplashProgress(100);
					}
					catch (Exception e)
					{
						Logging.WriteLog("BMMainForm.RestoreDeviceObjects failed (" + e.ToString() + ")");
						throw e;
					}
				}
			}
		}
		#endregion

		#region Window Messages
		/// <summary>
		/// WM_CLOSE is swallowed (base.WndProc is skipped) in two cases: while ConfirmOnExit is set
		/// and the user has not yet confirmed, when the Exit command is fired instead, and when the
		/// frame chooses to show its update screen. WM_COPYDATA carries the arguments that a second
		/// copy forwards from ExitIfRunning.
		/// </summary>
		protected override void WndProc(ref Message msg)
		{
			if (msg.Msg == (int)hWindow.WindowMessage.WM_CLOSE)
			{
				bool confirmOnExit;
				SingletonConfig.Instance.GetPropertyAsBool("ConfirmOnExit", out confirmOnExit);

				if(confirmOnExit && !_alreadyConfirmedExit)
				{
					cStd.Application.Exit.Fire();
					return;
				}

				BMMainFrame mainFrame = MainFrame as BMMainFrame;
				if(mainFrame != null	&&
					mainFrame.TryToShowUpdateScreen(true))
					return;
			}

			// checking the command line parameters
			if(msg.Msg == (int)hWindow.WindowMessage.WM_COPYDATA)
			{	
				int ident;
				string args	=	hWindow.ParseCopyDataMessage(msg, out ident);
				
				// Only identifier _COMMANDLINE_MESSAGE_IDENT is handled; other copy-data messages
				// are ignored here but still reach base.WndProc.
				switch(ident)
				{	
					case _COMMANDLINE_MESSAGE_IDENT:
					{	
						HandleCommandLineArgs(args);
						break;
					}
				}
			}

			base.WndProc(ref msg);
		}
		#endregion

		#region AppForm Overrides
		protected override void MainFrame_OnExit(object sender, EventArgs args)
		{
			// Recorded before the base handler so the close message it leads to passes through
			// WndProc's confirm check.
			_alreadyConfirmedExit	=	true;
			base.MainFrame_OnExit(sender, args);
		}	

		protected override void ActivateMouse()
		{
		    int tmpTimeout;
			// The mouse timeout and the enabled flag are copied from configuration into the
			// properties before the base applies them.
			SingletonConfig.Instance.GetPropertyAsInt("MouseTimeoutMs", out tmpTimeout);

			bool tmpEnabled;
			SingletonConfig.Instance.GetPropertyAsBool("MouseEnabled", out tmpEnabled);

			this.MouseTimeoutMs	=	tmpTimeout;
			this.MouseEnabled	=	tmpEnabled;

			base.ActivateMouse();
		}

		protected override void BeforeRender()
		{
			// Album and full-photo cache expiration stays off from BeforeRender until the matching
			// AfterRender, that is, while a frame is being drawn.
			base.BeforeRender();

			SingletonAlbumCache.Instance.DisableExpiration();
			SingletonFullPhotoCache.Instance.DisableExpiration();
		}

		protected override void AfterRender()
		{
			base.AfterRender();

			SingletonAlbumCache.Instance.EnableExpiration();
			SingletonFullPhotoCache.Instance.EnableExpiration();
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// OnActivated event called when the form becomes active/foreground
		/// </summary>
		/// <param name="e"></param>
		protected override void OnActivated(EventArgs e)
		{
			// When the BeyondTV shell mutex is held by another process, that program is told,
			// through a no-focus launch, to stop its media while this window is active.
			base.OnActivated (e);
			// check if BeyondTV is running and if we should even bother trying to
			// stop the media playback.
			if (!IsBTVViewscapeRunning())
				return;

			// Stop BTVGUI media playback without gaining focus (only supported in newer builds)
			StopBTVViewscapeMedia();
		}

		/// <summary>
		/// OnClosing event for AppForm
		/// </summary>
		/// <param name="e"></param>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// dispose of the winow from the inside out
			if(MainFrame != null)
				MainFrame.Dispose();

			// The main frame is disposed before the base closing logic runs.
			base.OnClosing (e);
		}
		#endregion

		#region Private Methods
		#region Event Handlers
		private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs args)
		{
			// Only logs: exceptions on the UI thread do not end the application here.
			Logging.LogUnhandledException("Application_ThreadException", args.Exception);
		}

		private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args)
		{
			// Every unhandled exception is logged; only a terminating one also shows the crash
			// report message and asks the message loop to exit.
			Logging.LogUnhandledException("CurrentDomain_UnhandledException", ((Exception) args.ExceptionObject));

			if (args.IsTerminating)
			{
				var message = BeyondMedia.GetReportCrashMessage();
				var caption = BeyondMedia.GetReportCrashCaption();

				MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);

				System.Windows.Forms.Application.Exit();
			}
		}

		/// <summary>
		/// Geometry is restored before the command-line pairs are applied, so explicit width,
		/// height, position or mode arguments override the saved values.
		/// </summary>
		private void Form_Load(object sender, EventArgs args)
		{		
			bool windowed;
			LoadTopLevelPosition(this, out windowed);
			SetWindowedMode(windowed);

			HandleCommandLineArgs();

			// Update polling starts here, not in Initialize, so the form and its frame exist by
			// the time the thread may call PitchUpdate.
			StartUpdatePolling();
		}

		private void Form_Closed(object sender, EventArgs args)
		{	
			// Written into the configuration in memory; FinalizeGUIObjects later saves it to disk.
			SaveTopLevelPosition(this, Windowed, StoredSize, StoredLocation);
		}

		/// <summary>
		/// Handle a command to launch an application
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void LaunchApplication_Execute(object sender, CommandExecuteArgs args)
		{
			// Ignores the command when its data is not a LaunchApplication.
			LaunchApplication app	=	args.Data as LaunchApplication;
			if (app == null)
			{
				return;
			}

			// The flag passed as fullscreen is true whenever the form has a border style other
			// than None; it is passed with the window bounds and the Windowed state.
			bool fullscreen	=	FormBorderStyle != FormBorderStyle.None;

			var launcher = new Launcher();
			launcher.FullExecutablePath = Path.Combine(app.Directory, app.Executable);		
			launcher.CommandLine	=	app.CommandLine;
			launcher.Launch(Location.X,						//
				Location.Y,									//
				Width,										//
				Height,										//
				fullscreen,									//
				Windowed);									//
		}
		
		/// <summary>
		/// Don't assume that the program is invoked at any particular size.
		/// Notify it when it's starting so it can size appropriately.
		/// Then when it's about to quit notify it again so it can un-do anything
		/// it changed (like changing resolution, etc.).
		/// </summary>
		private void MainFrame_Launch(object sender, LaunchEventArgs args)
		{
			// Starts the program that comes with the launch event, giving it this window's
			// position, size and mode; any failure plays the NoMove sound instead of throwing.
			try 
			{
				bool fullscreen	=	FormBorderStyle != FormBorderStyle.None;

				args.ProgramLauncher.Launch(Location.X,			//
					Location.Y,									//
					Width,										//
					Height,										//
					fullscreen,									//
					Windowed);									//
			}
			catch
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
			}
		}
		#endregion
		#region Other Methods			
		// Don't allow the app to run two (or more) instances at once
		public static void ExitIfRunning()
		{
			// A zero timeout probes the named mutex: the first copy keeps it in _singletonMutex
			// until Main releases it after Run; any later copy forwards its arguments to the
			// running window and exits.
			using(PerformanceMonitor performance = new PerformanceMonitor())
			{
				_singletonMutex	=	new Mutex(false, BeyondMedia.MutexName);
				if(_singletonMutex.WaitOne(0, false))
				{
					string cmdLine	=	CommandLineParser.GetCommandLineArgsAsString();
					// A first copy started with "noshow" anywhere in its arguments, in any case,
					// releases the mutex and exits with code 0 at once instead of opening a
					// window.
					if(cmdLine.ToLower().IndexOf("noshow") == -1)
						return;
			
					_singletonMutex.Close();
					_singletonMutex	=	null;
						
					Environment.Exit(0);
				}
				else
				{
					_singletonMutex.Close();
					_singletonMutex	=	null;

					PerformanceMonitor subPerformance = new PerformanceMonitor("Enumerating processes");
					string processName	=	Process.GetCurrentProcess().ProcessName;
					// The list includes the current process, which has no main window yet at this
					// point in Main, so only windows of other copies receive the forwarded
					// arguments.
					Process[] procs		=	Process.GetProcessesByName(processName);
					if(procs.Length > 1)
					{
						bool success;
						foreach(Process proc in procs)
						{
							try
							{
								if(proc.MainWindowHandle != IntPtr.Zero)
								{
									// Focus is taken only when the arguments were forwarded
									// successfully.
									hWindow.ForwardCommandLineArgs(proc.MainWindowHandle, out success);
									if(success)
										hWindow.GrabFocus(proc.MainWindowHandle);
								}
							}
							catch 
							{
								// The previous window may already be closed or its window handle invalid;
								// just make sure that this app doesn't crash.
							}
						}		
					}
					// This monitor is not in a using block, so it is disposed and reported by hand
					// before the exit.
					subPerformance.Dispose();
					subPerformance.Report();
	
					Environment.Exit(0);
				}
			}
		}

		/// <summary>
		/// Check if the Setup Wizard is running. If so, do not allow Ralnovia.exe to run.
		/// </summary>
		private static void ExitIfSetupWizardRunning()
		{
			using(PerformanceMonitor performance = new PerformanceMonitor())
			{
				// Used only as a probe: if the wizard holds the mutex, this copy shows an error
				// and exits; otherwise the mutex is acquired and released straight away.
				Mutex setupWizardRunning	=	new Mutex(false, BeyondMedia.SetupWizardMutexName);

				if (setupWizardRunning.WaitOne(0, false) == false)
				{
					setupWizardRunning.Close();
					MessageBox.Show("The Beyond Media Setup Wizard is currently running.  Beyond Media cannot be run while the Beyond Media Setup Wizard is running.", "Cannot run Beyond Media", MessageBoxButtons.OK, MessageBoxIcon.Error);
					Environment.Exit(0);
				}

				setupWizardRunning.ReleaseMutex();
				setupWizardRunning.Close();
			}
		}

		// Provide default NamespaceMap's
		static private NamespaceMap[] DefaultMap	=	new NamespaceMap[] { new NamespaceMap(Mapper.DefaultNamespace, "QuataVio", "RalnoVia.BeyondMedia") };

		static public Mapper DefaultMapper
		{
			// Builds a new combined mapper on each get, adding DefaultMap to the library default.
			get { return Mapper.DefaultMapper.Combine(DefaultMap); }
		}

		/// <summary>
		/// Provide a built-in way to access the defaut mapper.
		/// </summary>
		public static Mapper GetDefaultMapper(ParserContext pc)
		{
			return DefaultMapper;
		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args) 
		{
			// Order: exit checks, singleton set-up, form construction and Initialize, graphics
			// creation, Run, then FinalizeGUIObjects; the static constructor has already set up
			// logging.
			Trace.WriteLine("Starting the main function");
			// Relative file paths used later resolve against the executable's folder.
			Environment.CurrentDirectory = Application.StartupPath;

			PerformanceMonitor performance = new PerformanceMonitor();

			Trace.WriteLine("Checking to see if we need to exit");
			ExitIfSetupWizardRunning();
			ExitIfRunning();
			Trace.WriteLine("We don't need to exit");

			try
			{
				Trace.WriteLine("Not timed out.  Initializing GUI objects");
				// The singletons must exist before the form is built, because the constructor,
				// Initialize and the device hooks read configuration and caches.
				InitializeGUIObjects();
                using (BMMainForm mainForm = new BMMainForm())
                {
                    mainForm.Initialize();
 
                    // The app had better be able to create the graphics environment!
                    if (mainForm.CreateGraphicsEnvironment() == false)
                    {
                        // Without a graphics environment the form never runs, but
                        // FinalizeGUIObjects below still saves settings and disposes the
                        // singletons.
                        MessageBox.Show("Beyond Media was unable to create the graphics environment.\r\n\r\nPlease make sure you are not running in 256 color mode (8-bit mode) and have\r\nthe latest versions of your video drivers and Managed DirectX 9.", "Beyond Media Graphics Failure");
                    }
                    else
                    {
                        performance.Dispose();
                        // Start-up timing ends just before Run and is written to a new file named
                        // from the "Startup {0}.txt" pattern in the log folder.
                        performance.Report(FileAndFolder.CreateUniqueFileName(BeyondMedia.LogDirectory, "Startup {0}.txt"));
                        SingletonSoundCache.Instance.FinishInit();

                        mainForm.Run();

                        // Releasing the single-instance mutex only after Run returns lets a new
                        // copy start only once this window's message loop has ended.
                        _singletonMutex.ReleaseMutex();
                        _singletonMutex.Close();
                    }
                    FinalizeGUIObjects();
                }
			}
			catch (Exception e)
			{
                // On any failure after the exit checks, the crash message is shown and the
                // single-instance mutex is released so a later start is not turned away.
                Logging.LogUnhandledException("Main", e);

				var message = BeyondMedia.GetReportCrashMessage();
				var caption = BeyondMedia.GetReportCrashCaption();

				MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);

				_singletonMutex.ReleaseMutex();
				_singletonMutex.Close();
			}
		}
		
		/// <summary>
		/// Used for arguments forwarded through WM_COPYDATA; the helper always runs, even when no
		/// pairs are parsed.
		/// </summary>
		private void HandleCommandLineArgs(string args)
		{
			Trace.WriteLine("Command line: " + args);
			Hashtable commandLinePairs	=	CommandLineParser.GetCommandLinePairs(args);
			HandleCommandLineArgsHelper(commandLinePairs);
		}
		
		/// <summary>
		/// Used at start-up; when there are no pairs the helper is skipped, so the screensaver
		/// command is not fired.
		/// </summary>
		private void HandleCommandLineArgs()
		{
			Trace.WriteLine("Command line: " + string.Join(" ", Environment.GetCommandLineArgs()));
			Hashtable commandLinePairs	=	CommandLineParser.GetCommandLinePairs();
			if(commandLinePairs.Count > 0)
				HandleCommandLineArgsHelper(commandLinePairs);
		}

		/// <summary>
		/// Keys are checked one after another, so a single command line can combine several
		/// actions. Sizing comes first so a later mode switch starts from the requested size.
		/// Matching of the mode and startscreen values ignores case, and "startscreen" and
		/// "playdvd" return early when the frame is not a BMMainFrame, which skips every key after
		/// them.
		/// </summary>
		private void HandleCommandLineArgsHelper(Hashtable commandLinePairs)
		{
			//kill the screensaver if this is the first time we started.
			cStd.Application.HideScreenSaver.Fire();

			// handle the sizing params first.
			HandleSizingParams(commandLinePairs);

			string args;
			if(commandLinePairs.Contains("mode"))
			{
				args	=	(string)commandLinePairs["mode"];
				if(args != string.Empty)
				{
					// For example, mode "FS" becomes "fs" and selects SetFullScreenMode; an
					// unknown value changes nothing.
					if(args.ToLower() == "fs")
						SetFullScreenMode();
					else if(args.ToLower() == "windowed")
						SetWindowedMode();
					else if(args.ToLower() == "max")
						SetMaximized();
					else if(args.ToLower() == "min")
						SetMinimized();
				}
			}

			if(commandLinePairs.Contains("startscreen"))
			{
				args	=	(string)commandLinePairs["startscreen"];
				if(args != string.Empty)
				{
					BMMainFrame mainFrame	=	MainFrame as BMMainFrame;
					if(mainFrame == null)
					{
						Logging.WriteLog("Error: Cannot parse command line args if the main frame isn't of the proper type!");
						return;
					}
					
					// "top" is checked on its own, before the if-else chain for the other screen
					// names.
					if(args.ToLower()	==	"top")
						mainFrame.ShowDefaultScreen(ScreenDefaultType.MainMenu);

					if(args.ToLower()	==	"music")
						mainFrame.ShowDefaultScreen(ScreenDefaultType.Music);
					else if(args.ToLower()	==	"photos")
						mainFrame.ShowDefaultScreen(ScreenDefaultType.Photos);
					else if(args.ToLower()	==	"video")
						mainFrame.ShowDefaultScreen(ScreenDefaultType.VideoBrowser);
					else if(args.ToLower()	==	"dvd")
						mainFrame.ShowDefaultScreen(ScreenDefaultType.DVD);
				}
			}

			if(commandLinePairs.Contains("playvideo"))
			{
				args	=	commandLinePairs["playvideo"] as string;
				if(args != string.Empty)
				{
					BMMainFrame mainFrame	=	this.MainFrame as BMMainFrame;
					if(mainFrame != null)
						mainFrame.ShowDefaultScreen(ScreenDefaultType.VideoPlayer);
					// The player screen is shown first when a BMMainFrame exists; the play command
					// is fired in any case with the value as its argument.
					cStd.Player.PlayVideo.Fire(new CommandExecuteArgs(args));
				}
			}
			if(commandLinePairs.Contains("playaudio"))
			{
				args	=	commandLinePairs["playaudio"] as string;
				if(args != string.Empty)
				{
					BMMainFrame mainFrame	=	this.MainFrame as BMMainFrame;
					if(mainFrame != null)					
						mainFrame.ShowDefaultScreen(ScreenDefaultType.Music);
					cStd.Player.PlayAudio.Fire(new CommandExecuteArgs(args));
				}
			}
			if(commandLinePairs.Contains("stopmedia"))
			{
				// "stopmedia" fires all three stop commands; the single-player keys below fire
				// only theirs.
				cStd.Player.StopAudio.Fire();
				cStd.Player.StopVideo.Fire();
				cStd.Player.StopDVD.Fire();
			}
			if(commandLinePairs.Contains("stopaudio"))
			{
				cStd.Player.StopAudio.Fire();
			}
			if(commandLinePairs.Contains("stopvideo"))
			{
				cStd.Player.StopVideo.Fire();
			}
			if(commandLinePairs.Contains("stopdvd"))
			{
				cStd.Player.StopDVD.Fire();
			}
			if(commandLinePairs.Contains("reloadmenu"))
			{
				args	=	commandLinePairs["reloadmenu"] as string;
				// The key's value, which may be empty, is passed straight to the menu manager's
				// Reload.
				SingletonMenuManager.Instance.Reload(args);
			}
			if (commandLinePairs.Contains("registerkey"))
			{
				args	=	commandLinePairs["registerkey"] as string;
				// The main menu is shown only after a successful registration, but UpdateModeState
				// runs whether or not Register succeeded.
				if(SingletonFeatureManager.Instance.Register(args))
				{
					BMMainFrame mainFrame	=	this.MainFrame as BMMainFrame;
					if(mainFrame != null)					
						mainFrame.ShowDefaultScreen(ScreenDefaultType.MainMenu);
				}
				// we need to switch to register mode so let the input manager know that
				SingletonFeatureManager.Instance.UpdateModeState();
			}
			if(commandLinePairs.Contains("playdvd"))
			{
				args	=	commandLinePairs["playdvd"] as string;
				BMMainFrame mainFrame	=	MainFrame as BMMainFrame;
				if(mainFrame == null)
				{
					Logging.WriteLog("Error: Cannot parse command line args if the main frame isn't of the proper type!");
					return;
				}
				
				mainFrame.ShowDefaultScreen(ScreenDefaultType.DVD);

				// A null or empty value fires PlayDVD without arguments; otherwise the value is
				// passed along.
				if(args != null	&&	args	!= string.Empty)
					cStd.Player.PlayDVD.Fire(new CommandExecuteArgs(args));
				else
					cStd.Player.PlayDVD.Fire();
			}
			if(commandLinePairs.Contains("playcd"))
			{
				args = commandLinePairs["playcd"] as string;
				if (args != string.Empty)
				{
					// The NowPlaying screen is shown before the CD playlist is loaded with the
					// key's value.
					var screen = new ShowScreen("NowPlaying");
					screen.Execute();

					SingletonWMPlayer.Instance.LoadPlaylistForCD(args);
				}
			}
		}

		/// <summary>
		/// Each number is parsed with invariant culture, and a value that does not parse is
		/// ignored, so "width=abc" leaves the width unchanged. "border" matches only the exact
		/// lowercase "on" or "off", and "off" also removes the menu.
		/// </summary>
		private void HandleSizingParams(Hashtable commandLinePairs)
		{
			string args;
			if (commandLinePairs.Contains("width"))
			{
				args = (string) commandLinePairs["width"];
				if (args != string.Empty)
				{
					try
					{
						this.Width = Int32.Parse(args, NumberFormatInfo.InvariantInfo);
					}
					catch
					{
					}
				}
			}

			if (commandLinePairs.Contains("height"))
			{
				args = (string) commandLinePairs["height"];
				if (args != string.Empty)
				{
					try
					{
						this.Height	= Int32.Parse(args, NumberFormatInfo.InvariantInfo);
					}
					catch
					{
					}
				}
			}

			if (commandLinePairs.Contains("xpos"))
			{
				args = (string) commandLinePairs["xpos"];
				if (args != string.Empty)
				{
					try
					{
						this.Left = Int32.Parse(args, NumberFormatInfo.InvariantInfo);
					}
					catch
					{
					}
				}
			}

			if (commandLinePairs.Contains("ypos"))
			{
				args = (string) commandLinePairs["ypos"];
				if (args != string.Empty)
				{
					try
					{
						this.Top = Int32.Parse(args, NumberFormatInfo.InvariantInfo);
					}
					catch
					{
					}
				}
			}			

			if(commandLinePairs.Contains("border"))
			{			
				args	=	(string)commandLinePairs["border"];
				if(args != string.Empty)
				{
					if(args == "on")
					{
						BordersOff	=	false;
						this.FormBorderStyle	=	FormBorderStyle.Sizable;
					}
					if(args == "off")
					{
						BordersOff = true;
						this.FormBorderStyle	=	FormBorderStyle.None;
						this.Menu				=	null;
					}
				}
			}
		}


		#region InitializeComponent
		/// <summary>
		/// Sets the default 1024x768 client size and the icon; Form_Load then replaces size and
		/// location with the saved values.
		/// </summary>
		private void InitializeComponent()
		{
			ResourceManager rm = new ResourceManager(typeof(BMMainForm));
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(1024, 768);
			this.Icon = ((System.Drawing.Icon)(rm.GetObject("$this.Icon")));
			this.Name = "BMMainForm";
			this.Text = "Beyond Media";
		}
		#endregion

		/// <summary>
		/// Called by Main after construction and before the graphics environment exists;
		/// registration polling starts here, before the form's handle is created.
		/// </summary>
		private void Initialize()
		{
			using (PerformanceMonitor perf = new PerformanceMonitor())
			{
				InitializeExceptionHandlers(this);
				StartRegistrationStatusPolling();	
				SetOverscanSettings();
				SingletonMediaSearcher.Instance.Initialize(this);
			}
		}


		/// <summary>
		/// A new Thread is a foreground thread by default, so it must be stopped, as Dispose does,
		/// or it keeps the process alive.
		/// </summary>
		private void StartRegistrationStatusPolling()
		{
			this._registrationPolling = new Thread(new ThreadStart(this.PollingProc));
			this._registrationPolling.Name = "Registration Polling Thread";
			this._registrationPolling.Start();
		}

		/// <summary>
		/// Waits up to five seconds, checking every 10 ms, for PollingProc to clear the flag. Its
		/// loop sleeps 1000 ms per pass, so it usually responds within about a second; after the
		/// timeout only a warning is traced and the reference is dropped.
		/// </summary>
		private void StopRegistrationStatusPolling()
		{
			if (_registrationPolling == null)
				return;

			_stopRegThread	=	true;

			// abort after 5 secs as a fall back scenario
			DateTime now				=	DateTime.Now;
			TimeSpan max				=	new TimeSpan(0, 0, 5);			
			while((DateTime.Now - now) <= max && _stopRegThread)
				Thread.Sleep(10);

			if(_stopRegThread)
				Trace.WriteLine("WARNING: Could NOT stop the Registration thread!");
		
			_registrationPolling = null;
		}

		/// <summary>
		/// Three schedules share one loop that wakes each second: pitch-page downloads every 1440
		/// minutes (one day), license sync every 1440 minutes, and a registration check every 5
		/// seconds. All three start at Now, so each is due on the first pass or on the next one a
		/// second later.
		/// </summary>
		private void PollingProc()
		{
			DateTime syncNextTime			=	DateTime.Now;
			TimeSpan syncTimeSpan			=	TimeSpan.FromMinutes(_SYNCNET_CHECK_INTERVAL);

			DateTime lastCheckTime			=	DateTime.Now;
			TimeSpan	checkTimeSpan		=	TimeSpan.FromSeconds(_REGISTRATION_CHECK_INTERVAL);

			DateTime pitchPageNextTime		=	DateTime.Now;
			TimeSpan pitchPageTimeSpan		=	TimeSpan.FromMinutes(_PITCHPAGE_CHECK_INTERVAL);


			FileDownloader fileDownloader	=	new FileDownloader();
			fileDownloader.DefaultFilesPath =	BeyondMedia.PitchPageDefaultDirectory;
			fileDownloader.DownloadedFilesPath	=	BeyondMedia.PitchPageDownloadDirectory;
			fileDownloader.FinalFilesPath	=	BeyondMedia.PitchPageFinalDirectory;

			string basePitchBaseURL;
			SingletonConfig.Instance.GetPropertyAsString("PitchPages", out basePitchBaseURL);

			fileDownloader.BaseURL			=	basePitchBaseURL;

			try
			{
				while(!_stopRegThread)
				{
					if(DateTime.Now > pitchPageNextTime)
					{
						// Next times advance from the previous scheduled time, not from now, so a
						// stalled loop catches up: after a 20-second stall the 5-second check runs
						// on four passes in a row.
						pitchPageNextTime		=	pitchPageNextTime.Add(pitchPageTimeSpan);
						fileDownloader.StartUpdate();
					}
					if(DateTime.Now > syncNextTime)
					{
						syncNextTime			=	syncNextTime.Add(syncTimeSpan);
						SingletonFeatureManager.Instance.SyncLicenseMode();
					}					
					if(DateTime.Now > lastCheckTime)
					{
						lastCheckTime	=	lastCheckTime.Add(checkTimeSpan);
						BMMainFrame frame			=	MainFrame as BMMainFrame;
						if(frame != null && IsHandleCreated)		// on the form's thread: a screen's activation waits for it
							BeginInvoke(new MethodInvoker(delegate { frame.TryToForceKeyEntry(); }));

						// The title is the feature's mode name, or "Beyond Media" when the feature
						// is missing; with trial display on and 12 days left, " (12 days
						// remaining)" is appended.
						string mode;
						if(SingletonFeatureManager.Instance.GetFeature(FeatureIndex.ModeName, out mode) == false)
							mode = "Beyond Media";

						bool showTrial;
						SingletonFeatureManager.Instance.GetFeatureAsBool(FeatureIndex.ShouldShowTrialDaysLeft, out showTrial);
						if(showTrial)
							mode	+=	" (" + SingletonFeatureManager.Instance.TrialDaysRemaining.ToString() + " days remaining)";

						this.Text	=	mode;
					}
					Thread.Sleep(1000);
				}
			}
			catch(System.Threading.ThreadAbortException)
			{
				// If this thread somehow still gets aborted, reset the abort request and let the thread die
				System.Threading.Thread.ResetAbort();
				try {
					// The downloader is stopped only on this abort path; any error from it is
					// ignored.
					fileDownloader.StopUpdate();
				} catch {
				}
			}
			catch(Exception e) 
			{ 
  				Logging.LogUnhandledException("RegistrationCheckerProc", e);
			}

			// Clearing the flag is the signal that StopRegistrationStatusPolling waits for.
			_stopRegThread	=	false;
		}
		#region Auto Updater
		private void StartUpdatePolling()
		{
			Trace.WriteLine("Starting update proc");
			// Started from Form_Load and stopped by Dispose through StopUpdatePolling.
			this._updatePolling = new Thread(new ThreadStart(this.UpdatePollingProc));
			this._updatePolling.Name = "Update Polling Thread";
			this._updatePolling.Start();
		}
		
		private void StopUpdatePolling()
		{
			if (_updatePolling == null)
				return;

			// Same five-second wait as StopRegistrationStatusPolling; this loop sleeps only 100 ms
			// per pass, so it usually stops quickly unless a web request is in progress.
			_stopUpdateThread	=	true;

			// abort after 5 secs as a fall back scenario
			DateTime now				=	DateTime.Now;
			TimeSpan max				=	new TimeSpan(0, 0, 5);			
			while((DateTime.Now - now) <= max && _stopUpdateThread)
				Thread.Sleep(10);

			if(_stopUpdateThread)
				Trace.WriteLine("WARNING: Could NOT stop the Update thread!");
		
			_updatePolling = null;
		}

		/// <summary>
		/// Checks for a newer build once a week and, when one exists, asks the main frame to pitch
		/// the update; each missing or empty XML part is traced and the check ends until the next
		/// week.
		/// </summary>
		private void UpdatePollingProc()
		{
			VersionInfo vi		=	new VersionInfo();

			string newURLSnippet;
			// The feature holds the name of a configuration key; when that key holds a base
			// address, the file-name part of the default Url is appended to it by plain
			// concatenation, so the base needs its own trailing separator.
			if(SingletonFeatureManager.Instance.GetFeature(FeatureIndex.BaseURLKey, out newURLSnippet))
			{
				string newBaseURL;
				if(SingletonConfig.Instance.GetPropertyAsString(newURLSnippet, out newBaseURL))
				{
					string oldVersionFilename	=	Path.GetFileName(vi.Url);
					vi.Url	=	newBaseURL + oldVersionFilename;
				}
			}

			TimeSpan checkTimeSpan		=	new TimeSpan(7, 0, 0, 0, 0);
			// Starting at tick zero makes the first pass run a check at once; lastCheckTime is set
			// before the request, so a failed request waits a full week.
			DateTime lastCheckTime		=	new DateTime(0);

			try
			{
				while(!_stopUpdateThread)
				{
					if(DateTime.Now - lastCheckTime >= checkTimeSpan)
					{
						lastCheckTime			=	DateTime.Now;

						Logging.WriteLog("Checking for the latest version of Beyond Media.");
						XmlElement versionInfo	=	null;
						try
						{
							// The second argument is the text "False".
							versionInfo			=	vi.GetVersionInfo(_BM_APP_ID, false.ToString());
						}
						catch(Exception e)
						{
							Trace.WriteLine("UpdatePollingProc - GetVersionInfo had an exception: " + e);
							Thread.Sleep(100);
							continue;
						}

						if(versionInfo == null)
						{
							Trace.WriteLine("UpdatePollingProc - GetVersionInfo web service returned null");
						}
						else
						{
							// The XML that we get back is a complex multi-program response, possibly containing
							// version checks for many different apps.  Dig down to get the right piece and get
							// the fields we're really interested in.
							XmlNode version	=	versionInfo.SelectSingleNode(_UPDATE_BMVERSION_ID);
							if(version == null)
							{
								XmlNode retCode	=	versionInfo.SelectSingleNode(_UPDATE_RETCODE_ID);
								if(retCode == null)
								{
									Trace.WriteLine("UpdatePollingProc - GetVersionInfo failed with no return code");
								}
								else
								{
									Trace.WriteLine("UpdatePollingProc - GetVersionInfo failed with return code: " + retCode.InnerText);
								}
							}
							else
							{
								XmlNode updateURLElt	=	version.SelectSingleNode(_UPDATE_URL_ID);
								string updateURL;
								if((updateURLElt == null)	||
									(updateURLElt.InnerText == null) ||
									(updateURLElt.InnerText == string.Empty))
								{
									Trace.WriteLine("UpdatePollingProc - GetVersionInfo failed to return an update URL");
								}
								else
								{
									updateURL			=	updateURLElt.InnerText;
		
									XmlNode newVersionElt	=	version.SelectSingleNode(_UPDATE_VERSION_ID);
									string newVersion;
									if((newVersionElt == null)	||
										(newVersionElt.InnerText == null) ||
										(newVersionElt.InnerText == string.Empty))
									{
										Trace.WriteLine("UpdatePollingProc - GetVersionInfo failed to return a current version");
									}
									else 
									{
										newVersion		=	newVersionElt.InnerText;
										if(NeedToUpdate(newVersion) == false)
										{
											Trace.WriteLine(string.Format("UpdatePollingProc - version {0} is up to date",
												newVersion));
											Logging.WriteLog("Version check complete.  You have the latest version of Beyond Media.");
										}
										else if(MainFrame == null)
										{
											Trace.WriteLine("UpdatePollingProc - unable to pitch update because the main frame was not found.");
										}
										else
										{
											BMMainFrame mainFrame	=	MainFrame as BMMainFrame;
											if(mainFrame == null)
											{
												Trace.WriteLine("UpdatePollingProc - unable to pitch update because the main frame could not be cast.");
											}
											else
											{
												// Called only when the reported build is newer and
												// MainFrame is a BMMainFrame; the third argument is
												// false.
												mainFrame.PitchUpdate(newVersion, updateURL, false);
												Logging.WriteLog("Version check complete.  You do NOT have the latest version of Beyond Media.  Please update to " + 
													newVersion + " at " + updateURL + " as soon as possible");
											}
										}
									}
								}
							}	
						}
					}	

					// A 100 ms sleep keeps the stop flag checked often while only one check runs
					// per week.
					Thread.Sleep(100);
				}
			}
			catch(System.Threading.ThreadAbortException)
			{
				// If this thread somehow still gets aborted, reset the abort request and let the thread die
				System.Threading.Thread.ResetAbort();
			}
			catch(Exception e) 
			{ 
				Logging.LogUnhandledException("UpdatePollingProc", e);
			}

			_stopUpdateThread	=	false;
		}

		/// <summary>
		/// The build is the text after the last '.': "2.1.0.1350" gives 1350, and if the current
		/// BuildNumber parses to 1300 the result is true. No dot, a leading dot or a trailing dot
		/// gives false; a build that is not a number throws FormatException, which reaches
		/// UpdatePollingProc's outer catch, is logged, and ends that loop.
		/// </summary>
		private bool NeedToUpdate(string latestVersion)
		{
			int pos	=	latestVersion.LastIndexOf('.');
			if(pos <= 0)
			{
				Trace.WriteLine("NeedToUpdate - unable to find the build number from " + latestVersion);
			}
			else
			{
				string latestBuild	=	latestVersion.Substring(pos + 1);
				if((latestBuild == null) || (latestBuild == string.Empty))
				{
					Trace.WriteLine("NeedToUpdate - invalid build number in " + latestVersion);
				}
				else
				{
					int currentBuild	=	Int32.Parse(BuildNumber, NumberFormatInfo.InvariantInfo);
					int availableBuild	=	Int32.Parse(latestBuild, NumberFormatInfo.InvariantInfo);

					if(currentBuild < availableBuild)
					{
						Trace.WriteLine("NeedToUpdate - build " + BuildNumber + " should be replaced with " + latestBuild);						
						return true;
					}
				}
			}
			return false;
		}
		#endregion

		private static void InitializeExceptionHandlers(BMMainForm form)
		{
			// The thread-exception handler is static; the domain handler is bound to this form
			// instance.
			Application.ThreadException						+= new ThreadExceptionEventHandler(Application_ThreadException);
			AppDomain.CurrentDomain.UnhandledException		+= new UnhandledExceptionEventHandler(form.CurrentDomain_UnhandledException);
		}

		/// <summary>
		/// The feature manager and configuration come first, because the rest reads settings from
		/// them. Urls.xml is added on top of the two configuration files. Mute and volume are set
		/// before the sound cache loads its sounds, and the input manager comes last with its
		/// bindings file and the current input profile, which replaces the older profile names.
		/// </summary>
		private static void InitializeGUIObjects()
		{
			string tmpFile;
			bool mute;
			int volume;
			using (PerformanceMonitor perf = new PerformanceMonitor())
			{
				using (PerformanceMonitor p = new PerformanceMonitor("Initializing feature manager"))
				{
					Trace.WriteLine("Initializing feature manager");
					SingletonFeatureManager.Instance.Initialize();
				}

				using (PerformanceMonitor p = new PerformanceMonitor("Initializing configuration"))
				{
					Trace.WriteLine("Initializing configuration");
					SingletonConfig.Instance.Initialize(Path.Combine(BeyondMedia.AppDataDirectory, "BeyondMediaSettings.xml"), Path.Combine(BeyondMedia.AppDataDirectory, "Configuration.xml"));
				}

				using (PerformanceMonitor p = new PerformanceMonitor("Appending URLs"))
				{
					Trace.WriteLine("Appending URLs");
					SingletonConfig.Instance.AddProperties(Path.Combine(BeyondMedia.AppDataDirectory, "Urls.xml"));
				}

				Trace.WriteLine("Getting volume settings");
				SingletonConfig.Instance.GetPropertyAsBool("MuteSoundEffects", out mute);
				SingletonConfig.Instance.GetPropertyAsInt("Volume", out volume);

				Trace.WriteLine("Setting intitial mute");
				SingletonSoundCache.Instance.MuteSoundEffects = mute;

				Trace.WriteLine("Setting initial volume");
				SingletonSoundCache.Instance.Volume = volume;

				using (PerformanceMonitor p = new PerformanceMonitor("Initializing sound cache"))
				{
					Trace.WriteLine("Initializing the sound cache");
					SingletonSoundCache.Instance.Initialize(BeyondMedia.SoundsDirectory);
				}

				using (PerformanceMonitor p = new PerformanceMonitor("Initializing mesh cache"))
				{
					SingletonMeshCache.Instance.Initialize();
				}

				using (PerformanceMonitor p = new PerformanceMonitor("Initializing texture cache"))
				{
					SingletonTextureCache.Instance.Initialize();
				}

				using (PerformanceMonitor p = new PerformanceMonitor("Initializing photo cache"))
				{
					SingletonFullPhotoCache.Instance.Initialize();
				}

				using (PerformanceMonitor p = new PerformanceMonitor("Initializing icon cache"))
				{
					SingletonIconCache.Instance.Initialize();
				}

				using (PerformanceMonitor p = new PerformanceMonitor("Initializing thumbnail cache"))
				{
					SingletonThumbnailCache.Instance.Initialize();
				}

				using (PerformanceMonitor p = new PerformanceMonitor("Initializing album cache"))
				{
					SingletonAlbumCache.Instance.Initialize();
				}

				tmpFile	= BeyondMedia.AppDataDirectory;
				tmpFile = Path.Combine(tmpFile, "InputBindings.xml");

				using (PerformanceMonitor p = new PerformanceMonitor("Initializing input manager"))
				{
					SingletonInputManager.Instance.Initialize(tmpFile);
					SingletonInputManager.Instance.EnsureFireflyProfile(Path.Combine(BeyondMedia.InstallDirectory, CurrentFireflyProfile), OldFireflyProfiles);
				}
			}
		}

		/// <summary>
		/// The sound cache's current mute and volume are copied back into configuration before
		/// Save, so changes made while running are kept. Configuration is disposed only after
		/// saving, and the feature manager goes last.
		/// </summary>
		private static void FinalizeGUIObjects()
		{
			SingletonConfig.Instance.SetProperty("MuteSoundEffects", SingletonSoundCache.Instance.MuteSoundEffects.ToString());
			SingletonConfig.Instance.SetProperty("Volume", SingletonSoundCache.Instance.Volume.ToString());

			// persist the settings to disk
			SingletonConfig.Instance.Save();

			// banish the demons	
			SingletonPluginRepository.Instance.Dispose();
			SingletonConfig.Instance.Dispose();

			SingletonThumbnailCache.Instance.Dispose();
			SingletonIconCache.Instance.Dispose();
			SingletonFullPhotoCache.Instance.Dispose();
			SingletonTextureCache.Instance.Dispose();
			SingletonMeshCache.Instance.Dispose();
			SingletonAlbumCache.Instance.Dispose();
			SingletonSkinLayer.Instance.Dispose();
			SingletonSoundCache.Instance.Dispose();
			SingletonFeatureManager.Instance.Dispose();
		}

		private void SaveTopLevelPosition(Form input, bool windowed, Size storedSize, Point storedLocation)
		{
			Point outLoc;
			Size outSize;

			// When TrueWinStateOverride is true the condition is always false, so the stored size
			// and location are written; otherwise a windowed form writes its current size and
			// location.
			if (BeyondMedia.TrueWinStateOverride ==	true ? false : Windowed)
			{
				outSize	=	new Size(input.Size.Width, input.Size.Height);
				outLoc	=   new Point(input.Location.X, input.Location.Y);
			}
			else
			{
				outSize	=	StoredSize;
				outLoc	=   StoredLocation;
			}

			SingletonConfig.Instance.SetProperty("TopLevelWindowed",		Windowed.ToString());
			// The window state is saved as its enum name, which LoadTopLevelPosition parses back
			// without regard to case.
			SingletonConfig.Instance.SetProperty("TopLevelWindowState",	input.WindowState.ToString());
			SingletonConfig.Instance.SetProperty("TopLevelHeight",			outSize.Height.ToString());
			SingletonConfig.Instance.SetProperty("TopLevelWidth",			outSize.Width.ToString());			
			SingletonConfig.Instance.SetProperty("TopLevelX",				outLoc.X.ToString());
			SingletonConfig.Instance.SetProperty("TopLevelY",				outLoc.Y.ToString());
		}

		/// <summary>
		/// Location (0, 0) and windowed = false are set first, so they remain in effect if any read
		/// below throws; the catch swallows errors and the method always returns true.
		/// </summary>
		private bool LoadTopLevelPosition(Form input, out bool windowed)
		{
			input.Location	=	new Point(0, 0);
			windowed		=	false;

			try
			{
				SingletonConfig.Instance.GetPropertyAsBool("TopLevelWindowed", out windowed);
				int tmpInt;
				SingletonConfig.Instance.GetPropertyAsInt("TopLevelWidth", out tmpInt);
				int tmpInt2;
				SingletonConfig.Instance.GetPropertyAsInt("TopLevelHeight", out tmpInt2);
			
				input.Size		=	new Size(tmpInt, tmpInt2);

				SingletonConfig.Instance.GetPropertyAsInt("TopLevelX", out tmpInt);
				SingletonConfig.Instance.GetPropertyAsInt("TopLevelY", out tmpInt2);
				input.Location	=	new Point(tmpInt, tmpInt2);

				FormWindowState tmpState	=	FormWindowState.Normal;
				
				string tmpString;
				if(SingletonConfig.Instance.GetPropertyAsString("TopLevelWindowState", out tmpString))
					tmpState	=	(FormWindowState) Enum.Parse(typeof(FormWindowState), tmpString, true);
				
				input.WindowState	=	tmpState;

				// verify that the saved location is on the available screens
				if(input.Right < Screen.GetWorkingArea(input.Bounds).Left ||
					input.Left > Screen.GetWorkingArea(input.Bounds).Right ||
					input.Bottom < Screen.GetWorkingArea(input.Bounds).Top ||
					input.Top > Screen.GetWorkingArea(input.Bounds).Bottom)
				{
					//if we can't find this window, set to the primary screen's bounds.
					input.Bounds = Screen.PrimaryScreen.Bounds;

				}
			}
			catch
			{
			}

			return true;
		}
		private void SetOverscanSettings()
		{
			// The four overscan adjustments are copied from configuration into the AdjustLeft,
			// AdjustRight, AdjustTop and AdjustBottom properties.
			int tmpInt;
			SingletonConfig.Instance.GetPropertyAsInt("OverscanLeftAdjustor", out tmpInt);
			this.AdjustLeft	=	tmpInt;
			SingletonConfig.Instance.GetPropertyAsInt("OverscanRightAdjustor", out tmpInt);
			this.AdjustRight	=	tmpInt;
			SingletonConfig.Instance.GetPropertyAsInt("OverscanTopAdjustor", out tmpInt);
			this.AdjustTop	=	tmpInt;
			SingletonConfig.Instance.GetPropertyAsInt("OverscanBottomAdjustor", out tmpInt);
			this.AdjustBottom	=	tmpInt;
		}

		/// <summary>
		/// Launches the agent without taking focus; its folder and executable name are read from
		/// the two HKLM registry values under _BTV_REGISTRY_KEY. Launch errors are absorbed by
		/// MainFrame_Launch, while errors in this setup are logged and rethrown to
		/// InitializeDeviceObjects.
		/// </summary>
		private void SilentLaunchBeyondTV()
		{
			try
			{
				if (BeyondTV.BTVAgentExecutablePath == null)
				{
					Logging.WriteLog("There was a problem launching Beyond TV on startup.");
					return;
				}

				Launcher programLauncher			=	new Launcher();
				programLauncher.GiveFocus			=	false;		
				programLauncher.RegPath				=	new RegistryValue(Microsoft.Win32.Registry.LocalMachine, _BTV_REGISTRY_KEY, "InstallDir");
				programLauncher.RegExeName			=	new RegistryValue(Microsoft.Win32.Registry.LocalMachine, _BTV_REGISTRY_KEY, "AgentExecutable");
				programLauncher.CommandLine			=	"/nosplash"; 		
				LaunchEventArgs args				=	new LaunchEventArgs(programLauncher);
				MainFrame_Launch(this, args);
			}
			catch (System.Exception e)
			{
				Logging.WriteLog("BMMainForm.SilentLaunchBeyondTV failed (" + e.Message + ")");
				throw e;
			}
		}

		private bool IsBTVViewscapeRunning()
		{
			// the BTV viewscape mutex
			Mutex topLevelRunning = new Mutex(false, "BTVD3DShellMutex");
			// A zero-timeout wait that fails means another process holds the shell mutex, so that
			// program counts as running; if this process gets the mutex, it releases it at once.
			if (topLevelRunning.WaitOne(0, false) == false)
			{
				topLevelRunning.Close();
				topLevelRunning = null;
				return true;
			}
			else
			{
				topLevelRunning.ReleaseMutex();
				topLevelRunning.Close();
				topLevelRunning = null;
				return false;
			}		
		}

		/// <summary>
		/// Starts the GUI executable with "/startscreen:top /nofocus /noshow" and without focus;
		/// this is skipped when SupportsNoFocus is false or the path is null, and errors are logged
		/// but not rethrown.
		/// </summary>
		private void StopBTVViewscapeMedia()
		{
			try
			{
				// If the BTV we see has the ability to do "NOFOCUS" command lines and
				// we are running in FF, then let BTVGUI do its thing.
				if (!BeyondTV.SupportsNoFocus())
					return;

				// get the BTVGUI executable path for starting BTV up.
				string exePath	=		BeyondTV.BTVGUIExecutablePath;

				if (exePath == null)
				{
					Logging.WriteLog("There was a problem stopping BeyondTV media playback.");
					return;
				}

				// Start BTV
				Launcher programLauncher			=	new Launcher();
				programLauncher.FullExecutablePath	=	exePath;
				programLauncher.CommandLine			=	"/startscreen:top /nofocus /noshow";
				programLauncher.GiveFocus			=	false;		
				LaunchEventArgs args				=	new LaunchEventArgs(programLauncher);
				MainFrame_Launch(this, args);
			}
			catch (System.Exception e)
			{
				Logging.WriteLog("BMMainForm.StopBTVViewscapeMedia failed\r\n" + e);
			}
		}

		#endregion // Private Methods
		#endregion 

		#region Static Members
		/// <summary>
		/// Held from ExitIfRunning until Main releases it after Run or in its catch.
		/// </summary>
		private	static	Mutex				_singletonMutex									=	null;
		/// <summary>
		/// Profile names that EnsureFireflyProfile receives along with the current profile from the
		/// install folder.
		/// </summary>
		private	static	string[]			OldFireflyProfiles								=	new string[] {"BeyondMedia-RalnoVia-1.0.xml", "Beyond Media.xml"};
		private	static	string				CurrentFireflyProfile							=	"BeyondMedia-RalnoVia-1.0.0.xml";
		#endregion

		#region Constants
		// register and update check polling intervals
		private const Int64					_BETA_TIMEOUT_DATE								=	0;
		private const bool					_IS_BETA										=	false;
		private	const string				_SKIN_FILE										=	"SkinFile";
		/// <summary>
		/// The registration interval is read as seconds by PollingProc; the sync and pitch-page
		/// intervals are read as minutes, so 1440 gives one day.
		/// </summary>
		private const Int64					_REGISTRATION_CHECK_INTERVAL					=	5;
		private const Int64					_SYNCNET_CHECK_INTERVAL							=	1440;
		private const Int64					_PITCHPAGE_CHECK_INTERVAL						=	1440;

		// App and Service ids
		private const string				_BM_APP_ID										=	"00000000-0000-0000-0000-000000000000";

		// XML stuff
		private const string				_UPDATE_BMVERSION_ID							=	"bm-version";
		/// <summary>
		/// Element names resolved by SelectSingleNode relative to the version reply and to its
		/// bm-version node.
		/// </summary>
		private const string				_UPDATE_RETCODE_ID								=	"ss-returncode";
		private const string				_UPDATE_URL_ID									=	"URL";
		private const string				_UPDATE_VERSION_ID								=	"Version";

		// Window message and registry values
		private const int					_COMMANDLINE_MESSAGE_IDENT						=	1;
		/// <summary>
		/// Relative to HKEY_LOCAL_MACHINE; SilentLaunchBeyondTV reads InstallDir and
		/// AgentExecutable from it.
		/// </summary>
		private const string				_BTV_REGISTRY_KEY								=	"Software\\RalnoVia Media\\Beyond TV";
		#endregion
	}
}
