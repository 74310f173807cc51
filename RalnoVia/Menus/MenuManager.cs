/*
 * Loads menu definitions from a file through the serialization parser and builds live menu objects
 * from them by reflection. Initialize keeps the path only after a load succeeds, and Reload clears
 * the definitions, reads that file again and calls the ReloadMenuHandler delegates registered per
 * menu name. CreateMenu instantiates a container type and fills it through LoadMenu, which takes
 * its item and separator types from the container's MenuItemTypeAttribute.
 */
using System;
using System.Collections;
using System.Reflection;
using RalnoVia.Serialization;
using RalnoVia.Menus;
using System.Windows.Forms;

namespace RalnoVia.Menus
{
	/// <summary>
	/// Summary description for MenuManager.
	/// </summary>
	public class MenuManager
	{
		Menus _menus;
		Hashtable _reloadHandlers;
		string _path=string.Empty;
		
		public void Initialize(string path)
		{
			try 
			{
				// Load failures are swallowed and leave _path unset, so Reload does nothing until
				// a load succeeds.
				RalnoVia.Serialization.Parser.LoadFile(path, _menus);
				_path = path;
			} 
			catch(Exception) 
			{
			}
		}

		
		public void Reload(string which)
		{
			if ( _path == string.Empty || _path == null )
				return;
			
			// Clearing first keeps menus from being added twice; if loading throws, no handler is
			// called.
			_menus.Clear();
			try 
			{
				RalnoVia.Serialization.Parser.LoadFile(_path, _menus);
				

				// A null or empty name fires every registered handler, each with its own menu
				// name.
				if ( which == string.Empty || which == null )
				{
					foreach(DictionaryEntry de in _reloadHandlers)
					{
						string name = (string) de.Key;
						ReloadMenuHandler h = (ReloadMenuHandler) de.Value;
						if ( h != null )
							h(name, _menus.FindMenu(name));
					}
				}
				else
				{
					if ( _reloadHandlers.Contains(which) )
					{
						ReloadMenuHandler h = (ReloadMenuHandler) _reloadHandlers[which];
						if ( h != null)
							h(which, _menus.FindMenu(which));
					}
				}
				
			} 
			catch(Exception) 
			{
			}
		}

		public void AddReloadHandler(string menu, ReloadMenuHandler h)
		{
			// A second handler for the same name is chained with Delegate.Combine, so both run in
			// the order they were added.
			if ( _reloadHandlers.Contains(menu) )
			{
				Delegate d = (Delegate) _reloadHandlers[menu];
				_reloadHandlers[menu]  = Delegate.Combine(d, h);
			}
			else
			{
				_reloadHandlers[menu] = h;
			}
		}
		


		public MenuManager()
		{
			_menus = new Menus();
			_reloadHandlers = new Hashtable();
		}

		public Menus Menus
		{
			get { return _menus; }
		}

		/// <summary>
		/// Returns null rather than throwing on null arguments or on any failure in construction or
		/// in LoadMenu.
		/// </summary>
		public object CreateMenu(Menu menu, Type menuType)
		{
			if ( menu == null || menuType == null )
				return null;

			try
			{
				object theMenu = Activator.CreateInstance(menuType);
				LoadMenu(menu, theMenu);
				return theMenu;
			}
			catch (Exception)
			{
			}
			
			return null;
		}
		
		public object CreateMenu(string name, Type menuType)
		{
			return CreateMenu(_menus.FindMenu(name), menuType);
		}

		public object CreateMenu(int index, Type menuType)
		{
			return CreateMenu(_menus[index], menuType);
		}
		
		public void LoadMenu(Menu menu, object theMenu)
		{
			if ( menu == null || theMenu == null )
				throw new ArgumentNullException();

			IAddChild a = theMenu as IAddChild;
			if ( a == null )
				throw new ArgumentException();

			IObjectFactory f = theMenu as IObjectFactory;
			if ( f == null )
				throw new ArgumentException();

			
			object[] typeAttributes = theMenu.GetType().GetCustomAttributes(typeof(MenuItemTypeAttribute), false);
			if ( typeAttributes == null || typeAttributes.Length == 0 )
				throw new ArgumentException();

			Type itemType = ((MenuItemTypeAttribute)typeAttributes[0]).MenuItemType;
			Type separatorItemType = ((MenuItemTypeAttribute)typeAttributes[0]).SeparatorItemType;
			if ( itemType == null )
				throw new ArgumentException();
			if ( separatorItemType == null )
				throw new ArgumentException();

			foreach ( MenuItem item in menu )
			{
				// Items tied to an action appear only while that action is NotStarted, and
				// invisible items are skipped.
				if ( item.Action == null || item.Action.State == RalnoVia.Action.ActionState.NotStarted )
				{
					if ( !item.Visible )
						continue;

					object o;
					if ( item.IsSeparator)
						o = f.CreateObject(separatorItemType);
					else
						o = f.CreateObject(itemType);
					// A null from the factory falls back to the plain item type, even for
					// separators.
					if ( o == null )
						o = Activator.CreateInstance(itemType);
					
					IMenuItem m = o as IMenuItem;
					if ( m != null )
						m.MenuItem = item;

					a.AddChild(o);
				}
			} 
		}

		public void LoadMenu(string name, object theMenu)
		{
			LoadMenu(_menus.FindMenu(name), theMenu);
		}

		public void LoadMenu(int index, object theMenu)
		{
			LoadMenu(_menus[index], theMenu);
		}		
	}

	public sealed class SingletonMenuManager
	{
		public static readonly MenuManager Instance = new MenuManager();
	}
}
