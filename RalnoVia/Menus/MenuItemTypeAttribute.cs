using System;

namespace RalnoVia.Menus
{
	/// <summary>
	/// Attribute for use on classes derived from MenuItem, for telling
	/// the explorer what MenuItem derived class to expect dragged.
	/// Also indicates the type of the separator, if it is possible to 
	/// drag it to the toolbar
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited=false, AllowMultiple = false)]
	public class MenuItemTypeAttribute : Attribute
	{
		private Type _menuItemType;
		private Type _separatorItemType;

		/// <summary>
		/// With no separator type given, separators report the same type as ordinary items.
		/// </summary>
		public MenuItemTypeAttribute(Type menuItemType)
		{
			_menuItemType = menuItemType;
		}

		public MenuItemTypeAttribute(Type menuItemType, Type separatorItemType)
		{
			_menuItemType = menuItemType;
			_separatorItemType = separatorItemType;
		}

		public Type MenuItemType { get {return _menuItemType;}}
		public Type SeparatorItemType 
		{
			get 
			{
				// Falls back to MenuItemType, so a null separator type never reaches the caller.
				if(_separatorItemType == null)
					return _menuItemType;
				else
					return _separatorItemType;
			}
		}
	}
}
