namespace RalnoVia.ViewScape.Services
{
#region Namespaces

	using System;
	using System.Collections;
	using System.Diagnostics;
	using System.IO;
	using System.Text;
	using System.Xml.Serialization;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Threading;
	using System.Windows.Forms;
	using Microsoft.DirectX.Direct3D;

	using RalnoVia.Apps;
	using RalnoVia.Util.Helpers;
	using RalnoVia.ViewScape.Widgets;
#endregion

	/// <summary>
	/// This class handles thread caching of a variety of different graphics based widgets or 
	/// graphics related items.  Each cache stores
	/// a specific type of information.
	/// </summary>
	public abstract class TextureCache : IDisposable
	{
		/// <summary>
		/// The minimum number of free bytes required to save a cached image.
		/// </summary>
		public const ulong MIN_DRIVE_SPACE = 50000000;

		/// <summary>
		/// Background thread of the texture cache
		/// </summary>
		private Thread _textureCacheThread;
		/// <summary>
		/// List of textures that need to be precached in the background
		/// </summary>
		private ArrayList _precacheRequests;
		/// <summary>
		/// Stores the list of textures in order of which ones have been used last
		/// </summary>
		private ArrayList _lruTextures;
		/// <summary>
		/// Maps a requested filename to its texture
		/// </summary>
		private Hashtable _textureCache;

		/// <summary>
		/// The maximum number of items that can be stored in the hashtable.
		/// </summary>
		private int _maxCacheElements;

		/// <summary>
		/// Placeholder to display if we can't find the image given to us.
		/// </summary>
		private SSTexture _placeholder;

		/// <summary>
		/// Black texture that can be used to darken widgets that are selected.
		/// </summary>
		private SSTexture _blackTexture;

		private Device _D3DDevice;
		/// <summary>
		/// When not null, this will be the SingletonConfig setting that will tell us if the
		/// disk cache is turned on or off.
		/// </summary>
		private string _diskCacheSetting;

		/// <summary>
		/// The name of this cache.
		/// </summary>
		private string _name;
		/// <summary>
		/// Time span during which an item is considered fresh enough to remain cached.
		/// </summary>
		private TimeSpan _expireTimeSpan;

        private bool _canExpire = true;

		/// <summary>
		/// True if we should exit the texture cache thread.
		/// </summary>
		private bool _stopThread = false;

		#region Properties
		public SSTexture BlackTexture	{	get { return _blackTexture; }}

		protected Device D3DDevice { get { return _D3DDevice; } }

		protected SSTexture PlaceHolder { get { return _placeholder; } }

		protected int MaxCacheElements
		{
			get { return _maxCacheElements; }
			set { _maxCacheElements = value; }
		}

        /// <summary>
        /// Returns true if this cache can have its timespan modified.
        /// </summary>
        protected bool CanExpire
        {
            get { return _canExpire; }
        }

		protected TimeSpan ExpireTimeSpan
		{
			get{return _expireTimeSpan;}
			set{_expireTimeSpan = value;}
		}

		protected string DiskCacheDirectory
		{
			get
			{
				string dcdir = Path.Combine(BeyondMedia.SkinsDirectory, "cache");

				string file = _name;
				if ((file == null) || (file == string.Empty))
					file = "Unknown";
				dcdir = Path.Combine(dcdir, file);
				if (!Directory.Exists(dcdir))
					Directory.CreateDirectory(dcdir);
				return dcdir;
			}
		}

		protected string DiskCacheSetting
		{
			get
			{
				return this._diskCacheSetting;
			}

			set
			{
				this._diskCacheSetting = value;
			}
		}

		#endregion

		static public bool HaveEnoughDiskSpace(string drive)
		{
			bool haveEnough = false;

			ulong totalFreeSpace = 0;
			try
			{
                string dr = drive;
				ulong numberOfFreeBytesToCall = 0;
				ulong totalNumberOfBytes = 0;

				//get free space info for volume, include volumes at directories
				int ret = Win32.GetDiskFreeSpaceEx(dr, out totalFreeSpace, out totalNumberOfBytes, out numberOfFreeBytesToCall);
				if(ret>=0 && totalFreeSpace>=MIN_DRIVE_SPACE)
				    haveEnough = true;
			}
			catch{}
			return haveEnough;
		}

		/// <summary>
		/// Saves the texture to the cache directory and returns true if successful.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="tex"></param>
		/// <returns></returns>
		public bool SaveTextureToDiskCache(string id, SSTexture tex)
		{
			if ((id == null) || (tex == null))
				return false;
			if (tex.Tex == null)
				return true;
			string file;
			try
			{
				file = DiskCacheFileName(id);
			}
			catch (Exception ex)
			{
				// we couldn't calculate the path for this file for some reason.
				// fail
				System.Diagnostics.Trace.WriteLine("SaveTextureToDiskCache[ "+_name+" ]: Unable to calculate disk cache filename for "+id+": "+ex.ToString());
				return false;
			}
			
			string root = Path.GetPathRoot(file);

			if ((root == null) || (root == string.Empty))
			{
				// this should never happen, unless what we just tried to do to
				// calculate the save disk location was somehow wrong.
				System.Diagnostics.Trace.WriteLine("SaveTextureToDiskCache[ " + _name + " ]: Unable to calculate disk free space to cache " + id + " to filename " + file);
				return false;
			}
			else
			{
				if (!HaveEnoughDiskSpace(root))
					return false;
			}

			try
			{
				tex.Serialize(file + ".xml");
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("SaveTextureToDiskCache[ " + _name + " ]: Unable to serialize " + id + " to " + file + ".xml: " + ex.ToString());
				return false;
			}
            try
            {
                TextureLoader.Save(file + ".dds", ImageFileFormat.Dds, tex.Tex);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SaveTextureToDiskCache[ " + _name + " ]: Unable to save " + id + " to " + file + ".dds: " + ex.ToString());
                return false;
            }
			return true;
		}

		/// <summary>
		/// Loads up the image into a texture
		/// </summary>
		/// <param name="id"></param>
		/// <param name="tex"></param>
		public void LoadTextureFromDiskCache(string id, out SSTexture tex)
		{
			tex = null;
			if ((id == null) || (D3DDevice == null))
				return;
			string file;

			try
			{
				file = DiskCacheFileName(id);
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("LoadTextureFromDiskCache[ " + _name + " ]: Unable to calculate disk cache filename for " + id + ": " + ex.ToString());
				return;
			}

			if (file == null)
			{
				System.Diagnostics.Trace.WriteLine("LoadTextureFromDiskCache[ " + _name + " ]: Load path was null for " + id);
				return;
			}

			if ((!File.Exists(file + ".dds")) || (!File.Exists(file + ".xml")))
				return;

			try
			{
				tex = SSTexture.Deserialize(file + ".xml");
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("LoadTextureFromDiskCache[ " + _name + " ]: Unable to deserialize " + id + " from " + file + ".xml: " + ex.ToString());
				return;
			}

			if (tex == null)
			{
				// it can't be loaded, so delete the xml file so as to not waste our time trying
				// to load this again.
				Logging.WriteLog("Cannot deserialize diskcache image id '" + id + "'.  Deleting the file: " + file + ".xml");
				try
				{
					File.Delete(file + ".xml");
				}
				catch { }
				return;
			}

			if (tex.RequestedFilename != id)
			{
				// the hashcode conflicted somehow, the filenames for these diskcache items are pretty arbitrary hence
				// why we include the actual requested file's name in the xml file itself.
				Logging.WriteLog("Cannot load diskcache image id '" + id + "' because it doesn't match id '" + tex.RequestedFilename + "' from the file");
				tex = null;
				return;
			}

			try
			{
				ImageInformation info = new ImageInformation();

                tex.Tex = TextureLoader.FromFile(
                    D3DDevice,
                    file + ".dds",
                    tex.DimUsed,
                    tex.DimUsed,
                    1,
                    Usage.None,
                    Format.Unknown,
                    Pool.Managed,
                    tex.FilterUsed,
                    tex.FilterUsed,
                    0,
                    ref info);
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Unable to load file " + id + " from cache file " + file+".dds: "+ex.ToString());
				tex.Dispose();
				tex = null;
			}
		}

		public string DiskCacheFileName(string id)
		{
			// calculate file name based on setting
			string dcdir = DiskCacheDirectory;
			int hashCode = id.GetHashCode();
			string hashFile = Convert.ToString(hashCode, 16);
			dcdir = Path.Combine(dcdir, hashFile + "_");
			// Now, we want to put some semblance of the actual file's 
			// name there.  If its a long filename, then we need to 
			// convert it to base64 since the actual full path including
			// the directory can't be longer than 250 or so chars.
			

			bool file = false;
			try
			{
				// use the file name only if the id is a rooted path
				if (Path.GetPathRoot(id) != string.Empty)
					file = true;
			}
			catch
			{
			}
			if (file)
				dcdir = dcdir + Path.GetFileName(id);
			else
			{
				byte[] fbytes = Encoding.Unicode.GetBytes(id);
				int numBytes = fbytes.Length;
				if (numBytes > 64)
					numBytes = 64;

				dcdir = dcdir + Convert.ToBase64String(fbytes, 0, numBytes);
			}

			if (dcdir.Length > 250)
				dcdir = dcdir.Substring(0, 250);

			return dcdir;
		}


		protected TextureCache(string name)
		{
			_name = name;
			_precacheRequests = ArrayList.Synchronized(new ArrayList());
			_lruTextures = ArrayList.Synchronized(new ArrayList());
			_textureCache = Hashtable.Synchronized(new Hashtable());
			_maxCacheElements = 100;
			_expireTimeSpan = TimeSpan.FromMinutes(5);
			_diskCacheSetting = "DiskCache";
		}

		public void Initialize()
		{
			_textureCacheThread = new Thread(new ThreadStart(TextureCacheThreadProc));
		    _textureCacheThread.ApartmentState = ApartmentState.STA;
		}

		public void InitializeDeviceObjects(Device dev)
		{
			try
			{
				_D3DDevice = dev;
				_placeholder = CreateNotFoundTexture();
				_blackTexture = CreateBlackTexture();

				if (_name == null)
					_textureCacheThread.Name = "BeyondMedia Texture Cache Thread";
				else
					_textureCacheThread.Name = "BeyondMedia "+_name + " Cache Thread";
				_textureCacheThread.Start();
			}
			catch(Exception e)
			{
				Logging.WriteLog("[TextureCache]: InitializeDeviceObjects failed (" + _name + ")\r\n" + e);
				throw e;
			}
		}

		public void DeleteDeviceObjects(object sender, EventArgs e)
		{
			StopThread();
			Clear();
			ClearDiskCache();

			if (_placeholder != null)
			{
				_placeholder.Dispose();
				_placeholder = null;
			}
			if (_blackTexture != null)
			{
				_blackTexture.Dispose();
				_blackTexture = null;
			}
			_D3DDevice = null;
		}

		public void Precache(string filename)
		{
			_precacheRequests.Add(filename);
		}

		public void Precache(string id, Bitmap loadMe)
		{
			BitmapInfo info = new BitmapInfo(id, loadMe);
			_precacheRequests.Add(info);
		}

		public void ClearPrecacheRequests()
		{
			_precacheRequests.Clear();
		}

		/// <summary>
		/// Clears the texture cache.
		/// </summary>
		public void Clear()
		{
			_precacheRequests.Clear();

			lock (this)
			{
				while (_lruTextures.Count > 0)
				{
					SSTexture t = _lruTextures[0] as SSTexture;
					_lruTextures.RemoveAt(0);
					_textureCache.Remove(t.RequestedFilename);

					t.Dispose();
				}
			}
		}

		/// <summary>
		/// Clears this cache's corresponding disk cache.
		/// </summary>
		public void ClearDiskCache()
		{

			try
			{
				if (Directory.Exists(DiskCacheDirectory) == false)
					return;

				DirectoryInfo di = new DirectoryInfo( DiskCacheDirectory );

				FileInfo[] fis = di.GetFiles();
				foreach (FileInfo fi in fis)
				{
					// if an item cannot be deleted just log the message and continue.  
					// There might be an issue with a file that is being serialized
					try
					{
						fi.Delete();
					}
					catch (Exception ex)
					{
						Trace.WriteLine("Unable to delete texture cache file " + fi.FullName + ": " + ex.ToString());
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("There was a problem clearing the disk cache for "+_name+" in "+DiskCacheDirectory+": "+ex.ToString());
			}
		}

		/// <summary>
		/// Main cache thread proc.  
		/// If there aren't any items to be precached, then we we will trim the cache
		/// down to size in case items expire, or the max cache size got updated
		/// </summary>
		public void TextureCacheThreadProc()
		{
			try
			{
				while (!_stopThread)
				{
					if (_precacheRequests.Count == 0)
					{
						lock (this)
						{
							// Reduce the size of the cache if its too big
							if ((_lruTextures.Count >= 1) && (_canExpire == true))
							{
								bool diskCache = false;

								// see if this cache even does disk caching at all
								if ((DiskCacheSetting != null) && (DiskCacheSetting != string.Empty))
									SingletonConfig.Instance.GetPropertyAsBool(this.DiskCacheSetting, out diskCache);

								SSTexture leastRecentlyUsed = _lruTextures[_lruTextures.Count - 1] as SSTexture;
								if (_lruTextures.Count > _maxCacheElements || (diskCache == true && (DateTime.Now - leastRecentlyUsed.LastAccess > _expireTimeSpan)))
								{
									bool saved = true;
									if (diskCache)
										saved = SaveTextureToDiskCache(leastRecentlyUsed.RequestedFilename, leastRecentlyUsed);
									if (saved || _lruTextures.Count > _maxCacheElements)
									{
										_textureCache.Remove(leastRecentlyUsed.RequestedFilename);
										_lruTextures.RemoveAt(_lruTextures.Count - 1);
										if (!leastRecentlyUsed.NotFound)
											leastRecentlyUsed.Dispose();
									}
								}
							}
						}
						System.Threading.Thread.Sleep(10);
					}
					else
					{
						object request = null;
						lock (_precacheRequests.SyncRoot)
						{
							if (_precacheRequests.Count > 0)
								request = _precacheRequests[0];
						}
						string precacheFile = request as string;
						if (precacheFile != null)
						{
							_precacheRequests.Remove(precacheFile);
							CacheFile(precacheFile);
						}
						else
						{
							BitmapInfo info = request as BitmapInfo;
							if (info != null)
							{
								_precacheRequests.Remove(info);
								CacheBitmap(info);
							}
							else
							{
								_precacheRequests.Remove(request);
							}
						}
						System.Threading.Thread.Sleep(1);
					}
				}
			}
			catch (System.Threading.ThreadAbortException) //end of app, it requires this special hack
			{
				System.Threading.Thread.ResetAbort();
			}
			catch (Exception ex)
			{
				Logging.LogUnhandledException("Texture Cache: " + _name, ex);
			}

			_stopThread = false;
		}

		/// <summary>
		/// Tries to get the specified texture from the cache, returns false if we have to 
		/// return the default texture make a thread job to precache it later.
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="tex"></param>
		/// <returns></returns>
		public virtual bool Get(string filename, out SSTexture tex)
		{
			if (filename == null || filename == string.Empty)
			{
				tex = null;
				return false;
			}

			bool precached = true;

			lock (this)
			{
				tex = (SSTexture)_textureCache[filename];
				if ((tex == null) || (tex.Tex == null))
				{
					if (tex == null)
					{
						_precacheRequests.Remove(filename);
						_precacheRequests.Insert(0, filename);
					}
					tex = _placeholder;
					precached = false;
				}
				else
				{
					_lruTextures.Remove(tex);
					tex.Touch();
					_lruTextures.Insert(0, tex);
				}

			}

			return precached;
		}

		public bool IsCached(string filename)
		{
			return _textureCache.ContainsKey(filename);
		}
	  
		
		/// <summary>
		/// Loads the texture from the Image.  Derived classes can override this.
		/// </summary>
		/// <param name="id"></param>
		public virtual void LoadTexture(string id, Image iconImage, out SSTexture tex)
		{
			LoadTextureFromDiskCache(id, out tex);
			if (tex != null)
				return;

			ImageInformation info = new ImageInformation();
			tex = new SSTexture();
			try
			{
				tex.OriginalAspectRatio = (double)iconImage.Width / (double)iconImage.Height;

				int maxWidth, maxHeight;
				maxHeight = 0;
				maxWidth = 0;
				FindMaxDimensions(ref maxWidth, ref maxHeight);
				if (iconImage.Width > maxWidth) 
				{
					tex.DimUsed = Math.Min(maxWidth, maxHeight);
					tex.FilterUsed = Filter.Linear;
                    System.Diagnostics.Trace.WriteLine("TextureCache: Scaling width, new dims: " + tex.DimUsed + ", " + tex.DimUsed);
				}

				if (iconImage.Height > maxHeight) 
				{
					tex.DimUsed = Math.Min(maxWidth, maxHeight);
					tex.FilterUsed = Filter.Linear;
                    System.Diagnostics.Trace.WriteLine("TextureCache: Scaling height, new dims: " + tex.DimUsed + ", " + tex.DimUsed );
				}
			}
			catch(Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("[TextureCache]: Failed to load bitmap dimensions: " + id + "\r\n" + ex);
			}
            if (tex.DimUsed != 0)
		    {
		        Bitmap scaledBitmap = null;
		        try
		        {
                    scaledBitmap = new Bitmap(tex.DimUsed, tex.DimUsed);
	                Graphics g = Graphics.FromImage(scaledBitmap);
	                g.DrawImage(iconImage, new Rectangle(0, 0, tex.DimUsed, tex.DimUsed), new Rectangle(0, 0, iconImage.Width, iconImage.Height), GraphicsUnit.Pixel);
		        } 
		        catch (Exception ex)
		        {
		            System.Diagnostics.Trace.WriteLine("[TextureCache]: failed to downsize the image: "+ex.ToString());
		            if(null != scaledBitmap)
		            {
		                scaledBitmap.Dispose();
		                scaledBitmap = null;
		            }
		        }

		        if (null != scaledBitmap)
		        {
                    iconImage.Dispose();
		            iconImage = scaledBitmap;
		            scaledBitmap = null;
		        }
		    }

			MemoryStream ms = null;
			try
			{
				ms = new MemoryStream();
				iconImage.Save(ms, ImageFormat.Bmp);
				ms.Position = 0;
				tex.Tex = TextureLoader.FromStream(D3DDevice, ms, (int)ms.Length, tex.DimUsed, tex.DimUsed, 1, Usage.None, Format.Unknown, Pool.Managed, tex.FilterUsed, tex.FilterUsed, 0, ref info);
				tex.Filename = id;
				ms.Close();
				ms = null;
			}
			catch(Exception e)
			{
				Trace.WriteLine("[TextureCache]: unable to load the icon for " + id + "\r\n" + e);
				if (ms != null)
				{
					ms.Close();
					ms = null;
				}
				if (_placeholder.Tex == null)
				{
					Trace.WriteLine("[TextureCache]: unable to load the default image.");
					tex = null;
					return;
				}

				tex.Tex = _placeholder.Tex;
				tex.Filename = _placeholder.Filename;
				tex.NotFound = true;
			}

			tex.Width = info.Width;
			tex.Height = info.Height;
			if (tex.OriginalAspectRatio == 0)
				tex.OriginalAspectRatio = (double)info.Width / (double)info.Height;

			// scaled textures get some support
			if (tex.DimUsed != 0)
			{
				tex.Width = tex.DimUsed;
				tex.Height = tex.DimUsed;
			}
		}

		/// <summary>
		/// Loads the texture from the files.  Derived classes can overload this,
		/// but if they are handling sizing differently, its more efficient to 
		/// keep them seperate.
		/// </summary>
		/// <param name="requestedFilename"></param>
		public virtual void LoadTexture(string requestedFilename, out SSTexture tex)
		{
            tex = null;

			LoadTextureFromDiskCache(requestedFilename, out tex);
			if (tex != null)
				return;
			Image iconImage = null;

			try
			{
				iconImage = Image.FromFile(requestedFilename);

                LoadTexture(requestedFilename, iconImage, out tex);

				iconImage.Dispose();
				iconImage = null;
			}
			catch(Exception e)
			{
				Trace.WriteLine("[TextureCache]: unable to load image file " + requestedFilename + "\r\n" + e);
				if (iconImage != null)
				{
					iconImage.Dispose();
					iconImage = null;
				}
				if (_placeholder.Tex == null)
				{
					Trace.WriteLine("[TextureCache]: unable to load the default image.");
					tex = null;
					return;
				}

				tex = new SSTexture();
				tex.Tex = _placeholder.Tex;
				tex.Filename = _placeholder.Filename;
                tex.Width = _placeholder.Width;
                tex.Height = _placeholder.Height;
				tex.OriginalAspectRatio = _placeholder.OriginalAspectRatio;
				tex.NotFound = true;
			}
		}

        /// <summary>
        /// Disables expiration of this cache - this is very special.  It should
        /// only be used by the texture engine at load time, since the _textureCache
        /// contains actual texture pointers.
        /// </summary>
        public virtual void DisableExpiration()
        {
            lock (this)
            {
                _canExpire = false;
            }
        }

        /// <summary>
        /// This also should only be used at load time.  It will enable expiration
        /// behavior again.
        /// </summary>
        public virtual void EnableExpiration()
        {
            lock (this)
            {
                _canExpire = true;
            }
        }

		public static int HighestPowerOfTwo(int num)
		{
			int high = SmallestPowerOfTwo(num); 
			return high / 2;
		}

		public static int SmallestPowerOfTwo(int num)
		{
			int pot = 2;
			while (pot < num)
			{
				pot *= 2;
			}
			return pot;
		}
		protected virtual void FindMaxDimensions(ref int width, ref int height)
		{
            // Use the maximum texture sizes the device provides.
            width = D3DDevice.DeviceCaps.MaxTextureWidth;
            height = D3DDevice.DeviceCaps.MaxTextureHeight;
		}

		protected virtual SSTexture CreateNotFoundTexture()
		{
			Bitmap b = new Bitmap(16, 16, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			Graphics gr = Graphics.FromImage(b);
			gr.FillRectangle(Brushes.Black, 0, 0, b.Width, b.Height);
			gr.Dispose();
			MemoryStream ms = new MemoryStream();
			ImageInformation info = new ImageInformation();
			SSTexture sst = new SSTexture();
			sst.RequestedFilename = "notfound";
			sst.Filename = "notfound";
			sst.Width = b.Width;
			sst.Height = b.Height;
			sst.OriginalAspectRatio = 1.0;
			sst.NotFound = true;
			b.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
			b.Dispose();
			ms.Position = 0;
			sst.Tex = TextureLoader.FromStream(D3DDevice, ms, (int)ms.Length, sst.Width, sst.Height, 1, Usage.AutoGenerateMipMap, Format.A8R8G8B8, Pool.Managed, Filter.Linear, Filter.None, 0, ref info);
			return sst;
		}

		protected virtual SSTexture CreateBlackTexture()
		{
			Bitmap b = new Bitmap(16, 16, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			Graphics gr = Graphics.FromImage(b);
			gr.FillRectangle(Brushes.Black, 0, 0, b.Width, b.Height);
			gr.Dispose();
			MemoryStream ms = new MemoryStream();
			ImageInformation info = new ImageInformation();
			SSTexture sst = new SSTexture();
			sst.RequestedFilename = "black";
			sst.Filename = "black";
			sst.Width = b.Width;
			sst.Height = b.Height;
			sst.OriginalAspectRatio = 1.0;
			sst.NotFound = false;
			b.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
			b.Dispose();
			ms.Position = 0;
			sst.Tex = TextureLoader.FromStream(D3DDevice, ms, (int)ms.Length, sst.Width, sst.Height, 1, Usage.AutoGenerateMipMap, Format.A8R8G8B8, Pool.Managed, Filter.Linear, Filter.None, 0, ref info);
			return sst;
		}

		/// <summary>
		/// Try to load the filename, and cache it if it isn't.
		/// </summary>
		/// <param name="filename"></param>
		private void CacheFile(string filename)
		{
			if (!_textureCache.Contains(filename))
			{
				LoadAndCacheFile(filename);
			}
			else
			{
				lock (this)
				{
					SSTexture tex = (SSTexture)_textureCache[filename];
					_lruTextures.Remove(tex);
					tex.Touch();
					_lruTextures.Insert(0, tex);
				}
			}
		}

		private void CacheBitmap(BitmapInfo info)
		{
			if (_textureCache.Contains(info.ID))
			{
				lock (this)
				{
					SSTexture tex = (SSTexture)_textureCache[info.ID];
					_textureCache.Remove(info.ID);
					_lruTextures.Remove(tex);
					tex.Dispose();
				}
			}

			LoadAndCacheBitmap(info);
		}

		/// <summary>
		/// Load the filename and cache it.
		/// </summary>
		/// <param name="requestedFilename"></param>
		/// <returns></returns>
		private SSTexture LoadAndCacheFile(string requestedFilename)
		{
            SSTexture tex;
			LoadTexture(requestedFilename, out tex);

			if (tex == null)
				return null;
		    
			GC.Collect();

			tex.RequestedFilename = requestedFilename;

			lock (this)
			{
				_textureCache.Add(requestedFilename, tex);
				tex.Touch();
				_lruTextures.Insert(0, tex);
			}

			return tex;
		}

		private SSTexture LoadAndCacheBitmap(BitmapInfo info)
		{
            SSTexture tex;
            LoadTexture(info.ID, info.BitmapToLoad, out tex);
			info.BitmapToLoad.Dispose();

			if (tex == null)
				return null;
          
			GC.Collect();

			tex.RequestedFilename = info.ID;

			lock (this)
			{
				_textureCache.Add(info.ID, tex);
				tex.Touch();
				_lruTextures.Insert(0, tex);
			}

			return tex;
		}

		/// <summary>
		/// Stops our background processing thread
		/// </summary>
		private void StopThread()
		{
			if (_textureCacheThread == null)
				return;
		
			_stopThread = true;
			DateTime then = DateTime.Now;
			TimeSpan timeout = new TimeSpan(0, 0, 5);
			while ((DateTime.Now - then <= timeout) && (_stopThread == true))
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			if (_stopThread == true)
			{
				Trace.WriteLine("WARNING: Could NOT stop the TextureCache["+_name+"] thread!");
			}
			_textureCacheThread = null;
		}
        public void Dispose()
        {

        }

    }
}
