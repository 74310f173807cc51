using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;

using Microsoft.DirectX.Direct3D;

using RalnoVia.ViewScape.Widgets;

namespace RalnoVia.ViewScape.Services
{
	// this class serializes access to the local mesh cache
	public abstract class MeshCache : IDisposable
	{
		// Mesh cache
		private ArrayList _precacheRequests = ArrayList.Synchronized(new ArrayList());
		private ArrayList _lruMeshes = ArrayList.Synchronized(new ArrayList());
		private Hashtable _meshCache = Hashtable.Synchronized(new Hashtable());
		private int _maxCacheElements = 256;

		// Device information
		private Device _D3DDevice;
		protected Device D3DDevice
		{
			get { return _D3DDevice; }
		}

		// Mesh cache elements (mutator for derived constructors)
		protected int MaxCacheElements
		{
			get { return _maxCacheElements; }
			set { _maxCacheElements = value; }
		}

		// Mesh caching thread
		private Thread _meshCacheThread = null;
		private bool _stopThread = false;
		private string _name;

		public MeshCache(string name)
		{
			_name = name;
		}

		public void Initialize()
		{
			_meshCacheThread = new Thread(new ThreadStart(this.MeshCacheThreadProc));

			_meshCacheThread.ApartmentState = ApartmentState.STA; // note that STA doesn't mean single-threaded
		}

		public void InitializeDeviceObjects(Device dev)
		{
			try
			{
				// Save a reference to our device
				_D3DDevice = dev;

				// Name the mesh caching Thread
				if (_name == null)
				{
					_meshCacheThread.Name = "BeyondMedia Mesh Cache Thread";
				}
				else
				{
					_meshCacheThread.Name = "BeyondMedia " + _name + " Cache Thread";
				}

				// Start the thread
				_meshCacheThread.Start();
			}
			catch (Exception e)
			{
				Logging.WriteLog("MeshCache.InitializeDeviceObjects failed (" + _name + ") (" + e.ToString() + ")");

				// Let the calling method handle this exception
				throw e;
			}
		}

		public void DeleteDeviceObjects(object sender, EventArgs e)
		{
			// Stop the mesh caching thread
			StopThread();

			// Delete all meshes from the cache
			while (_lruMeshes.Count > 0)
			{
				// Remove the mesh from the lru
				SSMesh mesh = (SSMesh)_lruMeshes[0];
				_lruMeshes.RemoveAt(0);

				// Remove the entry from the hashtable
				_meshCache.Remove(mesh.Filename);

				// Delete the mesh
				mesh.Dispose();
			}

			// Empty the precache requests
			_precacheRequests.Clear();

			// Release our D3D Device
			_D3DDevice = null;
		}

		public void Precache(string filename)
		{
			// Add the file to the precache requests
			_precacheRequests.Add(filename);
		}

		public void ClearPrecacheRequests()
		{
			_precacheRequests.Clear();
		}

		public void Clear()
		{
			// Empty the precache requests
			_precacheRequests.Clear();

			// Delete all meshes from the cache
			while (_lruMeshes.Count > 0)
			{
				// Remove the mesh from the lru
				SSMesh mesh = (SSMesh)_lruMeshes[0];
				_lruMeshes.RemoveAt(0);

				// Remove the entry from the hashtable
				_meshCache.Remove(mesh.Filename);

				// Delete the mesh
				mesh.Dispose();
			}
		}

		public void MeshCacheThreadProc()
		{
			try
			{
				// Keep loading until we're told to stop
				while (!_stopThread)
				{
					// See if we have any work to do
					if (_precacheRequests.Count > 0)
					{
						// Take the first item off the pending list
						string filename;
						lock (_precacheRequests.SyncRoot)
						{
							if (_precacheRequests.Count == 0)
							{
								continue;
							}
							filename = _precacheRequests[0] as string;
							if (filename != null)
							{
								// Remove the request from the pending list
								_precacheRequests.Remove(filename);
							}
							else
							{
								// Remove whatever it is
								_precacheRequests.RemoveAt(0);
							}
						}
						if (filename != null)
						{
							try
							{
								// Attempt to cache the file
								CacheFile(filename);
							}
							catch (ThreadAbortException)
							{
								throw;
							}
							catch (Exception e)
							{
								// Log the error and keep serving other requests
								Logging.LogUnhandledException("Mesh Cache: " + _name, e);
							}
						}
					}
					else
					{
						Thread.Sleep(10);
					}
				}
			}
			catch (ThreadAbortException)
			{
				// Forget the abort
				Thread.ResetAbort();
			}
			catch (Exception e)
			{
				// Log the error
				Logging.LogUnhandledException("Mesh Cache: " + _name, e);
			}

			_stopThread = false;
		}

		public virtual bool Get(string filename, out SSMesh mesh)
		{
            if (filename == null || filename == string.Empty)
            {
                mesh = null;
                return false;
            }

			// Assume we're successful
			bool result = true;

			lock (_lruMeshes.SyncRoot)
			{
				// Try to get the mesh object out of the cache
				mesh = (SSMesh)_meshCache[filename];
				if (mesh == null || mesh.Mesh == null)
				{
	                if (mesh == null)
	                {
					    // It's not in the cache so place a precache request
					    _precacheRequests.Remove(filename);
					    _precacheRequests.Insert(0, filename);
	                }

					// Return nothing
					mesh = null;
					result = false;
				}
				else
				{
					// Move it to the front of the stack to indicate it was just used
					_lruMeshes.Remove(mesh);
					_lruMeshes.Insert(0, mesh);
				}
			}

			return result;
		}

		public virtual void LoadMesh(string requestedFilename, out SSMesh mesh)
		{
			// Load the XFile
			mesh = SSMesh.FromFile(_D3DDevice, requestedFilename);
		}

		private void CacheFile(string filename)
		{
			if (!_meshCache.Contains(filename))
			{
				// Get the file
				LoadAndCacheFile(filename);
			}
			else
			{
				// Move it to the top of the LRU list
				SSMesh mesh = (SSMesh)_meshCache[filename];
				_lruMeshes.Remove(mesh);
				_lruMeshes.Insert(0, mesh);
			}
		}

		private SSMesh LoadAndCacheFile(string requestedFilename)
		{
			// Load the mesh
			SSMesh mesh;
			LoadMesh(requestedFilename, out mesh);
			if (mesh == null)
			{
				return null;
			}

			// Save the original filename with the mesh
			mesh.Filename = requestedFilename;

			lock (_lruMeshes.SyncRoot)
			{
				// Add the mesh to the cache
				_meshCache.Add(requestedFilename, mesh);
				_lruMeshes.Insert(0, mesh);

				// Is our cache too big?
				if (_lruMeshes.Count > _maxCacheElements)
				{
					SSMesh lastMesh = (SSMesh)_lruMeshes[_maxCacheElements];

					// Remove the last mesh from the cache
					_meshCache.Remove(lastMesh.Filename);
					_lruMeshes.RemoveAt(_maxCacheElements);

					// Dispose of the meshes
					lastMesh.Dispose();
				}
			}

			// Success!
			return mesh;
		}

		private void StopThread()
		{
            if (_meshCacheThread == null)
            {
                return;
            }

			// Stop the mesh caching thread
			_stopThread = true;

			// Save the start time
			DateTime start = DateTime.Now;

			// Try to stop the thread - don't wait more than 5 seconds
			TimeSpan timeSpan = new TimeSpan(0, 0, 5);
			while ((DateTime.Now - start) <= timeSpan && _stopThread)
			{
				Thread.Sleep(10);
			}

			// Did the loop end without _stopThread becoming false?
			if (_stopThread == true)
			{
				Trace.WriteLine("WARNING: Could NOT stop the MeshCache thread!");
			}

			// Forget the thread
			_meshCacheThread = null;
		}

        public void Dispose()
        {
            Clear();
        }
	}

    public sealed class SingletonMeshCache : MeshCache
    {
        public static readonly SingletonMeshCache Instance = new SingletonMeshCache();

        public SingletonMeshCache() : base("Mesh")
        {
            MaxCacheElements = 1024;
        }
    }
}
