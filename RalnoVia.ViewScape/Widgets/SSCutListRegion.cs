/*
 * Holds a Start and Stop pair of unsigned 64-bit values; the constructor stores both exactly as
 * given, with no ordering check.
 */
using System;

namespace RalnoVia.ViewScape.Widgets
{
	public class SSCutListRegion
	{
		// Members

		private UInt64 _start;
		private UInt64 _stop;
		
		// Properties
		
		public UInt64 Start			{ get { return _start; } set { _start = value; } }
		public UInt64 Stop			{ get { return _stop;  } set { _stop = value; } }
		
		public SSCutListRegion( UInt64 start, UInt64 stop )
		{
			Start = start;
			Stop = stop;
		}
	}
	
}
