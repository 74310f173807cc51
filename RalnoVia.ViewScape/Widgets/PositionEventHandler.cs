using Direct3D = Microsoft.DirectX.Direct3D;

namespace RalnoVia.ViewScape.Widgets {
	/// <summary>
	/// Called when a position has changed
	/// </summary>
	public delegate void PositionEventHandler(object sender, PositionEventArgs pea);
}
