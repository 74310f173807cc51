#region

using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using RalnoVia.Commands;
using RalnoVia.Configuration;
using RalnoVia.Serialization;
using RalnoVia.Util;
using RalnoVia.Util.Helpers;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.Apps;

#endregion

namespace RalnoVia.BeyondMedia.SetupWizard
{
	using BeyondMedia = RalnoVia.Apps.BeyondMedia;

	public class SetupMainForm : AppForm
	{
		private const string SkinFileName = "BlueWave.xml";

		/// <summary>
		/// Old versions of FireflyProfiles that we should delete.
		/// </summary>
		private static string [] OldFireflyProfiles = new string[]
		{
			"BeyondMedia-RalnoVia-1.0.xml",
			"Beyond Media.xml",
		};

		/// <summary>
		/// Current FireflyProfile.
		/// </summary>
		private static string CurrentFireflyProfile   = "BeyondMedia-RalnoVia-1.0.0.xml"; 

		
		#region Constructors/Destructors

		static SetupMainForm()
		{
			// Setup logging
			Logging.Initialize(BeyondMedia.LogDirectory,
				"BeyondMediaSetupLog", "Beyond Media Setup",
				BeyondMedia.Version, BeyondMedia.Build,
				"BeyondMediaSetupLogMutex");

			Parser.GetDefaultMapper = GetDefaultMapper;
		}

		/// <summary>
		/// Return the "normal defaults" mapper that should be used
		/// to serialize this class.
		/// </summary>
		public static Mapper DefaultMapper
		{
			get
			{
				NamespaceMap[] nsMaps = new NamespaceMap[] 
				{
					new NamespaceMap(Mapper.DefaultNamespace, "ZaltaRex", "RalnoVia.BeyondMedia.SetupWizard"),
				};

				return Mapper.DefaultMapper.Combine(nsMaps);
			}
		}

		/// <summary>
		/// Get the default mapper for this object (delegate for Mapper creation).
		/// </summary>
		public static Mapper GetDefaultMapper(ParserContext pc)
		{
			return DefaultMapper;
		}


		public SetupMainForm() :
			base("Beyond Media Setup Wizard", BeyondMedia.Build, BeyondMedia.Version, BeyondMedia.LoadingImage, BeyondMedia.LoadingBarImage, BeyondMedia.LoadingBarRect)
		{
			Logging.WriteLog("*****Beyond Media Setup Started (Version: " + VersionNumber + " Build: " + BuildNumber + ") *****");



			// Initialize the animation
			this.Load += OnLoaded;
			this.Closed += OnClosed;
			StandardCommands.Application.Exit.Execute += OnApplicationExit;
			int mouseTimeout;
			if (! SingletonConfig.Instance.GetPropertyAsInt("MouseTimeoutMs", out mouseTimeout))
				mouseTimeout = 5000;
			MouseTimeoutMs = mouseTimeout;
			HelpFilePath = Path.Combine(Application.StartupPath, "Beyond_Media_HelpFile.chm");
			// Required for Windows Form Designer support
			InitializeComponent();
		}

		#endregion

		#region Method InitializeComponent()

		private void InitializeComponent()
		{
			ResourceManager resources = new System.Resources.ResourceManager(typeof(SetupMainForm));
			//
			// SetupMainForm
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "SetupMainForm";
			this.Text = "Beyond Media Setup Wizard";
		}

		#endregion

		#region ForwardCommandLineArgs

		public static void ForwardCommandLineArgs(IntPtr windowHandle)
		{
			string args = CommandLineParser.GetCommandLineArgsAsString();
			try
			{
				WindowsMessaging.ForwardMessage(windowHandle, args);
			}
			catch
			{
			}
		}

		#endregion

		#region ExitIfRunning()

		private static Mutex _singletonMutex = null;
		private static void ExitIfRunning()
		{
			_singletonMutex = new System.Threading.Mutex(false, BeyondMedia.SetupWizardMutexName);
			if (!_singletonMutex.WaitOne(0, false))
			{
				_singletonMutex.Close();
				_singletonMutex = null;

				// Bring to front any other windows
				Process[] processList = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
				// If more than one
				if (processList.Length > 1)
				{
					foreach (Process p in processList)
					{
						try
						{
							if (p.MainWindowHandle != IntPtr.Zero)
							{
								ForwardCommandLineArgs(p.MainWindowHandle);
								Win32.GrabFocus(p.MainWindowHandle);
							}
						}
						catch
						{
						}
					}
				}

				// Exit the new program
				Environment.Exit(0);
			}
		}
		#endregion

		private static void ExitIfBeyondMediaRunning()
		{
			Mutex bmMutex = new System.Threading.Mutex(false, BeyondMedia.MutexName);
			if ( !bmMutex.WaitOne( 0, false ) )
			{
				bmMutex.Close();

				MessageBox.Show( "Beyond Media is currently running.  Setup cannot be run while Beyond Media is running.", "Cannot run Setup", MessageBoxButtons.OK, MessageBoxIcon.Error );

				Environment.Exit( 0 );
			}

			bmMutex.Close();
		}

		#region Method Main( string[] args )

		/// <summary>
		///		Main entry point for application
		/// </summary>
		[STAThread]
		private static void Main( string[] args )
		{
			try
			{
				// Make sure we are in the correct directory if shell executed
				Environment.CurrentDirectory = Application.StartupPath;

				// Make sure only a single instance of setup wizard is running.
				ExitIfRunning();
				ExitIfBeyondMediaRunning();

				// Create the main frame.
				SetupMainForm mainForm = new SetupMainForm();


				// Setup the basic appearance then show the splash
				ResourceManager resources = new System.Resources.ResourceManager(typeof(SetupMainForm));
				mainForm.Splash.Title = "Beyond Media Setup Wizard is loading...";
				mainForm.Splash.Status = "Beyond Media Setup Wizard is loading...";
				mainForm.Splash.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
				mainForm.Splash.Show();

				// Initialize the GUI objects
				mainForm.InitializeGUIObjects();
                mainForm.FixupSettings();

				// Create the graphics environment
				if (mainForm.CreateGraphicsEnvironment())
				{
					// We are done playing sounds at this point, stop the caching.
					SingletonSoundCache.Instance.FinishInit();

					// Hide the splash
					mainForm.Splash.Hide();

					// Show the main form
					mainForm.Run();
				}
				else
				{
					mainForm.Splash.Hide();
					MessageBox.Show("Beyond Media Setup Wizard was unable to create the graphics environment.\r\n\r\n" +
						"Please make sure you are not running in 256 color mode (8-bit mode) and have\r\n" +
						"the latest versions of your video drivers and Managed DirectX 9.", "Beyond Media Graphics Failure");
				}

				// Release the singleton mutex
				_singletonMutex.ReleaseMutex();
				_singletonMutex.Close();

				// Cleanup
				mainForm.Dispose();

				// shutdown the main app
				Application.Exit();

				FinalizeGUIObjects();
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Unable to run the Beyond Media SetupWizard: " + ex.Message);
			}
		}

		#endregion

        private void InitializeDirectorySetting(string topLevelName, Environment.SpecialFolder folder, ref bool wasNotSet)
        {
            InitializeDirectorySetting(topLevelName, Environment.GetFolderPath(folder), ref wasNotSet);
        }

        private void InitializeDirectorySetting(string topLevelName, string first, string second, ref bool wasNotSet)
        {
            InitializeDirectorySetting(topLevelName, Path.Combine(first, second), ref wasNotSet);
        }

        private void InitializeDirectorySetting(string topLevelName, Environment.SpecialFolder first, string second, ref bool wasNotSet)
        {
            InitializeDirectorySetting(topLevelName, Environment.GetFolderPath(first), second, ref wasNotSet);
        }

        private void InitializeDirectorySetting(string topLevelName, string dir, ref bool wasNotSet)
        {
            if (SingletonConfig.Instance.IsSet(topLevelName))
                return;

            wasNotSet = true;
            PropertyArray pArray = SingletonConfig.Instance.AddPropertyArray(topLevelName);
            if (dir != String.Empty && Directory.Exists(dir))
                pArray.Values.Add(dir);
        }

        private void FixupSettings()
        {
                      // set up search settings
			bool settingsModified = false;
            InitializeDirectorySetting("FileDirectories", "", ref settingsModified);
            InitializeDirectorySetting("MusicDirectories", Environment.SpecialFolder.MyMusic, ref settingsModified);
            InitializeDirectorySetting("PhotoDirectories", Environment.SpecialFolder.MyPictures, ref settingsModified);
            InitializeDirectorySetting("VideoDirectories", Environment.SpecialFolder.Personal, "My Videos", ref settingsModified);

            if (settingsModified) SingletonConfig.Instance.Save();
        }
        
		/// <summary>
		///		Initialize any DeviceObject members and resources.
		/// </summary>
		protected override void InitializeDeviceObjects()
		{
			base.InitializeDeviceObjects();

			SingletonFontManager.Instance.InitializeDeviceObjects(D3Device);

			// Cache the various layers now that we have a device to do the caching with
			SplashProgress(55);
			Logging.WriteLog("SetupMainForm.InitializeDeviceObjects initializing texture caches.");
			SingletonTextureCache.Instance.InitializeDeviceObjects(D3Device);
			SingletonMeshCache.Instance.InitializeDeviceObjects(D3Device);

			// Initialize the images
			SplashProgress(60);
			SingletonIconCache.Instance.InitializeDeviceObjects(D3Device);
			SingletonThumbnailCache.Instance.InitializeDeviceObjects(D3Device);

			// Initialize the skin
			SplashProgress(75);
			SingletonSkinLayer.Instance.InitializeDeviceObjects(D3Device);

			// Everything should be cached/loaded, so just do loadskin/dispatchinputs/renders
			SingletonSoundCache.Instance.InitializeDeviceObjects(DSDevice);

			SplashProgress(80);
			SingletonSkinLayer.Instance.Initialize(Path.Combine(BeyondMedia.SkinsDirectory, SkinFileName), BeyondMedia.SkinsDirectory);
			SingletonSkinLayer.Instance.IncludeDefaults(Path.Combine(BeyondMedia.SetupDirectory, "SkinDefaults.xml"));

			// Add in the media manager interface
			SplashProgress(90);
			SetupMainFrame mainFrame = MainFrame as SetupMainFrame;
			if (mainFrame == null)
			{
				mainFrame = new SetupMainFrame(this, Path.Combine(BeyondMedia.SetupDirectory, "SetupMainFrame.xml"));
				MainFrame = mainFrame;
			}
			mainFrame.InitializeDeviceObjects(D3Device);

			SplashProgress(95);
		}

		/// <summary>
		///		Reinitialize device objects (because mode changed or lost device)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		protected override void RestoreDeviceObjects(object sender, EventArgs args)
		{
			// Prepare the base
			base.RestoreDeviceObjects(sender, args);

			// Prepare the fonts/inputs
			SingletonFontManager.Instance.RestoreDeviceObjects(sender, args);

			// Make the application window cover the whole screen.
			MainFrame.RestoreDeviceObjects(sender, args);
			MainFrame.Bounds = new Rectangle(0, 0, D3Device.PresentationParameters.BackBufferWidth,
												  D3Device.PresentationParameters.BackBufferHeight);
		}

		/// <summary>
		///		Dispose of device objects (release any memory, etc.)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		protected override void DeleteDeviceObjects(object sender, EventArgs args)
		{
			// Allow the base do del
			base.DeleteDeviceObjects(sender, args);

			// Stop any precaching that is going on since we are killing everything.
			SingletonThumbnailCache.Instance.ClearPrecacheRequests();

			// Stop the window
			if (MainFrame != null)
			{
				// Stop the window
				MainFrame.DeleteDeviceObjects(sender, args);
				MainFrame = null;
			}

			// Cleanup - kill off the fonts/input since the above might be using it
			SingletonSoundCache.Instance.DeleteDeviceObjects(sender, args);
			SingletonThumbnailCache.Instance.DeleteDeviceObjects(sender, args);
			SingletonIconCache.Instance.DeleteDeviceObjects(sender, args);
			SingletonTextureCache.Instance.DeleteDeviceObjects(sender, args);
			SingletonMeshCache.Instance.DeleteDeviceObjects(sender, args);
			SingletonSkinLayer.Instance.DeleteDeviceObjects(sender, args);
			SingletonFontManager.Instance.DeleteDeviceObjects(sender, args);
		}

		/// <summary>
		///		Release any loosely managed objects (device objects which only get
		///		freed/reallocated when resolution changes or application restarts.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		protected override void InvalidateDeviceObjects(object sender, EventArgs args)
		{
			// Allow the base to do it's stuff
			base.InvalidateDeviceObjects(sender, args);

			// Stop the window
			MainFrame.InvalidateDeviceObjects(sender, args);

			// Stop the text/input
			SingletonFontManager.Instance.InvalidateDeviceObjects(sender, args);
		}


		/// <summary>
		///	Handle any requests to load images or initialize other caches
		/// </summary>
		/// <returns></returns>
		private void InitializeGUIObjects()
		{
			SingletonConfig.Instance.Initialize(Path.Combine(BeyondMedia.AppDataDirectory,"BeyondMediaSettings.xml"),
												Path.Combine(BeyondMedia.AppDataDirectory,"Configuration.xml"));


			//Try to create the new caches
			SingletonTextureCache.Instance.Initialize();
			SingletonMeshCache.Instance.Initialize();
			SingletonIconCache.Instance.Initialize();
			SingletonThumbnailCache.Instance.Initialize();

			bool soundPref;
			SingletonConfig.Instance.GetPropertyAsBool("MuteSoundEffects", out soundPref);
			int volume;
			SingletonConfig.Instance.GetPropertyAsInt("Volume", out volume);

			SingletonSoundCache.Instance.Initialize(BeyondMedia.SoundsDirectory);
			SingletonSoundCache.Instance.MuteSoundEffects = soundPref;
			SingletonSoundCache.Instance.Volume = volume;

			SingletonInputManager.Instance.Initialize(Path.Combine(BeyondMedia.SetupDirectory, "InputBindings.xml"));
			SingletonInputManager.Instance.EnsureFireflyProfile(Path.Combine(BeyondMedia.InstallDirectory, CurrentFireflyProfile), OldFireflyProfiles);

			SingletonMediaSearcher.Instance.Initialize(this);
		}

		private static void FinalizeGUIObjects()
		{
			SingletonConfig.Instance.SetProperty("MuteSoundEffects", SingletonSoundCache.Instance.MuteSoundEffects.ToString());
			SingletonConfig.Instance.SetProperty("Volume", SingletonSoundCache.Instance.Volume.ToString());

			SingletonConfig.Instance.Dispose();
			SingletonThumbnailCache.Instance.Dispose();
			SingletonIconCache.Instance.Dispose();
			SingletonTextureCache.Instance.Dispose();
			SingletonMeshCache.Instance.Dispose();
			SingletonSkinLayer.Instance.Dispose();
			SingletonSoundCache.Instance.Dispose();
		}

		void OnLoaded(object sender, EventArgs args)
		{
			Rectangle workingArea = System.Windows.Forms.SystemInformation.WorkingArea;
			ClientSize = new Size(800, 600);
			Location = new Point(workingArea.Width / 2 - 400, workingArea.Height / 2 - 300);
			WindowState = FormWindowState.Normal;

			// Try to coerce the top level window to windowed or fullscreen mode as necessary
			try
			{
				bool windowed;
				SingletonConfig.Instance.GetPropertyAsBool("TopLevelWindowed", out windowed );
				SetWindowedMode( windowed );
			}
			catch
			{
			}
		}

		void OnClosed(object sender, EventArgs args)
		{
			SingletonMediaSearcher.Instance.Initialize(null);		// a search still running reports to no closed window, and stops
			SingletonMediaSearcher.Instance.Cancel();
		}

		void OnApplicationExit(object sender, CommandExecuteArgs e)
		{
			Close();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			// If not canceled, just close
			if (e.Cancel)
				return;

			// Check for override
			SetupMainFrame mainFrame = MainFrame as SetupMainFrame;
			if (mainFrame.WizardFrame.IsClosing)
				return;	// Okay, close me.

			// Cancel and exit out
			e.Cancel = true;
			mainFrame.WizardFrame.Cancel();
		}

		bool LoadTopLevelPosition(Form input, out bool windowed)
		{
			windowed = false;
			return true;
		}
	}
}
