namespace RalnoVia.MCEEmulation
{
	/// <summary>
	/// The browser's UI handler: gives the page its window.external and says whether keys reach the page.
	/// </summary>
	public class DocHostUIHandlerImpl
	{
		private object _external;

		/// <summary>The page's window.external.</summary>
		public void SetExternal(object external)
		{
			_external = external;
		}

		/// <summary>Whether keys reach the page (off while the media plays full screen).</summary>
		public bool EnableKeyboard { get; set; } = true;
	}
}
