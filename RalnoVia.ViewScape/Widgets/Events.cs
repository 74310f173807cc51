namespace RalnoVia.ViewScape.Widgets {
	#region Web menu events and types
	/// <summary>
	/// These are action codes for the menu that relate to web page URLs. The strings
	/// you define in the codeurl.txt file with these codes like this: Back=&lt;address of the page&gt;
	/// </summary>
	public enum SSMsg {
		None,
		Home,
		MouseActive,
		MouseInactive,
		Back, 
		HotbarClick,
		SetCursor,
		Cancel,
		Stop,
		Exit,
		SelectAction,
		ExitFullScreen
	};

	/// <summary>
	/// Called when the hotbar has been clicked
	/// </summary>
	public delegate void HotbarClickHandler(HotbarClickEventArgs e);
	#endregion
}
