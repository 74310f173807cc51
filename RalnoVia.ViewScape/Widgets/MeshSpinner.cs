using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// Spins the attached MeshWindow at constant rates, storing the yaw, pitch and roll speeds in
	/// radians per second and also exposing them in degrees.
	/// </summary>
	public class MeshSpinner : MeshAnimator
	{
		public float YawPerSecond
		{
			// The degree properties convert on the way in and out; 90 degrees per second is stored
			// as about 1.5708 radians.
			get { return _yawPerSecond * 180.0f / (float)Math.PI; }
			set { _yawPerSecond = value * (float)Math.PI / 180.0f; }
		}

		public float PitchPerSecond
		{
			get { return _pitchPerSecond * 180.0f / (float)Math.PI; }
			set { _pitchPerSecond = value * (float)Math.PI / 180.0f; }
		}

		public float RollPerSecond
		{
			get { return _rollPerSecond * 180.0f / (float)Math.PI; }
			set { _rollPerSecond = value * (float)Math.PI / 180.0f; }
		}

		public float YawRadiansPerSecond
		{
			get { return _yawPerSecond; }
			set { _yawPerSecond = value; }
		}

		public float PitchRadiansPerSecond
		{
			get { return _pitchPerSecond; }
			set { _pitchPerSecond = value; }
		}

		public float RollRadiansPerSecond
		{
			get { return _rollPerSecond; }
			set { _rollPerSecond = value; }
		}

		private float _yawPerSecond = 0.0f;
		private float _pitchPerSecond = 0.0f;
		private float _rollPerSecond = 0.0f;
		/// <summary>
		/// The clock starts at construction, so the first frame adds rotation for all the time
		/// since the spinner was created.
		/// </summary>
		private System.DateTime _lastSpin = System.DateTime.Now;

		public MeshSpinner() {}

		public override bool FrameMove( DateTime currentTime )
		{
			base.FrameMove( currentTime );

			// Ticks are 100 ns, or 10,000,000 per second; 500 ms between frames gives 0.5 s, and
			// at 90 degrees per second the yaw grows by about 0.785 rad. Mesh must already be
			// attached, since it is used without a check.
			float elapsedSeconds = (float)( ( currentTime.Ticks - _lastSpin.Ticks ) / 10000000.0 );
			Mesh.YawRadians += _yawPerSecond * elapsedSeconds;
			Mesh.PitchRadians += _pitchPerSecond * elapsedSeconds;
			Mesh.RollRadians += _rollPerSecond * elapsedSeconds;

			_lastSpin = currentTime;
			// Always reports a change, so the window is redrawn every frame even when every rate
			// is zero.
			return true;
		}
	}
}
