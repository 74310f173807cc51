using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using Microsoft.Win32;

namespace RalnoVia.ViewScape.Util
{
	/// <summary>
	/// Represents an arbitrary registry value.
	/// </summary>
	public class RegistryValue
	{
		private RegistryKey _baseKey;
		private string _subKeyPath;
		private string _valueName;
		
		/// <summary>
		/// BaseKey is the node to use as the root or starting point in the Registry heirarchy.
		/// This value must be one of the parent keys of HKEY_LOCAL_MACHINE, HKEY_CURRENT_CONFIG,
		/// HKEY_CURRENT_USER, HKEY_LOCAL_MACHINE, or HKEY_USERS.  For example, SubKeyPath value given a base key
		/// of HKEY_LOCAL_MACHINE might be "Software\Microsoft\DirectX\InstallInformation", and ValueName 
		/// value given the same base key might be "InstallPath".  The combined result would be 
		/// HKEY_LOCAL_MACHINE\Software\Microsoft\DirectX\InstallInformation\InstallPath.
		/// </summary>
		public string BaseKey
		{
			get{ return GetStringFromKey(_baseKey); }
			set{ _baseKey = GetKeyFromString(value); }
		}
		
		/// <summary>
		/// SubKeyPath is the portion of the Registry path between BaseKey and ValueName.
		/// SubKeyPath along with BaseKey points to the location of the value you are requesting.
		/// </summary>
		public string SubKeyPath
		{
			get{ return _subKeyPath; }
			set{ _subKeyPath = value; }
		}
		
		/// <summary>
		/// ValueName is the name of the Registry value that you are requesting.
		/// </summary>
		public string ValueName
		{
			get{ return _valueName; }
			set{ _valueName = value; }
		}
		
		/// <summary>
		/// Constructs a RegistryValue object.
		/// </summary>
		public RegistryValue()
		{
		}
		
		/// <summary>
		/// Constructs a RegistryValue object with the specified base key, subkey path, and value name.
		/// </summary>
		/// <param name="baseKey"></param>
		/// <param name="subKeyPath"></param>
		/// <param name="valueName"></param>
		public RegistryValue(RegistryKey baseKey, string subKeyPath, string valueName)
		{
			_baseKey = baseKey;
			_subKeyPath = subKeyPath;
			_valueName = valueName;
		}
		
		/// <summary>
		/// Attempts to read in and return the Registry value pointed to by the specified
		/// base key + subkeypath + valuename.  If the value does not exist on the machine, or if there
		/// is any problem accessing the value, null is returned.
		/// </summary>
		/// <returns></returns>
		public object GetRegistryValue()
		{
			RegistryKey rKey;
			object registryObject=null;
			
			try
			{
				rKey = _baseKey.OpenSubKey(_subKeyPath);
				registryObject = rKey.GetValue(_valueName);
			}
			catch(System.Exception){}
			return registryObject;
		}
		
		/// <summary>
		/// Returns a string representation of a given registry key.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		private string GetStringFromKey(RegistryKey key)
		{
			if(key == Registry.ClassesRoot){ return "ClassesRoot"; }
			if(key == Registry.CurrentConfig){ return "CurrentConfig"; }
			if(key == Registry.CurrentUser){ return "CurrentUser"; }
			if(key == Registry.LocalMachine){ return "LocalMachine"; }
			if(key == Registry.Users){ return "Users"; }
			return string.Empty;
		}
		
		/// <summary>
		///  Returns an actual registry key when given a string representation of one of the 
		///  base keys.
		/// </summary>
		/// <param name="regKeyString"></param>
		/// <returns></returns>
		private RegistryKey GetKeyFromString(string regKeyString)
		{
			if(regKeyString.ToLower() == "classesroot"){ return Registry.ClassesRoot; }
			if(regKeyString.ToLower() == "currentconfig"){ return Registry.CurrentConfig; }
			if(regKeyString.ToLower() == "currentuser"){ return Registry.CurrentUser; }
			if(regKeyString.ToLower() == "localmachine"){ return Registry.LocalMachine; }
			if(regKeyString.ToLower() == "users"){ return Registry.Users; }
			return null;
		}
	}
	
	/// <summary>
	/// Utility class for launching an external application.
	/// </summary>
	public class Launcher
	{
		#region Constants
		public const string _TAG_XPOSITION = "#XPOSITION#";
		public const string _TAG_YPOSITION = "#YPOSITION#";
		public const string _TAG_WIDTH = "#WIDTH#";
		public const string _TAG_HEIGHT = "#HEIGHT#";
		public const string _TAG_BORDER = "#BORDER#";
		public const string _TAG_DISPLAYMODE = "#DISPLAYMODE#";
		public const int _SETFOCUS_TIMEOUT = 60;
		#endregion Constants

		#region Private Members
		private RegistryValue _exePath;
		private RegistryValue _exeName;
		private RegistryValue _exeFullPath;
		private string _fullpath;
		private string _borderOnValue;
		private string _borderOffValue;
		private string _modeWindowedValue;
		private string _modeFullscreenValue;
		private string _commandLine;
		private string _finalCommandLine;
		private bool _giveFocus = true;
		#endregion Private Members

		#region Public Properties
		/// <summary>
		/// FullExecutablePath is the fully qualified path to the executable that you wish to
		/// launch.  For example
		/// "c:\Program Files\RalnoVia\RalnoVia Personal Media Center\RalnoVia.exe"
		/// If this property is not set, then it will be based off of the values of the RegistryValues
		/// defined by RegPath and RegExeName.
		/// </summary>
		public string FullExecutablePath
		{
			get{
				if(_fullpath == string.Empty)
				{
					PopulateFullPath();
				}
				return _fullpath;
			}
			set{ _fullpath = value; }
		}
		
		/// <summary>
		/// RegPath defines a path to a registry value stating the path portion of the executable you
		/// wish to launch.  For example, if the executable you're wishing to launch is:
		/// "c:\Program Files\RalnoVia\RalnoVia Personal Media Center\RalnoVia.exe"
		/// Then RegPath should be defined as a registry value to:
		/// "c:\Program Files\RalnoVia\RalnoVia Personal Media Center\"
		/// 
		/// This value (along with RegExeName), will be used to construct the FullExecutablePath.
		/// </summary>
		public RegistryValue RegPath
		{
			get{ return _exePath; }
			set{ _exePath = value; }
		}
		
		/// <summary>
		/// RegExeName defines a path to a registry value stating the executable name portion of the 
		/// executable you wish to launch.  For example, if the executable you're wishing to launch is:
		/// "c:\Program Files\RalnoVia\RalnoVia Personal Media Center\RalnoVia.exe"
		///	Then RegExeName should be defined as a registry value to: "RalnoVia.exe"
		///	
		///	This value (along with RegPath), will be used to construct the FullExecutablePath.
		/// </summary>
		public RegistryValue RegExeName
		{
			get{ return _exeName; }
			set{ _exeName = value; }
		}
		
		/// <summary>
		/// RegFullExecutablePath defines the location of the executable to launch, in full, as it exists
		/// in the registry, and is read from a given registry path.  For example, if the executable you wish
		/// to launch is:
		/// "c:\Program Files\RalnoVia\RalnoVia Personal Media Center\RalnoVia.exe"
		/// Then RegFullExecutablePath should be defined as a registry value to:
		/// "c:\Program Files\RalnoVia\RalnoVia Personal Media Center\RalnoVia.exe"
		/// 
		/// This value (or the preferrable equivalent thereof) should be used to construct the 
		/// FullExecutablePath property value.
		/// </summary>
		public RegistryValue RegFullExecutablePath
		{
			get{ return _exeFullPath; }
			set{ _exeFullPath = value; }
		}
		
		/// <summary>
		/// BorderOnValue is the API specific value used to enable an application's borders 
		/// via the command line interface.  For example, the window decoration flag for
		/// the OVT_Launcher is the parameter "-H" to enable borders, so BorderOnValue would
		/// be set to "-HDeviceCreator".
		/// </summary>
		public string BorderOnValue
		{
			get{ return _borderOnValue; }
			set{ _borderOnValue = value; }
		}
		
		/// <summary>
		/// BorderOffValue is the API specific value used to disable an application's borders 
		/// via the command line interface.  For example, the window decoration flag for
		/// the OVT_Launcher is the parameter "-L" to disable borders, so BorderOffValue would
		/// be set to "-LDeviceCreator".
		/// </summary>
		public string BorderOffValue
		{
			get{ return _borderOffValue; }
			set{ _borderOffValue = value; }
		}
		
		/// <summary>
		/// DisplayModeWindowedValue is the API specific value used to set the display mode for
		/// an application as "Windowed" via the command line interface.  Use this value when your
		/// application can exhibit an execution mode that is not full-screen or has window decorations,
		/// such as the Direct3D control panel application.
		/// In cases such as the Direct3D control panel, the EXE has windowed and fullscreen versions, but you would
		/// only ever have a desire to start the windowed version as part of an integration scheme.  Therefore, you
		/// can disable the ability to use the fullscreen mode switch by omitting a mode switch from this 
		/// command line argument and not passing a value to DisplayModeFullscreenValue.
		/// </summary>
		public string DisplayModeWindowedValue
		{
			get{ return _modeWindowedValue; }
			set{ _modeWindowedValue = value; }
		}
		
		/// <summary>
		/// DisplayModeFullscreenValue is the API specific value used to set the display mode for
		/// an application as "Fullscreen" via the command line interface.  Use this value when your
		/// application can exhibit an execution mode that is exclusive, or has no window decorations,
		/// such as the Direct3D control panel application.
		/// </summary>
		public string DisplayModeFullscreenValue
		{
			get{ return _modeFullscreenValue; }
			set{ _modeFullscreenValue = value; }
		}
		
		/// <summary>
		/// CommandLine defines the command line arguments to use when launching the specified
		/// executable (as defined by FullExecutablePath).
		/// 
		/// When using some cases of the Launch method, you may have the ability to define a customizable
		/// command line that allows certain pieces of information will be replaced with actual values
		// upon invokation of Launch().  This information will include the x-position, y-position,
		// width, height, border enabled state, and display mode (exclusive/nonexclusive) of the window
		// to launch.  Each of these properties will be enclosed with #, and put exactly into place
		// where it is needed to be in the command line arguments string.  #XPOSITION#, #YPOSITION#,
		// #WIDTH#, #HEIGHT#, #BORDER#, and #DISPLAYMODE# will be replaced with their appropriate values.
		// This will be necessary to consider if you wish to use this technique.
		// 
		// If you do not wish to employ those tokens, then this property will simply be passed along in
		// its entirety upon the execution of Launch().
		/// </summary>
		public string CommandLine
		{
			get{ return _commandLine; }
			set{ _commandLine = value; }
		}
		
		/// <summary>
		/// GiveFocus indicates whether or not pressing the "Launch" button on the toolbar will cause the
		/// launched application to receive input focus and be visible to the user.  This defaults to true.
		/// If your launched application specifically requests focus once launched, then you should set this
		/// property to false, otherwise focus by default will be given.
		/// </summary>
		public bool GiveFocus
		{
			get{ return _giveFocus; }
			set{ _giveFocus = value; }
		}
		#endregion Public Properties
		
		/// <summary>
		/// Constructs a Launcher object.  Do not attempt to call Launch until all properties are properly
		/// initialized.
		/// </summary>
		public Launcher()
		{
			_exePath = null;
			_exeName = null;
			_exeFullPath = null;
			_fullpath = string.Empty;
			_borderOnValue = "on";
			_borderOffValue = "off";
			_modeWindowedValue = "windowed";
			_modeFullscreenValue = "fs";
			_commandLine = string.Empty;
			_finalCommandLine = string.Empty;
		}
		
		/// <summary>
		/// Launches the application defined by FullExecutablePath.
		/// </summary>
		public void Launch()
		{
			_finalCommandLine = CommandLine;
			Thread thread = new Thread(new ThreadStart(InternalLaunch));
			thread.Start();
		}

		/// <summary>
		/// Launches the application defined by FullExecutablePath, and passes this custom command line
		/// set to be used when launching the application.  This format of command line usage allows
		/// for retrieving information about the size and position of the content window intended to
		/// be launched.  One must be using the plugin visibility notifications in order for these
		/// parameters to be properly known.
		/// 
		/// The desired x-position of window to launch
		/// The desired y-position of window to launch
		/// The desired width of window to launch
		/// The desired height of the window to launch
		/// Whether or not the launching automation plugin is desiring the window to be visible.
		/// By putting a #XPOSITION#, #YPOSITION#, #WIDTH#, #HEIGHT#, #BORDER#, or #DISPLAYMODE# token
		/// into your command line, you will be able to signal to your launched application that it is
		/// to adopt the specified x-position, y-position, width, height, and border visibility and
		/// display mode upon launching.
		/// 
		/// This function requires that you use the overloaded constructor to initialize the object.
		/// </summary>
		public void Launch(int xpos, int ypos, int width, int height, bool hasBorders, bool windowed)
		{
			_finalCommandLine = GetCommandLineArgs(xpos, ypos, width, height, hasBorders, windowed);
			Thread thread = new Thread(new ThreadStart(InternalLaunch));
			thread.Start();
		}
		
		/// <summary>
		/// Populates the full path to the executable based off of the values stored in the RegPath
		/// registry object and the RegExeName registry object.
		/// </summary>
		private void PopulateFullPath()
		{
			if(_fullpath != string.Empty){ return; }
			if(_exeFullPath != null)
			{
				_fullpath = (string)_exeFullPath.GetRegistryValue();
				return;
			}
			
			if(_exePath != null && _exeName != null)
			{
				string path = (string)_exePath.GetRegistryValue();
				string name = (string)_exeName.GetRegistryValue();
				if(path == null){ return; }
				path = path.TrimEnd("\\".ToCharArray());
				_fullpath = path + @"\" + name;
			}
		}
		
		/// <summary>
		/// Determines whether or not the command line contains any tokens that will need replacement
		/// when launching the indicated content.
		/// </summary>
		/// <returns></returns>
		private bool CommandLineContainsReplacementTags()
		{
			if(_commandLine.IndexOf(_TAG_XPOSITION) != -1){ return true; }
			if(_commandLine.IndexOf(_TAG_YPOSITION) != -1){ return true; }
			if(_commandLine.IndexOf(_TAG_WIDTH) != -1){ return true; }
			if(_commandLine.IndexOf(_TAG_HEIGHT) != -1){ return true; }
			if(_commandLine.IndexOf(_TAG_BORDER) != -1){ return true; }
			if(_commandLine.IndexOf(_TAG_DISPLAYMODE) != -1){ return true; }
			return false;
		}
		
		/// <summary>
		/// Custom wrapper method that allows the contents of the command line to be populated with the
		/// X position, Y position, width, height, border enabled state, and display mode of the window
		/// to launch.  This function works in conjunction with the overloaded Launch() method.
		/// </summary>
		/// <param name="xpos"></param>
		/// <param name="ypos"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <param name="hasBorders"></param>
		/// <param name="windowed"></param>
		/// <returns></returns>
		private string GetCommandLineArgs(int xpos, int ypos, int width, int height, bool hasBorders, bool windowed)
		{
			if(_commandLine == string.Empty){ return _commandLine; }
			
			if(!CommandLineContainsReplacementTags())
			{
				return _commandLine;
			}
			string temp = _commandLine;
			temp = temp.Replace(_TAG_XPOSITION, xpos.ToString());
			temp = temp.Replace(_TAG_YPOSITION, ypos.ToString());
			temp = temp.Replace(_TAG_WIDTH, width.ToString());
			temp = temp.Replace(_TAG_HEIGHT, height.ToString());
			string borderFlag = _borderOffValue;
			if(hasBorders)
			{
				borderFlag = _borderOnValue;
			}
			temp = temp.Replace(_TAG_BORDER, borderFlag);
			borderFlag = _modeFullscreenValue;
			if(windowed)
			{
				borderFlag = _modeWindowedValue;
			}
			temp = temp.Replace(_TAG_DISPLAYMODE, borderFlag);
			return temp;
		}

		/// <summary>
		/// First determines if the indicated process is already running, and requests that it receives
		/// input focus, which will bring its window(s) to the top of the z-order and make it visible.
		/// In the event that there is not an instance of the indicated application running, the 
		/// application will start up, and then the Win32 method of process enumeration will take place
		/// until the timeout as defined by _SETFOCUS_TIMEOUT is reached.  Upon successful discovery of the
		/// launched process, input focus will be given to that application.
		/// </summary>
		private void InternalLaunch()
		{
			string path;
			string cl;
			
			path = FullExecutablePath;
			cl = _finalCommandLine;
			
			if(_giveFocus)
			{
				/// See if the application is already running.  If so, it will get focused, if not, it will
				/// be started and focused.
				bool running = false;
				try
				{
					foreach(Process prc in Process.GetProcesses())
					{
						try
						{
							foreach(ProcessModule module in prc.Modules)
							{
								if(module.FileName.ToLower() == path.ToLower())
								{
									RalnoVia.Util.Helpers.Win32.GrabFocus(prc.MainWindowHandle);
									running = true;
									break;
								}
							}
						}
						catch{}
					}
				}
				catch{}
				if(running){ return; }
			}


			try
			{
				Process.Start(path, cl);
			}
			catch{ return; }
			
			if(!_giveFocus){ return; }
				
			bool done = false;
			DateTime shutoffTime = DateTime.Now + new TimeSpan(0,0,0,_SETFOCUS_TIMEOUT,0);

			while(!done)
			{
				try
				{
					foreach(Process prc in Process.GetProcesses())
					{
						try
						{
							foreach(ProcessModule module in prc.Modules)
							{
								if(module.FileName.ToLower() == path.ToLower())
								{
									if(prc.MainWindowHandle != IntPtr.Zero)
									{
										RalnoVia.Util.Helpers.Win32.GrabFocus(prc.MainWindowHandle);
										done = true;
										break;
									}
								}
							}
						}
						catch{}
					}
				}
				catch{}
				System.Threading.Thread.Sleep(10);
				if(DateTime.Now > shutoffTime){ return; }
			}
		}
	}
}
