namespace RalnoVia.ViewScape.Services
{
	using System;
	using RalnoVia.ViewScape.Widgets;

	/// <summary>SingletonFullPhotoCache is a cache of full photos (not thumbnails).</summary>
	public sealed class SingletonFullPhotoCache : TextureCache
	{
		/// <summary>SingletonFullPhotoCache constructor</summary>
		public SingletonFullPhotoCache() : base("FullPhoto")
		{
			MaxCacheElements = 8;
			DiskCacheSetting = null; // no disk cache
		}

		/// <summary>The one and only instance of SingletonFullPhotoCache</summary>
		public static readonly SingletonFullPhotoCache Instance = new SingletonFullPhotoCache();

		/// <summary>Finds a power of two that is less than the screen width</summary>
		/// <param name="width">The recommended maximum width</param>
		/// <param name="height">The recommended maximum height</param>
		protected override void FindMaxDimensions(ref int width, ref int height)
		{
			base.FindMaxDimensions(ref width, ref height);
			TextureDetailLevel detailLevel = TextureDetailLevel.Medium;
			string detailString;
			// the first time this is called (before the config has been initialized), 
			// we will revert to the default MEDIUM setting.
			if (SingletonConfig.Instance.GetPropertyAsString("PhotoDetailLevel", out detailString))
				detailLevel = (TextureDetailLevel)(System.Enum.Parse(typeof(TextureDetailLevel), detailString));

			if (detailLevel == TextureDetailLevel.Medium)
			{
				width = System.Math.Min(width, (int)TextureCache.HighestPowerOfTwo(D3DDevice.PresentationParameters.BackBufferWidth*2));
				height = System.Math.Min(height, (int)TextureCache.HighestPowerOfTwo(D3DDevice.PresentationParameters.BackBufferHeight*2));
			}
			else if (detailLevel == TextureDetailLevel.Low)
			{
				width = System.Math.Min(width, (int)TextureCache.HighestPowerOfTwo(D3DDevice.PresentationParameters.BackBufferWidth));
				height = System.Math.Min(height, (int)TextureCache.HighestPowerOfTwo(D3DDevice.PresentationParameters.BackBufferHeight));
			}
		}
	}
}
