/*
 * Reports a fixed set of host capabilities: every capability property returns true whatever player
 * was passed in, and Dispose does nothing.
 */
namespace RalnoVia.MCEEmulation
{
	using System;
	using Microsoft.MediaPlayer.Interop;
	public class WMPCapabilities : ICapabilities, IDisposable
	{
		private WindowsMediaPlayer _player = null;

		public WMPCapabilities(WindowsMediaPlayer player)
		{
			this._player = player;
		}

		public bool IsAudioAllowed
		{
			get
			{
				return true;
			}
		}

		public bool IsConsole
		{
			get
			{
				return true;
			}
		}

		public bool IsDirectXAllowed
		{
			get
			{
				return true;
			}
		}

		public bool IsDisplayTV
		{
			get
			{
				return true;
			}
		}

		public bool IsIntensiveRenderingAllowed
		{
			get
			{
				return true;
			}
		}

		public bool IsVideoAllowed
		{
			get
			{
				return true;
			}
		}

		public void Dispose()
		{
		}
	}
}
