using RalnoVia.Action;
using RalnoVia.Configuration;
using RalnoVia.Menus;
using RalnoVia.Serialization;
using RalnoVia.ViewScape.Widgets;
using System.Collections;

namespace RalnoVia.BeyondMedia
{
	#region PluginInfoList
	/// <summary>
	/// Behaves like a list, but can only store PluginInfo's.
	/// </summary>
	public class PluginInfoList : ArrayList, IAddChild
	{
		public PluginInfoList()
		{}

		// Implementation of IAddChild
		void IAddChild.AddChild(object o)
		{
			Add(o);
		}

		void IAddChild.AddText(string newString)
		{}

		public override int Add(object value)
		{
			if (value is PluginInfo == false)
				return -1;

			return base.Add(value);
		}

		public void AddPluginInfo(PluginInfo pluginInfo)
		{
			this.Add(pluginInfo);
		}
	}
	#endregion

	#region PluginInfo
	/// <summary>
	/// The plugin's state data.  A plugin can consist of many things.  The PluginInfo class
	/// contains all the general information that describes what makes up a plugin.
	/// </summary>
	public class PluginInfo : IUriContext
	{
		public static DependencyProperty SettingProperty = DependencyProperty.RegisterAttached("Setting", typeof(string), typeof(PluginInfo), string.Empty);

		// Precoded Plugin information
		private string _baseUri;
		ArrayList _references;
		ArrayList _sourceFiles;
		ScreenInfoList _screenInfo;
		OverlayInfoList _overlays;

		// Dynamic plugin information		
		string _outputFilename;
		bool _includeDebugInformation;

		// Additional plugin components.
		ConfigTemplate _settings;
		MenuItem _settingsMenuItem;
		OptionList _settingsOptionList;

		public ArrayList References
		{
			get { return _references; }
			set { _references = value; }
		}

		public ArrayList SourceFiles
		{
			get { return _sourceFiles; }
			set { _sourceFiles = value; }
		}

		public ScreenInfoList Screens
		{
			get { return _screenInfo; }
			set { _screenInfo = value; }
		}

		public OverlayInfoList Overlays
		{
			get { return _overlays; }
			set { _overlays = value; }
		}

		public string OutputFilename
		{
			get { return _outputFilename; }
			set { _outputFilename = value; }
		}

		public bool IncludeDebugInformation
		{
			get { return _includeDebugInformation; }
			set { _includeDebugInformation = value; }
		}

		public ConfigTemplate Settings
		{
			get { return _settings; }
			set { _settings = value; }
		}

		public MenuItem SettingsMenuItem
		{
			get { return _settingsMenuItem; }
			set { _settingsMenuItem = value; }
		}

		public OptionList SettingsOptionList
		{
			get { return _settingsOptionList; }
			set { _settingsOptionList = value; }
		}

		public PluginInfo()
		{
			_references = new ArrayList();
			_sourceFiles = new ArrayList();
			_screenInfo = new ScreenInfoList();
			_overlays = new OverlayInfoList();
			_outputFilename = string.Empty;
		}

		#region IUriContext Members

		public string BaseUri
		{
			get { return _baseUri; }
			set { _baseUri = value; }
		}

		#endregion
	}
	#endregion

	#region ScreenInfoList
	/// <summary>
	/// Acts like a list, but can only store ScreenInfo objects.
	/// </summary>
	public class ScreenInfoList : ArrayList, IAddChild
	{
		public ScreenInfoList()
		{}

		// Implementation of IAddChild
		void IAddChild.AddChild(object o)
		{
			Add(o);
		}

		void IAddChild.AddText(string newString)
		{}

		/// <summary>
		/// Takes all the screens (the items that have created) and returns them in an array.
		/// </summary>
		public ScreenBase[] GetScreens()
		{
			ArrayList list = new ArrayList();

			foreach (ScreenInfo info in this)
			{
				if (info.ScreenObject != null)
					list.Add(info.ScreenObject);
			}

			return (ScreenBase[])list.ToArray(typeof(ScreenBase));
		}

		/// <summary>
		/// Takes all the plugin menu items that are set and returns them in an array.
		/// </summary>
		public MenuItem[] GetMenuItems()
		{
			ArrayList list = new ArrayList();

			foreach (ScreenInfo info in this)
			{
				if (info.PluginMenuItem != null)
					list.Add(info.PluginMenuItem);
			}

			return (MenuItem[])list.ToArray(typeof(MenuItem));
		}

		public override int Add(object value)
		{
			if (value is ScreenInfo == false)
				return -1;

			return base.Add(value);
		}

		public void AddScreenInfo(ScreenInfo screenInfo)
		{
			this.Add(screenInfo);
		}
	}
	#endregion

	#region ScreenInfo
	/// <summary>
	/// This data structure defines what information is needed to initialize a plugin's screen.
	/// To say that it is stateful is an understatement.
	/// </summary>
	public class ScreenInfo : IUriContext
	{
		private string _baseUri;
		string _screenClassname;
		string _screenID;
		ScreenBase _screenObject;
		string _skinFilePath;
		MenuItem _pluginMenuItem;

		public string Class
		{
			get { return _screenClassname; }
			set { _screenClassname = value; }
		}

		public string ScreenID
		{
			get { return _screenID; }
			set 
			{ 
				_screenID = value; 
				if (_pluginMenuItem == null)
					return;
				if (_pluginMenuItem.Id != string.Empty)
					return;
				this._pluginMenuItem.Id = _screenID;
			}
		}

		public ScreenBase ScreenObject
		{
			get { return _screenObject; }
			set { _screenObject = value; }
		}

		public string SkinFilePath
		{
			get { return _skinFilePath; }
			set
			{
				try
				{
					_skinFilePath = System.IO.Path.Combine(BaseUri, value);
				}
				catch
				{
					_skinFilePath = null;
				}
			}
		}

		public MenuItem PluginMenuItem
		{
			get { return _pluginMenuItem; }
			set
			{
				_pluginMenuItem = value;
				if (_pluginMenuItem == null)
					return;
				if (_pluginMenuItem.Id != string.Empty)
					return;
				this._pluginMenuItem.Id = _screenID;
			}
		}

		public ScreenInfo()
		{}

		#region IUriContext Members

		public string BaseUri
		{
			get { return _baseUri; }
			set { _baseUri = value; }
		}

		#endregion

	}
	#endregion

	#region OverlayInfoList
	/// <summary>
	/// Acts like a list, but can only store OverlayInfo objects.
	/// </summary>
	public class OverlayInfoList : ArrayList, IAddChild
	{
		public OverlayInfoList()
		{}

		// Implementation of IAddChild
		void IAddChild.AddChild(object o)
		{
			Add(o);
		}

		void IAddChild.AddText(string newString)
		{}

		public override int Add(object value)
		{
			if (value is OverlayInfo == false)
				return -1;

			return base.Add(value);
		}

		public void AddOverlayInfo(OverlayInfo overlayInfo)
		{
			this.Add(overlayInfo);
		}
	}
	#endregion

	#region OverlayInfo
	/// <summary>
	/// This data structure defines what information is needed to initialize a plugin's overlay.
	/// To say that it is stateful is an understatement.
	/// </summary>
	public class OverlayInfo : IUriContext
	{
		private string _baseUri;
		string _class;
		Window _overlayObject;
		string _skinFilePath;
		bool _visible;

		public string Class
		{
			get { return _class; }
			set { _class = value; }
		}

		public Window OverlayObject
		{
			get { return _overlayObject; }
			set { _overlayObject = value; }
		}

		public string SkinFilePath
		{
			get { return _skinFilePath; }
			set
			{
				try
				{
					_skinFilePath = System.IO.Path.Combine(BaseUri, value);
				}
				catch
				{
					_skinFilePath = null;
				}
			}
		}

		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; }
		}

		public OverlayInfo()
		{
			_visible = false;
		}

		#region IUriContext Members

		public string BaseUri
		{
			get { return _baseUri; }
			set { _baseUri = value; }
		}

		#endregion
	}
	#endregion
}
