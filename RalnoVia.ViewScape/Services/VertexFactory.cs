using System;
using System.Reflection;  // dynamically load method
using Direct3D = Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;

namespace RalnoVia.ViewScape.Services {
	/// <summary>
	/// Various quality of ViewScape textures depending upon one's graphic cards 
	/// capabilities.  If a low-end graphic card is used, Low, is appropriate to use 
	/// so that the falls will be smooth.  High should never be used on a machine
	/// that has a graphic card of less quality than a GeForece FX 5200.
	/// </summary>
	public enum TextureDetailLevel {
		/// <summary>
		/// Values follow declaration order (Low = 0, Medium = 1, High = 2), and Low is the default.
		/// Inserting a member renumbers the ones after it. That changes any level kept as a number,
		/// and any comparison such as level &gt;= Medium.
		/// </summary>
		Low,
		Medium,
		High
	}
}

namespace RalnoVia.ViewScape.Util {
	/// <summary>
	/// There are several coordinate position formats (FVF) that are supported in Direct3D.
	/// However, more precisely we will call these "Vertex Type". Depending upon the lighting needs
	/// of the application and the choice of "Vertex Type", there are three possible 
	/// ways to render the grid. 1) The vertex buffer will use resident memory, 2) Hardware, or
	/// 3) Mixed.
	/// </summary>
	public enum VertexProcessingType {
		/// The host CPU processed geometry only, using either its standard FPU or any extended instruction sets it supports, such as MMX, 3DNow!, and SSE. 
		Software ,
		// Both the host CPU and the device process geometry. When using this setting, geometry that is processed in hardware must use the same vertex type throughout. 
		Mixed,
		/// The device processed geometry only.
		Hardware,
		/// The Direct3D runtime will process geometry using only the video card device. 
		PureHardware	// requires Device.CreateFlags.PureDevice
	}
}
