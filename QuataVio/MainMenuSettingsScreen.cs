using System;
using System.IO;
using System.Collections;
using System.Diagnostics;

using System.Windows.Forms;

using System.Xml;

using RalnoVia.Action;
using RalnoVia.Apps;
using RalnoVia.Configuration;
using RalnoVia.Menus;
using RalnoVia.Serialization;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;

namespace RalnoVia.BeyondMedia
{
	/// <summary>
	/// The options for the MainMenuSettings screen.
	/// </summary>
	public class MainMenuSettingsScreen : ScreenBase
	{
		#region Members
		/// <summary>
		/// The menu
		/// </summary>
		private OptionList _menu;
		/// <summary>
		/// The Id of the top-level menu (which this screen mirrors) 
		/// </summary>
		private string _mainMenuId = "MainMenu";

		/// <summary>
		/// The exit keys
		/// </summary>
		private ArrayList _exitKeys = new ArrayList();

		/// <summary>
		/// The changed items in the menus
		/// </summary>
		private Hashtable _changed;
		
		/// <summary>
		/// The ids of the menu items that are not removed or restored
		/// when changes are committed.
		/// </summary>
		private string _menuItems = string.Empty;

		/// <summary>
		/// The string for showing an item in the menu
		/// </summary>
		private string _showString = "Show";

		/// <summary>
		/// The string for hiding an item in the menu
		/// </summary>
		private string _hideString = "Don't Show";

		#endregion // Members
		#region Construction
		/// <summary>
		/// Initializes a new instance of the <see cref="MainMenuSettingsScreen"/> class.
		/// </summary>
		public MainMenuSettingsScreen() : base()
		{
			// Create a table to hold changed items
			_changed = new Hashtable();

			// Create the menu.
			_menu = new OptionList();
			this.Add(_menu);
			_menu.Focus();
			
			// Add the exit keys
			_exitKeys.AddRange(GlobalKeys.Exit);
		}
		#endregion // Construction
		#region Accessors
		/// <summary>
		/// The menu widget displayed on this screen
		/// </summary>
		public OptionList Menu {
			get { return _menu; }
		}

		/// <summary>
		/// Public property for the top-level menu which this screen works with
		/// </summary>
		public string MainMenuId {
			get { return _mainMenuId; }
			set { _mainMenuId = value; }
		}

		/// <summary>
		/// Public property for the top-level menu items which are not removed
		/// or restored when changes are committed
		/// </summary>
		public string MainMenuItems {
			get { return _menuItems; }
			set { _menuItems = (value != null) ? value : string.Empty; }
		}

		/// <summary>
		/// Public property for the string that shows some menu item
		/// </summary>
		public string ShowOptionLabel {
			get { return _showString; }
			set { _showString = (value != null) ? value : string.Empty; }
		}

		/// <summary>
		/// Public property for the string that hides some menu item
		/// </summary>
		public string HideOptionLabel {
			get { return _hideString; }
			set { _hideString = (value != null) ? value : string.Empty; }
		}

		/// <summary>
		/// Public property for the global keys which this screen will respond to
		/// </summary>
		public string ExitKeys {
			set {
				_exitKeys = InputHelpers.ParseKeys(_exitKeys, value);
			}
		}
		#endregion
		#region Implementation
		/// <summary>
		/// Called when the screen becomes active.
		/// </summary>
		public override void Activate()
		{
			base.Activate();
			
			// Now build our menu
			BuildMainMenuSettings();
		}

		/// <summary>
		/// Called when the screen is no longer active.
		/// </summary>
		public override void Deactivate()
		{
			base.Deactivate();

			CommitChanges();
		}

		/// <summary>
		/// Called when a key has been been pressed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (_exitKeys.Contains(e.KeyData))
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
				RaiseExitEvent();
				e.Handled = true;
			}

			// Call the base class implementation to resend the event after
			// handling it here.
			base.OnKeyDown(sender, e);
		}

		/// <summary>
		/// Builds the menu of main-menu items, with check-boxes to turn them
		/// on and off.
		/// </summary>
		private void BuildMainMenuSettings()
		{
			try
			{
				_menu.Clear();

				// Find our target menu we're mirroring
				Menus.Menu menu = SingletonMenuManager.Instance.Menus.FindMenu(_mainMenuId);
				if (menu == null)
					return;

				// Walk the target menu, building list items
				OptionListItem item;
				foreach (Menus.MenuItem menuItem in menu.Items)
				{
					if (menuItem.Action == null || menuItem.Action.State == ActionState.NotStarted)
					{
						if (menuItem.IsSeparator || menuItem.Id == string.Empty)
							continue;

						item = new OptionListItem(menuItem.Label);
						item.Value = menuItem.Id;

						// add the show and don't show options
						item.AddSelectorItem(_showString, true.ToString());
						item.AddSelectorItem(_hideString, false.ToString());

						if (menuItem.Visible)
							item.SelectOption(true.ToString());
						else
							item.SelectOption(false.ToString());
						
						item.SelectorValueChanged += new SelectorValueChangedEventHandler(OnItemSelectorValueChanged);

						// add to the menu
						_menu.AddItem(item);
					}
				} // end foreach loop
			}
			catch (Exception ex)
			{
				Logging.WriteLog("BuildMainMenuSettings failed: "+ex.Message);
			}
		} // end BuildMainMenuSettings

		/// <summary>
		/// Commits changes in the menus.xml
		/// </summary>
		private void CommitChanges() 
		{
			// if we didn't make any changes, just get out
			if (_changed.Count == 0)
				return;

			try 
			{
				ArrayList pluginsRemoved = new ArrayList();
				PropertyArray hiddenBefore;		// plug-ins hidden earlier stay hidden unless shown now
				if (SingletonConfig.Instance.GetPropertyArray("NoShowMainMenuPlugins", out hiddenBefore))
					pluginsRemoved.AddRange(hiddenBefore.Values);
				foreach (string id in _changed.Keys) 
				{
					// skip the items listed in _menuItems
					if (Array.IndexOf(_menuItems.Split(','), id) == -1) 
					{
						// the value is "True" to show and "False" to hide; default to showing
						bool show = true;

						try
						{
							show = bool.Parse(_changed[id] as string);
						}
						catch(Exception) {}

						// If it isn't a plugin, check to see if it's a MCL or 
						// a shortcut and remove it when hidden.
						// If we do remove it, remove the selector control for it, too.
						if (!ModifyPlugin(id, pluginsRemoved, !show)) 
						{
							if (!show && (RemoveMCL(id) || RemoveShortcut(id)))
								RemoveSelector(id);
						}
					}
				} // foreach id in _changed

				// If we've removed any plugins, we have to write them to a Preference
				// We do this here to avoid perpetually changing the Pref
				if (pluginsRemoved.Count > 0) 
					SingletonConfig.Instance.SetPropertyArray("NoShowMainMenuPlugins", pluginsRemoved);
				else
					SingletonConfig.Instance.Remove("NoShowMainMenuPlugins");

				// Walk the xml, editting the visible attributes directly,
				// since we've got to retain the structure of the xml (children/level)
				// for the rest of the system to work properly.
				string xmlPath = Path.Combine(Apps.BeyondMedia.AppDataDirectory, "Menus.xml");

				XmlDocument xmlMenus = new XmlDocument();
				xmlMenus.XmlResolver = null;
				xmlMenus.Load(xmlPath);

				XmlNamespaceManager nsManager = new XmlNamespaceManager(new NameTable());
				nsManager.AddNamespace("ns", Mapper.DefaultNamespace);

				XmlNodeList nodeList = xmlMenus.SelectNodes("/ns:Menus/ns:Menu[@Id='"+_mainMenuId+"']/ns:MenuItem", nsManager);
				foreach (XmlNode node in nodeList) 
				{
					XmlElement element = node as XmlElement;
					if (element == null)
						continue;

					string id = element.GetAttribute("Id");
					if (id == string.Empty)
						continue;

					if (_changed.Contains(id))
						element.SetAttribute("Visible", _changed[id] as string);

				} // end foreach id

				// Save our changes
				xmlMenus.Save(xmlPath);
			}
			catch (Exception ex) 
			{
				Logging.WriteLog("CommitChanges failed: " + ex.Message);
			}

			// Reload the menus
			_changed.Clear();
			SingletonMenuManager.Instance.Reload(_mainMenuId);
		} 

		/// <summary>
		/// Called when an item's selector control has changed value
		/// </summary>
		private void OnItemSelectorValueChanged(object sender, SelectorValueChangedEventArgs args) {
			OptionListItem item = sender as OptionListItem;
			if (_changed.Contains(item.Value)) 
				_changed.Remove(item.Value);
			else 
				_changed[item.Value] = args.SelectedValue;
		}

		/// <summary>
		/// Called to remove or re-add a plugin
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="pluginsRemoved">The arraylist of plugins removed to add to</param>
		/// <param name="remove">if set to <c>true</c> [remove].</param>
		/// <returns></returns>
		private bool ModifyPlugin(string id, ArrayList pluginsRemoved, bool remove) 
		{
			// Load the plugin repository
			Menus.MenuItem[] items = SingletonPluginRepository.Instance.GetMenuItems();
			if (items.Length == 0)
				return false;

			// Remove or Re-Add the plugin
			foreach (Menus.MenuItem item in items) 
			{
				if (item.Id == id) 
				{
					pluginsRemoved.Remove(id);
					if (remove)
						pluginsRemoved.Add(id);

					return true;
				}
			}
			
			return false;
		} // end ModifyPlugin 

		/// <summary>
		/// Called to remove a MCL
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns></returns>
		private bool RemoveMCL(string id) 
		{
			ArrayList mcls = Shared.GetMCLFiles();
			if (mcls.Count < 1)
				return false;

			// See if the ID is in one of the files
			foreach (FileInfo fi in mcls) 
			{
				// Load the MCL as a mneu item
				Menus.MenuItem mcl = MCLLoader.LoadMenuItem(fi);
				if (mcl == null) 
				{
					Trace.WriteLine("Unable to load a MCL for removal of item ID "+id);
					return false;
				}

				// Remove the file if it's the one
				if (mcl.Id == id) 
				{
					try 
					{
						fi.Delete();
					} 
					catch (Exception ex) 
					{
						Trace.WriteLine("Unable to delete MCL file "+fi.FullName+": "+ex.ToString());
						return false;
					}
					return true;
				}
			} // foreach mcl in mcl directory

			return false;
		} // end RemoveMCl

		/// <summary>
		/// Called to remove a shortcut
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns></returns>
		private bool RemoveShortcut(string id) 
		{
			if (!Directory.Exists(Apps.BeyondMedia.ShortcutsDirectory))
				return false;

			// Check file names...
			DirectoryInfo di = new DirectoryInfo(Apps.BeyondMedia.ShortcutsDirectory);
			FileInfo[] fis = di.GetFiles();
			foreach (FileInfo fi in fis) 
			{
				if (id == fi.FullName) 
				{
					fi.Delete();
					return true;
				}
			}

			return false;
		} // end RemoveShortcut

		/// <summary>
		/// Called to remove a selector
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns></returns>
		private void RemoveSelector(string id) {
			// find the list item and remove it
			foreach (OptionListItem item in _menu.Items) {
				string value = item.Value as string;
				if (value != null && value == id) {
					_menu.RemoveItem(item);
					break;
				}
			}
		}
		#endregion // Implementation
	}
}
