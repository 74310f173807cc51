using System;
using Microsoft.DirectX;
using Microsoft.DirectX.DirectSound;

namespace RalnoVia.ViewScape.Services {
	/// <summary>
	/// Sounds that are loaded upon SSConfig initialization.  
	/// </summary>
	[FlagsAttribute]	// can be ORed
	public enum Sounds {
		Move      = 1,
		NoMove    = 2,
		Cancel	  = 4,
		Select    = 8,
		Jump      = 16,
		BackGroundMusic = 32,
		PhotoChange = 64,
		/// <summary>
		/// All is the OR of every sound: 1+2+4+8+16+32+64 = 127. A new sound at 128 must also be
		/// added here, or All will leave it out.
		/// </summary>
		All			= 127
	};
}
