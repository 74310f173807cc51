/*
 * Holds the application's settings as one shared instance, reads and writes them as an XML file in
 * the documents directory, and keeps lists of the shortcut, skin and sound files found on disk.
 * The constructor sets up file watchers, scans the shortcut, skin and sound folders, and then
 * reads the XML. While m_bLoading is set, Save writes nothing and the change events stay silent.
 * Each persisted setter compares the new value, locks the instance, stores the value and calls
 * Save, which rewrites the whole file and raises SettingsChanged. Watcher callbacks rescan
 * folders, reload the XML or forward profile changes; they run on watcher threads and take the
 * same locks.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;

using Microsoft.Win32;

using RalnoVia;
using RalnoVia.Apps;
using RalnoVia.Util;
using RalnoVia.Util.Helpers;
using RalnoVia.Firefly.Remote;
using RalnoVia.Firefly.Util;

namespace RalnoVia.Firefly.Settings
{
	/// <summary>
	/// Single shared instance; the constructor is protected, so outside code reaches the settings
	/// through Instance.
	/// </summary>
	public class Config
	{
		#region Private member variables

		/// <summary>
		/// Created by the static initializer, so the constructor's folder scans and XML read happen
		/// when the type is first used.
		/// </summary>
		static volatile Config m_cInstance = new Config();

		// Menu inits
		int		m_iCurrentSkin		= 0;
		int		m_iCurrentSound		= 0;
		uint	m_uiMouseRate		= 5;
		uint	m_uiMouseAccelerationDelta = 2;
		uint	m_uiChannel			= 0;

		/// <summary>
		/// Filled by LoadShortcuts; stays null if the first scan throws.
		/// </summary>
		FileInfo[] m_fiPrograms		= null;

		/// <summary>
		/// m_iCurrentSkin and m_iCurrentSound are positions in these lists, and Save writes the
		/// Name of the file at that position.
		/// </summary>
		ArrayList m_alSkins			= null;
		ArrayList m_alSounds		= null;

		bool m_bDisplayOSD			= true;
		bool m_bStartupShow			= false;
		bool m_bSetupCompleted		= false;
		bool m_bRunTutorial			= true;

		bool m_bShowStartMenu		= true;
		bool m_bShowBrowseFiles		= true;
		bool m_bShowPrograms		= true;
		bool m_bShowSpotlight		= true;
		bool m_bShowExit			= false;
		bool m_bProcessLaunchers	= true;

		bool m_bIsBeta				= false;
		/// <summary>
		/// Empty until the XML supplies a Version; NeedToUpdate then returns false, because ""
		/// splits into a single part.
		/// </summary>
		string m_sLastVersionChecked	= ""; 

		/// <summary>
		/// True only during the constructor; while it is set, Save returns at once and
		/// OnSkinChanged, OnShowChanged and SignalSettingsChanged raise nothing.
		/// </summary>
		bool m_bLoading				= false;
		#endregion

		#region Registry strings (related to windows startup)
		/// <summary>
		/// Path under HKEY_LOCAL_MACHINE; when startup is on, the value named by m_sRunKeyName
		/// holds the program path.
		/// </summary>
		const string			m_sRunKey		= "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
		const string			m_sRunKeyName	= "Firefly";
		#endregion

		#region Public singleton properties
		public static Config Instance { get { return m_cInstance; } }
		#endregion

		#region Settings
		public bool SetupCompleted
		{
			get 
			{
				return m_bSetupCompleted;
			}
			set 
			{
				// Saving only on a real change means a reload that finds the same value does not
				// rewrite the file; the other persisted setters follow the same pattern.
				if( m_bSetupCompleted != value )
				{
					// lock(this) is re-entrant for the same thread, so this also works when called
					// from LoadDataFromXML, which already holds the lock.
					lock(this)
					{
						m_bSetupCompleted = value;
						this.Save();
					}
				}
			}
		}

		public bool IsBeta
		{
			get 
			{
				return m_bIsBeta;
			}
			set 
			{
				if( m_bIsBeta != value )
				{
					lock(this)
					{
						m_bIsBeta = value;
						this.Save();
					}
				}
			}
		}

		public bool RunTutorial
		{
			get 
			{
				return m_bRunTutorial;
			}
			set 
			{
				if( m_bRunTutorial != value )
				{
					lock(this)
					{
						m_bRunTutorial = value;
						this.Save();
					}
				}
			}
		}

		public bool ShowStartMenu
		{
			get 
			{
				return m_bShowStartMenu;
			}
			set 
			{
				if( m_bShowStartMenu != value )
				{
					lock(this)
					{
						m_bShowStartMenu = value;
						this.Save();
						// Raised after Save, so a handler that reads Config sees the new value.
						OnShowChanged();
					}
				}
			}
		}

		public bool ShowBrowseFiles
		{
			get 
			{
				return m_bShowBrowseFiles;
			}
			set 
			{
				if( m_bShowBrowseFiles != value )
				{
					lock(this)
					{
						m_bShowBrowseFiles = value;
						this.Save();
						OnShowChanged();
					}
				}
			}
		}

		public bool ShowPrograms
		{
			get 
			{
				return m_bShowPrograms;
			}
			set 
			{
				if( m_bShowPrograms != value )
				{
					lock(this)
					{
						m_bShowPrograms = value;
						this.Save();
						OnShowChanged();
					}
				}
			}
		}

		public bool ShowSpotlight
		{
			get 
			{
				return m_bShowSpotlight;
			}
			set 
			{
				if( m_bShowSpotlight != value )
				{
					lock(this)
					{
						m_bShowSpotlight = value;
						this.Save();
						OnShowChanged();
					}
				}
			}
		}

		public bool StartupWithWindows
		{ 
			get 
			{
				try 
				{
					// Registry.GetValue takes the full key name, starting with HKEY_LOCAL_MACHINE;
					// it returns null when the value is absent.
					string sVal = Registry.GetValue(Registry.LocalMachine.Name + "\\" + m_sRunKey, m_sRunKeyName, null) as String;
					if (sVal == null) 
					{ 
						return false; 
					}
                    // Case-insensitive suffix test; the empty string the setter writes to turn
                    // startup off reads back as false.
                    return sVal.ToLower().EndsWith("firefly.exe");
				}
				catch (Exception e) 
				{ 
					// Any registry failure is printed and reported as false.
					AppException.PrintException(e);
				}
				return false;
			}
			set 
			{
				try 
				{
					// Opens or creates the Run key under HKLM; failures such as missing rights go
					// to the catch, and the registry stays as it was.
					RegistryKey rk = Registry.LocalMachine.CreateSubKey(m_sRunKey); 
					if (value) 
					{
						rk.SetValue(m_sRunKeyName, Path.Combine(Application.StartupPath, "Firefly.exe"));
					} 
					else 
					{
						// Turning startup off stores an empty string instead of removing the
						// value; the getter treats that as off.
						rk.SetValue(m_sRunKeyName, "");
					}
				}
				catch (Exception e) 
				{
					AppException.PrintException(e); 
				}
			}
		}

		public bool ShowExit
		{
			get 
			{
				return m_bShowExit;
			}
			set 
			{
				if( m_bShowExit != value )
				{
					lock(this)
					{
						m_bShowExit = value;
						this.Save();
						OnShowChanged();
					}
				}
			}
		}

		public bool StartupShow
		{
			get 
			{
				return m_bStartupShow;
			}
			set 
			{
				if( m_bStartupShow != value )
				{
					lock(this)
					{
						m_bStartupShow = value;
						this.Save();
					}
				}
			}
		}		
		
		public bool ProcessLaunchers
		{
			get 
			{
				return m_bProcessLaunchers;
			}
			set 
			{
				// Not compared, locked or saved, and SaveDataToXML does not write it, so the value
				// lasts only for the running process.
				m_bProcessLaunchers = value;
			}
		}	
		
		public uint Channel
		{
			get 
			{
				return m_uiChannel;
			}
			set 
			{
				// Values above FireflyRemote.MaxRemoteChannel are dropped without error, and the
				// old channel stays.
				if( value <= FireflyRemote.MaxRemoteChannel && m_uiChannel != value ) 
				{
					lock(this)
					{
						m_uiChannel = value;
						this.Save();
					}
				}
			}
		}
		
		public uint MouseRate
		{
			get 
			{
				return m_uiMouseRate;
			}
			set 
			{
				// Zero is ignored, so a Rate of 0 in the XML leaves the previous rate in place.
				if( value != 0 && m_uiMouseRate != value )
				{
					lock(this)
					{
						m_uiMouseRate = value;
						this.Save();
					}
				}
			}
		}
		
		public bool DisplayOSD
		{
			get 
			{
				return m_bDisplayOSD;
			}
			set 
			{
				if( m_bDisplayOSD != value )
				{
					lock(this)
					{
						m_bDisplayOSD = value;
						this.Save();
					}
				}
			}
		}
		
		public uint MouseAccelerationDelta
		{
			get 
			{
				return m_uiMouseAccelerationDelta;
			}
			set 
			{
				// Unlike MouseRate, any value is accepted here, zero included.
				if( m_uiMouseAccelerationDelta != value )
				{
					lock(this)
					{
						m_uiMouseAccelerationDelta = value;
						this.Save();
					}
				}
			}
		}
		
		public FileInfo[] Programs
		{
			get 
			{
				return m_fiPrograms;
			}
		}

		public FileInfo[] Skins
		{
			get 
			{
				// ToArray builds a new array on each call, so callers cannot change m_alSkins
				// through it; the list is read without its lock.
				return (FileInfo[])m_alSkins.ToArray(typeof(FileInfo));
			}
		}

		public FileInfo[] Sounds
		{
			get 
			{
				return (FileInfo[])m_alSounds.ToArray(typeof(FileInfo));
			}
		}

		public int CurrentSkin
		{
			get 
			{
				return m_iCurrentSkin;
			}
			set 
			{
				// The range is checked against the list as it is now; with an empty list every
				// value throws.
				if (value < 0 || value >= m_alSkins.Count) 
				{
					throw new ArgumentOutOfRangeException("CurrentSkin Out of range");
				}

				if( m_iCurrentSkin != value )
				{
					lock(this)
					{
						m_iCurrentSkin = value;
						this.Save();

						// Raised only after construction, because OnSkinChanged checks m_bLoading.
						OnSkinChanged();
					}
				}
			}
		}

		public int CurrentSound
		{
			get 
			{
				return m_iCurrentSound;
			}
			set 
			{
				if (value < 0 || value >= m_alSounds.Count) 
				{
					throw new ArgumentOutOfRangeException("CurrentSound Out of range");
				}

				if( m_iCurrentSound != value )
				{
					lock(this)
					{
						m_iCurrentSound = value;
						this.Save();
					}
				}
			}
		}

		public string LastVersionChecked
		{
			get
			{
				return m_sLastVersionChecked;
			}
			set 
			{
				if( m_sLastVersionChecked != value )
				{
					lock(this)
					{
						m_sLastVersionChecked = value;
						this.Save();
					}
				}
			}
		}

		public string CurrentVersion
		{
			get 
			{
				return Application.ProductVersion;
			}
		}

		public bool NeedToUpdate
		{
			get
			{
				string sCurrentVersion = Application.ProductVersion;
				try
				{
					string[] sCurrentVersions = sCurrentVersion.Split('.'); 
					string[] sLastVersions = m_sLastVersionChecked.Split('.');
					
					if( sLastVersions.Length > sCurrentVersions.Length )
					{
						return true;
					} 
					else if ( sLastVersions.Length < sCurrentVersions.Length ) 
					{
						return false;
					}

					// same length so no big deal
					for( int i = 0 ; i < Math.Min(sCurrentVersions.Length, sLastVersions.Length) ; ++i ) 
					{
						int iCurrent	= Int32.Parse(sCurrentVersions[i],NumberFormatInfo.InvariantInfo);
						int iLast		= Int32.Parse(sLastVersions[i],NumberFormatInfo.InvariantInfo);  

						if( iCurrent < iLast ) 
						{
							return true;
						}
						else if( iCurrent > iLast )
						{
							return false;
						}
					}
				}
				catch(Exception e)
				{
					// A part that is not an integer, such as "2b", makes Int32.Parse throw here,
					// and the result is false.
					AppException.PrintException(e);
				}
				return false;
			}
		}

		#endregion

		#region Constructors
		// We don't allow instances to be created so we use the (protected) default constructor

		protected Config()
		{
			// Set first, so every setter call made by the load steps below neither saves nor
			// raises events.
			m_bLoading = true;

			// Reloads the settings whenever Firefly.xml changes or appears, including after this
			// class's own Save writes it.
			FileSystemWatcher xmlWatcher			= new FileSystemWatcher();
			xmlWatcher.Path							= Apps.Firefly.FireflyDocumentsDirectory;
			xmlWatcher.Filter						= "Firefly.xml";
			xmlWatcher.IncludeSubdirectories		= false;
			xmlWatcher.Changed						+= OnSettings;
			xmlWatcher.Created						+= OnSettings;
            xmlWatcher.EnableRaisingEvents			= true;

			AddShortcutsWatcher(Helpers.hApp.ShortcutsDirectory);
			AddShortcutsWatcher(Shared.MCLDirectory);

			AddUIWatchers();

			// Profile-file events are passed to ProfileChanged subscribers instead of being parsed
			// here.
			FileSystemWatcher cProfiles			= new FileSystemWatcher();
			cProfiles.Path							= Helpers.hApp.Installed("Profiles");
			cProfiles.Filter						= "*"  +Shared._profileExtension;
			cProfiles.IncludeSubdirectories			= false;
			cProfiles.Created						+= OnProfiles;
			cProfiles.Deleted						+= OnProfiles;
			cProfiles.Changed						+= OnProfiles;
			cProfiles.EnableRaisingEvents			= true;

			// The lists must exist before LoadSkins and LoadSounds lock them. Skins and sounds
			// must also be loaded before LoadDataFromXML, so the saved names can be turned into
			// indices.
			m_alSkins								= new ArrayList();
			m_alSounds								= new ArrayList();

			// Load the data!
			LoadShortcuts();
			LoadSkins();
			LoadSounds();
			LoadDataFromXML();

			// From here on, setter calls, including those made by watcher-triggered reloads, save
			// and raise events.
			m_bLoading								= false;
		}

		#endregion

		#region Load stuff from disk
		/// <summary>
		/// Appends the .lnk, .url and .mcl files of one folder; a missing folder throws to the
		/// caller.
		/// </summary>
		private void LoadShortcuts( ArrayList alPrograms, string sPath ) 
		{
			DirectoryInfo diInfo	= new DirectoryInfo(sPath);
			alPrograms.AddRange(diInfo.GetFiles("*.lnk"));
			alPrograms.AddRange(diInfo.GetFiles("*.url"));
			alPrograms.AddRange(diInfo.GetFiles("*.mcl"));
		}

		private void LoadShortcuts() 
		{
			try 
			{
				ArrayList alPrograms	= new ArrayList();	
				LoadShortcuts( alPrograms, Helpers.hApp.ShortcutsDirectory );
				LoadShortcuts( alPrograms, Shared.MCLDirectory );

				// Replaces the array only after both folders were read; if either read throws, the
				// previous array stays.
				m_fiPrograms			= (FileInfo[])alPrograms.ToArray(typeof(FileInfo));	
			}
			catch(Exception e) 
			{
				AppException.PrintException(e);
			}
		}

		/// <summary>
		/// Rebuilds alIn from scratch. It keeps only files whose extension equals
		/// Shared._profileExtension and whose XML has a top-level element named sType, such as
		/// "FireflySkin"; files that cannot be read or lack that element are left out.
		/// </summary>
		private void LoadHelper(DirectoryInfo diIn, ArrayList alIn, string sType )
		{
			System.Diagnostics.Debug.Assert(sType.Length > 0);
			alIn.Clear();
			FileInfo[] fifs		= diIn.GetFiles();
			foreach( FileInfo fi in fifs )
			{				
				XmlDocument xd	= null;

				if( fi.Extension == Shared._profileExtension )
				{
					try
					{
						// The document returned by WaitForFile is the one examined; an exception
						// here only skips this file.
						xd			= Xml.WaitForFile(fi.FullName);
					}
					catch(Exception e)
					{
						AppException.PrintException(e);
					}
					
					if( xd != null )
					{	
						// sType is evaluated as XPath against the document node, so it matches the
						// name of the root element.
						XmlNode xn	= xd.SelectSingleNode(sType);

						if( xn != null )
						{
							alIn.Add(fi);
						}
					}
				}
			}
		}

		protected void LoadSkins()
		{
			try
			{
				lock(m_alSkins)		// two watcher events at once must not fill the list together
				{
					LoadHelper(new DirectoryInfo(Helpers.hApp.SkinsDirectory),m_alSkins, "FireflySkin");
				}
			}
			catch(Exception e)
			{
			    AppException.PrintException(e);
			}
		}

		protected void LoadSounds()
		{
			try
			{
				lock(m_alSounds)		// two watcher events at once must not fill the list together
				{
					LoadHelper(new DirectoryInfo(Helpers.hApp.SoundsDirectory),m_alSounds,"FireflySounds" );
				}
			}
			catch(Exception e)
			{
				AppException.PrintException(e);
			}
		}

		/// <summary>
		/// A Generic function to scan the data lists looking for a matching
		/// attribute.  If one can be found the index parameter will be 
		/// filled, otherwise it is left unchanged.
		/// <param name="xnIn">The root node of the data to extract.</param>
		/// <param name="alIn">The list to look through for the data.</param>
		/// <param name="iOut">The index into the list of the matching item.</param>
		/// </summary>
		protected void LoadDataHelper(XmlNode xnIn, ArrayList alIn, ref int iOut)
		{
			LoadDataHelper(xnIn,alIn,ref iOut,null);
		}

		/// <summary>
		/// Same lookup with a fallback. If no file in alIn has the Name given by the Current
		/// attribute, the first file named sDefault is used; if neither is found, iOut keeps its
		/// value. Example: Current="Red.xml" is absent and "Blue.xml" sits at position 2, so iOut
		/// becomes 2.
		/// </summary>
		protected void LoadDataHelper(XmlNode xnIn, ArrayList alIn, ref int iOut, string sDefault )
		{
			try
			{
				bool bFound				= false;

				XmlAttribute xaCurrent	= null;
				// The current context value
				string sData			= null;
		
				// Extract the data
				if( xnIn != null )
				{
					xaCurrent			= xnIn.Attributes["Current"];
				}
				if( xaCurrent != null ) 
				{
					sData				= xaCurrent.Value;
				}

				// See if the data item is in the data list
				if( sData != null ) 
				{
					for(int i=0 ; i<alIn.Count && bFound == false ; ++i )
					{
						FileInfo fi		= (FileInfo)alIn[i];
						// Exact, case-sensitive match on the file name with its extension, e.g.
						// "Blue.xml".
						if( sData == fi.Name )
						{
							iOut		= i;
							bFound		= true;
						}
					}
				}

				// set out to default
				if( bFound == false && sDefault != null ) 
				{
					// It wasn't so look for the first default item
					for(int i=0 ; i<alIn.Count && bFound == false ; ++i )
					{
						FileInfo fi		= (FileInfo)alIn[i];
						if( sDefault == fi.Name ) 
						{
							iOut	= i;
							bFound	= true;
						}
					}
				}
			}
			catch(Exception e)
			{
				AppException.PrintException(e);
			}
		}

		/// <summary>
		/// Each element with that tag is parsed in turn, so the last one wins. A missing attribute
		/// gives "" from GetAttribute, Boolean.Parse throws, and bOut keeps its value.
		/// </summary>
		private void LoadBool(XmlDocument xdIn, string sElementName, string sAttributeName, ref bool bOut)
		{
			foreach(XmlElement xe in xdIn.GetElementsByTagName(sElementName))
			{
				try 
				{
					bOut = Boolean.Parse(xe.GetAttribute(sAttributeName));
				}
				catch(Exception e)
				{
					AppException.PrintException(e);
				}
			}
		}

		/// <summary>
		/// Reads Firefly.xml and pushes each value through its public setter, so the setters'
		/// checks apply. After construction, those setters also save and raise events whenever a
		/// value differs.
		/// </summary>
		protected void LoadDataFromXML()
		{
			lock(this)
			{
				XmlDocument xdFireflyDocument	= new XmlDocument();
				// Read in the settings
				try 
				{
					string sFireflyXMLFile = Apps.Firefly.FireflyDocumentsDirectory + "Firefly.xml";
					// The return value is not used; the call only waits before Load.
					RalnoVia.Util.Helpers.Xml.WaitForFile(sFireflyXMLFile);
					xdFireflyDocument.Load(sFireflyXMLFile);
				}
				catch(Exception e)
				{
					AppException.PrintException(e);
					// If the file cannot be read or parsed, every setting keeps its current value.
					return;
				}
				
				// Mouse Rate
				foreach(XmlElement xeMouse in xdFireflyDocument.GetElementsByTagName("Mouse") )
				{
					try 
					{
						// Rate is parsed first; if that parse throws, Acceleration for the same
						// element is skipped as well.
						this.MouseRate						= UInt32.Parse(xeMouse.GetAttribute("Rate"),NumberFormatInfo.InvariantInfo);
						this.MouseAccelerationDelta			= UInt32.Parse(xeMouse.GetAttribute("Acceleration"),NumberFormatInfo.InvariantInfo);
					} 
					catch( Exception e)
					{
						AppException.PrintException(e);
					}
				}


				int iTemp							= 0;
				// iTemp starts at 0, so when neither the saved skin nor "Blue.xml" is in the list,
				// the first skin found is chosen.
				LoadDataHelper(xdFireflyDocument.SelectSingleNode("Settings//Skin"),m_alSkins,ref iTemp, "Blue.xml");
				// Needed because the CurrentSkin setter throws for any index when the list is
				// empty.
				if( m_alSkins.Count > 0 )
				{
					this.CurrentSkin				= iTemp;
				}

				iTemp								= 0;
				LoadDataHelper(xdFireflyDocument.SelectSingleNode("Settings//Sound"),m_alSounds,ref iTemp, "Beyond Media.xml");
				if( m_alSounds.Count > 0 )
				{
					this.CurrentSound				= iTemp;
				}
		
				// Channel
				foreach(XmlElement xe in xdFireflyDocument.GetElementsByTagName("Channel"))
				{
					try
					{
						uint uiTemp					= UInt32.Parse(xe.GetAttribute("Current"),NumberFormatInfo.InvariantInfo) ;
						// Same bound as the Channel setter; out-of-range channels are skipped
						// here.
						if(uiTemp <= FireflyRemote.MaxRemoteChannel) 
						{
							this.Channel			= uiTemp;
						}
					} 
					catch(Exception e)
					{
						AppException.PrintException(e);
					}
				}			
				

				// Check last version checked
				foreach(XmlElement xeLastVersionChecked in xdFireflyDocument.GetElementsByTagName("LastVersionChecked"))
				{
					try 
					{
						// GetAttribute returns "" when Version is absent, which clears the stored
						// value.
						LastVersionChecked			= xeLastVersionChecked.GetAttribute("Version");
					}
					catch(Exception e)
					{
						AppException.PrintException(e);
					}
				}

				// Each flag is seeded with its current value, so LoadBool leaves it unchanged when
				// the element is missing or malformed; the result is then written back through the
				// setter.
				bool bTemp					= IsBeta;
				LoadBool(xdFireflyDocument, "Beta", "Check", ref bTemp);
                IsBeta						= bTemp;

  				bTemp						= StartupShow;
  				LoadBool(xdFireflyDocument, "Startup", "Show", ref bTemp);
				StartupShow					= bTemp;

				bTemp						= ShowBrowseFiles;
				LoadBool(xdFireflyDocument, "BrowseFiles", "Show", ref bTemp);
				ShowBrowseFiles				= bTemp;

				bTemp						= ShowPrograms;
				LoadBool(xdFireflyDocument, "RunningApplications", "Show", ref bTemp);
				ShowPrograms				= bTemp;

				bTemp						= ShowStartMenu;
				LoadBool(xdFireflyDocument, "StartMenu", "Show", ref bTemp);
				ShowStartMenu				= bTemp;

				bTemp						= ShowSpotlight;
				LoadBool(xdFireflyDocument, "RalnoViaSpotlight", "Show", ref bTemp);
				ShowSpotlight				= bTemp;
					
				bTemp						= ShowExit;
				LoadBool(xdFireflyDocument, "Exit", "Show", ref bTemp);
				ShowExit					= bTemp;

				bTemp						= DisplayOSD;
				LoadBool(xdFireflyDocument, "OSD", "Display", ref bTemp);
				DisplayOSD					= bTemp;

				bTemp						= SetupCompleted;
				LoadBool(xdFireflyDocument, "Setup", "Completed", ref bTemp);
				SetupCompleted				= bTemp;
				
				bTemp						= RunTutorial;
				LoadBool(xdFireflyDocument, "RunTutorial", "Run", ref bTemp);
				RunTutorial					= bTemp;
			} // end lock
		}

		#endregion

		#region Save to disk
		public void Save()
		{
			// Saves requested during construction are dropped; the constructor relies on this
			// while it loads.
			if( m_bLoading ) 
			{
				return;
			}

			lock(this)
			{
				// Write errors are printed, not rethrown, and SettingsChanged is still raised
				// afterwards.
				try
				{
					SaveDataToXML();
				}
				catch(Exception e)
				{
					AppException.PrintException(e);
				}

				// Tell the client we have changed!
				this.SignalSettingsChanged();
			} // end lock
		}


		/// <summary>
		/// Single-attribute form of AddElements; its result has the same meaning.
		/// </summary>
		private bool AddElement(XmlDocument xdIn, XmlElement xeParent, string sElementName, object oValue, string sName )
		{
			return AddElements(xdIn, xeParent, sElementName, new object[] { oValue }, new string[] { sName } );
		}


		/// <summary>
		/// Appends one element under xeParent whose attributes pair sNames[i] with
		/// oValues[i].ToString(). sNames sets the count, so oValues must be at least as long.
		/// Returns true on failure and false on success.
		/// </summary>
		private bool AddElements(XmlDocument dxIn, XmlElement xeParent, string sElementName, object[] oValues, string[] sNames )
		{		
			try
			{
				XmlElement xeCurrent = dxIn.CreateElement(sElementName);
				for( int i = 0 ; i < sNames.Length ; ++i ) 
				{
					xeCurrent.SetAttribute(sNames[i], oValues[i].ToString() );
				}
				xeParent.AppendChild(xeCurrent);
			}
			catch(Exception e)
			{
				AppException.PrintException(e);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Builds a new document with Settings as its root and one element per setting; element and
		/// attribute names must match what LoadDataFromXML reads.
		/// </summary>
		protected void SaveDataToXML()
		{
			// Build the settings XML document
			XmlDocument xdFireflyDocument = new XmlDocument();

			bool bError						= false; 

			// Because of ||, once bError is true the remaining AddElement calls are skipped, so
			// later elements are left out and the method throws at the end.
			XmlElement xeSettings			= xdFireflyDocument.CreateElement("Settings");

			// Mouse
			bError							= bError || AddElements(xdFireflyDocument, xeSettings, "Mouse", 
				new object[] { m_uiMouseRate, m_uiMouseAccelerationDelta },
				new string[] { "Rate", "Acceleration" } );

			// Skins and Sounds are indexed before AddElement runs, so an empty list or an index
			// past the end throws out of this method; Save catches that.
			bError							= bError || AddElement(xdFireflyDocument, xeSettings, "Skin", Skins[m_iCurrentSkin].Name, "Current");
			bError							= bError || AddElement(xdFireflyDocument, xeSettings, "Sound", Sounds[m_iCurrentSound].Name, "Current");
			bError							= bError || AddElement(xdFireflyDocument, xeSettings, "Channel", m_uiChannel, "Current");

			bError							= bError || AddElement(xdFireflyDocument, xeSettings, "Setup", m_bSetupCompleted, "Completed");

			// serialize show startup
			bError							= bError || AddElement(xdFireflyDocument, xeSettings, "RunTutorial",m_bRunTutorial,"Run");
			bError							= bError || AddElement(xdFireflyDocument, xeSettings, "OSD",m_bDisplayOSD,"Display");
			bError							= bError || AddElement(xdFireflyDocument, xeSettings, "Startup",m_bStartupShow,"Show");
			bError							= bError || AddElement(xdFireflyDocument, xeSettings, "BrowseFiles",m_bShowBrowseFiles,"Show");
			bError							= bError || AddElement(xdFireflyDocument, xeSettings, "RunningApplications",m_bShowPrograms,"Show");
			bError							= bError || AddElement(xdFireflyDocument, xeSettings, "RalnoViaSpotlight", m_bShowSpotlight, "Show");
			bError							= bError || AddElement(xdFireflyDocument, xeSettings, "Exit",m_bShowExit,"Show");
			bError							= bError || AddElement(xdFireflyDocument, xeSettings, "StartMenu", m_bShowStartMenu,"Show");
		
			// Check for updated versions
			bError							= bError || AddElement(xdFireflyDocument, xeSettings, "LastVersionChecked", m_sLastVersionChecked, "Version");
			bError							= bError || AddElement(xdFireflyDocument, xeSettings, "Beta", m_bIsBeta, "Check");

			try
			{
				// Writing the file fires the Firefly.xml watcher, which reloads through
				// OnSettings; since setters save only on change, the reload normally writes
				// nothing more.
				xdFireflyDocument.AppendChild(xeSettings);
				string sFireflyXMLFile = Apps.Firefly.FireflyDocumentsDirectory + "Firefly.xml";
				RalnoVia.Util.Helpers.Xml.WaitForFile(sFireflyXMLFile);
				RalnoVia.Util.Helpers.Xml.WaitForFileSave(xdFireflyDocument, sFireflyXMLFile);
			}
			catch(Exception e)
			{
				bError	= true; 
				AppException.PrintException(e);
			}

			if(bError)
			{
				// Caught and printed by Save.
				throw new Exception("Could not save XML settings.");
			}
		}
		#endregion

		#region Handling events and such

		/// <summary>
		/// Three watchers per folder, one per shortcut extension. Create, delete and rename trigger
		/// a rescan; edits to an existing file's contents do not, because Changed is not
		/// subscribed.
		/// </summary>
		private void AddShortcutsWatcher(string sDirectory)
		{
			FileSystemWatcher lnkWatcher			= new FileSystemWatcher();
			lnkWatcher.Path							= sDirectory;
			lnkWatcher.Filter						= "*.lnk";
			lnkWatcher.IncludeSubdirectories		= false;
			lnkWatcher.Created						+= OnShortcuts;
			lnkWatcher.Deleted						+= OnShortcuts;
			lnkWatcher.Renamed						+= OnShortcutsChanged;
			lnkWatcher.EnableRaisingEvents			= true;

			FileSystemWatcher urlWatcher			= new FileSystemWatcher();
			urlWatcher.Path							= sDirectory;
			urlWatcher.Filter						= "*.url";
			urlWatcher.IncludeSubdirectories		= false;
			urlWatcher.Created						+= OnShortcuts;
			urlWatcher.Deleted						+= OnShortcuts;
			urlWatcher.Renamed						+= OnShortcutsChanged;
			urlWatcher.EnableRaisingEvents			= true;

			FileSystemWatcher mclWatcher			= new FileSystemWatcher();
			mclWatcher.Path							= sDirectory;
			mclWatcher.Filter						= "*.mcl";
			mclWatcher.IncludeSubdirectories		= false;
			mclWatcher.Created						+= OnShortcuts;
			mclWatcher.Deleted						+= OnShortcuts;
			mclWatcher.Renamed						+= OnShortcutsChanged;
			mclWatcher.EnableRaisingEvents			= true; 

		}

		/// <summary>
		/// Watches every file in the sounds and skins folders. Any create, delete or rename
		/// rebuilds the whole list through LoadSounds or LoadSkins, which filter by extension and
		/// content.
		/// </summary>
		private void AddUIWatchers()
		{
			FileSystemWatcher soundsWatcher			= new FileSystemWatcher();
			soundsWatcher.Path						= Helpers.hApp.SoundsDirectory;
			soundsWatcher.Filter					= "*.*";
			soundsWatcher.IncludeSubdirectories		= false;
			soundsWatcher.Created					+= OnSounds;
			soundsWatcher.Deleted					+= OnSounds;
			soundsWatcher.Renamed					+= OnSoundsChanged;
			soundsWatcher.EnableRaisingEvents		= true;

			// Detect changes on the skins
			FileSystemWatcher skinsWatcher			= new FileSystemWatcher();
			skinsWatcher.Path						= Helpers.hApp.SkinsDirectory;
			skinsWatcher.Filter						= "*.*";
			skinsWatcher.IncludeSubdirectories		= false;
			skinsWatcher.Created					+= OnSkins;
			skinsWatcher.Deleted					+= OnSkins;
			skinsWatcher.Renamed					+= OnSkinsChanged;
			skinsWatcher.EnableRaisingEvents		= true;
		}

		#endregion

		#region Events
		/// <summary>
		/// Raised by SignalProgramChanged after m_fiPrograms has been rebuilt.
		/// </summary>
		public event Delegates.EmptyHandler ProgramChanged;

		/// <summary>
		/// Receives the raw watcher arguments for profile files.
		/// </summary>
		public event FileSystemEventHandler ProfileChanged;

		// This occurs when the settings changed.
		public event Delegates.EmptyHandler SettingsChanged;

		public event Delegates.EmptyHandler SkinChanged;

		public event Delegates.EmptyHandler ShowChanged;
		#endregion

		#region Signals and handlers
		protected void OnSkinChanged()
		{
			// Suppressed during construction.
			if( SkinChanged != null && m_bLoading == false )
			{
				Delegates.ProcessInvocationList(SkinChanged.GetInvocationList());
			}
		}

		protected void OnShowChanged()
		{
			if( ShowChanged != null && m_bLoading == false )
			{
				Delegates.ProcessInvocationList(ShowChanged.GetInvocationList());
			}
		}
		/// <summary>
		/// Runs on a watcher thread; the lock keeps it from interleaving with setters.
		/// </summary>
		protected void OnSettings(object o, FileSystemEventArgs fsea)
		{
			lock(this)
			{
				LoadDataFromXML();
			}
		}

		protected void SignalSettingsChanged()
		{
			if( SettingsChanged != null && m_bLoading == false )
			{
				Delegates.ProcessInvocationList(SettingsChanged.GetInvocationList());
			}
		}

		protected void OnProfiles(object o, FileSystemEventArgs fsea)
		{
			lock(this)
			{		
				// Waits for the changed file before any handler runs. Each handler is called
				// separately, so an exception from one is printed and the rest still run.
				Xml.WaitForFile(fsea);
				
				if(ProfileChanged != null) 
				{
					foreach(FileSystemEventHandler fseh in ProfileChanged.GetInvocationList())
					{
						try 
						{
							fseh(o, fsea);
						}
						catch(Exception e) 
						{
							AppException.PrintException(e);
						}
					}
				}
			}
		}

		/// <summary>
		/// Creation, deletion and renaming of a shortcut all lead to the same rescan and signal.
		/// </summary>
		protected void OnShortcuts(object o, FileSystemEventArgs fsea)
		{
			this.SignalProgramChanged();
		}

		protected void OnShortcutsChanged(object o, RenamedEventArgs rea)
		{
			this.SignalProgramChanged();
		}

		protected void OnSounds(object o, FileSystemEventArgs fsea)
		{
			// Rescans the whole sounds folder for any single file change.
			this.LoadSounds();
		}

		protected void OnSoundsChanged(object o, RenamedEventArgs rea)
		{
			this.LoadSounds();
		}

		protected void OnSkins(object o, FileSystemEventArgs fsea)
		{
			this.LoadSkins();		
		}

		protected void OnSkinsChanged(object o, RenamedEventArgs rea)
		{
			this.LoadSkins();	
		}

		/// <summary>
		/// Unlike the other signals, this one does not check m_bLoading.
		/// </summary>
		protected void SignalProgramChanged()
		{	
			this.LoadShortcuts();		// Must load before the event because the notifee may do
										// Something that will call FindMCL for a new shortcut
			if(ProgramChanged != null)
			{
				Delegates.ProcessInvocationList(ProgramChanged.GetInvocationList());
			}
		}
		#endregion

	}
}
