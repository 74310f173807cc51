namespace RalnoVia.MCEEmulation
{
	using System;
	using Microsoft.MediaPlayer.Interop;
	using RalnoVia.Util.Helpers;

	/// <summary>
	/// window.external.MediaCenter: transport of the remote player, the page's home, its audio mixer and keyboard.
	/// </summary>
	public class WMPMediaCenter : IMediaCenter, IDisposable
	{
		private WindowsMediaPlayer _player;
		private NotSelectableRemoteMediaPlayer _playerControl;
		private CustomAxWebBrowser _browser;
		private string _homeUrl;
		private WMPExperience _experience;
		private WMPAudioMixer _audioMixer;

		public delegate void MixerChangedHandler(int volume, bool mute);

		public event Delegates.EmptyHandler Exit;
		public event Delegates.EmptyHandler PlaySound;

		public WMPMediaCenter(NotSelectableRemoteMediaPlayer playerControl, CustomAxWebBrowser browser, string homeUrl)
		{
			_playerControl = playerControl;
			_player = (WindowsMediaPlayer)playerControl.GetOcx();
			_browser = browser;
			_homeUrl = homeUrl;
			_experience = new WMPExperience(_player, browser, this);
			_audioMixer = new WMPAudioMixer(_player);
		}

		/// <summary>Keys go to the page as typed (text entry) while set.</summary>
		public bool ShowKeyboard { get; set; }

		public object AudioMixer
		{
			get { return _audioMixer; }
		}

		public void Play()
		{
			_player.controls.play();
		}

		public void TogglePlayPause()
		{
			if (_player.playState == WMPPlayState.wmppsPlaying)
				_player.controls.pause();
			else
				_player.controls.play();
		}

		public void Stop()
		{
			_player.controls.stop();
		}

		public void SkipForward()
		{
			if (_player.currentMedia != null)
				_experience.SkipForward();
		}

		public void SkipBack()
		{
			if (_player.currentMedia != null)
				_experience.SkipBack();
		}

		/// <summary>Back to the page the Media Center started on.</summary>
		public void GoHome()
		{
			object url = _homeUrl;
			object empty = 0;
			_browser.Navigate2(ref url, ref empty, ref empty, ref empty, ref empty);
		}

		/// <summary>Beyond Media's volume or mute changed: the page's mixer follows.</summary>
		public void MixerChanged(int volume, bool mute)
		{
			_audioMixer.MixerChanged(volume, mute);
		}

		/// <summary>The media playing fills the page.</summary>
		public void GoToFullScreen()
		{
			_playerControl.Parent = _browser;
			_playerControl.Bounds = _browser.ClientRectangle;
			_playerControl.Visible = true;
			_playerControl.BringToFront();
		}

		public void Dispose()
		{
			_experience.Dispose();
			_audioMixer.Dispose();
		}
	}
}
