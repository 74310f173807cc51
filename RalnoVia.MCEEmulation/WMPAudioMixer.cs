/*
 * Connects a Windows Media Player control to an audio mixer interface. MixerChanged writes volume
 * and mute into the player settings, caches both values, and raises MuteChanged or VolumeChanged
 * only when a cached value changes. Requests from callers (the Mute setter, VolumeUp and
 * VolumeDown) do not touch the player or the cache. They only raise ExternalMute or
 * ExternalChangeVolume for listeners to act on. Handlers of each event run one at a time, so an
 * exception in one is printed and the remaining handlers still run.
 */
namespace RalnoVia.MCEEmulation
{
	using System;
	using Microsoft.MediaPlayer.Interop;
	public class WMPAudioMixer : IAudioMixer, IDisposable
	{
		private WindowsMediaPlayer _player;
		public WMPAudioMixer(WindowsMediaPlayer player)
		{
			this._player = player;
		}
		public event WMPAudioMixer.VolumeChangedHandler VolumeChanged;
		public event WMPAudioMixer.MuteChangedHandler MuteChanged;
		public event WMPAudioMixer.ChangeMuteHandler ExternalMute;
		public event WMPAudioMixer.ChangeVolumeHandler ExternalChangeVolume;
		/// <summary>
		/// Calls each ExternalChangeVolume handler separately and prints and swallows any exception
		/// it throws; with no handler attached nothing happens.
		/// </summary>
		private void RaiseChangeVolumeEvent(bool up)
		{
			if (this.ExternalChangeVolume != null)
			{
				WMPAudioMixer.ChangeVolumeHandler changeVolumeHandler;
				foreach (WMPAudioMixer.ChangeVolumeHandler changeVolumeHandler2 in this.ExternalChangeVolume.GetInvocationList())
				{
					changeVolumeHandler = changeVolumeHandler2;
					try
					{
						changeVolumeHandler(up);
					}
					catch (Exception ex)
					{
						RalnoVia.Util.Helpers.AppException.PrintException(ex);
					}
				}
			}
		}
		/// <summary>
		/// Same per-handler isolation as the volume request, for ExternalMute.
		/// </summary>
		private void RaiseChangeMuteEvent(bool mute)
		{
			if (this.ExternalMute != null)
			{
				WMPAudioMixer.ChangeMuteHandler changeMuteHandler;
				foreach (WMPAudioMixer.ChangeMuteHandler changeMuteHandler2 in this.ExternalMute.GetInvocationList())
				{
					changeMuteHandler = changeMuteHandler2;
					try
					{
						changeMuteHandler(mute);
					}
					catch (Exception ex)
					{
						RalnoVia.Util.Helpers.AppException.PrintException(ex);
					}
				}
			}
		}
		/// <summary>
		/// The player settings are written on every call, but cached values and events change only
		/// on a difference, mute before volume. For example, with cached 50/false, calling (50,
		/// true) raises MuteChanged alone.
		/// </summary>
		public void MixerChanged(int volume, bool mute)
		{
			this._player.settings.volume = volume;
			this._player.settings.mute = mute;
			if (this._mute != mute)
			{
				this._mute = mute;
				if (this.MuteChanged != null)
				{
					WMPAudioMixer.MuteChangedHandler muteChangedHandler;
					foreach (WMPAudioMixer.MuteChangedHandler muteChangedHandler2 in this.MuteChanged.GetInvocationList())
					{
						muteChangedHandler = muteChangedHandler2;
						try
						{
							muteChangedHandler(this._mute);
						}
						catch (Exception ex)
						{
							RalnoVia.Util.Helpers.AppException.PrintException(ex);
						}
					}
				}
			}
			if (this._volume != volume)
			{
				this._volume = volume;
				if (this.VolumeChanged != null)
				{
					WMPAudioMixer.VolumeChangedHandler volumeChangedHandler;
					foreach (WMPAudioMixer.VolumeChangedHandler volumeChangedHandler2 in this.VolumeChanged.GetInvocationList())
					{
						volumeChangedHandler = volumeChangedHandler2;
						try
						{
							volumeChangedHandler(this._volume);
						}
						catch (Exception ex)
						{
							RalnoVia.Util.Helpers.AppException.PrintException(ex);
						}
					}
				}
			}
		}
		/// <summary>
		/// Starts false and changes only inside MixerChanged.
		/// </summary>
		private bool _mute;
		public bool Mute
		{
			get
			{
				return this._mute;
			}
			// Setting does not update _mute, so the getter keeps returning the old value until
			// MixerChanged reports the new state.
			set
			{
				this.RaiseChangeMuteEvent(value);
			}
		}
		/// <summary>
		/// Stays 0 until the first MixerChanged call.
		/// </summary>
		private int _volume;
		public int Volume
		{
			get
			{
				return this._volume;
			}
		}
		public void VolumeDown()
		{
			this.RaiseChangeVolumeEvent(false);
		}
		/// <summary>
		/// Sends an unmute request before the volume-up request, so raising the volume also asks
		/// listeners to clear mute.
		/// </summary>
		public void VolumeUp()
		{
			this.RaiseChangeMuteEvent(false);
			this.RaiseChangeVolumeEvent(true);
		}
		/// <summary>
		/// Reapplies the cached mute flag to the player settings.
		/// </summary>
		private void _player_CurrentItemChange(object pdispMedia)
		{
			this._player.settings.mute = this.Mute;
		}
		public void Dispose()
		{
		}
		/// <summary>
		/// The two Changed delegates report state that has already been applied, and the two Change
		/// delegates carry requests; for volume requests, true means up.
		/// </summary>
		public delegate void VolumeChangedHandler(int volume);
		public delegate void MuteChangedHandler(bool mute);
		public delegate void ChangeMuteHandler(bool mute);
		public delegate void ChangeVolumeHandler(bool up);
	}
}
