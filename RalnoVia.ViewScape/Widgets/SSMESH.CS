using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using RalnoVia.Util.Helpers;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// A class that holds a DirectX mesh
	/// </summary>
	public class SSMesh : IDisposable
	{
		private Microsoft.DirectX.Direct3D.Mesh _mesh = null;
		private Microsoft.DirectX.Direct3D.Material[] _materials = null;
		private Microsoft.DirectX.Direct3D.Texture[] _textures = null;
		private string _filename = null;

		/// <summary>
		/// Mesh accessor
		/// </summary>
		public Microsoft.DirectX.Direct3D.Mesh Mesh { get { return _mesh; } set { _mesh = value; } }

		/// <summary>
		/// Array of materials in this mesh
		/// </summary>
		public Microsoft.DirectX.Direct3D.Material[] Materials { get { return _materials;} set { _materials = value; } }

		/// <summary>
		/// Array of texture maps aganist these materials
		/// </summary>
		public Microsoft.DirectX.Direct3D.Texture[] Textures { get { return _textures; } set { _textures = value; } }

		/// <summary>
		/// Accessor for the filename this mesh slike
		/// </summary>
		public string Filename { get { return _filename; } set { _filename = value; } }

		/// <summary>
		/// Set yaw by degrees
		/// </summary>
		public float Yaw { get { return _yaw * 180.0f / (float)Math.PI; } set { _yaw = value * (float)Math.PI / 180.0f; } }

		/// <summary>
		/// Set pitch by degrees
		/// </summary>
		public float Pitch { get { return _pitch * 180.0f / (float)Math.PI; } set { _pitch = value * (float)Math.PI / 180.0f; } }

		/// <summary>
		/// Set roll by degree
		/// </summary>
		public float Roll { get { return _roll * 180.0f / (float)Math.PI; } set { _roll = value * (float)Math.PI / 180.0f; } }

		/// <summary>
		/// Set yaw by radians
		/// </summary>
		public float YawRadians { get { return _yaw; } set { _yaw = value; } }

		/// <summary>
		/// Set pitch by radians
		/// </summary>
		public float PitchRadians { get { return _pitch; } set { _pitch = value; } }

		/// <summary>
		/// Set roll by radians
		/// </summary>
		public float RollRadians { get { return _roll; } set { _roll = value; } }

		// The yaw, pitch and roll will be stored in radian
		private float _yaw = 0;
		private float _pitch = 0;
		private float _roll = 0;

		/// <summary>
		/// Default DirectX mesh constructor
		/// </summary>
		public SSMesh() { }

		/// <summary>
		/// Load a mesh given the device and the file name and return
		/// an SSMesh class.  Null is returned if there was a problem
		/// importing the mesh.
		/// </summary>
		/// <param name="device">The device to load the mesh and its textures on</param>
		/// <param name="filename">The mesh file</param>
		/// <returns>The loaded mesh, or null</returns>
		public static SSMesh FromFile(Device device, string filename)
		{
			if( filename == null ) return null;

			if( !System.IO.File.Exists( filename ) ) return null;

			if( device == null ) return null;

			SSMesh mesh = new SSMesh();

			mesh.Filename = filename;

			ExtendedMaterial[] extMats = null;

			mesh.Mesh = Microsoft.DirectX.Direct3D.Mesh.FromFile(filename, MeshFlags.Managed, device, out extMats);

			if( extMats == null ||
				extMats.Length < 1 )
			{
				mesh.Materials = null;
				mesh.Textures = null;
				return mesh;
			}

			mesh.Materials = new Microsoft.DirectX.Direct3D.Material[extMats.Length];
			mesh.Textures = new Microsoft.DirectX.Direct3D.Texture[extMats.Length];

			FileInfo fi = new FileInfo(filename);

			string meshFilePath = fi.DirectoryName;

			for (int i = 0; i < extMats.Length; i++)
			{
				mesh.Materials[i] = extMats[i].Material3D;

				//Set texture image, if any
				if( extMats[i].TextureFilename != null &&
					extMats[i].TextureFilename != String.Empty )
				{
					string texFilename = Path.Combine(meshFilePath, extMats[i].TextureFilename );
					if( File.Exists( texFilename ))
						mesh.Textures[i] = TextureLoader.FromFile( device, texFilename );
				}
			}

			return mesh;
		}


		/// <summary>
		/// Release data for a mesh
		/// </summary>
		public void Dispose()
		{
			// Release texture maps
			try
			{
				if( Textures != null )
				{
					foreach( Texture texture in Textures )
					{
						if( texture != null )
							texture.Dispose();
					}
				}

				if( Mesh != null )
				{
					Mesh.Dispose();
					Mesh = null;
				}

			}
			catch {}

		}

	}
}
