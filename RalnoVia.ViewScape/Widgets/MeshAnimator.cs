/*
 * Base for mesh animations: FrameMove runs each frame on the attached MeshWindow and returns true
 * when a redraw is needed; this default returns false.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace RalnoVia.ViewScape.Widgets
{
	public abstract class MeshAnimator
	{
		private MeshWindow _mesh;
		public MeshWindow Mesh
		{
			get { return _mesh; }
			set { _mesh = value; }
		}

		public MeshAnimator() {}

		public virtual bool FrameMove( System.DateTime currentTime )
		{
			return false;
		}
	}
}
