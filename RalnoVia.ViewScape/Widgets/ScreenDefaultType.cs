using Direct3D = Microsoft.DirectX.Direct3D;

namespace RalnoVia.ViewScape.Widgets {
	/// <summary>
	/// Window defaults. This type may no longer be necessary without XML as these default 
	/// screen types will be created in C# and no longer be needed as a design surface allows. On 
	///  the other hand this type is used by SSIndicator class and signals what code (C#)
	/// you want to activate
	/// </summary>
	public enum ScreenDefaultType {
		/// <summary>
		/// Values run 0 to 9 in declaration order, and None is the default. Inserting a member
		/// renumbers every member after it.
		/// </summary>
		None,
		MainMenu,
		Music,
		Photos,
		VideoPlayer,
		VideoBrowser,
		DVD,
		FileBrowser,
		Settings,
		Spotlight
	};
}
