using System;
using System.Collections;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.Menus;

namespace RalnoVia.ViewScape.Services
{
	/// <summary>Collection of screens from screenpaths-*.xml</summary>
	public class PluginRepository : IDisposable
	{
		/// <summary>PluginRepository constructor</summary>
		public PluginRepository()
		{
			_screens = new ArrayList();
			_menuItems = new ArrayList();
			_settingsMenuItems = new ArrayList();
			_settingsOptionLists = new ArrayList();
			_overlays = new ArrayList();
		}

		/// <summary>Disposes of all elements</summary>
		public void Dispose()
		{
			// Only screens are disposed here; menu items, option lists and overlays are left
			// untouched, and the lists are not emptied.
			foreach(object obj in _screens)
			{
				IDisposable disposable = obj as IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}
		}

		/// <summary>Gets the menu items.</summary>
		public MenuItem[] GetMenuItems()
		{
			// ToArray returns a new array on each call, so callers can alter it without changing
			// the repository.
			return (MenuItem[])_menuItems.ToArray(typeof(MenuItem));
		}

		/// <summary>Gets the Settings menu items</summary>
		public MenuItem[] GetSettingsMenuItems()
		{
			return (MenuItem[])_settingsMenuItems.ToArray(typeof(MenuItem));
		}

		/// <summary>Gets the Settings option lists</summary>
		public OptionList[] GetSettingsOptionLists()
		{
			return (OptionList[])_settingsOptionLists.ToArray(typeof(OptionList));
		}

		/// <summary>Gets the screens.</summary>
		public ScreenBase[] GetScreens()
		{
			// ToArray throws InvalidCastException if any stored element is not a ScreenBase.
			return (ScreenBase[])_screens.ToArray(typeof(ScreenBase));
		}

		/// <summary>Gets the photo overlays.</summary>
		public Window[] GetOverlays()
		{
			return (Window[])_overlays.ToArray(typeof(Window));
		}

		/// <summary>Initializes the repository.</summary>
		/// <param name="screens">Screens</param>
		/// <param name="menuItems">Menu items</param>
		/// <param name="settingsMenuItems">Settings menu items</param>
		/// <param name="overlays">Photo overlays</param>
		public void Initialize(ScreenBase[] screens, MenuItem[] menuItems, MenuItem[] settingsMenuItems, OptionList[] settingsOptionLists, Window[] overlays)
		{
			// Each list is cleared and then refilled in turn; a null argument throws from
			// AddRange, leaving earlier lists already replaced and later ones unchanged.
			_screens.Clear();
			_screens.AddRange(screens);
			_menuItems.Clear();
			_menuItems.AddRange(menuItems);
			_settingsMenuItems.Clear();
			_settingsMenuItems.AddRange(settingsMenuItems);
			_settingsOptionLists.Clear();
			_settingsOptionLists.AddRange(settingsOptionLists);
			_overlays.Clear();
			_overlays.AddRange(overlays);
		}

		private ArrayList _screens;
		private ArrayList _menuItems;
		private ArrayList _settingsMenuItems;
		private ArrayList _settingsOptionLists;
		private ArrayList _overlays;
	}

	/// <summary>Singleton wrapper for PluginRepository</summary>
	public sealed class SingletonPluginRepository : PluginRepository
	{
		/// <summary>Singleton constructor</summary>
		public SingletonPluginRepository() { }

		/// <summary>Singleton instance</summary>
		public static readonly SingletonPluginRepository Instance = new SingletonPluginRepository();
	}
}
