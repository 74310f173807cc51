/*
 * Draws a 3D mesh from the skin inside a 2D window. Render3D looks the mesh up by name and builds
 * a world matrix with BoundMesh that scales it to the window and moves it to where the window sits
 * on screen, then draws each material subset. Rotation combines the mesh's own angles with this
 * window's yaw, pitch and roll. MeshAnimator children added through AddChildCore may change those
 * angles in FrameMove, and each one that reports a change raises the dirty event.
 */
using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.ViewScape.Widgets
{
	public class MeshWindow : AnimationWindow
	{
		// ----------------------------------------------------
		// public stuffs
		// ----------------------------------------------------
		public string Mesh
		{
			get { return _mesh; }
			set { _mesh = value; }
		}

		public float Yaw
		{
			get { return _yaw * 180.0f / (float)Math.PI; }
			set { _yaw = value * (float)Math.PI / 180.0f; }
		}

		public float Pitch
		{
			get { return _pitch * 180.0f / (float)Math.PI; }
			set { _pitch = value * (float)Math.PI / 180.0f; }
		}

		public float Roll
		{
			get { return _roll * 180.0f / (float)Math.PI; }
			set { _roll = value * (float)Math.PI / 180.0f; }
		}

		public float YawRadians
		{
			get { return _yaw; }
			set { _yaw = value; }
		}

		public float PitchRadians
		{
			get { return _pitch; }
			set { _pitch = value; }
		}

		public float RollRadians
		{
			get { return _roll; }
			set { _roll = value; }
		}

		public bool PointAtCamera
		{
			get { return _pointAtCamera; }
			set { _pointAtCamera = value; }
		}

		// ----------------------------------------------------
		// constructors
		// ----------------------------------------------------
		public MeshWindow()
		{}

		public override void FrameMove( DateTime currentTime )
		{
			base.FrameMove( currentTime );
			foreach( MeshAnimator animator in _animations )
			{
				// The dirty event is raised once for each animator that reports a change, so two
				// spinners raise it twice in a frame.
				bool dirty = animator.FrameMove( currentTime );
				if( dirty )
					RaiseDirtyEvent();
			}
		}

		public override void Render3D()
		{
			base.Render3D();

			if( _mesh == null )
				return;

			if( _device == null )
				return;

			// Below alpha 255, for example during a fade, the mesh is not drawn at all.
			if( WindowAlpha < 255 )
				return;

			SSMesh mesh = null;
			bool success = SingletonSkinLayer.Instance.Get( _mesh, BaseUri, out mesh );
			if( !success )
				return;
			
			if( mesh == null || mesh.Mesh == null )
				return;

			// The aspect ratio comes from the top-level control; 1024x768 gives about 1.333.
			float aspectRatio = (float)TopLevelControl.Bounds.Width / (float)TopLevelControl.Bounds.Height;
			_device.Transform.World = BoundMesh( mesh, aspectRatio );

			int numberOfMaterials = mesh.Materials.Length;
			for( int i = 0; i < numberOfMaterials; i++ )
			{
				// Materials and Textures are walked in step by subset index, so Textures must be
				// at least as long as Materials.
				_device.Material = mesh.Materials[i];
				_device.SetTexture( 0, mesh.Textures[i] );
				mesh.Mesh.DrawSubset( i );
			}
		}

		protected override void AddChildCore( object child )
		{
			base.AddChildCore( child );
			MeshAnimator animator = child as MeshAnimator;
			if( animator != null )
			{
				// Duplicates are ignored, so an animator added twice still runs once per frame.
				if( !_animations.Contains( animator ) )
					_animations.Add( animator );
				animator.Mesh = this;
			}
		}

		public Matrix BoundMesh( SSMesh mesh, float aspectRatio )
		{
			Matrix worldMatrix = Matrix.Identity;
			Vector3 center;

			VertexBuffer vb = mesh.Mesh.VertexBuffer;
			// The vertex buffer stays locked only while the bounding sphere is computed; its
			// radius sets the depth and normalises the size below.
			GraphicsStream stream = vb.Lock( 0, 0, LockFlags.NoSystemLock );
			float radius = Geometry.ComputeBoundingSphere
				(stream, mesh.Mesh.NumberVertices, mesh.Mesh.VertexFormat, out center );
			vb.Unlock();

			Point screenPoint = PointToScreen( new Point( 0, 0 ) );
			Point windowCenterPoint = new Point( screenPoint.X + Bounds.Width / 2, screenPoint.Y + Bounds.Height / 2 );

			// xo and yo give the window centre's offset from the screen centre as a fraction of
			// the screen size; a window centred at x 768 on a 1024-wide screen gives xo = 0.25.
			float xo = ( windowCenterPoint.X - TopLevelControl.Bounds.Width / 2.0f ) / TopLevelControl.Bounds.Width;
			float yo = ( windowCenterPoint.Y - TopLevelControl.Bounds.Height / 2.0f ) / TopLevelControl.Bounds.Height;

			// The virtual view height is (1000 + radius) divided by tan(3π/8), about 2.414, and
			// the width is that value times the aspect ratio.
			float virtualViewWidth = aspectRatio * 
				( 1000.0f + radius ) / (float)Math.Tan( 3.0 * Math.PI / 8.0 );
			float virtualViewHeight = ( 1000.0f + radius ) / (float)Math.Tan( 3.0 * Math.PI / 8.0 );
			// The scale is the window's share of the screen height times the view height; for
			// windows taller than wide, the width share is used instead so the mesh fits the
			// narrower side.
			float scale = (float)Bounds.Height * virtualViewHeight / TopLevelControl.Bounds.Height;
			if( Bounds.Height > Bounds.Width )
			{
				scale = (float)Bounds.Width *virtualViewWidth * 1.0f / TopLevelControl.Bounds.Width;
			}

			// The matrices are multiplied in order: the summed mesh and window angles, the
			// optional turn toward the camera, scaling, then the two translations. Each later
			// matrix acts on the result of the earlier ones, so reordering them changes the
			// result.
			worldMatrix *= Matrix.RotationYawPitchRoll( mesh.YawRadians + _yaw, mesh.PitchRadians + _pitch, mesh.RollRadians + _roll );

			if( _pointAtCamera )
			{
				// These angles turn the mesh by the angle between its screen offset and the depth
				// 1000 + radius.
				float pitch = -(float)Math.Atan2( yo * virtualViewWidth * 2.0f, 1000.0f + radius );
				float yaw   = (float)Math.Atan2( xo * virtualViewHeight * 2.0f, 1000.0f + radius );

				worldMatrix *= Matrix.RotationYawPitchRoll( yaw, pitch, 0.0f );
			}
			// Dividing by radius first shrinks the mesh to unit radius, so meshes of any size fill
			// the same area.
			worldMatrix *= Matrix.Scaling( scale / radius, scale / radius, scale / radius );
			worldMatrix *= Matrix.Translation( -xo * virtualViewWidth * 2.0f , -yo * virtualViewHeight * 2.0f, 0.0f );
			// The mesh is pushed to depth -(1000 + radius), the distance the view sizes above were
			// computed for.
			worldMatrix *= Matrix.Translation( 0.0f, 0.0f, -( 1000.0f + radius ) );

			return worldMatrix;
		}

		private string _mesh = null;
		private float _yaw = 0.0f;
		private float _pitch = 0.0f;
		private float _roll = 0.0f;
		private bool _pointAtCamera = false;
		private System.Collections.ArrayList _animations = new System.Collections.ArrayList();
	}
}
