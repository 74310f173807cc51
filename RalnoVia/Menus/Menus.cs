using System;
using RalnoVia.Serialization;
using System.Collections;

namespace RalnoVia.Menus
{
	/// <summary>
	/// Contains a collection of Menu objects that contain data that describes
	/// different menus rendered on different platforms
	/// </summary>
	public class Menus : IAddChild, IEnumerable
	{
		/// <summary>
		/// Menus are kept in insertion order plus an Id lookup. Writers update both together under
		/// _menus.SyncRoot.
		/// </summary>
		public Menus()
		{
			_namedMenus = new Hashtable();
			_menus = new ArrayList();
		}

		//## Properties
		public int Count { get { return _menus.Count; } }
		public Menu this[int index]
		{
			get
			{
				if(index >= 0 && index < _menus.Count)
					return _menus[index] as Menu;

				return null;
			}
		}

		//Adds a menu to the master list of menus and if the menu has an
		//Id, then the menu can also be accessed via the FindMenu
		//method as well.
		public void AddMenu(Menu menu)
		{
			if(menu == null)
				return;

			// Add the actual menu to the collection
			lock(_menus.SyncRoot)
			{		
				_menus.Add(menu);
				// Menus with an empty Id are reachable only by index. The lookup key is the Id at
				// the time of adding, and a later menu with the same Id replaces the lookup entry.
				if(menu.Id != string.Empty)
					_namedMenus[menu.Id] = menu;
			}
		}

		//removes a menu from the list of menus 
		public void RemoveMenu(Menu menu)
		{
			if(menu == null)
				return;

			lock(_menus.SyncRoot)
			{		
				_menus.Remove(menu);
				if(menu.Id != string.Empty)
					_namedMenus.Remove(menu.Id);
			}

		}

		//removes a named menu from the menu hash and from the list of menus
		public void RemoveMenu(string menuName)
		{
			lock(_menus.SyncRoot)
			{		
				// Unknown names do nothing.
				Menu menu = _namedMenus[menuName] as Menu;
				if(menu != null)
				{
					_menus.Remove(menu);
					_namedMenus.Remove(menuName);
				}
			}

		}

		//removes a menu by index
		public void RemoveMenu(int index)
		{
			lock(_menus.SyncRoot)
			{	
				if(index >= 0 && index < _menus.Count)
				{
					Menu menu = _menus[index] as Menu;
					if(menu != null)
					{
						_menus.RemoveAt(index);
						// Removing by index also drops the menu's Id from the lookup.
						_namedMenus.Remove(menu.Id);
					}
				}
			}

		}

		//clears all menus from the menu list
		public void Clear()
		{
			lock(_menus.SyncRoot)
			{
				_menus.Clear();
				_namedMenus.Clear();
			}
		}

		//Finds a named menu based on "name"
		public Menu FindMenu(string name)
		{
			// Returns null for names that were never added or were removed.
			return _namedMenus[name] as Menu;
		}


		#region IAddChild Members

		void IAddChild.AddChild(object child)
		{
			this.AddMenu(child as Menu);
		}

		void IAddChild.AddText(string s)
		{}
		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return _menus.GetEnumerator();
		}

		#endregion

		//Private vars
		private Hashtable _namedMenus;
		private ArrayList _menus;
	}
}
