/*
 * Command-line helper that performs actions chosen by switches: it adds or removes the player's
 * Windows shell integration (an "add to main menu" verb, plugin and skin file types, AutoPlay
 * handlers), adds files to the player's main-menu shortcut folder, registers a product key read
 * from an XML file, and opens plugin or skin installer forms. Main handles the arguments from left
 * to right, and switches that take a value consume the next argument. Before changing state that
 * the player also owns, the code checks the player's named mutex. If the player is running, the
 * work is forwarded to it by starting its executable with switches.
 */
using System;
using System.Xml;
using Microsoft.Win32;
using System.Diagnostics;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using RalnoVia.Util;
using RalnoVia.Util.Helpers;
using RalnoVia.Registration;
using RalnoVia.Registration.BeyondMedia;
using RalnoVia.Serialization;
using RalnoVia.Apps;

namespace RalnoVia.BeyondMedia.HelperApp
{
	using BeyondMedia = RalnoVia.Apps.BeyondMedia;

	/// <summary>
	/// All members are static, and Main is the only entry point, so the registry and file changes
	/// happen only through the switches Main recognises.
	/// </summary>
	public class HelperApplication
	{
		// Add to menu strings
		private static readonly string AddToBeyondMediaMainMenu		= "Add to Beyond Media Main Menu";

		/// <summary>
		/// HKCR class names that get the context-menu verb; a class is skipped when it has no
		/// existing shell subkey.
		/// </summary>
		private static readonly string[] ShortcutFileClasses =
			new string[] {"exefile", "lnkfile", "InternetShortcut", "Folder"};
		
		/// <summary>
		/// File names looked up in BeyondMedia.SetupDirectory during unregistration; any that are
		/// missing are skipped.
		/// </summary>
		private static string[] SetupWizardAssociationFiles =
			new string[] {"ConfigureAudioAssociations.xml", "ConfigureVideoAssociations.xml"};
		
		/// <summary>
		/// Relative to HKLM; the AutoPlay methods append \EventHandlers\&lt;event&gt; and
		/// \Handlers\&lt;handler&gt; to it.
		/// </summary>
		private static string AutoPlayBaseKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\AutoplayHandlers";
		/// <summary>
		/// Element path from the document root, with no namespace prefix, so it matches only
		/// unqualified elements.
		/// </summary>
		private const string _XPATH_PRODUCTKEY = "ssupgradestore-bmupgrade-request/ss-productkey";
		[DllImport("shell32.dll")]
		public static extern IntPtr ShellExecute(IntPtr hwnd, string operation, string file, string parameters, string directory, int nShowCmd);
		/// <summary>
		/// Reports the player as running when its named mutex cannot be taken at once (timeout 0).
		/// If the mutex is taken, it is released immediately so this check never blocks the player
		/// from starting.
		/// </summary>
		public static bool IsBeyondMediaRunning()
		{
			Mutex mutex = new Mutex(false, BeyondMedia.MutexName);
			
			if (mutex.WaitOne(0, false) == true)
			{
				// BM is not running if we're able to acquire the mutex
				mutex.ReleaseMutex();
				mutex.Close();
				return false;
			}
			else
			{
				mutex.Close();
				return true;
			}
		}
		
		/// <summary>
		/// Starts the player executable without waiting and closes only this process's handle to
		/// it; Process.Start can return null, which is why the handle is checked first.
		/// </summary>
		public static void RunBeyondMedia(string args)
		{
			Process p = Process.Start(BeyondMedia.BeyondMediaExecutablePath, args);
			if(null != p)
			{
				p.Close();
			}
		}

		/// <summary>
		/// The registerDVD flag only controls the DVD AutoPlay handler; the shell verbs and file
		/// types are always registered.
		/// </summary>
		private static void Register(bool registerDVD)
		{
			RegisterShellExtensions();
			RegisterKnownFileAssociations();
			RegisterAutoPlayHandlers(registerDVD);
		}

		/// <summary>
		/// Unregistration also removes things Register never writes: associations listed in the
		/// setup wizard files and the startup shortcut.
		/// </summary>
		private static void Unregister()
		{
			UnregisterShellExtensions();
			UnregisterKnownFileAssociations();
			UnregisterFileAssociations();
			UnregisterAutoPlayHandlers();
			UnregisterMiscellaneous();
		}
		
		/// <summary>
		/// Files that are already .url or .lnk shortcuts are copied as they are, replacing any file
		/// of the same name; any other path gets a new .lnk pointing to it. For example,
		/// C:\Games\Foo.exe becomes ShortcutsDirectory\Foo.lnk.
		/// </summary>
		private static void AddToMainMenu(string path)
		{
			// Strip any quotes
			path = path.Trim(new char[] {'\"'});

			string ext = Path.GetExtension(path).ToLower();

			// The shortcut folder is created on first use, so the copy or save below has a target.
			if(false == Directory.Exists(BeyondMedia.ShortcutsDirectory))
			{
				Directory.CreateDirectory(BeyondMedia.ShortcutsDirectory);
			}

			if(ext == ".url" || ext == ".lnk")
			{
				File.Copy(path, Path.Combine(BeyondMedia.ShortcutsDirectory, Path.GetFileName(path)), true);
			}
			else
			{
				string lnk = Path.Combine(BeyondMedia.ShortcutsDirectory, Path.GetFileName(path));
				
				lnk = Path.ChangeExtension(lnk, ".lnk");

				ShellShortcut shortcut = new ShellShortcut(lnk);
				shortcut.Path = path;
				shortcut.Save();
				shortcut.Dispose();
			}

			// If it's running, refresh the main menu
			if(IsBeyondMediaRunning() == true)
			{
				// The menu is reloaded only when the player is running; otherwise it reads the
				// folder on its next start.
				RunBeyondMedia("/reloadmenu MainMenu");
			}
		}

		/// <summary>
		/// Application.Run blocks until the installer form closes, and any exception is discarded,
		/// so a failed install returns to Main quietly.
		/// </summary>
		private static void InstallPlugin(string path)
		{
			// Try to install the given plugin
			try
			{
				Application.Run(new PluginInstallerForm(path));
			}
			catch {}
		}
		
		private static void InstallSkin(string path)
		{
			// Try to install the given skin
			try
			{
				Application.Run(new SkinInstallerForm(path));
			}
			catch {}
		}
		
		/// <summary>
		/// Failures are logged and never thrown, so Main goes on to the next switch.
		/// </summary>
		private static void RegisterKey(string regfilePath)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(regfilePath);

				// Extract all the needed information from the regfile
				XmlNode productKeyNode = doc.SelectSingleNode(_XPATH_PRODUCTKEY);

				if(productKeyNode == null)
				{
					Logging.WriteLog("Failed to register the product key (" + regfilePath + ")\r\n" + "The product key was not found in the given file.");
					return;
				}

				string productKey = productKeyNode.InnerText;

				// If Beyond Media is running, tell it to do the registration or else we'll get overwritten
				if(IsBeyondMediaRunning() == true)
				{
					// Quotes are removed so the key stays one quoted argument, e.g. ab"c is passed
					// as /registerkey "abc".
					RunBeyondMedia("/registerkey \"" + productKey.Replace("\"", string.Empty) + "\"");
				}
				else
				{
					BeyondMediaRegistration reg = new BeyondMediaRegistration();
					reg.Register(productKey);
				}
			}
			catch(Exception ex)
			{
				Logging.WriteLog("Failed to register the product key (" + regfilePath + ")\r\n" + ex);
			}
		}
			
		//
		// Registration Functions
		//
		
		private static void RegisterShellExtensions()
		{
			// Explorer replaces %1 with the selected item's path, and Main then passes that path
			// to AddToMainMenu.
			string commandLine = String.Format("\"{0}\" /addtomainmenu \"%1\"", typeof(HelperApplication).Assembly.Location);

			// Add HKCR\<class>\shell\AddToBeyondMediaMainMenu
			foreach(string s in ShortcutFileClasses)
			{
				// Opened writable and never created, so a class without a shell key gets no verb.
				RegistryKey rk = Registry.ClassesRoot.OpenSubKey(s + "\\shell", true);
				if(null != rk)
				{
					RegistryKey menuItemKey = rk.CreateSubKey(AddToBeyondMediaMainMenu);
					if(null != menuItemKey)
					{
						RegistryKey commandKey = menuItemKey.CreateSubKey("command");
						if(null != commandKey)
						{
							// Sets the unnamed default value, which holds the command Explorer
							// runs for the verb.
							commandKey.SetValue(string.Empty, commandLine);
							commandKey.Close();
						}
						menuItemKey.Close();
					}
					rk.Close();
				}
			}
		}
		
		/// <summary>
		/// The verb key is probed first and deleted only if it exists; deletion errors are ignored.
		/// </summary>
		private static void UnregisterShellExtensions()
		{
			foreach(string s in ShortcutFileClasses)
			{
				RegistryKey rk = Registry.ClassesRoot.OpenSubKey(s + "\\shell", true);
				if(null != rk)
				{
					RegistryKey subrk = rk.OpenSubKey(AddToBeyondMediaMainMenu);
					if(null != subrk)
					{
						subrk.Close();
						try
						{
							rk.DeleteSubKeyTree(AddToBeyondMediaMainMenu);
						}
						catch(Exception) {}
						rk.Close();
					}
				}
			}
		}
		
		/// <summary>
		/// Collects each FileAssociation element's Extension plus its comma-separated
		/// OtherExtensions and adds a leading dot where it is missing, e.g. Extension="mp3",
		/// OtherExtensions="m3u, .pls" gives .mp3, .m3u and .pls. Any exception ends the whole file
		/// silently.
		/// </summary>
		private static void UnregisterAssociationsInFile(string path)
		{
			try 
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(path);

				XmlNamespaceManager ns = new XmlNamespaceManager(new NameTable());

				ns.AddNamespace("ns", Mapper.DefaultNamespace);

				XmlNodeList list = doc.SelectNodes("//ns:FileAssociation", ns);

				foreach (XmlElement element in list)
				{
					// Build a list of file association extensions to remove
					ArrayList exts = new ArrayList();
							
					string ext = element.GetAttribute("Extension");
					string otherExts = element.GetAttribute("OtherExtensions");
					// An empty attribute splits into a single empty string, which the loop below
					// skips.
					string[] otherExtsArray = otherExts.Split(new char[] {','});

					// Add the main extension
					if (ext != string.Empty)
					{
						// add the "." to the extension
						if (!ext.StartsWith("."))
							ext = "."+ext;

						exts.Add(ext);
					}

					// Add any other extensions
					foreach (string s in otherExtsArray)
					{
						if (s == string.Empty)
							continue;

						string other = s.Trim();

						// add the "." to the extension
						if (!other.StartsWith("."))
							other = "."+other;

						exts.Add(other);
					}

					// Now process the list
					if (exts.Count > 0)
					{
						string fileClass = element.GetAttribute("ConfiguredFileClass");

						foreach (string ext2 in exts)
						{
							RegistryKey key = Registry.ClassesRoot.OpenSubKey(ext2);

							// Unregister this extension only if it's associated with us
							if (key == null)
									continue;

							// An extension is dissociated only when its default value equals
							// ConfiguredFileClass; a missing default reads as null and never
							// matches, so other programs' associations are left alone.
							if (((string)key.GetValue(string.Empty)) != fileClass)
							{
								key.Close();
								continue;
							}
							else
							{
								Shared.DissociateFileType(ext2);
							}
						}
					}
				}
			}
			catch {}
		}

		/// <summary>
		/// Writes HKCR\.&lt;ext&gt; pointing to the class "&lt;ext&gt;file", then the class
		/// description, DefaultIcon and shell\open\command. If a key cannot be created the method
		/// returns early, and keys already written stay in place.
		/// </summary>
		private static void RegisterFileType(string extension, string description, string icon, string handler, string arguments)
		{
			string keyName = extension + "file";

			// Create the type association
			RegistryKey root = Registry.ClassesRoot.CreateSubKey("." + extension);
			if(null == root)
			{
				return;
			}
			root.SetValue(string.Empty, keyName);
			root.Close();

			// Create the type key (className)
			root = Registry.ClassesRoot.CreateSubKey(keyName);
			if(null == root)
			{
				return;
			}
			root.SetValue(string.Empty, description);

			RegistryKey rkIcon = root.CreateSubKey("DefaultIcon");
			if(null == rkIcon)
			{
				root.Close();
				return;
			}
			rkIcon.SetValue(string.Empty, icon);
			rkIcon.Close();

			RegistryKey rkOpen = root.CreateSubKey("shell\\open\\command");
			if(null == rkOpen)
			{
				root.Close();
				return;
			}
			// For bmskin this produces "<helper path>" /installskin "%1".
			string command = string.Format("\"{0}\" {1}", handler, arguments);
			rkOpen.SetValue(string.Empty, command);
			rkOpen.Close();
			
			root.Close();
		}
		
		/// <summary>
		/// Uses the player executable's first icon (",0") and makes this helper assembly the open
		/// handler.
		/// </summary>
		private static void RegisterFileType(string extension, string description, string arguments)
		{
			Process helperProcess = Process.GetCurrentProcess();
			RegisterFileType(extension, description, BeyondMedia.BeyondMediaExecutablePath + ",0", typeof(HelperApplication).Assembly.Location, arguments);
			helperProcess.Dispose();
		}

		/// <summary>
		/// Removes both the extension key and its "&lt;ext&gt;file" class; errors are ignored.
		/// </summary>
		private static void UnregisterFileType(string extension)
		{
			try
			{
				Registry.ClassesRoot.DeleteSubKeyTree("." + extension);
				Registry.ClassesRoot.DeleteSubKeyTree(extension + "file");
			}
			catch(Exception) {}
		}

		// Register known file types
		private static void RegisterKnownFileAssociations()
		{
			// Utility
			RegisterFileType(@"bmplugin", @"Beyond Media Plugin", "/installplugin \"%1\""); 	// Beyond Media Plugin
			// These arguments route back into Main's installplugin and installskin switches.
			RegisterFileType(@"bmskin", @"Beyond Media Skin", "/installskin \"%1\"");			// Beyond Media Skin
		}

		private static void UnregisterKnownFileAssociations()
		{
			// Utility
			UnregisterFileType("bmplugin");
			UnregisterFileType("bmskin");
		}

		private static void UnregisterFileAssociations()
		{
			// Unregister any file associations that were setup by the original setup wizard
			foreach(string file in SetupWizardAssociationFiles)
			{
				string path = Path.Combine(BeyondMedia.SetupDirectory, file);
				if (File.Exists(path) == true)
				{
					UnregisterAssociationsInFile(path);
				}
			}
		}
		
		/// <summary>
		/// The handler is added only when the event key already exists, because that key is opened
		/// and never created. The handler's InvokeProgID and InvokeVerb link AutoPlay to the
		/// ProgID's shell\play\command, which runs commandLine.
		/// </summary>
		private static void RegisterAutoPlayHandler(string eventName, string handlerName, string action, string progId, string commandLine)
		{
			RegistryKey eventRoot = Registry.LocalMachine.OpenSubKey(AutoPlayBaseKey + @"\EventHandlers\" + eventName, true);
			if(eventRoot == null)
				return;

			// AutoPlay reads the value name as the handler name, so the value data is left empty.
			eventRoot.SetValue(handlerName, string.Empty);
			eventRoot.Close();

			RegistryKey handlersRoot = Registry.LocalMachine.CreateSubKey(AutoPlayBaseKey + @"\Handlers\" + handlerName);
			if(handlersRoot == null)
				return;

			handlersRoot.SetValue("Action", action);
			handlersRoot.SetValue("DefaultIcon", BeyondMedia.BeyondMediaExecutablePath + ",0");
			handlersRoot.SetValue("InvokeProgID", progId);
			handlersRoot.SetValue("InvokeVerb", "play");
			handlersRoot.SetValue("Provider", "Beyond Media");
			handlersRoot.Close();

			RegistryKey progIdRoot = Registry.ClassesRoot.CreateSubKey(progId);
			if(progIdRoot == null)
				return;

			progIdRoot.SetValue(string.Empty, "Beyond Media AutoPlay Handler");

			RegistryKey progIdIcon = progIdRoot.CreateSubKey("DefaultIcon");
			progIdIcon.SetValue(string.Empty, BeyondMedia.BeyondMediaExecutablePath + ",0");
			progIdIcon.Close();

			RegistryKey progIdShell = progIdRoot.CreateSubKey("shell");
			progIdShell.SetValue(string.Empty, "play");
			progIdShell.Close();

			RegistryKey progIdShellPlay = progIdRoot.CreateSubKey(@"shell\play");
			progIdShellPlay.SetValue(string.Empty, "&Play");
			progIdShellPlay.Close();

			RegistryKey progIdShellPlayCommand = progIdRoot.CreateSubKey(@"shell\play\command");
			progIdShellPlayCommand.SetValue(string.Empty, commandLine);
			progIdShellPlayCommand.Close();

			progIdRoot.Close();
		}
		
		/// <summary>
		/// Reverses RegisterAutoPlayHandler; it stops early if the event or Handlers key is
		/// missing.
		/// </summary>
		private static void UnregisterAutoPlayHandler(string eventName, string handlerName, string progId)
		{
			// Event
			RegistryKey eventsRoot = Registry.LocalMachine.OpenSubKey(AutoPlayBaseKey + @"\EventHandlers\" + eventName, true);
			if(null == eventsRoot)
				return;

			eventsRoot.DeleteValue(handlerName, false);
			eventsRoot.Close();
			
			// Handler
			RegistryKey handlersRoot = Registry.LocalMachine.OpenSubKey(AutoPlayBaseKey + @"\Handlers", true);
			if(null == handlersRoot)
				return;

			try
			{
				handlersRoot.DeleteSubKeyTree(handlerName);
			}
			catch(Exception) {}
			handlersRoot.Close();

			// ProgId
			try
			{
				Registry.ClassesRoot.DeleteSubKeyTree(progId);
			}
			catch(Exception) {}
		}

		private static void RegisterAutoPlayHandlers(bool registerDVD)
		{
			// In these command lines %1 is filled in by AutoPlay, and the DVD command appends
			// \VIDEO_TS to it.
			RegisterAutoPlayHandler("PlayCDAudioOnArrival", "OBRALIXPlayCDOnArrival", "Play Audio CD", "RalnoVia.AutoPlay.AudioCD", "\"" + BeyondMedia.BeyondMediaExecutablePath + "\" /playcd %1");
			
			if (true == registerDVD)
			{
				RegisterAutoPlayHandler("PlayDVDMovieOnArrival", "OBRALIXPlayDVDOnArrival", "Play Video DVD", "RalnoVia.AutoPlay.VideoDVD", "\"" + BeyondMedia.BeyondMediaExecutablePath + "\" /playdvd %1\\VIDEO_TS");
			}
		}

		private static void UnregisterAutoPlayHandlers()
		{
			UnregisterAutoPlayHandler("PlayCDAudioOnArrival", "OBRALIXPlayCDOnArrival", "RalnoVia.AutoPlay.AudioCD");
			UnregisterAutoPlayHandler("PlayDVDMovieOnArrival", "OBRALIXPlayDVDOnArrival", "RalnoVia.AutoPlay.VideoDVD");
		}
		
		/// <summary>
		/// The startup shortcut is passed to EnsureReadWrite before it is deleted; any error is
		/// ignored.
		/// </summary>
		private static void UnregisterMiscellaneous()
		{
			try
			{
				if(File.Exists(BeyondMedia.StartupShortcutPath) == true)
				{
					RalnoVia.Util.Helpers.FileAndFolder.EnsureReadWrite(BeyondMedia.StartupShortcutPath);
					File.Delete(BeyondMedia.StartupShortcutPath);
				}
			}
			catch {}
		}

		/// <summary>
		/// Windows Forms needs a single-threaded apartment for the installer forms started by
		/// Application.Run.
		/// </summary>
		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();
		
			char[] toTrim		= new char[] {'-', '/'};
			
			try
			{	
				// Parse the command line
				for(int i=0; i<args.Length; i++)
				{
					// Switches are matched case-insensitively after '-' and '/' are trimmed from
					// both ends, so /Register, --register and register are the same; unrecognised
					// switches are ignored.
					string arg = args[i].ToLower().Trim(toTrim);

					if(arg == "addtomainmenu")
					{
						// Value switches consume the next argument. If it is missing, the index
						// error reaches the outer catch, which ends all remaining processing
						// silently.
						i++;
						AddToMainMenu(args[i]);
					}
					else if(arg == "registerkey")
					{
						i++;
						RegisterKey(args[i]);
					}
					else if(arg == "register")
					{
						Register(true);
					}
					else if(arg == "register_no_dvd")
					{
						Register(false);
					}
					else if(arg == "unregister")
					{
						Unregister();
					}
					else if(arg == "installplugin")
					{
						i++;
						InstallPlugin(args[i]);
					}
					else if(arg == "installskin")
					{
						i++;
						InstallSkin(args[i]);
					}
				}
			}
			catch {}
		}
	}
}
