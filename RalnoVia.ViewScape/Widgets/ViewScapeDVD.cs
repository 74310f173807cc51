// SS_DVD
using System.Windows.Forms;
using Direct3D=Microsoft.DirectX.Direct3D;

namespace RalnoVia.ViewScape.Widgets {
	#region DVD Types
	/// <summary>
	/// Represents various DVD modes used to control playback
	/// </summary>
	internal enum DvdMode {
		/// <summary>
		/// Normal is 0, so a DvdMode that was never assigned means normal playback.
		/// </summary>
		Normal,
		Still,
		Buttons
	}

	/// <summary>
	/// Speaker configurations used for audio output
	/// </summary>
	public enum DolbyChannels {
		/// <summary>
		/// Members are numbered 0 to 3, not by channel count: Six is 1 and Spdif is 3.
		/// </summary>
		Two,
		Six,
		Eight,
		Spdif
	}

	/// <summary>
	/// Called for DVD playback events
	/// </summary>
	public delegate void DVDEventHandler();
	#endregion
}
