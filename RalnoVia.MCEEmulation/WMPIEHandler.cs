namespace RalnoVia.MCEEmulation
{
	using System;

	/// <summary>
	/// The page's window.external: the Media Center emulation a Spotlight page talks to, driving the remote player.
	/// </summary>
	public class WMPIEHandler : IDisposable
	{
		private WMPMediaCenter _mediaCenter;

		public WMPIEHandler(NotSelectableRemoteMediaPlayer player, CustomAxWebBrowser browser, string mceUrl, DocHostUIHandlerImpl uiHandler)
		{
			_mediaCenter = new WMPMediaCenter(player, browser, mceUrl);
		}

		public WMPMediaCenter WMPMediaCenter
		{
			get { return _mediaCenter; }
		}

		public void Dispose()
		{
			if (_mediaCenter != null)
			{
				_mediaCenter.Dispose();
				_mediaCenter = null;
			}
		}
	}
}
