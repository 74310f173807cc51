using Microsoft.DirectX;
using Direct3D = Microsoft.DirectX.Direct3D;
using System.Reflection; // dynamically load method

namespace RalnoVia.ViewScape.Widgets {
	#region DirectorySelector enums
	/// <summary>
	/// Plays and changes the media directory view represent by the _browser.
	/// </summary>
	public enum DirectorySelectorMode {
		/// <summary>
		/// Select is 0 and therefore the default mode.
		/// </summary>
		Select, View
	}
	#endregion
}
