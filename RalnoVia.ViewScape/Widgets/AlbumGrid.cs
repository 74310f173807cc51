using System;
using System.Diagnostics;
using Microsoft.DirectX.Direct3D;
using System.Collections;
using System.Windows.Forms;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using System.Threading;
using Microsoft.MediaPlayer.Interop;
using AxMicrosoft.MediaPlayer.Interop;
namespace RalnoVia.ViewScape.Widgets
{
	public class AlbumGrid : Grid, IStringList
	{
		#region Constants
		private const string _EMPTY_TEXT	= "No Albums are currently available";
		private const string _UNKNOWN		= "Unknown";
		#endregion

		#region Fields
		private TextWindow _emptyText;
		//Indicates whether or not the album grid should continue loading albums.
		//Loading albums will stop when this is set to false.
		private volatile bool _shouldLoadAlbums				= false;
		//Indicates if the album loading thread is currently executing	
		private volatile bool _loadingAlbums				= false;
		//Indicates if all albums have loaded
		private bool _albumsLoaded							= false;
		private ArrayList _albumsToLoad						= new ArrayList();
		private SortedList _loadedAlbums					= new SortedList( CaseInsensitiveComparer.Default );
		//Keys that trigger the exit event
		private ArrayList _exitKeys = new ArrayList();
		#endregion

		#region Public Interface

		public AlbumGrid()
		{
			ArrayList	ids = SingletonWMPlayer.Instance.GetAlbumIDs();

			lock( _albumsToLoad.SyncRoot )
			{
				//Add all the id's returned.  This list will be shrunk when we
				//get a library changed event to trigger artwork loading.
				_albumsToLoad.AddRange( ids );
			}

			_emptyText			= new TextWindow();
			_emptyText.Visible	= false;
			_emptyText.Text		= _EMPTY_TEXT;

			this.Add(_emptyText);

			_exitKeys.AddRange(GlobalKeys.Exit);

			//Register for media library changed events
			SingletonWMPlayer.Instance.LibraryChanged += new LibraryChangedHandler(OnMediaLibraryChanged);
		}

		public event EventHandler Exit;

		/// <summary>
		/// Text component for indicating that the album grid is empty
		/// </summary>
		public TextWindow EmptyText
		{
			get
			{
				return _emptyText;
			}
		}

		/// <summary>
		/// Specifies if the AlbumGrid has finished loading album art.
		/// </summary>
		public bool AreAlbumsLoaded
		{
			get
			{
				return _albumsLoaded;
			}
		}

		/// <summary>
		/// Determines what keys cause the Exit event to fire.  This is based
		/// on whether or not the user has selected any items in the list.
		/// This is a convenience wrapper for using the RalnoVia.ViewScape.Input.InputHelpers
		/// parsing helpers and an internal list of key codes marked exit keys.
		/// </summary>
		public string ExitKeys
		{
			set
			{
				_exitKeys = InputHelpers.ParseKeys(_exitKeys, value);
			}
		}

		/// <summary>
		/// Captures the key event before any child controls have a look at
		/// them and fires the exit event if neccesary.
		/// </summary>
		/// <param name="sender">the sender of the event </param>
		/// <param name="e">the event args</param>
		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			//give our containers first shot at the event because some of them
			//may swallow numberic keypress events
			base.OnKeyDown (sender, e);

			if(e.Handled)
				return;

			if(_exitKeys.Contains(e.KeyData))
			{
				//We are going back to the 4x4 list, so play the sound
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
				RaiseExitEvent();
				e.Handled = true;
			}
		}
		#endregion ---------------------- Public Interface

		#region Private Implementation

		protected override void DisposeCore()
		{
			SingletonWMPlayer.Instance.LibraryChanged -= new LibraryChangedHandler(OnMediaLibraryChanged);
			_shouldLoadAlbums = false;

			//Wait up to 5 seconds for the loading thread to stop
			DateTime startTime = DateTime.Now;
			TimeSpan waitTime = new TimeSpan(0, 0, 5);

			while((DateTime.Now - startTime) <= waitTime
				&& _loadingAlbums == true)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}

			if( _loadingAlbums == true)
			{
				Trace.WriteLine("WARNING: Could NOT stop the Album Loading Thread!");
			}

			base.DisposeCore ();
		}

		public override void FrameMove(DateTime currentTime)
		{
			base.FrameMove(currentTime);

			lock( _albumsToLoad.SyncRoot )
			{
				//Don't do anything if we are currently loading album art
				if( _loadingAlbums == true ) 
					return;

				//Don't load art if the grid is empty or if the activation
				//been delayed
				if( _albumsToLoad.Count == 0 || _shouldLoadAlbums == false ) 
					return;
				
				//try to start the loading thread
				_loadingAlbums	= true;
				Thread thread	= new Thread(new ThreadStart( AlbumLoadingProc ));
				thread.Name		= "Album Loading Thread";
				thread.Priority	= ThreadPriority.BelowNormal;
				thread.Start();
			}
		}
	
		public void StartLoadingAlbumGrid()
		{
			SingletonAlbumCache.Instance.ClearPrecacheRequests();
			SingletonAlbumCache.Instance.Clear();
			_shouldLoadAlbums	= true;
		}

		public void PauseLoadingAlbumGrid()
		{
			SingletonAlbumCache.Instance.ClearPrecacheRequests();
			SingletonAlbumCache.Instance.Clear();
			_shouldLoadAlbums	= false;
		}
		
		/// <summary>
		/// Retrieves the name for the currently selected album.  Returns an
		/// empty string if there is a problem.
		/// </summary>
		/// <returns>the album name for the selected album index or an empty
		/// string if there is a problem.</returns>
		public string GetSelectedAlbumName()
		{
			string albumName	= "";
			AlbumItem item		= _items[_selectedIndex] as AlbumItem;
			if(item != null)
			{
				albumName = item.AlbumName;
			}
			return albumName;
		}

		/// <summary>
		/// Retrieves the ID for the selected album.  Returns an empty string
		/// if there is a problem.
		/// </summary>
		/// <returns>the album id for the selected album or an empty string if
		/// there is a problem.</returns>
		public string GetSelectedAlbumID()
		{
			string albumID		= "";
			AlbumItem item		= _items[_selectedIndex] as AlbumItem; 
			
			if(item != null)
			{
				albumID = item.AlbumID;
			}
			return albumID;
		}

		/// <summary>
		/// Initializes the album artwork items asynchronously.
		/// </summary>
		private void AlbumLoadingProc()
		{
			ArrayList localAlbumIDs = new ArrayList();
			_albumsLoaded			= false;
			_loadingAlbums			= true;
			
			try
			{
				//Continue to load albums while there are some to load and loading
				//hasn't been delayed
				while(true)
				{
					if(_shouldLoadAlbums == false)
					{
						_loadingAlbums	= false;
						return;
					}

					//Check to see if there are albums to load and grab at least
					//some of them so we aren't hanging on ids the whole time
					//we are working.
					lock( _albumsToLoad.SyncRoot )
					{
						//If we have loaded everything, end the thread after
						//releasing the lock.
						if(_albumsToLoad.Count == 0)
						{
							_albumsLoaded = true;
							return;
						}
						
						localAlbumIDs.Clear();
						localAlbumIDs.AddRange(_albumsToLoad);
						_albumsToLoad.Clear();
					}

					//We are not officialy making any artwork, so make sure the
					//empty text isn't showing.
					int i = 0;
					_emptyText.Visible = false;
					foreach(string id in localAlbumIDs)
					{
						//If the user is pressing buttons, back down unitl they
						//are no longer pressing buttons.
						if(_shouldLoadAlbums == false)
						{
							lock( _albumsToLoad.SyncRoot )
							{
								//Fix the list (artwork ids not completed)
								for(int j = i; j<localAlbumIDs.Count;j++)
								{
									_albumsToLoad.Add(localAlbumIDs[j]);
								}
							}
							_loadingAlbums = false;
							return;
						}
						
						//Make an album image item
						AlbumItem item = new AlbumItem(id);
						//Start as invisable so that we dont bother rendering them
						//if they arent drawn to the screen
						item.Visible = false;

						//Add the item to the grid
						this.AddAlbumItem(item);
						i++;
					}
				
					//After the artwork is loaded, if there are no items, flag
					//the empty text to show.
					if( _items.Count == 0)
					{
						_emptyText.Visible = true;
					}
				}
			}
			catch( Exception e )
			{
				Logging.LogUnhandledException("AlbumLoadingProc", e);
			}
			finally
			{
				_loadingAlbums = false;
			}
		}

		private void AddAlbumItem(AlbumItem item)
		{
			lock( _loadedAlbums.SyncRoot )
			{
				//Do not add the same album twice
				if( _loadedAlbums.Contains(item.AlbumID) == false )
				{
					_loadedAlbums.Add(item.AlbumID,null);
					int insertIndex = _loadedAlbums.IndexOfKey(item.AlbumID);
					this.InsertItem(insertIndex,item);
				}
			}
		}

		private void OnMediaLibraryChanged(object sender, LibraryChangedEventArgs e)
		{
			if(e.ChangeType == LibraryChangeType.FilesAdded)
			{
				foreach(string url in e.Changes)
				{
					IWMPPlaylist newFiles = ((AxWindowsMediaPlayer)SingletonWMPlayer.Instance._WMPlayer).mediaCollection.getByAttribute("SourceURL", url);
					if(newFiles == null || newFiles.count == 0) continue;
					IWMPMedia file = newFiles.get_Item(0);
					if(file == null) continue;
					string albumid = file.getItemInfo("AlbumID");
					if(albumid == string.Empty) albumid = _UNKNOWN;

					lock( _loadedAlbums.SyncRoot )
					{
						lock( _albumsToLoad.SyncRoot )
						{
							// don't show multiple highlights for the same album
							if(!_loadedAlbums.Contains(albumid) && !_albumsToLoad.Contains(albumid))
								_albumsToLoad.Add(albumid);
						}
					}
				}
			}
			else if(e.ChangeType == LibraryChangeType.FilesRemoved)
			{
				//do not remove the album group until it is no longer viewable
			}

		}

		protected void RaiseExitEvent()
		{
			if(Exit == null) return;
			Exit(this, EventArgs.Empty);
		}

		#endregion  ------------------ Private Implementation

		#region IStringList Members

		string[] IStringList.Strings
		{
			get
			{
				string[] ret = new string[_items.Count];
				for(int i=0;i<_items.Count;i++)
				{
					AlbumItem item = _items[i] as AlbumItem;
					if(item == null) ret[i] = string.Empty;
					else ret[i] = item.AlbumName;
				}
				return ret;
			}
		}

		#endregion
	}
}
