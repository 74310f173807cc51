/*
 * Declares the queue states a playlist item can be in.
 */
using System.Windows.Forms;
using Direct3D = Microsoft.DirectX.Direct3D;

namespace RalnoVia.ViewScape.Widgets {
	/// <summary>
	/// NotQueued is pinned to 0, so a default-initialised field reads as not queued.
	/// </summary>
	public enum PlayListStatus {
		NotQueued = 0,	
		PartiallyQueued,
		FullyQueued
	};
}
