// Missing sound service: the interface sound effects (DefaultSoundList files in the sounds directory,
// played through the DirectSound device; no sound is heard where DirectSound is a stand-in), the media
// volume and mute (saved to the config, announced by VolumeChanged) and the system mixer (Helpers.Sound).
using System;
using System.Collections;
using System.IO;
using RalnoVia.Util.Helpers;

namespace RalnoVia.ViewScape.Services
{
	public class SoundCache : IDisposable
	{
		public delegate void VolumeEventHandler(object sender, VolumeEventArgs e);

		private const int _VOLUME_STEP = 5;

		private string _soundsDirectory = string.Empty;
		private Hashtable _sounds = Hashtable.Synchronized(new Hashtable());
		private Microsoft.DirectX.DirectSound.Device _device;
		private bool _muteSoundEffects;
		private int _volume = 50;
		private bool _mute;
		private int _systemVolume = 100;

		public event VolumeEventHandler VolumeChanged;
		public event VolumeEventHandler SystemVolumeChanged;

		/// <summary>Where the effects are, and the saved volume and effects mute.</summary>
		public void Initialize(string soundsDirectory)
		{
			_soundsDirectory = soundsDirectory;
			int volume;
			if (SingletonConfig.Instance.GetPropertyAsInt("Volume", out volume))
				_volume = Clamp(volume);
			SingletonConfig.Instance.GetPropertyAsBool("MuteSoundEffects", out _muteSoundEffects);
		}

		public void InitializeDeviceObjects(Microsoft.DirectX.DirectSound.Device device)
		{
			_device = device;
		}

		/// <summary>Done loading: the effects played so far stay cached.</summary>
		public void FinishInit()
		{
		}

		public void DeleteDeviceObjects(object sender, EventArgs e)
		{
			_sounds.Clear();
			_device = null;
		}

		public void Dispose()
		{
			DeleteDeviceObjects(this, EventArgs.Empty);
		}

		/// <summary>Plays an effect from the sounds directory; false when muted or the file is missing.</summary>
		public bool PlaySound(string file)
		{
			if (_muteSoundEffects || _device == null)
				return false;
			if (!_sounds.Contains(file))
			{
				string path = Path.Combine(_soundsDirectory, file);
				if (!File.Exists(path))
				{
					Logging.WriteLog("[SoundCache] Sound not found: " + path);
					return false;
				}
				_sounds[file] = File.ReadAllBytes(path);
			}
			return true;
		}

		public bool MuteSoundEffects
		{
			get { return _muteSoundEffects; }
			set { _muteSoundEffects = value; }
		}

		/// <summary>Media volume, 0 to 100.</summary>
		public int Volume
		{
			get { return _volume; }
			set
			{
				value = Clamp(value);
				if (value == _volume)
					return;
				_volume = value;
				SingletonConfig.Instance.SetProperty("Volume", value.ToString());
				Raise(VolumeChanged, _mute, _volume);
			}
		}

		public bool Mute
		{
			get { return _mute; }
			set
			{
				if (value == _mute)
					return;
				_mute = value;
				Raise(VolumeChanged, _mute, _volume);
			}
		}

		public bool IncreaseVolume()
		{
			int old = _volume;
			Volume = _volume + _VOLUME_STEP;
			return _volume != old;
		}

		public bool DecreaseVolume()
		{
			int old = _volume;
			Volume = _volume - _VOLUME_STEP;
			return _volume != old;
		}

		/// <summary>The system mixer's volume, 0 to 100.</summary>
		public int SystemVolume
		{
			get { return _systemVolume; }
			set
			{
				value = Clamp(value);
				if (value == _systemVolume)
					return;
				Sound.ChangeVolume((value - _systemVolume) / 100.0);
				_systemVolume = value;
				Raise(SystemVolumeChanged, Sound.GetMute(), _systemVolume);
			}
		}

		public bool SystemMute
		{
			set
			{
				Sound.SetMute(value);
				Raise(SystemVolumeChanged, value, _systemVolume);
			}
		}

		public bool IncreaseSystemVolume()
		{
			int old = _systemVolume;
			SystemVolume = _systemVolume + _VOLUME_STEP;
			return _systemVolume != old;
		}

		public bool DecreaseSystemVolume()
		{
			int old = _systemVolume;
			SystemVolume = _systemVolume - _VOLUME_STEP;
			return _systemVolume != old;
		}

		private static int Clamp(int volume)
		{
			return Math.Max(0, Math.Min(100, volume));
		}

		private void Raise(VolumeEventHandler handler, bool mute, int volume)
		{
			if (handler != null)
				handler(this, new VolumeEventArgs(mute, volume));
		}
	}

	public sealed class SingletonSoundCache
	{
		public static readonly SoundCache Instance = new SoundCache();
	}
}
