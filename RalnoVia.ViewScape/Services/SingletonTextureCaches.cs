// Missing texture caches: the skin's images (SingletonTextureCache), file thumbnails (SingletonThumbnailCache),
// and a bitmap waiting to be turned into a texture (BitmapInfo).
using System.Drawing;

namespace RalnoVia.ViewScape.Services
{
	public class BitmapInfo
	{
		private string _id;
		private Bitmap _bitmap;

		public BitmapInfo(string id, Bitmap bmp)
		{
			_id = id;
			_bitmap = bmp;
		}

		public string ID { get { return _id; } }
		public Bitmap BitmapToLoad { get { return _bitmap; } }
	}

	public sealed class SingletonTextureCache : TextureCache
	{
		public static readonly SingletonTextureCache Instance = new SingletonTextureCache();

		public SingletonTextureCache() : base("Texture")
		{
		}
	}

	/// <summary>Thumbnails of image files; other files (the shell's thumbnailer is absent) get the placeholder.</summary>
	public sealed class SingletonThumbnailCache : TextureCache
	{
		private const int _THUMBNAIL_SIZE = 256;

		public static readonly SingletonThumbnailCache Instance = new SingletonThumbnailCache();

		public SingletonThumbnailCache() : base("Thumbnail")
		{
		}

		protected override void FindMaxDimensions(ref int width, ref int height)
		{
			base.FindMaxDimensions(ref width, ref height);
			width = System.Math.Min(width, _THUMBNAIL_SIZE);
			height = System.Math.Min(height, _THUMBNAIL_SIZE);
		}
	}
}
