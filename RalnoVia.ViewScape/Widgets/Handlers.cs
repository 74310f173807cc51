using System.Windows.Forms;
using Direct3D = Microsoft.DirectX.Direct3D;
namespace RalnoVia.ViewScape.Widgets {
	#region AVHFrameWork Delegates
	/// <summary> Called when the widget has either added or removed items from the playlist.
	/// </summary>
	public delegate void LibraryChangedHandler(object sender, LibraryChangedEventArgs e);
	
	/// <summary> Called frequently when the PlayerControl is processing events in order to update UI.
	/// </summary>
	public delegate void PlayerControlEventHandler(object sender, PlayerControlArgs e);

	/// <summary> Called when the widget has changed its current directory.
	/// </summary>
	public delegate void DirectoryChangedEventHandler(object sender, DirectoryChangedEventArgs e);

	/// <summary> Called when a browse view executes, navigates, plays or changes an item.
	/// </summary>
	public delegate void BrowseEventHandler(object sender, BrowseEventArgs bea);

	/// <summary> Called when the CD in a drive has changed.
	/// </summary>
	public delegate void CDChangeHandler(object sender, CDChangeEventArgs e);

	/// <summary> Called when a widget is fading.
	/// </summary>
	public delegate void FadingEventHandler(object sender, FadingEventArgs e);

	/// <summary> Called when an item has been activated.
	/// </summary>
	public delegate void ItemActivatedEventHandler(object sender, ItemActivatedArgs args);

	/// <summary> Called for events of a menu box.
	/// </summary>
	public delegate void MenuBoxEventHandler(object sender, MenuBoxEventArgs e);

	/// <summary> Called when a menu item has been activated.
	/// </summary>
	public delegate void MenuItemActivatedEventHandler(object sender, MenuItemActivatedArgs args);

	/// <summary> Called when a widget has scrolled.
	/// </summary>
	public delegate void ScrollEventHandler(object sender, ScrollEventArgs args);

	/// <summary> Called when the value of a selector has changed.
	/// </summary>
	public delegate void SelectorValueChangedEventHandler(object sender, SelectorValueChangedEventArgs args);

	/// <summary> Called when a value has changed.
	/// </summary>
	public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs args);
	#endregion

	/// <summary>
	/// Whether files were added to or removed from the library
	/// </summary>
	public enum LibraryChangeType {
		/// <summary>
		/// FilesAdded is 0 and therefore the default value.
		/// </summary>
		FilesAdded,
		FilesRemoved
	}
}
