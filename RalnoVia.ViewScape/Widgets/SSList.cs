///	SSList.cs  5/20/03
using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;
using Direct3D=Microsoft.DirectX.Direct3D;
using System.Runtime.InteropServices;	// called by DirectoryList2
using Microsoft.DirectX;

namespace RalnoVia.ViewScape.Widgets {
	#region SSList interfaces
	/// <summary>
	/// What must be checked before a menu item is offered
	/// </summary>
	public enum CheckType {
		/// <summary>
		/// None is 0 and the default, so a menu item whose CheckParameter is never set has no
		/// check.
		/// </summary>
		None,
		IsBTVInstalled,
		IsQuickDVDInstalled
	}

	/// <summary>
	/// MenuItem objects must implement this interface to be used in a Menu
	/// </summary>
	public interface IMenuItemInfo {
		/// <summary>
		/// Members of a public interface cannot be added or removed without updating every menu
		/// item that implements it.
		/// </summary>
		string DisplayText { get; set; }
		string DisplayGraphic { get; set; }
		string DisplayMesh { get; set; }
		string WindowToShow { get; set; }
		RalnoVia.ViewScape.Util.Launcher AppLauncher { get; set; }
		/// <summary>
		/// These two have getters only, so implementers provide them and callers cannot set them.
		/// </summary>
		bool ShouldShowWindow { get; }
		bool ShouldLaunchApplication { get; }
		bool ShouldExitApplication { get; set; }
		CheckType CheckParameter { get; set; }
	}

	/// <summary> Base interface for objects that contain strings which supports
	/// one property Strings which returns an array of strings.
	/// </summary>
	public interface IStringList {
		string [] Strings { get;}
	}

	/// <summary>
	/// A view that lists directories and files which can be browsed
	/// </summary>
	public interface IBrowseView {
		/// <summary>
		/// CurrentIndex and the index passed to GetFileItem and MoveItem share one position space
		/// with Count.
		/// </summary>
		int Count { get; }
		int CurrentIndex { get; set; }
		FileItem CurrentItem { get; }
		void Clear();
		int AddItem(DirectoryInfo di, bool parent);
		int AddItem(DirectoryInfo di, bool parent, string displayName);
		int AddItem(FileInfo fi);
		FileItem GetFileItem(int index);
		void MoveItem(int current, int destination);
		event BrowseEventHandler FileExecuted;
		event BrowseEventHandler DirectoryNavigated;
		event BrowseEventHandler BrowseItemPlayed;
		event BrowseEventHandler BrowseItemChanged;
	}
	#endregion
}
