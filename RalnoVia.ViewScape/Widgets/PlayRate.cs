/*
 * Holds a signed playback-rate step from -3 to 3, with 0 as _PLAY_RATE; the ++ and -- operators
 * change the instance in place and return it.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using RalnoVia.ViewScape;

namespace RalnoVia.ViewScape.Widgets
{
	public class PlayRate
	{
		public const int _MAX_FF_RATE = 3;
		public const int _MIN_FF_RATE = 1;

		public const int _MAX_RW_RATE = -3;
		public const int _MIN_RW_RATE = -1;

		public const int _PLAY_RATE = 0;

		private const int _INTERVAL = 1;

		private int _rate = 1;
		
		public PlayRate()
		{
			_rate = 0;
		}
		
		/// <summary>
		/// From any negative rate one step lands on 0: -2 becomes -1, then 0. From 3, the sum of 4
		/// is out of range, so Rate's setter also gives 0.
		/// </summary>
		public static PlayRate operator ++(PlayRate pr)
		{
			pr.Rate += _INTERVAL;
			if(pr.Rate < 0)
				pr.Rate = 0;
			return pr;
		}

		public static PlayRate operator --(PlayRate pr)
		{
			pr.Rate -= _INTERVAL;
			if(pr.Rate > 0)
				pr.Rate = 0;
			return pr;
		}

		public int Rate
		{
			get
			{
				return _rate;
			}
			set
			{
				// Out-of-range values reset to 0 instead of clamping, so both 4 and -4 become 0.
				if(value > _MAX_FF_RATE || value < _MAX_RW_RATE)
					_rate = 0;
				else
					_rate = value;
			}
		}

		public void Reset()
		{
			_rate = 0;
		}
	}
}
