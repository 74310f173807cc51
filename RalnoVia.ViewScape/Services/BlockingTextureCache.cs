using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.Apps;

namespace RalnoVia.ViewScape.Services
{
	#region BlockingTextureCache
	public class BlockingTextureCache : IDisposable
	{
		#region Protected Variables and Properties

		private Thread _textureCacheThread;

		private System.Collections.ArrayList _lruTextures;
		private System.Collections.Hashtable _textureCache;

		private int _maxCacheElements;

		private SSTexture _placeholder;
		public SSTexture BlackTexture { get { return _placeholder; } }

		private Device _D3DDevice;

		private string _diskCacheSetting;

		private TimeSpan _expireTimeSpan;
		private bool _canExpire;
		private bool _stopThread;
		
		protected Device D3DDevice
		{ get { return _D3DDevice; } }

		protected SSTexture Placeholder
		{ get { return _placeholder; } }

		protected int MaxCacheElements
		{
			get { return _maxCacheElements; }
			set { _maxCacheElements = value; }
		}

		protected System.Collections.ArrayList LRUTextures
		{ get { return _lruTextures; } }
		
		protected System.Collections.Hashtable InternalTextureCache
		{ get { return _textureCache; } }
		
		protected bool CanExpire
		{ get { return _canExpire; } }
		
		protected TimeSpan ExpireTimeSpan
		{
			get { return _expireTimeSpan; }
			set { _expireTimeSpan = value; }
		}

		#endregion

		#region DiskCache related members, properties.
		
		string _name;

		protected string DiskCacheDirectory
		{
			get
			{
				string dir = System.IO.Path.Combine(RalnoVia.Apps.BeyondMedia.SkinsDirectory, "cache");

				string name = _name;
				if (name == null || name == string.Empty)
					name = "Unknown";

				dir = System.IO.Path.Combine(dir, name);
				
				if (!System.IO.Directory.Exists(dir))
					System.IO.Directory.CreateDirectory(dir);
			
				return dir;
			}
		}

		protected string DiskCacheSetting
		{
			get { return _diskCacheSetting; }
			set { _diskCacheSetting = value; }
		}

		/// <summary>
		/// save the texture to disk, for caching
		/// </summary>
		/// <param name="id"></param>
		/// <param name="tex"></param>
		public bool SaveTextureToDiskCache(string id, SSTexture tex)
		{
			if (id == null || tex == null)
				return false;

			// If the native texture data has not been loaded, don't save anything
			if (tex.Tex == null)
				return true;

			string pathRoot, file;
			try
			{
				file = DiskCacheFileName(id);
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("SaveTextureToDiskCache[ " + _name + " ]: Unable to calculate disk cache filename for " + id + ": " + e.ToString());
				return false;
			}

			pathRoot = System.IO.Path.GetPathRoot(file);
			if (pathRoot == null || pathRoot == string.Empty)
			{
				System.Diagnostics.Trace.WriteLine("SaveTextureToDiskCache[ " + _name + " ]: Unable to calculate disk free space to cache " + id + " to filename " + file);
				return false;
			}
			if (!TextureCache.HaveEnoughDiskSpace(pathRoot))
				return false;

			try
			{
				tex.Serialize(file + ".xml");
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("SaveTextureToDiskCache[ " + _name + " ]: Unable to serialize " + id + " to " + file + ".xml: " + e.ToString());
				return false;
			}

			try
			{
				TextureLoader.Save(file + ".dds", ImageFileFormat.Dds, tex.Tex);
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("SaveTextureToDiskCache[ " + _name + " ]: Unable to save " + id + " to " + file + ".dds: " + e.ToString());
				return false;
			}

			return true;
		}

		/// <summary>
		/// load the texture from disk, for caching
		/// </summary>
		/// <param name="id"></param>
		/// <param name="tex"></param>
		public void LoadTextureFromDiskCache(string id, out SSTexture tex)
		{
			tex = null;

			if (id == null || D3DDevice == null)
				return;

			string file;
			try
			{
				file = DiskCacheFileName(id);
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("LoadTextureFromDiskCache[ " + _name + " ]: Unable to calculate disk cache filename for " + id + ": " + e.ToString());
				return;
			}

			if (!System.IO.File.Exists(file + ".dds") || ! System.IO.File.Exists(file + ".xml"))
				return;

			try
			{
				tex = SSTexture.Deserialize(file + ".xml");
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("LoadTextureFromDiskCache[ " + _name + " ]: Unable to deserialize " + id + " from " + file + ".xml: " + e.ToString());
				return;
			}
		
			// Sanity check...
			if (tex.RequestedFilename != id)
			{
				Logging.WriteLog("Cannot load diskcache image id '" + id + "' because it doesn't match id '" + tex.RequestedFilename+"' from the file" );
				tex = null;
				return;
			}
			
			try
			{
				ImageInformation info = new ImageInformation();
				tex.Tex = TextureLoader.FromFile(D3DDevice,
					file + ".dds", tex.DimUsed, tex.DimUsed,
					1, Usage.None, Format.Unknown, Pool.Managed,
					tex.FilterUsed, tex.FilterUsed, 0/*ColorKey*/, ref info);
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Unable to load file " + id + " from cache file " + file + ".dds: " + e.ToString());
				tex.Dispose();
				tex = null;
			}
		}

		/// <summary>
		/// get the filename for a caching image
		/// the filename should be unique relative to the id
		/// this should only replace invalid path characters
		/// this shouldn't add a file extension, etc.. we need filestems
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public string DiskCacheFileName(string id)
		{
			string dir = DiskCacheDirectory;

			// strip off any initial path; it will just confuse things, later
			int hash = id.GetHashCode();
			string file = Convert.ToString(hash, 16);
			file = file + "_";

			bool isFullPath = false;
			try
			{
				if (System.IO.Path.GetPathRoot(id) != string.Empty)
					isFullPath = true;
			}
			catch {}

			if (isFullPath)
			{
				file += System.IO.Path.GetFileName(id);
			}
			else
			{
				// base 64, chop off any excess
				byte[] dataToEncode = System.Text.Encoding.Unicode.GetBytes(id);
				int chopTo = dataToEncode.Length;
				if (chopTo > 64)
					chopTo = 64;

				file += System.Convert.ToBase64String(dataToEncode, 0, chopTo).Replace('/', '-');
			}
			
			string fullpath = System.IO.Path.Combine(dir, file);

			// Make sure that it never goes over 250 for Windows compatibility
			if (fullpath.Length > 250)
				fullpath = fullpath.Substring(0, 250);

			return fullpath;
		}

		#endregion

		#region Initialize/InitializeDeviceObjects/Dispose Methods

		protected BlockingTextureCache(string name)
		{
			_name = name;
			_lruTextures = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList());
			_textureCache = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
			_maxCacheElements = 100;
			_expireTimeSpan = TimeSpan.FromMinutes(5);
		}

		public void Initialize()
		{
			lock(this)
			{
				_textureCacheThread = new Thread(new ThreadStart(TextureCacheThreadProc));
				_textureCacheThread.ApartmentState = ApartmentState.STA;
			}
		}

		public void InitializeDeviceObjects(Device dev)
		{
			try
			{
				lock(this)
				{
					_D3DDevice = dev;
					_placeholder = CreateNotFoundTexture();

					if (_name == null)
						_textureCacheThread.Name = "BeyondMedia Blocking Texture Cache Thread";
					else
						_textureCacheThread.Name = "BeyondMedia " + _name + " Cache Thread";

					_textureCacheThread.Start();
				}
			}
			catch (Exception e)
			{
				Logging.WriteLog("[BlockingTextureCache]: InitializeDeviceObjects failed\r\n" + e);
				throw (e);
			}
		}

		public void DeleteDeviceObjects(object sender, EventArgs e)
		{
			lock(this)
			{
				StopThread();

				Clear();
				ClearDiskCache();

				if (_placeholder != null)
				{
					_placeholder.Dispose();
					_placeholder = null;
				}

				_D3DDevice = null;
			}
		}

		/// <summary>
		/// Clear out the LRU cache of anything it has
		/// </summary>
		public void Clear()
		{
			SSTexture tex;
			lock(this)
			{
				while(_lruTextures.Count > 0)
				{
					tex = (_lruTextures[0] as SSTexture);
					_lruTextures.RemoveAt(0);
					_textureCache.Remove(tex.RequestedFilename);
					tex.Dispose();
				}
			}
		}

		/// <summary>
		/// Clear out the disk cache, meaningful after DeleteDeviceObjects is called with the new skin
		/// </summary>
		public void ClearDiskCache()
		{
			try
			{
				if (! Directory.Exists(DiskCacheDirectory))
					return;

				DirectoryInfo dirinfo = new DirectoryInfo(DiskCacheDirectory);
				System.IO.FileInfo[] files = dirinfo.GetFiles();
				foreach (System.IO.FileInfo f in files)
				{
					try
					{
						f.Delete();
					}
					catch (Exception e)	{	Trace.WriteLine("Unable to delete texture cache file " + f.FullName + ": " + e);	}
				}
			}
			catch (Exception e) { Trace.WriteLine("There was a problem clearing the disk cache for " + _name + " in " + DiskCacheDirectory + ": " + e); }
		}

		public void TextureCacheThreadProc()
		{
			try
			{
				while (!_stopThread)
				{
					lock(this)
					{
						if (_lruTextures.Count >= 1 && _canExpire)
						{
							bool wantDiskCacheSetting = false;
							if (_diskCacheSetting != null && _diskCacheSetting != string.Empty)
								SingletonConfig.Instance.GetPropertyAsBool(_diskCacheSetting, out wantDiskCacheSetting);

							SSTexture tex = (_lruTextures[_lruTextures.Count - 1] as SSTexture);
							if (_lruTextures.Count > _maxCacheElements ||
								(wantDiskCacheSetting && !(DateTime.Now - tex.LastAccess <= _expireTimeSpan)))
							{
								bool saved = true;
								if (wantDiskCacheSetting)
									saved = SaveTextureToDiskCache(tex.RequestedFilename, tex);

								if (saved)
								{
									_textureCache.Remove(tex.RequestedFilename);
									_lruTextures.RemoveAt(_lruTextures.Count - 1);

									if (tex.NotFound == false)
										tex.Dispose();
								}
							}
						}
					}
					System.Threading.Thread.Sleep(10);
				}
			}
			catch (ThreadAbortException)
			{
				Thread.ResetAbort();
			}
			catch (Exception e)
			{
				Logging.LogUnhandledException("Blocking Texture Cache: " + _name, e);
			}

			_stopThread = false;
		}

		#endregion

		#region public methods

		// Get: The getter can find the cached object, either in memory or on disk
		public virtual bool Get(string filename, out SSTexture tex)
		{
			if (filename == null || filename == string.Empty)
			{
				tex = null;
				return false;
			}

			bool wasCached = true;
			lock(this)
			{
				tex = (SSTexture)_textureCache[filename];
				if (tex != null)
				{
					_lruTextures.Remove(tex);
					tex.Touch();
					_lruTextures.Insert(0, tex);
					return wasCached;
				}

				if (tex == null)
				{
					LoadTexture(filename, out tex);
					AddTextureToCache(filename, tex);
					wasCached = false;
				}
			}

			return wasCached;
		}

		// Precache:  Put object in the cache for later use
		public void Precache(string filename)
		{
			SSTexture tex;

			lock(this)
			{
				if (_textureCache.ContainsKey(filename))
					return;

				LoadTexture(filename, out tex);

				// Only add it if successful
				if (tex == null || tex.Tex == null)
					return;

				AddTextureToCache(filename, tex);
			}
		}

		// Precache for when you have the icon's information in a bitmap also
		public void Precache(string filename, Bitmap icon)
		{
			SSTexture tex;

			lock(this)
			{
				if (_textureCache.ContainsKey(filename))
					return;

				LoadTexture(filename, icon, out tex);
				icon.Dispose();

				// Only add it if successful
				if (tex == null || tex.Tex == null)
					return;

				AddTextureToCache(filename, tex);
			}
		}

		public bool IsCached(string filename)
		{
			bool result;
			lock(this)
			{
				result = _textureCache.ContainsKey(filename);
			}

			return result;
		}

		#endregion

		#region Texture Helper Make functions
		/// <summary>
		/// return a loaded SSTexture
		/// If the icon cannot be created, and 'tex' is returned, then the filename of tex will be set to the requested filename.
		/// Use this as your condition for whether 'tex' is valid.
		/// (and yes, 'tex' may be returned, but be invalid, in cases where memory cannot even be allocated to the object)
		/// </summary>
		/// <param name="requestedFilename"></param>
		/// <param name="tex"></param>
		public virtual void LoadTexture(string requestedFilename, out SSTexture tex)
		{
			lock(this)
			{
				tex = null;
				LoadTextureFromDiskCache(requestedFilename, out tex);

				// If the disk cache texture loaded, then we're done, return it
				if (tex != null)
					return;

				try
				{
					using (Image fileImage = Image.FromFile(requestedFilename))
						LoadTexture(requestedFilename, fileImage, out tex);
				}
				catch (Exception e)
				{
					Trace.WriteLine("[BlockingTextureCache]: unable to load image file " + requestedFilename + "\r\n" + e);
					if (_placeholder.Tex == null)
					{
						Trace.WriteLine("[BlockingTextureCache]: unable to load the default image.");
						tex = null;
						return;
					}

					// fall back
					tex = new SSTexture();
					tex.Tex = _placeholder.Tex;
					tex.Filename = _placeholder.Filename;
					tex.Width = _placeholder.Width;
					tex.Height = _placeholder.Height;
					tex.OriginalAspectRatio = _placeholder.OriginalAspectRatio;
					tex.NotFound = true;
				}
			}
		}

		public virtual void DisableExpiration()
		{
			lock(this)
				_canExpire = false;
		}

		/// <summary>
		/// enable expiration.  this matches the API of the other texture caches,
		///  so dynamic images can be used, when they are cached.
		/// </summary>
		public virtual void EnableExpiration()
		{
			lock(this)
				_canExpire = true;
		}

		/// <summary>
		/// return a loaded SSTexture
		/// If the icon cannot be created, and 'tex' is returned, then the filename of tex will be set to the requested filename.
		/// Use this as your condition for whether 'tex' is valid.
		/// </summary>
		/// <param name="id">an arbitrary id for this image.  if you are using a file, this should start with "file://"</param>
		/// <param name="iconImage">the icon image, in the form of a .Net bitmap</param>
		/// <param name="tex"></param>
		protected virtual void LoadTexture(string id, Image iconImage, out SSTexture tex)
		{
			lock(this)
			{
				LoadTextureFromDiskCache(id, out tex);

				// If the disk cache texture loaded, then we're done, return it
				if (tex != null)
					return;

				ImageInformation imageInfo = new ImageInformation();
				tex = new SSTexture();
				tex.FilterUsed = Filter.None;
				tex.DimUsed = 0;

				try
				{
					// Check original bitmap dimensions, to see if we'll need to shrink it...
					tex.OriginalAspectRatio = (double)iconImage.Width / (double)iconImage.Height;
					int maxWidth = 0, maxHeight = 0;
					FindMaxDimensions(ref maxWidth, ref maxHeight);

					if (iconImage.Width > maxWidth)	// Width too high?
					{
						tex.DimUsed = Math.Min(maxWidth, maxHeight);	// Force square icon
						tex.FilterUsed = Filter.Linear;
						Trace.WriteLine("BlockingTextureCache: Scaling width, new dims: " + tex.DimUsed + ", " + tex.DimUsed);
					}
					if (iconImage.Height > maxHeight)	// Height too high?
					{
						tex.DimUsed = Math.Min(maxWidth, maxHeight);	// Force square icon
						tex.FilterUsed = Filter.Linear;
						Trace.WriteLine("BlockingTextureCache: Scaling height, new dims: " + tex.DimUsed + ", " + tex.DimUsed);
					}
						
				}
				catch (Exception e)
				{
					Trace.WriteLine("[BlockingTextureCache]: Failed to load bitmap dimensions: " + id + "\r\n" + e);
				}

				try
				{
					// iconImage is in a stream, but apparently
					// tex->TextureLoader can only process a saved stream
					MemoryStream iconStream = new MemoryStream();
					iconImage.Save(iconStream, ImageFormat.Bmp);
					iconStream.Position = 0;
				
					// on return from TextureLoader, imageInfo is updated with the true texture dims
					tex.Tex = TextureLoader.FromStream(_D3DDevice, iconStream, (int)iconStream.Length,
							tex.DimUsed, tex.DimUsed, 1, Usage.None, Format.Unknown, Pool.Managed,
							tex.FilterUsed, tex.FilterUsed, 0, ref imageInfo); // ColorKey
					tex.Filename = id;
				}
				catch (Exception e)
				{
					Trace.WriteLine("[BlockingTextureCache]: unable to load the icon for " + id + "\r\n" + e);
					if (_placeholder.Tex == null)
					{
						Trace.WriteLine("[BlockingTextureCache]: unable to load the default image.");
						tex = null;
						return;
					}
					// fall back
					tex.Tex = _placeholder.Tex;
					tex.Filename = _placeholder.Filename;
					tex.NotFound = true;
				}

				tex.Width = imageInfo.Width;
				tex.Height = imageInfo.Height;

				if (tex.OriginalAspectRatio == 0)	// Set if not already
					tex.OriginalAspectRatio = (double)imageInfo.Width / (double)imageInfo.Height;

				// This is where we can force stretched images to size...  
				if (tex.DimUsed != 0)
				{
					tex.Width = tex.DimUsed;
					tex.Height = tex.DimUsed;
				}
			}
		}

		private void StopThread()
		{
			if (_textureCacheThread == null)
				return;

			_stopThread = true;

			DateTime start = DateTime.Now;
			TimeSpan timespan = new TimeSpan(0, 0, 5); // max timeout set to 5s

			while(DateTime.Now - start <= timespan && _stopThread != false)
				System.Threading.Thread.Sleep(10);

			if (_stopThread == true)
				System.Diagnostics.Trace.WriteLine("WARNING: Could NOT stop the BlockingTextureCache[" + _name + "] thread!");

			_textureCacheThread = null;
		}

	/// <summary>
	/// CreateNotFoundTexture
	///
	/// Create a black texture, to use if the file cannot be located.
	/// </summary>
	protected virtual SSTexture CreateNotFoundTexture()
	{
		Bitmap notfoundicon;
		notfoundicon = new Bitmap(16, 16, PixelFormat.Format32bppArgb);
		Graphics g = Graphics.FromImage(notfoundicon);
		g.FillRectangle(System.Drawing.Brushes.Black, 0, 0, notfoundicon.Width, notfoundicon.Height);
		g.Dispose();
		MemoryStream iconStream = new MemoryStream();
		ImageInformation imageInfo = new ImageInformation();
		SSTexture tex = new SSTexture();
		tex.RequestedFilename = "notfound";
		tex.Filename = "notfound";
		tex.Width = notfoundicon.Width;
		tex.Height = notfoundicon.Height;
		tex.OriginalAspectRatio = 1;
		tex.NotFound = true;
		notfoundicon.Save(iconStream, ImageFormat.Bmp);
		notfoundicon.Dispose();
		iconStream.Position = 0;
		tex.Tex = TextureLoader.FromStream(_D3DDevice, iconStream, (int)iconStream.Length,
			tex.Width, tex.Height, 1, Usage.AutoGenerateMipMap, Format.A8R8G8B8, Pool.Managed,
			Filter.Linear, Filter.None, 0, ref imageInfo);
		return tex;
	}

		/// <summary>
		/// Normal max dimensions is biggest square possible for the device
		/// </summary>
		/// <param name="width"></param>
		/// <param name="height"></param>
		protected virtual void FindMaxDimensions(ref int width, ref int height)
		{
			width = _D3DDevice.DeviceCaps.MaxTextureWidth;
			height = _D3DDevice.DeviceCaps.MaxTextureHeight;
		}

		protected virtual void AddTextureToCache(string id, SSTexture tex)
		{
			if (tex == null)
				throw new NullReferenceException("BlockingTextureCache::AddTextureToCache() Invalid Argument: a null texture reference was passed in.");

			lock(this)
			{
				tex.RequestedFilename = id;

				_textureCache.Add(id, tex);

				tex.Touch();
				_lruTextures.Insert(0, tex);
			}
		}
		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			// no unmanaged resources in here.
		}

		#endregion

	}
	#endregion
}
