using System;
using RalnoVia.Serialization;
using RalnoVia.Action;
using RalnoVia.Commands;
using System.Collections;
using System.IO;

namespace RalnoVia.Menus
{
	/// <summary>
	/// A MenuItem is the logical representation of a MenuItem - anything
	/// in a Menu that is an object/selection that must be presented as having
	/// a Text label and an optional Image. It also can be clicked on by the user
	/// and thus has some form of hooking up to a function.
	/// </summary>
	public class MenuItem : DependencyObject, IAddChild, ICollection, IUriContext
	{
		//item id - normally namespaced to avoid collisions
		protected string _id;

		//label is text displayed to end-user
		protected string _label;

		//image is the url to an image to display in the item
		protected string _image;

		//mesh is the url to a 3d mesh to display in the item
		protected string _mesh;

		//the baseUri to use when resolving relative uris
		protected string _baseUri;

		//sub-items in this item
		protected ArrayList _items;

		//Action to run when this item is activated by the user
		protected IAction _action;

		//state of this item
		protected MenuItemState _state;

		//Back-pointer to my parent
		protected MenuItem _parent;

		//a separator bar above this item - if set to true,
		//_id, _label, _image and _items are invalid as this
		//item is simply a horizontal separator line
		protected bool _separator;

		/// <summary>
		/// String fields start empty. The Id, Label, Image and Mesh setters map null to empty, so
		/// their getters never return null.
		/// </summary>
		public MenuItem()
		{
			_id = string.Empty;
			_label = string.Empty;
			_image = string.Empty;
			_mesh = string.Empty;
			_state = MenuItemState.Normal;
			_separator = false;
			_baseUri = string.Empty;
		}

		//Update
		public event MenuUpdateEventHandler Update;
		private void RaiseUpdateEvent(MenuUpdateEventArgs e)
		{
			if(Update == null)
				return;
				
			Update(this, e);
		}
		
		//ID: primary key for menu - normally namespaced to avoid collisions
		public string Id
		{
			get{return _id;}
			set
			{
				_id = string.Empty;
				if(value != null)
					_id = value;
			}
		}

		//Label is the text to display on the menu item
		public string Label
		{
			get
			{
				//try the label on the item, then the id
				if(_label != string.Empty)
					return _label;
				else
					return _id;
			}
			set
			{
				_label = string.Empty;
				if(value != null)
					_label = value;
			}
		}
		
		//Image - url to image (absolute, else it is assumed to be relative to the applications base directory)
		//Images will be attempted to be displayed ONLY for top-level menus or
		//menus based off the MenuBand explorer bar which supports images inside
		//menus. Deeper menus and non-MenuBand explorer bar menus will NOT
		//display images because they simply do not make sense due to the 
		//spec of the UI and limitations of normal Wnd32 systems menus.
		//Images used in toolbars will be automatically resized down to a maximum
		//of 32x32
		public string Image
		{
			get
			{
				//see if the image refers to a local file that
				//can be resolved
				String path = Path.Combine(_baseUri, _image);
				if(File.Exists(path))
					return path;
				else
					return _image;
			}
			set
			{
				_image = string.Empty;
				if(value != null)
					_image = value;
			}
		}
		
		//Mesh - url to 3d mesh file (absolute, else it is assumed to be relative to the applications base directory)
		//meshes will be attempted to be displayed ONLY for top-level menus
		//or menus based off the MenuBand explorer bar which supports 
		//meshes inside menus. Deeper menus and non-MenuBand explorer bar
		//menus will NOT display images because they simply do not make sense
		//due to the spec of the UI and limitations of normal Wnd32 systems menus.
		//Meshes used in toolbars will be automatically resized down to a maximum
		//of 32x32
		public string Mesh
		{
			get{return _mesh;}
			set
			{
				_mesh = string.Empty;
				if(value != null)
					_mesh = value;
			}
		}

		//Action to invoke when this Item is activated/invoked by
		//the user
		public IAction Action
		{
			get{return _action;}
			set{_action = value;}
		}		
		
		//Command convience property - reduces incidental complexity
		//caused by need to create Action.ExecuteCommand every time
		//you want to assign a command to a menu - can also be fetched.
		public Command Command
		{
			get
			{
				// Returns null whenever the Action is anything other than ExecuteCommand, even if
				// an Action is set.
				if(_action is ExecuteCommand)
					return ((ExecuteCommand)_action).Command;

				return null;
			}

			set
			{
				// Setting Command replaces whatever Action was assigned, including non-command
				// actions. Null leaves no action.
				_action = null;		//clear old commands
				if(value != null)
					_action = new ExecuteCommand(value);
			}
		}

		//Collection of Items - items that may lead to other handling menus
		public IEnumerable Items
		{
			get 
			{
				if(_items == null)
					_items = new ArrayList();
				return _items;	
			}
		}

		public IEnumerable DynamicItems
		{
			set
			{
				MenuItem val;
				foreach(object item in value)
				{
					// Entries that are not MenuItem are skipped, and each added item gets this
					// item as its Parent.
					val = item as MenuItem;
					if(val != null)
						AddItem(val);
				}
			}
		}

		//is the MenuItem enabled
		public bool Enabled
		{
			get
			{
				// Disabled and Hidden are stored as negative flags, while Grayed and Checked are
				// positive ones. Each setter changes only its own bit and leaves the other state
				// flags untouched.
				if((_state & MenuItemState.Disabled) == 0) 
					return true;
				return false;
			}

			set
			{
				if(value == true)
					_state &= ~MenuItemState.Disabled;
				else
					_state |= MenuItemState.Disabled;

			}
		}

		//is MenuItem not clickable
		public bool Grayed
		{
			get
			{
				if((_state & MenuItemState.Grayed) == 0)
					return false;
				return true;
			}

			set
			{
				if(value == true)
					_state |= MenuItemState.Grayed;
				else
					_state &= ~MenuItemState.Grayed;

			}
		}

		//is this item checked
		public bool Checked
		{
			get
			{
				if((_state & MenuItemState.Checked) == 0)
					return false;
				return true;
			}

			set
			{
				if(value == true)
					_state |= MenuItemState.Checked;
				else
					_state &= ~MenuItemState.Checked;

			}
		}

		//is the MenuItem visible
		public bool Visible
		{
			get
			{
				if((_state & MenuItemState.Hidden) == 0) 
					return true;
				return false;
			}

			set
			{
				if(value == true)
					_state &= ~MenuItemState.Hidden;
				else
					_state |= MenuItemState.Hidden;

			}
		}

		//Create link to parent
		public MenuItem Parent
		{
			get{return _parent;}
			set{_parent = value;}
		}
		
		//State controlling if item is displayed as a separator
		public bool IsSeparator
		{
			get{return _separator;}
			set{_separator = value;}
		}

		//returns true if this menuitem has child menu items
		public bool HasItems()	{ return _items != null && _items.Count != 0; }

		//Add child item
		public void AddItem(MenuItem item)
		{
			if(item == null)
				return;
			// Parent is overwritten without removing the item from any earlier parent's list. Null
			// is ignored, and the same item may be added twice.
			item.Parent = this;
			if(_items == null)
				_items = new ArrayList();
			_items.Add(item);
		}
		
		//Access children by index
		public MenuItem this[int index]
		{
			get
			{
				if(_items == null)
					return null;
				// An out-of-range index returns null rather than throwing.
				if(index >= 0 && index < _items.Count)
					return _items[index] as MenuItem;
				return null;
			}
		}
		
		//Access children by id
		public MenuItem this[string id]
		{
			get
			{
				if(_items == null)
					return null;
				// Returns the first child whose Id matches exactly, or null if none does.
				for(int i=0;i<_items.Count;i++)
				{
					MenuItem item = _items[i] as MenuItem;
					if(item.Id == id)
						return item;
				}
				return null;
			}
		}

		//Remove all Items from this MenuItem
		public void Clear()
		{
			// Removed children keep their Parent reference.
			if(_items != null)
				_items.Clear();
		}

		//Remove the given child item from this MenuItem
		public void Remove(MenuItem item)
		{
			if(_items != null)
				_items.Remove(item);
		}

		//Remove child item at given index
		public void Remove(int index)
		{
			// An out-of-range index is silently ignored.
			if(_items != null && index >= 0 && index < _items.Count)
				_items.RemoveAt(index);
		}


		//IAddChild Members
		void IAddChild.AddChild(Object child)
		{
			// Objects that are not MenuItem become null and are dropped by AddItem.
			this.AddItem(child as MenuItem);
		}

		void IAddChild.AddText(String o)
		{}


		//ICollection Members
		public bool IsSynchronized
		{
			get
			{
				if(_items == null)
					return false;
				return _items.IsSynchronized;
			}
		}

		public int Count
		{
			get
			{
				if(_items == null)
					 return 0;
				return _items.Count;
			}
		}

		public void CopyTo(Array array, int index)
		{
			// With no child list yet, nothing is copied.
			if(_items != null)
				_items.CopyTo(array, index);	
		}

		public object SyncRoot
		{
			get
			{
				// SyncRoot and GetEnumerator create the list on demand so callers always get a
				// real object. Count and CopyTo do not.
				if(_items == null) _items = new ArrayList();
				return _items.SyncRoot;
			}
		}

		public IEnumerator GetEnumerator()
		{
			if(_items == null)
				_items = new ArrayList();
			return _items.GetEnumerator();
		}

		public string BaseUri
		{
			get{return _baseUri; }
			set{_baseUri = value;}
		}
	}
}
