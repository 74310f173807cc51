// Plain stand-in for Managed DirectX 9 (Microsoft.DirectX): the math types, written from their callers.
// Direct3D is a renderer: it is not rebuilt here.
using System;

namespace Microsoft.DirectX
{
	public struct Vector3
	{
		public float X, Y, Z;

		public Vector3(float valueX, float valueY, float valueZ)
		{
			X = valueX; Y = valueY; Z = valueZ;
		}
	}

	public struct Vector4
	{
		public float X, Y, Z, W;

		public Vector4(float valueX, float valueY, float valueZ, float valueW)
		{
			X = valueX; Y = valueY; Z = valueZ; W = valueW;
		}
	}

	/// <summary>4x4 matrix, row-vector convention as in Direct3D (v' = v * M; A * B applies A first).</summary>
	public struct Matrix
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		public static Matrix Identity => new Matrix { M11 = 1, M22 = 1, M33 = 1, M44 = 1 };

		public static Matrix Multiply(Matrix left, Matrix right)
		{
			Matrix a = left, b = right;
			return new Matrix {
				M11 = a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41,
				M12 = a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42,
				M13 = a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43,
				M14 = a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44,
				M21 = a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41,
				M22 = a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42,
				M23 = a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43,
				M24 = a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44,
				M31 = a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41,
				M32 = a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42,
				M33 = a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43,
				M34 = a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44,
				M41 = a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41,
				M42 = a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42,
				M43 = a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43,
				M44 = a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44,
			};
		}

		public static Matrix operator *(Matrix left, Matrix right) => Multiply(left, right);

		public static Matrix Scaling(float x, float y, float z) => new Matrix { M11 = x, M22 = y, M33 = z, M44 = 1 };

		public static Matrix Translation(float x, float y, float z)
		{
			Matrix m = Identity;
			m.M41 = x; m.M42 = y; m.M43 = z;
			return m;
		}

		/// <summary>Roll about Z, then pitch about X, then yaw about Y (left-handed, as D3DX).</summary>
		public static Matrix RotationYawPitchRoll(float yaw, float pitch, float roll)
		{
			float sy = (float)Math.Sin(yaw), cy = (float)Math.Cos(yaw);
			float sp = (float)Math.Sin(pitch), cp = (float)Math.Cos(pitch);
			float sr = (float)Math.Sin(roll), cr = (float)Math.Cos(roll);
			return new Matrix {
				M11 = cr * cy + sr * sp * sy, M12 = sr * cp, M13 = sr * sp * cy - cr * sy,
				M21 = cr * sp * sy - sr * cy, M22 = cr * cp, M23 = sr * sy + cr * sp * cy,
				M31 = cp * sy, M32 = -sp, M33 = cp * cy,
				M44 = 1,
			};
		}
	}
}
