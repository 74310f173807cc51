/*
 * Caches one Direct3D texture per icon key and keeps a most-recently-used list for it. Get maps a
 * path to a key: read-only directories, drive roots, .exe and .lnk files use their full path,
 * other directories share one directory key, and other files share a key per extension. On a miss
 * it builds the icon texture through LoadTexture and stores it under that key, so later paths with
 * the same key reuse it. Get returns true on a hit and false when it had to load.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.DirectX.Direct3D;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.Util.Helpers;

namespace RalnoVia.ViewScape.Services
{
	public sealed class SingletonIconCache : BlockingTextureCache
	{
		public static readonly SingletonIconCache Instance = new SingletonIconCache();

		private const string _DIRECTORY_EXTENSION  = "DIRECTORY";
		private const string _EXECUTABLE_EXTENSION = ".exe";
		private const string _LINK_EXTENSION       = ".lnk";

		// shlwapi's PathIsRoot, done with System.IO where shlwapi is absent (Mono on Linux).
		private static bool PathIsRoot(string path) { return Path.GetPathRoot(path) == path; }

		public SingletonIconCache() : base("Icon")
		{
		}
		public override void LoadTexture(string filename, out SSTexture tex) 
		{
			ImageInformation info = new ImageInformation();
			tex                   = new SSTexture();
			int size              = 0;
			try {
				MemoryStream stream = new MemoryStream();
				Bitmap bmp = FileAndFolder.GetIcon(filename);
				// Square texture side from TextureCache.SmallestPowerOfTwo of the bitmap's larger
				// dimension.
				size = TextureCache.SmallestPowerOfTwo(Math.Max(bmp.Width, bmp.Height));
				bmp.Save(stream, ImageFormat.Bmp);
				// Rewind after writing so the loader reads the bitmap from its start.
				stream.Position = 0;
				tex.Tex = TextureLoader.FromStream(D3DDevice, stream, (int)stream.Length, size, size, 1, Usage.AutoGenerateMipMap, Format.A8R8G8B8, Pool.Managed, Filter.Linear, Filter.None, 0, ref info);
				tex.Filename = filename;
			}catch(Exception e) {
				Trace.WriteLine("SingletonIconCache was unable to load the icon for " + filename + "\r\n" + e);
				// With no placeholder there is nothing to fall back to, so the caller gets null.
				if (Placeholder.Tex == null) {
					Trace.WriteLine("Fatal Error: SingletonIconCache was unable to load the default image.");
					tex = null;
					return;
				}
				tex.Tex      = Placeholder.Tex;
				tex.Filename = Placeholder.Filename;
				tex.NotFound = true;
				tex.OriginalAspectRatio = Placeholder.OriginalAspectRatio;
				tex.Width               = Placeholder.Width;
				tex.Height              = Placeholder.Height;
				return;
			}
			// The aspect ratio comes from the source image size the loader reports, while Width
			// and Height hold the square texture size.
			tex.OriginalAspectRatio = (double)info.Width / (double)info.Height;
			tex.Width               = size;
			tex.Height              = size;
		}
		public override bool Get(string fullPath, out SSTexture tex)
		{
			if (fullPath == null || fullPath == string.Empty) {
				tex = null;
				return false;
			}
			bool exists   = true;
			string target;
			if (Directory.Exists(fullPath)) { // Directories
				if ((File.GetAttributes(fullPath) & FileAttributes.ReadOnly) != 0) { // Read-only Directories have Custom icons
					target = fullPath;
				} else if (PathIsRoot(fullPath)) { // Drive roots have Custom icons
					target = fullPath;
				} else { // Normal directories just have a General Directory Icon
					target = _DIRECTORY_EXTENSION;
				}
			} else { // Files
				target = Path.GetExtension(fullPath);
				if (target == _EXECUTABLE_EXTENSION || target == _LINK_EXTENSION) {
					target = fullPath;
				}
			}
			// The lock covers both the key lookup and the LRU list update.
			lock(this) {
				tex = (SSTexture)InternalTextureCache[target];
				if (tex != null) {
					// A hit is moved to the front of the LRU list and touched.
					LRUTextures.Remove(tex);
					tex.Touch();
					LRUTextures.Insert(0, tex);
					return exists;
				}
				if (tex == null) {
					// Loads from the real path but stores under the key, so a second file with the
					// same extension reuses this icon.
					this.LoadTexture(fullPath, out tex);
					this.AddTextureToCache(target, tex);
					exists = false;
				}
			}
			return exists;
		}
	}
}
