using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

using Microsoft.Win32;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// Singleton Windows Media Player Wrapper
	/// </summary>
	public sealed class SingletonWMPlayer : PlayerPanel
	{
		/// <summary> Singleton instance of this class </summary>
		public static readonly SingletonWMPlayer Instance = new SingletonWMPlayer();

		// Member variables
		private Hashtable _extensionsEncountered = new Hashtable(CaseInsensitiveHashCodeProvider.Default, CaseInsensitiveComparer.Default); // hashtable of extensions we've already queried the registry for our internal cache

		/// <summary>
		/// Ensure that users have to use Instance to use this singleton class
		/// </summary>
		private SingletonWMPlayer()
		{
		}

		/// <summary>
		/// Get the list of ".ext"s that are supported by WMP's audio engine
		/// </summary>
		public ArrayList MusicExtensions { get { return !this.Active ? new ArrayList() : this.InvokeRequired ? (ArrayList)this.Invoke(new GetPropertyHandler(this.Invoked_GetProperty), new object[] { "Invoked_MusicExtensions", typeof(ArrayList) }) : this.Invoked_MusicExtensions; } }

		/// <summary>
		/// Gets a value indicating whether we've been instantiated yet (useful to avoid heavy widget pre-loading)
		/// </summary>
		public bool Active { get { if (!this.Created) { System.Diagnostics.Trace.WriteLine("Cannot get PlayerPanel.Active since the handle isn't created yet"); return false; } else return this.InvokeRequired ? (bool)this.Invoke(new GetPropertyHandler(this.Invoked_GetProperty), new object[] { "Invoked_Active", typeof(bool) }) : this.Invoked_Active; } }

		/// <summary> Gets/sets the current shuffle mode of this device (true == shuffle/random, false == sequential) </summary>
		public bool Shuffle { get { return this.InvokeRequired ? (bool)this.Invoke(new GetPropertyHandler(this.Invoked_GetProperty), new object[] { "Invoked_Shuffle", typeof(bool) }) : this.Invoked_Shuffle; } set { if (this.InvokeRequired) this.Invoke(new SetPropertyHandler(this.Invoked_SetProperty), new object[] { "Invoked_Shuffle", typeof(bool), value }); else this.Invoked_Shuffle = value; } }

		/// <summary> Gets the name of the currently-playing media </summary>
		public string Media { get { return !Active ? string.Empty : this.InvokeRequired ? (string)this.Invoke(new GetPropertyHandler(this.Invoked_GetProperty), new object[] { "Invoked_Media", typeof(string) }) : this.Invoked_Media; } }

		/// <summary> Gets the name of the currently-playing media's URL </summary>
		public string MediaURL { get { return !Active ? string.Empty : this.InvokeRequired ? (string)this.Invoke(new GetPropertyHandler(this.Invoked_GetProperty), new object[] { "Invoked_MediaURL", typeof(string) }) : this.Invoked_MediaURL; } }

		/// <summary> Gets the Interop.IWMPMedia for the currently-playing media </summary>
		public Microsoft.MediaPlayer.Interop.IWMPMedia CurrentMedia { get { if (!this.Active) return null; return this.InvokeRequired ? this.Invoke(new GetPropertyHandler(this.Invoked_GetProperty), new object[] { "Invoked_CurrentMedia", typeof(Microsoft.MediaPlayer.Interop.IWMPMedia) }) as Microsoft.MediaPlayer.Interop.IWMPMedia : this.Invoked_CurrentMedia; } }

		/// <summary> Gets the current time (use Position to get the total position in seconds of the current media) </summary>
		public string Time { get { return !Active ? string.Empty : this.InvokeRequired ? (string)this.Invoke(new GetPropertyHandler(this.Invoked_GetProperty), new object[] { "Invoked_Time", typeof(string) }) : this.Invoked_Time; } }

		/// <summary> Gets the playback rate for the currently-viewed media source </summary>
		public int Rate { get { return !Active ? 0 : this.InvokeRequired ? (int)this.Invoke(new GetPropertyHandler(this.Invoked_GetProperty), new object[] { "Invoked_Rate", typeof(int) }) : this.Invoked_Rate; } }

		/// <summary> Gets the title for the currently-playing media </summary>
		public string Title { get { return !this.Active ? string.Empty : this.InvokeRequired ? (string)this.Invoke(new GetPropertyHandler(this.Invoked_GetProperty), new object[] { "Invoked_Title", typeof(string) }) : this.Invoked_Title; } }

		/// <summary> Gets the author for the currently-playing media </summary>
		public string Artist { get { return !this.Active ? string.Empty : this.InvokeRequired ? (string)this.Invoke(new GetPropertyHandler(this.Invoked_GetProperty), new object[] { "Invoked_Artist", typeof(string) }) : this.Invoked_Artist; } }

		/// <summary> Gets/sets the position in seconds in the currently playing Media </summary>
		public long Position { get { return !this.Active ? 0 : this.InvokeRequired ? (long)this.Invoke(new GetPropertyHandler(this.Invoked_GetProperty), new object[] { "Invoked_Position", typeof(long) }) : this.Invoked_Position; } set { if (this.Active) { if (this.InvokeRequired) this.Invoke(new SetPropertyHandler(this.Invoked_SetProperty), new object[] { "Invoked_Position", typeof(long), value }); else this.Invoked_Position = value; } } }

		/// <summary> Gets the duration in seconds of the currently-played media </summary>
		public long Duration { get { return !this.Active ? 0 : this.InvokeRequired ? (long)this.Invoke(new GetPropertyHandler(this.Invoked_GetProperty), new object[] { "Invoked_Duration", typeof(long) }) : this.Invoked_Duration; } }

		/// <summary> Gets the string that represents the current playback position vs the duration of the media (3:37/5:32) </summary>
		public string PositionString { get { return !this.Active ? string.Empty : this.InvokeRequired ? (string)this.Invoke(new GetPropertyHandler(this.Invoked_GetProperty), new object[] { "Invoked_PositionString", typeof(string) }) : this.Invoked_PositionString; } }

		/// <summary> Gets the string that represents the duration of the currently-played media </summary>
		public string DurationString { get { return !this.Active ? string.Empty : this.InvokeRequired ? (string)this.Invoke(new GetPropertyHandler(this.Invoked_GetProperty), new object[] { "Invoked_DurationString", typeof(string) }) : this.Invoked_DurationString; } }

		/// <summary> Gets the track number of the currently-played media (if applicable) </summary>
		public int Track { get { return !this.Active ? 0 : this.InvokeRequired ? (int)this.Invoke(new GetPropertyHandler(this.Invoked_GetProperty), new object[] { "Invoked_Track", typeof(int) }) : this.Invoked_Track; } }

		/// <summary> Gets the Interop.IWMPPlaylist for the currently-playing playlist </summary>
		public Microsoft.MediaPlayer.Interop.IWMPPlaylist Playlist { get { if (!this.Active) return null; return this.InvokeRequired ? (Microsoft.MediaPlayer.Interop.IWMPPlaylist)this.Invoke(new GetPropertyHandler(this.Invoked_GetProperty), new object[] { "Invoked_Playlist", typeof(Microsoft.MediaPlayer.Interop.IWMPPlaylist) }) : this.Invoked_Playlist; } }

		/// <summary> Gets/sets the seek pulse </summary>
		public float SeekPulse { get { return this.InvokeRequired ? (float)this.Invoke(new GetPropertyHandler(this.Invoked_GetProperty), new object[] { "Invoked_SeekPulse", typeof(float) }) : this.Invoked_SeekPulse; } set { if (this.InvokeRequired) this.Invoke(new SetPropertyHandler(this.Invoked_SetProperty), new object[] { "Invoked_SeekPulse", typeof(float), value }); else this.Invoked_SeekPulse = value; } }

		/// <summary> Gets a value indicating whether we're currently gathering information for automatic song queueing </summary>
		public bool IsQueuingSongs { get { return !this.Active ? false : this.InvokeRequired ? (bool)this.Invoke(new GetPropertyHandler(this.Invoked_GetProperty), new object[] { "Invoked_IsQueuingSongs", typeof(bool) }) : this.Invoked_IsQueuingSongs; } }

		/// <summary>
		/// Gets a value indicating whether the player is currently playing (audio/vis/video/)
		/// </summary>
		public bool IsPlaying() { return !this.Active ? false : this.InvokeRequired ? (bool)this.Invoke(new CheckFlagHandler(this.Invoked_IsPlaying)) : this.Invoked_IsPlaying(); }

		/// <summary>
		/// Gets a value indicating whether the player is currently paused (audio/vis/video)
		/// </summary>
		public bool IsPaused() { return !this.Active ? false : this.InvokeRequired ? (bool)this.Invoke(new CheckFlagHandler(this.Invoked_IsPaused)) : this.Invoked_IsPaused(); }

		/// <summary>
		/// Gets a value indicating whether the player is currently stopped (audio/vis/video)
		/// </summary>
		public bool IsStopped() { return !this.Active ? true : this.InvokeRequired ? (bool)this.Invoke(new CheckFlagHandler(this.Invoked_IsStopped)) : this.Invoked_IsStopped(); }

		/// <summary>
		/// Gets a value indicating whether the player is currently seeking (audio/vis/video)
		/// </summary>
		public bool IsSeeking() { return !this.Active ? false : this.InvokeRequired ? (bool)this.Invoke(new CheckFlagHandler(this.Invoked_IsSeeking)) : this.Invoked_IsSeeking(); }

		/// <summary>
		/// Gets a value indicating whether the player is playing based off of the audio engine
		/// </summary>
		public bool IsPlayingAudio() { return !this.Active ? false : this.InvokeRequired ? (bool)this.Invoke(new CheckFlagHandler(this.Invoked_IsPlayingAudio)) : this.Invoked_IsPlayingAudio(); }

		/// <summary>
		/// Gets a value indicating whether the player is seeking based off of the audio engine
		/// </summary>
		public bool IsSeekingAudio() { return !this.Active ? false : this.InvokeRequired ? (bool)this.Invoke(new CheckFlagHandler(this.Invoked_IsSeekingAudio)) : this.Invoked_IsSeekingAudio(); }

		/// <summary>
		/// Gets a value indicating whether the player is paused based off of the audio engine
		/// </summary>
		public bool IsPausedAudio() { return !this.Active ? false : this.InvokeRequired ? (bool)this.Invoke(new CheckFlagHandler(this.Invoked_IsPausedAudio)) : this.Invoked_IsPausedAudio(); }

		/// <summary>
		/// Gets a value indicating whether the current media is an audio file
		/// </summary>
		public bool IsAudio() { return !this.Active ? false : this.InvokeRequired ? (bool)this.Invoke(new CheckFlagHandler(this.Invoked_IsAudio)) : this.Invoked_IsAudio(); }

		/// <summary>
		/// Gets a value indicating whether the current media is video (NOT audio)
		/// </summary>
		public bool IsVideo() { return !this.Active ? false : this.InvokeRequired ? (bool)this.Invoke(new CheckFlagHandler(this.Invoked_IsVideo)) : this.Invoked_IsVideo(); }

		/// <summary> Start playing the current media </summary>
		public void Play() { if (Active) { if (InvokeRequired) Invoke(new MethodInvoker(Invoked_Play)); else Invoked_Play(); } }

		/// <summary> Pause playing the current media </summary>
		public void Pause() { if (Active) { if (InvokeRequired) Invoke(new MethodInvoker(Invoked_Pause)); else Invoked_Pause(); } }

		/// <summary> Stop playing the current media </summary>
		public void Stop() { if (Active) { if (InvokeRequired) Invoke(new MethodInvoker(Invoked_Stop)); else Invoked_Stop(); } }

		/// <summary> Play the previous track on the playlist </summary>
		public void SkipBack() { if (Active) { if (InvokeRequired) Invoke(new MethodInvoker(Invoked_SkipBack)); else Invoked_SkipBack(); } }

		/// <summary> Play the next track in the playlist </summary>
		public void SkipForward() { if (Active) { if (InvokeRequired) Invoke(new MethodInvoker(Invoked_SkipForward)); else Invoked_SkipForward(); } }

		/// <summary> Go to the previous media item and start playing it </summary>
		public void PrevTrack() { if (Active) { if (InvokeRequired) Invoke(new MethodInvoker(Invoked_PrevTrack)); else Invoked_PrevTrack(); } }

		/// <summary> Go to the next media item and start playing it </summary>
		public void NextTrack() { if (Active) { if (InvokeRequired) Invoke(new MethodInvoker(Invoked_NextTrack)); else Invoked_NextTrack(); } }

		/// <summary> Start rewinding the playback of the media </summary>
		public void Rewind() { if (Active) { if (InvokeRequired) Invoke(new MethodInvoker(Invoked_Rewind)); else Invoked_Rewind(); } }

		/// <summary> Start fast forwarding the playback of the media </summary>
		public void FastForward() { if (Active) { if (InvokeRequired) Invoke(new MethodInvoker(Invoked_FastForward)); else Invoked_FastForward(); } }

		/// <summary> Set a playback mode (shuffle, repeat, etc) </summary>
		public void SetMode(string mode, bool state) { if (Active) { if (InvokeRequired) Invoke(new SetModeHandler(Invoked_SetMode), new object[] { mode, state }); else Invoked_SetMode(mode, state); } }

		/// <summary> Emulates seeking relative to the given time </summary>
		public void EmulateSeeking(DateTime currentTime) { if (Active) { if (InvokeRequired) Invoke(new EmulateSeekingHandler(Invoked_EmulateSeeking), new object[] { currentTime }); else Invoked_EmulateSeeking(currentTime); } }

		/// <summary> Play a list of files </summary>
		public bool PlayFiles(ArrayList files) { return PlayFiles(files, null, 0.0); }

		/// <summary> Play a list of files </summary>
		public bool PlayFiles(ArrayList files, string startingFile) { return PlayFiles(files, startingFile, 0.0); }

		/// <summary> Play a list of files </summary>
		public bool PlayFiles(ArrayList files, string startingFile, double position) { if (!Active) return false; return this.InvokeRequired ? Convert.ToBoolean(this.Invoke(new PlayFilesHandler(this.Invoked_PlayFiles), new object[] { files, startingFile, position }), NumberFormatInfo.InvariantInfo) : this.Invoked_PlayFiles(files, startingFile, position); }

		/// <summary> Add a list of files to the current playlist </summary>
		public bool AddFilesToCurrentPlaylist(ArrayList files) { return this.InvokeRequired ? Convert.ToBoolean(this.Invoke(new AddFilesHandler(this.Invoked_AddFilesToCurrentPlaylist), new object[] { files }), NumberFormatInfo.InvariantInfo) : this.Invoked_AddFilesToCurrentPlaylist(files); }

		/// <summary> Play new playlist </summary>
		public bool PlayPlaylist(Microsoft.MediaPlayer.Interop.IWMPPlaylist playlist) { return PlayPlaylist(playlist, null, 0.0); }

		/// <summary> Play new playlist </summary>
		public bool PlayPlaylist(Microsoft.MediaPlayer.Interop.IWMPPlaylist playlist, Microsoft.MediaPlayer.Interop.IWMPMedia startingMedia) { return PlayPlaylist(playlist, startingMedia, 0.0); }

		/// <summary> Play new playlist </summary>
		public bool PlayPlaylist(Microsoft.MediaPlayer.Interop.IWMPPlaylist playlist, Microsoft.MediaPlayer.Interop.IWMPMedia startingMedia, double position) { if (!Active) return false; return this.InvokeRequired ? Convert.ToBoolean(this.Invoke(new PlayPlaylistByMediaHandler(this.Invoked_PlayPlaylistByMedia), new object[] { playlist, startingMedia, position }), NumberFormatInfo.InvariantInfo) : this.Invoked_PlayPlaylistByMedia(playlist, startingMedia, position); }

		/// <summary> Play new playlist </summary>
		public bool PlayPlaylist(Microsoft.MediaPlayer.Interop.IWMPPlaylist playlist, int startingIndex) { return PlayPlaylist(playlist, startingIndex, 0.0); }

		/// <summary> Play new playlist </summary>
		public bool PlayPlaylist(Microsoft.MediaPlayer.Interop.IWMPPlaylist playlist, int startingIndex, double position) { if (!Active) return false; return this.InvokeRequired ? Convert.ToBoolean(this.Invoke(new PlayPlaylistByIndexHandler(this.Invoked_PlayPlaylistByIndex), new object[] { playlist, startingIndex, position }), NumberFormatInfo.InvariantInfo) : this.Invoked_PlayPlaylistByIndex(playlist, startingIndex, position); }

		/// <summary> Add a playlist to the current playlist </summary>
		public bool AddPlaylistToCurrentPlaylist(Microsoft.MediaPlayer.Interop.IWMPPlaylist playlist) { return this.InvokeRequired ? Convert.ToBoolean(this.Invoke(new AddPlaylistHandler(this.Invoked_AddPlaylist), new object[] { playlist }), NumberFormatInfo.InvariantInfo) : this.Invoked_AddPlaylist(playlist); }

		/// <summary> Play the specified URL </summary>
		public bool PlayCurrentURL(string url) { if (!Active) return false; return this.InvokeRequired ? Convert.ToBoolean(this.Invoke(new CurrentURLHandler(this.Invoked_PlayCurrentURL), new object[] { url })) : this.Invoked_PlayCurrentURL(url); }

		/// <summary> Play the file at index </summary>
		public bool PlayCurrentIndex(int index) { if (!Active) return false; return this.InvokeRequired ? Convert.ToBoolean(this.Invoke(new PlayCurrentIndexHandler(this.Invoked_PlayCurrentIndex), new object[] { index }), NumberFormatInfo.InvariantInfo) : this.Invoked_PlayCurrentIndex(index); }

		/// <summary> Clear the current playlist </summary>
		public bool ClearCurrentPlaylist() { return this.InvokeRequired ? Convert.ToBoolean(this.Invoke(new ClearPlaylistHandler(this.Invoked_ClearCurrentPlaylist)), NumberFormatInfo.InvariantInfo) : this.Invoked_ClearCurrentPlaylist(); }

		/// <summary>
		/// Clear the item at index in the current playlist
		/// </summary>
		/// <param name="index">The index of the item to be cleared</param>
		public bool ClearCurrentIndex(int index) { return this.InvokeRequired ? Convert.ToBoolean(this.Invoke(new ClearCurrentIndexHandler(this.Invoked_ClearCurrentIndex), new object[] { index }), NumberFormatInfo.InvariantInfo) : this.Invoked_ClearCurrentIndex(index); }

		/// <summary>
		/// Clear the item at sourceURL in the current playlist
		/// </summary>
		/// <param name="sourceURL">The sourceURL of the item to be cleared</param>
		public bool ClearCurrentURL(string sourceURL) { return this.InvokeRequired ? Convert.ToBoolean(this.Invoke(new CurrentURLHandler(this.Invoked_ClearCurrentURL), new object[] { sourceURL })) : this.Invoked_ClearCurrentURL(sourceURL); }

		/// <summary> Saves the current playlist to persistent storage </summary>
		/// <param name="playlistName">the name to save the playlist as</param>
		public bool SaveCurrentPlaylist(string playlistName) { if (playlistName == null || playlistName == string.Empty) return false; return this.InvokeRequired ? (bool)this.Invoke(new SaveCurrentPlaylistHandler(this.Invoked_SaveCurrentPlaylist), new object[] { playlistName }) : this.Invoked_SaveCurrentPlaylist(playlistName); }

		/// <summary> Get the playlist state from the player </summary>
		public bool GetCurrentPlaylistState(out Microsoft.MediaPlayer.Interop.IWMPPlaylist curPlaylist, out Microsoft.MediaPlayer.Interop.IWMPMedia curMedia, out double curPosition) { curPlaylist = null; curMedia = null; curPosition = 0.0; if (!Active) return false; PlayerPanel.PlaylistState state = new PlayerPanel.PlaylistState(); object retVal = base.Invoke(new GetCurrentPlaylistStateHandler(this.Invoked_GetCurrentPlaylistState), new object[] { state }); bool worked = (bool)retVal; if (worked) { curPlaylist = state.CurPlaylist; curMedia = state.CurMedia; curPosition = state.CurPosition; } return worked; }

		public bool LoadPlaylistForCD(string drive) { if (!Active) return false; return this.InvokeRequired ? (bool)this.Invoke(new LoadPlaylistForCDHandler(this.Invoked_LoadPlaylistForCD), new object[] { drive }) : this.Invoked_LoadPlaylistForCD(drive); }

		public bool LoadPlaylistForCDIndex(int drive, int track, long position) { if (!Active) return false; return this.InvokeRequired ? (bool)this.Invoke(new LoadPlaylistForCDIndexHandler(this.Invoked_LoadPlaylistForCDIndex), new object[] { drive, track, position }) : this.Invoked_LoadPlaylistForCDIndex(drive, track, position); }

		/// <summary> Toggle the queue status of a library item at the caller's request </summary>
		public bool ToggleQueuingItem(string url) { return !this.Active ? false : this.InvokeRequired ? (bool)this.Invoke(new ToggleQueuingHandler(this.Invoked_ToggleQueuingItem), new object[] { url }) : this.Invoked_ToggleQueuingItem(url); }

		#region Library stuff

		/// <summary>
		/// Return true if the path passed in can be handled by WindowsMediaPlayer
		/// </summary>
		/// <param name="path"></param>
		public bool IsAudioFile(string path)
		{
			string extension = Path.GetExtension(path);
			string type = string.Empty;

			// try to grab the information off the registry: do this under lock in case we're doing jobs in the background and might call this function
			// from multiple threads
			lock (_extensionsEncountered.SyncRoot)
			{
				if (_extensionsEncountered.Contains(extension))
				{
					// a cache hit, return the value from the registry
					type = _extensionsEncountered[extension] as string;
				}
				else
				{
					// go get it from the registry
					RegistryKey extensionKey = Registry.ClassesRoot.OpenSubKey(extension);
					// if it's not there, return false
					if (extensionKey == null)
					{
						_extensionsEncountered[extension] = string.Empty; // insert into our internal cache
						return false;
					}
					// try to grab the media type off of this extension
					type = extensionKey.GetValue("PerceivedType", string.Empty) as string;
					_extensionsEncountered[extension] = type; // insert into our internal cache
					extensionKey.Close();
				}
			}

			return CultureInfo.InvariantCulture.CompareInfo.Compare(type, "audio", CompareOptions.IgnoreCase) == 0;
		}

		/// <summary> Returns a value indicating whether the file continues to be in the WMP Library </summary>
		public bool IsFileInLibrary(string path)
		{
			if (!Active) return false;

			// invoke onto (currently single-threaded) thread as necessary
			if (InvokeRequired)
			{
				return (bool)Invoke(new CurrentURLHandler(Invoked_IsFileInLibrary), new object[] { path });
			}
			else return Invoked_IsFileInLibrary(path);
		}

		private bool Invoked_IsFileInLibrary(string path)
		{
			Microsoft.MediaPlayer.Interop.IWMPPlaylist result = ((AxMicrosoft.MediaPlayer.Interop.AxWindowsMediaPlayer)_WMPlayer).mediaCollection.getByAttribute("SourceURL", path);
			if (result == null) return false;
			if (result.count == 0) return false;
			return true;
		}

		public void AddFilesToLibrary(ArrayList filePaths)
		{
			if (!Active) return;

			// invoke onto (bloody single-threaded limitation) thread as necessary
			if (InvokeRequired)
			{
				Invoke(new AddFilesHandler(Invoked_AddFilesToLibrary), new object[] { filePaths });
			}
			else Invoked_AddFilesToLibrary(filePaths);
		}

		public void AddFileToLibrary(string path)
		{
			if (!Active) return;

			// invoke onto (bloody single-threaded limitation) thread as necessary
			if (InvokeRequired)
			{
				Invoke(new AddFileHandler(Invoked_AddFileToLibrary), new object[] { path });
			}
			else Invoked_AddFileToLibrary(path);
		}

		public void RemoveFilesFromLibrary(ArrayList filePaths)
		{
			if (!Active) return;

			// invoke onto (bloody single-threaded limitation) thread as necessary
			if (InvokeRequired)
			{
				Invoke(new AddFilesHandler(Invoked_RemoveFilesFromLibrary), new object[] { filePaths });
			}
			else Invoked_RemoveFilesFromLibrary(filePaths);
		}

		public void RemoveFileFromLibrary(string path)
		{
			if (!Active) return;

			// invoke onto (bloody single-threaded limitation) thread as necessary
			if (InvokeRequired)
			{
				Invoke(new AddFileHandler(Invoked_RemoveFileFromLibrary), new object[] { path });
			}
			else Invoked_RemoveFileFromLibrary(path);
		}

		public Microsoft.MediaPlayer.Interop.IWMPPlaylist GetAlbumPlaylist(string id) { if (!Active) return null; return this.InvokeRequired ? ((Microsoft.MediaPlayer.Interop.IWMPPlaylist)this.Invoke(new GetPlaylistHandler(this.Invoked_GetAlbumPlaylist), new object[] { id })) : this.Invoked_GetAlbumPlaylist(id); }

		public Microsoft.MediaPlayer.Interop.IWMPPlaylist GetArtistPlaylist(string item) { if (!Active) return null; return this.InvokeRequired ? ((Microsoft.MediaPlayer.Interop.IWMPPlaylist)this.Invoke(new GetPlaylistHandler(this.Invoked_GetArtistPlaylist), new object[] { item })) : this.Invoked_GetArtistPlaylist(item); }

		public Microsoft.MediaPlayer.Interop.IWMPPlaylist GetGenrePlaylist(string item) { if (!Active) return null; return this.InvokeRequired ? ((Microsoft.MediaPlayer.Interop.IWMPPlaylist)this.Invoke(new GetPlaylistHandler(this.Invoked_GetGenrePlaylist), new object[] { item })) : this.Invoked_GetGenrePlaylist(item); }

		public Microsoft.MediaPlayer.Interop.IWMPPlaylist GetPlaylistPlaylist(string item) { if (!Active) return null; return this.InvokeRequired ? ((Microsoft.MediaPlayer.Interop.IWMPPlaylist)this.Invoke(new GetPlaylistHandler(this.Invoked_GetPlaylistPlaylist), new object[] { item })) : this.Invoked_GetPlaylistPlaylist(item); }

		/// <summary> Gets the list of album IDs in our library </summary>
		public ArrayList GetAlbumIDs() { return !this.Active ? new ArrayList() : (this.InvokeRequired ? (ArrayList)this.Invoke(new GetListHandler(this.Invoked_GetAlbumIDs), new object[] { }) : this.Invoked_GetAlbumIDs()); }

		/// <summary> Gets the list of artists in our library </summary>
		public ArrayList GetArtists() { return !this.Active ? new ArrayList() : (this.InvokeRequired ? (ArrayList)this.Invoke(new GetListHandler(this.Invoked_GetArtists), new object[] { }) : this.Invoked_GetArtists()); }

		/// <summary> Gets the list of genres in our library </summary>
		public ArrayList GetGenres() { return !this.Active ? new ArrayList() : (this.InvokeRequired ? (ArrayList)this.Invoke(new GetListHandler(this.Invoked_GetGenres), new object[] { }) : this.Invoked_GetGenres()); }

		/// <summary> Gets the list of playlists in our library </summary>
		public ArrayList GetPlaylists(bool showAutoGenPlaylists) { return !this.Active ? new ArrayList() : (this.InvokeRequired ? (ArrayList)this.Invoke(new GetAllPlaylistsHandler(this.Invoked_GetPlaylists), new object[] { showAutoGenPlaylists }) : this.Invoked_GetPlaylists(showAutoGenPlaylists)); }

		/// <summary> Gets the display name (title) of the album specified </summary>
		public string GetAlbumNameFromID(string id) { if (!Active) return string.Empty; string retVal = string.Empty; if (InvokeRequired) retVal = Invoke(new GetAlbumNameHandler(this.Invoked_GetAlbumNameFromID), new object[] { id }) as string; else retVal = Invoked_GetAlbumNameFromID(id); return retVal == null ? string.Empty : retVal; }

		/// <summary> Gets the list of CDs </summary>
		public ArrayList GetCDs() { return !this.Active ? new ArrayList() : this.InvokeRequired ? this.Invoke(new GetListHandler(this.Invoked_GetCDs), new object[] { }) as ArrayList : this.Invoked_GetCDs(); }

		/// <summary> Gets the WMPPlaylist for a particlar drive </summary>
		public Microsoft.MediaPlayer.Interop.IWMPPlaylist GetPlaylistForCD(string drive) { return !this.Active ? null : this.InvokeRequired ? this.Invoke(new GetPlaylistHandler(this.Invoked_GetPlaylistForCD), new object[] { drive }) as Microsoft.MediaPlayer.Interop.IWMPPlaylist : this.Invoked_GetPlaylistForCD(drive); }

		public string GetDisplayNameForCD(string drive) { return !this.Active ? null : this.InvokeRequired ? this.Invoke(new GetAlbumNameHandler(this.Invoked_GetDisplayNameForCD), new object[] { drive }) as string : this.Invoked_GetDisplayNameForCD(drive); }

		/// <summary> returns a value indicating whether the CD at index is still there </summary>
		public bool IsCDStillThere(int index) { return !this.Active ? false : this.InvokeRequired ? (bool)this.Invoke(new IsCDStillThereHandler(this.Invoked_IsCDStillThere), new object[] { index }) : this.Invoked_IsCDStillThere(index); }

		#endregion
	}
}
