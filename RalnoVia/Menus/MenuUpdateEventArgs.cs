/*
 * Carries the kind of menu update for an event. The parameterless constructor defaults it to
 * MenuUpdateType.All.
 */
using System;

namespace RalnoVia.Menus
{
	public class MenuUpdateEventArgs : EventArgs
	{
		public MenuUpdateEventArgs() : this(MenuUpdateType.All)
		{
		}

		public MenuUpdateEventArgs(MenuUpdateType updateType)
		{
			_updateType = updateType;
		}

		public MenuUpdateType UpdateType
		{
			get{return _updateType;}
			set{_updateType = value;}
		}

		//private vars
		private MenuUpdateType		_updateType;
	}
}
