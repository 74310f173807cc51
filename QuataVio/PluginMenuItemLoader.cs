/*
 * Supplies the plugin repository's menu items for the main menu, built lazily on the first
 * enumeration. Items whose Id is listed in the NoShowMainMenuPlugins configuration array are
 * marked hidden and the rest visible, and optional separators are added at either end. The
 * separator flags must be set before the first enumeration, because the list is built only once
 * and later changes are not applied.
 */
using RalnoVia.Configuration;
using RalnoVia.Menus;
using RalnoVia.ViewScape.Services;
using System;
using System.Collections;

namespace RalnoVia.BeyondMedia
{
	public class PluginMenuItemLoader  : IEnumerable
	{
		private ArrayList       _menuItems;
		private bool			_leadingSeparator     = false;
		private bool			_trailingSeparator    = false;

		public PluginMenuItemLoader()
		{

		}
		
		public bool LeadingSeparator
		{
			get { return _leadingSeparator; }
			set { _leadingSeparator = value; }
		}
        
		public bool TrailingSeparator
		{
			get { return _trailingSeparator; }
			set { _trailingSeparator = value; }
		}
        
		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			if (_menuItems == null)
				Initialize();
			return _menuItems.GetEnumerator();
		}

		#endregion
	
		void Initialize()
		{
			// Get the list of NoMainMenuVisible plugins.
			ArrayList nonMainMenuPlugins = null;
			PropertyArray arr;
			if (SingletonConfig.Instance.GetPropertyArray("NoShowMainMenuPlugins", out arr))
			{
				nonMainMenuPlugins = arr.Values;
			}
			else
			{
				nonMainMenuPlugins = new ArrayList();
			}

			// Get all the menu items
			_menuItems = new ArrayList();
			_menuItems.AddRange(SingletonPluginRepository.Instance.GetMenuItems());

			// Remove the menu items whose plugins shouldn't appear on the main menu
			foreach (MenuItem menuItem in _menuItems)
			{
				// Hidden items stay in the list; only their Visible flag changes.
				if (nonMainMenuPlugins.Contains(menuItem.Id))
					menuItem.Visible = false;
				else
					menuItem.Visible = true;
			}	

			// Add leading/trailing separators
			if (_menuItems.Count > 0)
			{
				// Add the separators, if necessary, to the two ends
				if (_leadingSeparator)
				{
					MenuItem item = new MenuItem();
					item.IsSeparator = true;
					_menuItems.Insert(0, item);
				}

				if (_trailingSeparator)
				{
					MenuItem item = new MenuItem();
					item.IsSeparator = true;
					_menuItems.Add(item);
				}
			}
		}
	}
}
