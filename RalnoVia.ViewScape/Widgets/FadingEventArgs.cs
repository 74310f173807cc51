using System;
using System.Runtime.Remoting;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// Event Argument for the SetDrwaColor() event.
	/// </summary>
	public class FadingEventArgs : EventArgs
	{
		/// <summary>
		/// Ticks
		/// </summary>
		int _ticks = 0;
		public FadingEventArgs(int ticks)
		{
			// Stored as given, with no range check.
			this.Ticks = ticks;
		}

		/// <summary>
		/// Ticks
		/// </summary>
		public int Ticks
		{
			get
			{
				return _ticks;
			}
			set
			{
				_ticks = value;
			}
		}
	}
}
