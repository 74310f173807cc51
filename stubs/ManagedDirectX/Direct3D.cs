// Plain stand-in for Managed DirectX 9 (Microsoft.DirectX.Direct3D): textures, sprite, mesh and their enums,
// written from their callers. Direct3D is a renderer: it is not rebuilt. A texture is a 32-bit ARGB Bitmap;
// Sprite.Draw paints it into the device's back buffer; nothing else draws (no 3-D, no primitives, no meshes).
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace Microsoft.DirectX.Direct3D
{
	public enum Format { Unknown = 0, A8R8G8B8 = 21, X8R8G8B8 = 22 }
	public enum Usage { None = 0, AutoGenerateMipMap = 0x400 }
	public enum Pool { Managed = 1 }
	public enum Filter { None = 1, Linear = 3 }
	public enum ImageFileFormat { Dds = 4 }
	public enum PrimitiveType { TriangleList = 4 }
	public enum Blend { SourceAlpha = 5, InvSourceAlpha = 6 }
	[Flags] public enum LockFlags { ReadOnly = 0x10, NoSystemLock = 0x800, NoDirtyUpdate = 0x8000 }
	[Flags] public enum SpriteFlags { DoNotSaveState = 0x1, AlphaBlend = 0x10, SortDepthBackToFront = 0x80 }
	[Flags] public enum VertexFormats { Transformed = 0x4, Diffuse = 0x40 }
	[Flags] public enum MeshFlags { Managed = 0x220 }

	/// <summary>Pointer to locked data; declared here only (a second copy in Microsoft.DirectX would make callers ambiguous).</summary>
	public class GraphicsStream
	{
		internal GraphicsStream(IntPtr data) { InternalData = data; }

		public IntPtr InternalData { get; }
	}

	public struct ImageInformation
	{
		public int Width { get; internal set; }
		public int Height { get; internal set; }
	}

	/// <summary>One-level texture held as a 32-bit ARGB Bitmap.</summary>
	public class Texture : IDisposable
	{
		BitmapData locked;

		internal Texture(Bitmap bitmap) { Bitmap = bitmap; }

		internal Bitmap Bitmap { get; private set; }

		/// <summary>Locks the pixels: InternalData points at 32-bit ARGB rows, pitch bytes apart.</summary>
		public GraphicsStream LockRectangle(int level, LockFlags flags, out int pitch)
		{
			lock (this)
			{
				if (Bitmap == null)
					throw new ObjectDisposedException(nameof(Texture));
				if (locked != null)
					throw new InvalidOperationException("The texture is already locked.");
				ImageLockMode mode = (flags & LockFlags.ReadOnly) != 0 ? ImageLockMode.ReadOnly : ImageLockMode.ReadWrite;
				locked = Bitmap.LockBits(new Rectangle(Point.Empty, Bitmap.Size), mode, PixelFormat.Format32bppArgb);
				pitch = locked.Stride;
				return new GraphicsStream(locked.Scan0);
			}
		}

		/// <summary>Unlocks the pixels, writing any change back to the bitmap.</summary>
		public void UnlockRectangle(int level)
		{
			lock (this)
			{
				if (locked != null)
					Bitmap.UnlockBits(locked);
				locked = null;
			}
		}

		public void Dispose()
		{
			lock (this)
			{
				UnlockRectangle(0);
				Bitmap?.Dispose();
				Bitmap = null;
			}
		}
	}

	public static class TextureLoader
	{
		public static Texture FromFile(Device device, string srcFile)
		{
			ImageInformation info = new ImageInformation();
			return FromFile(device, srcFile, 0, 0, 1, Usage.None, Format.Unknown, Pool.Managed, Filter.Linear, Filter.Linear, 0, ref info);
		}

		/// <summary>Loads an image file; width/height 0 or -1 keep the image size, else it is scaled. srcInformation gets the file's size.</summary>
		public static Texture FromFile(Device device, string srcFile, int width, int height, int mipLevels, Usage usage, Format format,
			Pool pool, Filter filter, Filter mipFilter, int colorKey, ref ImageInformation srcInformation)
		{
			using (FileStream stream = File.OpenRead(srcFile))
				return FromStream(device, stream, (int)stream.Length, width, height, mipLevels, usage, format, pool, filter, mipFilter, colorKey, ref srcInformation);
		}

		/// <summary>Loads readBytes bytes of image data from the stream; sizes as FromFile.</summary>
		public static Texture FromStream(Device device, Stream stream, int readBytes, int width, int height, int mipLevels, Usage usage, Format format,
			Pool pool, Filter filter, Filter mipFilter, int colorKey, ref ImageInformation srcInformation)
		{
			byte[] data = new byte[readBytes];
			int read = 0;
			for (int n; read < readBytes && (n = stream.Read(data, read, readBytes - read)) > 0; )
				read += n;
			using (MemoryStream ms = new MemoryStream(data, 0, read))
			using (Image source = Image.FromStream(ms))
			{
				srcInformation.Width = source.Width;
				srcInformation.Height = source.Height;
				Bitmap bitmap = new Bitmap(width > 0 ? width : source.Width, height > 0 ? height : source.Height, PixelFormat.Format32bppArgb);
				using (Graphics g = Graphics.FromImage(bitmap))
				using (ImageAttributes edges = new ImageAttributes())
				{
					bool sameSize = bitmap.Size == source.Size;
					g.CompositingMode = CompositingMode.SourceCopy;
					g.InterpolationMode = sameSize || filter == Filter.None ? InterpolationMode.NearestNeighbor : InterpolationMode.HighQualityBilinear;
					g.PixelOffsetMode = PixelOffsetMode.Half;
					edges.SetWrapMode(WrapMode.TileFlipXY);
					g.DrawImage(source, new Rectangle(Point.Empty, bitmap.Size), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel, edges);
				}
				return new Texture(bitmap);
			}
		}

		/// <summary>Writes the texture as PNG data (whatever the name or format asked for); FromFile reads it back.</summary>
		public static void Save(string destFile, ImageFileFormat destFormat, Texture srcTexture)
		{
			lock (srcTexture)
			{
				if (srcTexture.Bitmap == null)
					throw new ObjectDisposedException(nameof(Texture));
				srcTexture.Bitmap.Save(destFile, ImageFormat.Png);
			}
		}
	}

	/// <summary>2-D sprite painter: Draw paints into the device's back buffer.</summary>
	public class Sprite : IDisposable
	{
		readonly Device device;

		public Sprite(Device device) { this.device = device ?? throw new ArgumentNullException(nameof(device)); }

		public Matrix Transform { get; set; } = Matrix.Identity;

		public void Begin(SpriteFlags flags) { }
		public void End() { }
		public void Flush() { }
		public void Dispose() { }

		/// <summary>Paints srcRectangle of the texture (empty = all of it) moved by position - center, then through the 2-D part of
		/// Transform; color modulates the texels (A = opacity). The device's scissor rectangle clips when the scissor test is on.</summary>
		public void Draw(Texture srcTexture, Rectangle srcRectangle, Vector3 center, Vector3 position, Color color)
		{
			if (srcTexture == null)
				return;
			Graphics g = device.BeginDraw();
			if (g == null)
				return;
			Matrix t = Transform;
			lock (srcTexture)
			using (System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix(t.M11, t.M12, t.M21, t.M22, t.M41, t.M42))
			{
				Bitmap bitmap = srcTexture.Bitmap;
				if (bitmap == null)
					return;
				Rectangle src = srcRectangle.IsEmpty ? new Rectangle(Point.Empty, bitmap.Size) : srcRectangle;
				Rectangle part = Rectangle.Intersect(src, new Rectangle(Point.Empty, bitmap.Size));
				if (part.Width <= 0 || part.Height <= 0)
					return;
				if (!m.IsInvertible)
					return;		// scaled to nothing: nothing to paint
				Rectangle dest = new Rectangle(part.X - src.X, part.Y - src.Y, part.Width, part.Height);
				m.Translate(position.X - center.X, position.Y - center.Y);
				// libgdiplus applies ImageAttributes to the whole source bitmap: tint a copy of the part only.
				Bitmap piece = color.ToArgb() == -1 || part.Size == bitmap.Size ? bitmap : bitmap.Clone(part, PixelFormat.Format32bppArgb);
				try
				{
					g.Transform = m;
					if (color.ToArgb() == -1)
						g.DrawImage(bitmap, dest, part, GraphicsUnit.Pixel);
					else
						using (ImageAttributes attributes = new ImageAttributes())
						{
							Point at = piece == bitmap ? part.Location : Point.Empty;
							attributes.SetColorMatrix(new ColorMatrix { Matrix00 = color.R / 255f, Matrix11 = color.G / 255f, Matrix22 = color.B / 255f, Matrix33 = color.A / 255f });
							g.DrawImage(piece, dest, at.X, at.Y, part.Width, part.Height, GraphicsUnit.Pixel, attributes);
						}
				}
				finally
				{
					g.ResetTransform();
					if (piece != bitmap)
						piece.Dispose();
				}
			}
		}
	}

	public struct Material { }

	public struct ExtendedMaterial
	{
		public Material Material3D { get; set; }
		public string TextureFilename { get; set; }
	}

	/// <summary>Empty mesh: the stand-in draws no 3-D.</summary>
	public class Mesh : IDisposable
	{
		Mesh() { }

		/// <summary>Throws FileNotFoundException for a missing file; else an empty mesh with no materials.</summary>
		public static Mesh FromFile(string filename, MeshFlags options, Device device, out ExtendedMaterial[] materials)
		{
			if (!File.Exists(filename))
				throw new FileNotFoundException("Mesh file not found.", filename);
			materials = new ExtendedMaterial[0];
			return new Mesh();
		}

		public VertexBuffer VertexBuffer { get; } = new VertexBuffer();
		public int NumberVertices => 0;
		public VertexFormats VertexFormat => 0;

		public void DrawSubset(int attributeID) { }
		public void Dispose() { }
	}

	public class VertexBuffer
	{
		internal VertexBuffer() { }

		public GraphicsStream Lock(int offsetToLock, int sizeToLock, LockFlags flags) => new GraphicsStream(IntPtr.Zero);
		public void Unlock() { }
	}

	public static class Geometry
	{
		/// <summary>No vertices are kept: centre 0, radius 0.</summary>
		public static float ComputeBoundingSphere(GraphicsStream pointsFvf, int numVertices, VertexFormats vertexFormat, out Vector3 center)
		{
			center = new Vector3();
			return 0f;
		}
	}

	public sealed class CustomVertex
	{
		public struct TransformedColored
		{
			Vector4 position;
			public int Color;

			public void SetPosition(Vector4 value) { position = value; }
		}
	}
}
