/*
 * Discovers plugins in subfolders of a base directory and turns them into screen objects. Each
 * subfolder's Plugins.xml is parsed into a PluginInfoList. Each plugin is compiled from source
 * when it lists source files, its assembly is loaded, its settings are registered with the
 * configuration, and its screens and overlays are created. Screens are returned from LoadPlugins,
 * while settings menu items, option lists and overlay windows collect in this object's lists for
 * the Get methods; the lists are never cleared, so repeated loads add to them.
 */
using Microsoft.CSharp;
using RalnoVia.Apps;
using RalnoVia.Configuration;
using RalnoVia.Menus;
using RalnoVia.Serialization;
using RalnoVia.Util.Helpers;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;

namespace RalnoVia.BeyondMedia
{
	public class PluginsLoader
	{
		const string _PluginFileName = "Plugins.xml";
	
		string		_pluginsBasePath;
		System.Collections.ArrayList		_settingsMenuItems;
		System.Collections.ArrayList		_settingsOptionLists;
		System.Collections.ArrayList		_overlays;

		public string PluginsBasePath
		{
			get { return _pluginsBasePath; }
		}

		public PluginsLoader()
		{
			_pluginsBasePath = RalnoVia.Apps.BeyondMedia.PluginsDirectory;
			_settingsMenuItems = new System.Collections.ArrayList();
			_settingsOptionLists = new System.Collections.ArrayList();
			_overlays = new System.Collections.ArrayList();
		}

		public PluginsLoader(string pluginsBasePath)
		{
			_pluginsBasePath = pluginsBasePath;
			_settingsMenuItems = new System.Collections.ArrayList();
			_settingsOptionLists = new System.Collections.ArrayList();
			_overlays = new System.Collections.ArrayList();
		}

		/// <summary>
		/// Empty until LoadPlugins has run, and each call returns a new array built from the list.
		/// </summary>
		public MenuItem[] GetSettingsMenuItems()
		{
			return (MenuItem[])_settingsMenuItems.ToArray(typeof(MenuItem));
		}

		public OptionList[] GetSettingsOptionLists()
		{
			return (OptionList[])_settingsOptionLists.ToArray(typeof(OptionList));
		}

		public Window[] GetOverlays()
		{
			return (Window[])_overlays.ToArray(typeof(Window));
		}

		public ScreenInfoList LoadPlugins()
		{
			return LoadPlugins(_pluginsBasePath);
		}

		/// <summary>
		/// A missing or empty base directory yields an empty list, and subfolders without
		/// Plugins.xml are skipped.
		/// </summary>
		public ScreenInfoList LoadPlugins(string pluginBasePath)
		{
			ScreenInfoList screenInfoList = new ScreenInfoList();

			if (!Directory.Exists(pluginBasePath))
				return screenInfoList;

			DirectoryInfo dir = new DirectoryInfo(pluginBasePath);
			DirectoryInfo[] dirs = dir.GetDirectories();
			if (dirs.Length == 0)
				return screenInfoList;

			foreach (DirectoryInfo d in dirs)
			{
				PluginInfoList pluginInfoList = new PluginInfoList();

				string pluginConfigXML = Path.Combine(d.FullName, _PluginFileName);

				if (File.Exists(pluginConfigXML))
				{
					ParserContext context = new ParserContext();
					context.Root = pluginInfoList;
					// The parser fills pluginInfoList through the context root. An exception from
					// parsing is not caught here and ends the whole scan.
					RalnoVia.Serialization.Parser.LoadXml(new FileStream(pluginConfigXML, FileMode.Open), context);

					// The context is passed on so its type mapper can resolve screen classes
					// later.
					ScreenInfoList pluginScreenInfoList = LoadDynamicPlugins(context, pluginInfoList);
					if (pluginScreenInfoList.Count > 0)
						screenInfoList.AddRange(pluginScreenInfoList);
				}
			}

			return screenInfoList;
		}

		/// <summary>
		/// Each plugin loads independently: an exception is logged with the plugin's output file
		/// name, and the remaining plugins still load.
		/// </summary>
		ScreenInfoList LoadDynamicPlugins(ParserContext context, PluginInfoList pluginList)
		{
			ScreenInfoList retVal = new ScreenInfoList();

			foreach (PluginInfo pluginInfo in pluginList)
			{
				ScreenInfoList returnedScreenInfoList;
				try
				{
					returnedScreenInfoList = LoadSinglePlugin(context, pluginInfo);
					if (returnedScreenInfoList.Count == 0)
						continue;
				}
				catch (Exception e)
				{
					AppException.PrintException(e, "LoadSinglePlugin failed to load: " + pluginInfo.OutputFilename + ".");
					continue;
				}
				
				retVal.AddRange(returnedScreenInfoList);
			}
			return retVal;
		}

		ScreenInfoList LoadSinglePlugin(ParserContext context, PluginInfo plugin)
		{ 
			ScreenInfoList screenInfoList = new ScreenInfoList();

			// The output name is made relative to the plugin's folder and written back, so
			// compiling and loading use the same full path.
			string outputAssemblyPath = (string)(Path.Combine(plugin.BaseUri, plugin.OutputFilename));
			plugin.OutputFilename = outputAssemblyPath;

			// A plugin without source files must supply a prebuilt assembly. A compile failure
			// returns no screens for this plugin.
			if (plugin.SourceFiles.Count > 0)
			{
				try
				{
					CompilePlugin(plugin);
				}
				catch
				{
					return screenInfoList;
				}
			}

			Assembly assembly = null;
			try
			{
				assembly = Assembly.LoadFrom(plugin.OutputFilename);
				if (assembly == null)
					return screenInfoList;
			}
			catch (Exception)
			{
				return screenInfoList;
			}

			// Add the plugin's settings if it has any
			if (plugin.Settings != null)
				SingletonConfig.Instance.Template.AddSettings(plugin.Settings);

			if (plugin.SettingsMenuItem != null)
				_settingsMenuItems.Add(plugin.SettingsMenuItem);

			// Set the PluginSettingInfo on each OptionListItem
			if (plugin.SettingsOptionList != null)
			{
				foreach (object o in plugin.SettingsOptionList.Items)
				{
					OptionListItem item = o as OptionListItem;
					if (item != null)
					{
						string setting = item.GetValue(PluginInfo.SettingProperty) as string;
						if (setting != null && setting != string.Empty)
							item.Setting = SingletonConfig.Instance.GetSettingInfo(setting);
					}
				}

				_settingsOptionLists.Add(plugin.SettingsOptionList);
			}

			// Now create each screen in the plugin
			foreach (ScreenInfo screenInfo in plugin.Screens)
			{
				// CreateInstance returns null when the class is not in the plugin assembly, so the
				// fallback asks the parser's mapper for the type in its default namespace. If the
				// mapper yields no type, Activator throws and LoadDynamicPlugins logs the plugin.
				object o = assembly.CreateInstance(screenInfo.Class);
				if (o == null)
				{
					Type classType = context.Mapper.GetTypeFromFullClassname(Mapper.DefaultNamespace, screenInfo.Class);
					o = Activator.CreateInstance(classType);
				}

				if (o == null)
				{
					Logging.WriteLog("Unable to create plugin of type: " + screenInfo.Class);
					continue;
				}

				// Objects that are not ScreenBase are dropped without logging.
				ScreenBase screen = o as ScreenBase;
				if (screen != null)
				{
					screen.ID = screenInfo.ScreenID;

					if (screenInfo.SkinFilePath != null && screenInfo.SkinFilePath != string.Empty)
						screen.SkinFilePath = screenInfo.SkinFilePath;

					screenInfo.ScreenObject = screen;
					screenInfoList.AddScreenInfo(screenInfo);
				}
			}

			// Setup the overlay
			foreach (OverlayInfo overlayInfo in plugin.Overlays)
			{
				try
				{
					// An overlay object already set from the XML is kept. Otherwise the plugin
					// assembly is tried, then Activator with a null assembly name, which searches
					// the executing assembly.
					if (overlayInfo.OverlayObject == null)
					{
						overlayInfo.OverlayObject = assembly.CreateInstance(overlayInfo.Class) as Window;
						if (overlayInfo.OverlayObject == null)
						{
							ObjectHandle o = Activator.CreateInstance(null, overlayInfo.Class);
							if (o == null)
							{
								Logging.WriteLog("Unable to create overlay of type: " + overlayInfo.Class);
								continue;
							}

							overlayInfo.OverlayObject = o.Unwrap() as Window;
							if (overlayInfo.OverlayObject == null)
								continue;
						}
					}
				}
				catch
				{
					Logging.WriteLog("Unable to create overlay of type: " + overlayInfo.Class);
					continue;
				}

				// The skin is loaded into the overlay before Visible is applied, and each created
				// overlay is kept for GetOverlays.
				if (overlayInfo.SkinFilePath != null && overlayInfo.SkinFilePath != string.Empty)
					RalnoVia.Serialization.Parser.LoadFile(overlayInfo.SkinFilePath, overlayInfo.OverlayObject);

				overlayInfo.OverlayObject.Visible = overlayInfo.Visible;
				_overlays.Add(overlayInfo.OverlayObject);
			}

			return screenInfoList;
		}

		/// <summary>
		/// References and source files are resolved against the plugin folder when a file exists
		/// there. Otherwise they are passed as written, so the compiler can find them by name, for
		/// example a framework assembly.
		/// </summary>
		void CompilePlugin(PluginInfo plugin)
		{	
			CSharpCodeProvider provider = new CSharpCodeProvider();
			ICodeCompiler compiler = provider.CreateCompiler();

			CompilerParameters cpars = new CompilerParameters();
			cpars.OutputAssembly = plugin.OutputFilename;
			cpars.GenerateExecutable = false;
			cpars.IncludeDebugInformation = plugin.IncludeDebugInformation;

			string path;

			foreach (string assembly in plugin.References)
			{
				path = Path.Combine(plugin.BaseUri, assembly);
				if (System.IO.File.Exists(path))
					cpars.ReferencedAssemblies.Add(path);
				else
					cpars.ReferencedAssemblies.Add(assembly);
			}

			System.Collections.ArrayList files = new System.Collections.ArrayList();
			foreach (string file in plugin.SourceFiles)
			{
				path = Path.Combine(plugin.BaseUri, file);
				if (System.IO.File.Exists(path))
					files.Add(path);
				else
					files.Add(file);
			}

			CompilerResults results = compiler.CompileAssemblyFromFileBatch(cpars, (string[])files.ToArray(typeof(string)));
			// The Errors collection includes warnings, and every entry is appended to
			// compiler_errors.txt in the plugin folder. Only real errors throw, which
			// LoadSinglePlugin turns into an empty result.
			if (results.Errors.Count > 0)
			{
				// log
				System.IO.StreamWriter writer = new StreamWriter(Path.Combine(plugin.BaseUri, "compiler_errors.txt"), true);
				writer.WriteLine(string.Format("Compilation of Beyond Media plugin \"{0}\" at {1}", plugin.OutputFilename, DateTime.Now.ToString()));
				foreach (CompilerError error in results.Errors)
				{
					writer.WriteLine(error.ToString());
				}
				writer.WriteLine("");
				writer.Close();

				if (results.Errors.HasErrors)
					throw new Exception();
			}
		}
	}
}
