// Missing menu types used by MenuItem, MenuManager and the list widgets.
using System;

namespace RalnoVia.Menus
{
	[Flags]
	public enum MenuItemState
	{
		Normal = 0,
		Disabled = 1,
		Grayed = 2,
		Checked = 4,
		Hidden = 8
	}

	public enum MenuUpdateType
	{
		All
	}

	public delegate void MenuUpdateEventHandler(object sender, MenuUpdateEventArgs e);

	public delegate void ReloadMenuHandler(string menuId, Menu menu);

	/// <summary>A widget that shows a MenuItem.</summary>
	public interface IMenuItem
	{
		MenuItem MenuItem { get; set; }
	}
}
