#region using directives
using System;
#endregion

namespace RalnoVia.ViewScape.Services
{
	/// <summary>
	/// Carries a mute flag and a volume clipped to [0, 100]; for example -5 is stored as 0 and 250
	/// as 100.
	/// </summary>
	public class VolumeEventArgs : EventArgs
	{
		public bool Mute
		{
			get
			{
				return _mute;
			}
		}

		public int Volume
		{
			get
			{
				return _volume;
			}
		}

		/// <summary>
		/// The volume value must be in the range [0, 100], other values will be 
		/// forced to the closest acceptable value.
		/// </summary>
		public VolumeEventArgs(bool m, int vol)
		{
			_mute = m;
			
			// clip vol to [0, 100]
			
			if(vol < 0)
				_volume = 0;
			else if(vol > 100)
				_volume = 100;
			else
				_volume = vol;
		}


		private bool _mute;
		private int _volume;
	}


}
