/*
 * Carries a single long position from Hud's SetPosition event to its subscribers.
 */
using System;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// Summary description for PositionEventArgs.
	/// </summary>
	public class PositionEventArgs : EventArgs
	{
		#region Position Members

		public long Position = 0;

		#endregion

		#region Constructor

		public PositionEventArgs(long pos)
		{
			this.Position = pos;
		}
		#endregion
	}
}
