/*
 * Wraps an embedded media player control in a Panel and exposes playback, queue, library and CD
 * operations through Invoked_ members and matching delegate types. Most queue edits go through one
 * library playlist named by _BM_PLAYLIST_NAME. Playlists from elsewhere are copied into it by
 * EnsureCurrentPlaylistIsBMPlaylist or the play methods before anything is changed, so the source
 * playlists stay as they were. Fast-forward and rewind are emulated: the rewind and fast-forward
 * methods set _seekRate plus an anchor time and position, and Invoked_EmulateSeeking must be
 * called repeatedly to actually move playback. Player events are relayed as this panel's own
 * NewMedia, NewPlaylist, PlayStateChange and CDChange events, and volume follows the shared
 * SingletonSoundCache.
 */
namespace RalnoVia.ViewScape.Widgets {
  using System;
  using System.Diagnostics;
  using System.Globalization;
  using System.Reflection;
  using System.Windows.Forms;
  using RalnoVia.Windows.Forms;
  using RalnoVia.ViewScape;
  using RalnoVia.ViewScape.Services;
  using Microsoft.MediaPlayer.Interop;
  using System.Collections;
  using System.IO;
  using AxMicrosoft.MediaPlayer.Interop;

  /// <summary>
  /// The constructor is protected, so the panel is only created through a subclass. When the user
  /// refuses full media library rights, the constructor leaves _active false and the guarded
  /// Invoked_ playback commands do nothing.
  /// </summary>
  public class PlayerPanel : Panel {
    public Control PlayerControl { 
      get { return this._WMPlayer; }
    }

    /// <summary>
    /// Returns the same list the constructor fills with .wma, .mp3 and .wav, not a copy, so changes
    /// made by a caller are seen here too.
    /// </summary>
    public ArrayList Invoked_MusicExtensions {
      get { return this._musicExtensions; }
    }

    public bool BlockRender {
      get { return this._WMPlayer.BlockRender; }
      set { this._WMPlayer.BlockRender = value; }
    }

    /// <summary>
    /// True only after the constructor has finished without full library rights being refused, and
    /// while _WMPlayer is not null; Dispose sets it to null.
    /// </summary>
    public bool Invoked_Active {
      get { return _active && _WMPlayer != null; }
    }

    public bool Invoked_Shuffle {
      get { 
        return _WMPlayer.settings.getMode("shuffle");
      }
      set {
        _WMPlayer.settings.setMode("shuffle", value);
      }
    }

    public string Invoked_Media {
      get { return Invoked_Title; }
    }

    public string Invoked_MediaURL {
      get { return _WMPlayer.currentMedia.sourceURL; }
    }

    public IWMPMedia Invoked_CurrentMedia {
      get { return _WMPlayer.currentMedia; }
    }

    /// <summary>
    /// Builds a display such as "3:25 / 4:10" from the two trimmed strings. With no position it
    /// yields an empty string, and with no duration only the position. Any exception from the
    /// player also yields an empty string and is traced.
    /// </summary>
    public string Invoked_Time {
      get { 
        try {
          string position = this.Invoked_PositionString;
          string duration = this.Invoked_DurationString;
          if(position == null || position == String.Empty) return String.Empty;
          if(duration == null || duration == String.Empty) return position;
          return position + " / " + duration;
        } catch(Exception e) {
          Trace.WriteLine("PlayerPanel: unable to get the current or total media time (" + e.Message + ")");
        }
        return String.Empty;
      }
    }

    /// <summary>
    /// The current emulated seek rate; Invoked_IsSeeking treats any non-zero value as seeking.
    /// </summary>
    public int Invoked_Rate {
      get { return _seekRate.Rate; }
    }

    /// <summary>
    /// Empty when the player has no current media.
    /// </summary>
    public string Invoked_Title {
      get {
        string retVal = String.Empty;
        if(_WMPlayer.currentMedia == null) return retVal;
        return _WMPlayer.currentMedia.name;
      }
    }

    /// <summary>
    /// Read from the item's "Author" attribute; empty when there is no current media.
    /// </summary>
    public string Invoked_Artist {
      get { 
        if(_WMPlayer.currentMedia == null) return String.Empty;
        return _WMPlayer.currentMedia.getItemInfo(_MEDIA_AUTHOR_ID);
      }
    }

    /// <summary>
    /// Position is exchanged in 100-nanosecond ticks (10,000,000 per second), while the player
    /// itself works in seconds.
    /// </summary>
    public long Invoked_Position {
      set {	
        if(_WMPlayer.currentMedia == null) return;
        // Converts ticks to seconds and keeps the target one second short of the end. With a 240 s
        // item, a value of 2,500,000,000 (250 s) is set as 239 s, and negative values become 0.
        double position = value/10000000.0;
        if(position >= _WMPlayer.Ctlcontrols.currentItem.duration) position = _WMPlayer.Ctlcontrols.currentItem.duration-1;
        if(position < 0) position = 0;
        _WMPlayer.Ctlcontrols.currentPosition = position;
      }
      get { 
        // Converts the player's seconds back to ticks, so 12.5 s becomes 125,000,000, then clamps
        // the result to the range 0 to Invoked_Duration.
        double result = _WMPlayer.Ctlcontrols.currentPosition;
        long position = (long) (result * 10000000);
        if(position < 0) position = 0;
        if(position > this.Invoked_Duration) position = this.Invoked_Duration;
        return position;
      }
    }

    /// <summary>
    /// Duration of the current item in ticks; it is 0 when there is no item or when the player
    /// reports a negative value.
    /// </summary>
    public long Invoked_Duration {
      get {
        if(_WMPlayer.Ctlcontrols.currentItem == null) return 0;
        double result = _WMPlayer.Ctlcontrols.currentItem.duration;
        long duration = (long) (result * 10000000);
        if(duration < 0) duration = 0;
        return duration;
      }
    }

    public string Invoked_PositionString {
      get { 
        string retVal = _WMPlayer.Ctlcontrols.currentPositionString;
        // Drops one leading zero, so "03:25" reads "3:25". Only the first character is checked, so
        // "00:42" becomes "0:42".
        if(retVal.Length > 0 && retVal[0] == '0') return retVal.Substring(1, retVal.Length-1);
        return retVal;
      }
    }

    /// <summary>
    /// Falls back to "00:00", which is shown as "0:00", when the current item's duration string
    /// can't be read.
    /// </summary>
    public string Invoked_DurationString {
      get { 
        string retVal;
        try {
          retVal = _WMPlayer.Ctlcontrols.currentItem.durationString;
        } catch {
          retVal = "00:00";
        }
        if(retVal.Length > 0 && retVal[0] == '0') return retVal.Substring(1, retVal.Length-1);
        return retVal;
      }
    }

    /// <summary>
    /// Returns the 1-based position of the current media in the current playlist, or -1 when there
    /// is no media or no playlist.
    /// </summary>
    public int Invoked_Track {
      get { 
        int track = -1;

        IWMPMedia media = this._WMPlayer.currentMedia;
        if(media == null) return track;
        IWMPPlaylist playlist = this._WMPlayer.currentPlaylist;
        if(playlist == null) return track;
        int tc = playlist.count;

        // look for the track number in metadata
        string st = media.getItemInfo(_TRACK_NUMBER);
        // First trusts the WM/TrackNumber tag. For a tag of "4" it checks the item at index 3 and
        // returns 4 only if that item is the current media. A missing or non-numeric tag throws,
        // and the exception is ignored.
        try {
          // this will throw exception if st == null
          track = Int32.Parse(st, NumberFormatInfo.InvariantInfo);
          if(track >= 1 && track <= tc) {
            // check if this track matches metadata (the track number is 1 based, the index 0 based)
            IWMPMedia m = playlist.get_Item(track-1);
            if(m.get_isIdentical(media)) return track;
          }
        } catch {
          ;
        }

        // if there are too many tracks to iterate thru, just return
        if(tc > _MAX_TRACK_SEARCH) return track;

        // iterate thru the tracks to search for a match
        int i;
        // Falls back to a linear scan, which is skipped for playlists longer than
        // _MAX_TRACK_SEARCH (50) items; a match at index 0 returns 1.
        for(i=0; i<tc; i++) {
          bool id = media.get_isIdentical(playlist.get_Item(i));
          if(id) {
            track = i+1;
            break;
          }
        }
        return track;
      } 
    }

    public IWMPPlaylist Invoked_Playlist {
      get { return this._WMPlayer.currentPlaylist; }
    }

    /// <summary>
    /// Seconds jumped by Invoked_SkipForward (30) and Invoked_SkipBack (7).
    /// </summary>
    private double _skipFDuration = 30;
    private double _skipBDuration = 7;
    /// <summary>
    /// Anchor of an emulated seek: the position and time it started from. Each step that
    /// Invoked_EmulateSeeking applies moves this anchor forward.
    /// </summary>
    private double _lastSeekPosition = 0.0;
    private DateTime _lastSeekTime;
    /// <summary>
    /// Rate is 0 when not seeking, negative for rewind and positive for fast-forward;
    /// Invoked_EmulateSeeking only acts on -3 to 3.
    /// </summary>
    private PlayRate _seekRate;
    private ArrayList _musicExtensions = null;
    private bool _active = false;
    /// <summary>
    /// Minimum seconds between emulated seek steps; calls to Invoked_EmulateSeeking that arrive
    /// sooner than this after the last step change nothing.
    /// </summary>
    private float _seekPulse = 0.25f;
    public float Invoked_SeekPulse {
      get { return (this._seekPulse); }
      set { this._seekPulse = value; }
    }

    /// <summary>
    /// True only when the current playlist holds at least one item and is the panel's own library
    /// playlist, as opposed to, for example, a CD playlist set by Invoked_LoadPlaylistForCD.
    /// </summary>
    public bool Invoked_IsQueuingSongs {
      get {
        // Make sure we have objects to even work with
        if (this._WMPlayer.currentPlaylist == null)
          return false;

        // Make sure there are songs in our queue
        if (this._WMPlayer.currentPlaylist.count < 1)
          return false;

        // See if we've queued our songs or if maybe we've loaded a CD or something
        return this._WMPlayer.currentPlaylist.name == _BM_PLAYLIST_NAME;
      }
    }

    /// <summary>
    /// Invoked_GetCDs lists a drive only if the first item of its playlist has a source URL
    /// starting with this prefix.
    /// </summary>
    public const string CD_URL_START = "wmpcd:";
    private const double _MIN_POSITION = 0.0;
    /// <summary>
    /// Emulated seek speeds, in seconds of media per second of real time, for rates 1, 2 and 3; at
    /// rate 3, one second of wall time moves playback 60 s.
    /// </summary>
    private const double _SEEK_ONE = 2.0;
    private const double _SEEK_TWO = 20.0;
    private const double _SEEK_THREE = 60.0;
    private const string _MEDIA_NAME_ID = "Name";
    private const string _MEDIA_TYPE_ID = "MediaType";
    private const string _MEDIA_TYPE_AUDIO = "audio";
    private const string _MEDIA_TYPE_VIDEO = "video";
    private const string _MEDIA_AUTHOR_ID = "Author";
    private const string _MEDIA_ALBUM_ID = "Album";
    /// <summary>
    /// Stands in for empty attribute values in FillHelper.
    /// </summary>
    private const string _UNKNOWN = "Unknown";
    private const string _UNKNOWN_ALBUM = "Unknown Album";
    private const string _UNKNOWN_ARTIST = "Unknown Artist";
    private const string _PLAYLIST_TYPE_AUTO = "Auto";
    private const string _PLAYLIST_MEDIATYPE = "Playlist";
    private const string _PLAYLIST_TYPE = "PlaylistType";
    private const string _TRACK_NUMBER = "WM/TrackNumber";
    /// <summary>
    /// Above this many playlist items, Invoked_Track skips its linear search.
    /// </summary>
    private const int _MAX_TRACK_SEARCH = 50;
    private const string _PLAYLIST_EXTENSION = ".wpl";
    /// <summary>
    /// Name of the library playlist this panel owns and rewrites on queue changes; other playlists
    /// are copied into it rather than edited.
    /// </summary>
    private const string _BM_PLAYLIST_NAME = "RalnoVia Beyond Media";
    /// <summary>
    /// Name passed when loading a .wpl file, so that its items can be read and appended to the
    /// library playlist.
    /// </summary>
    private const string _BM_TEMP_PL_NAME = "RalnoVia Beyond Media Temp";
    /// <summary>
    /// Media library access level that EnsureFullAccessRights checks for and requests.
    /// </summary>
    private const string _WMP_MEDIA_RIGHTS = "full";
    /// <summary>
    /// Result of EnsureFullAccessRights. Only Invalid disables the panel; Unknown leaves it active.
    /// </summary>
    private enum ValidMediaRights { Unknown, Valid, Invalid };
    /// <summary>
    /// Snapshot of the playlist, media and position in seconds, filled by
    /// Invoked_GetCurrentPlaylistState.
    /// </summary>
    protected class PlaylistState {
      public IWMPPlaylist CurPlaylist = null;
      public IWMPMedia CurMedia = null;
      public double CurPosition = 0;
    }

    public NotSelectableMediaPlayer _WMPlayer;
    /// <summary>
    /// Order matters here. The player is attached before its settings and events are used, and the
    /// rights check runs before the library playlist is looked up or created. _active is set only
    /// at the end, so guarded playback commands are ignored until construction is complete.
    /// </summary>
    protected PlayerPanel() {
      // init the video player
      NotSelectableMediaPlayer wmp = null;
      try {
        wmp = new NotSelectableMediaPlayer();
        // If creating or attaching the player throws, the error is only logged.
        this.AttachPlayer(ref wmp);
      } catch(Exception e) {
        RalnoVia.Logging.WriteLog("PlayerPanel: unable to init the video player: " + e.ToString());
      }

      _seekRate = new PlayRate();
      // Starts with the shared volume and mute; OnVolumeChanged and OnCurrentItemChange keep them
      // in step afterwards.
      this._WMPlayer.settings.volume = SingletonSoundCache.Instance.Volume;
      this._WMPlayer.settings.mute = SingletonSoundCache.Instance.Mute;
      RalnoVia.ViewScape.Services.SingletonSoundCache.Instance.VolumeChanged += new RalnoVia.ViewScape.Services.SoundCache.VolumeEventHandler(this.OnVolumeChanged);
      _WMPlayer.CurrentItemChange += new AxMicrosoft.MediaPlayer.Interop._WMPOCXEvents_CurrentItemChangeEventHandler(this.OnCurrentItemChange);
      _WMPlayer.CurrentPlaylistChange += new AxMicrosoft.MediaPlayer.Interop._WMPOCXEvents_CurrentPlaylistChangeEventHandler(this.OnCurrentPlaylistChange);
      _WMPlayer.PlayStateChange += new AxMicrosoft.MediaPlayer.Interop._WMPOCXEvents_PlayStateChangeEventHandler(this.OnPlayStateChange);
      _WMPlayer.CdromMediaChange += new AxMicrosoft.MediaPlayer.Interop._WMPOCXEvents_CdromMediaChangeEventHandler(this.OnCdromMediaChange);

      // -1 marks that no seek has started yet.
      _lastSeekPosition = -1.0;
      _lastSeekTime = DateTime.Now;

      // This is the list exposed by Invoked_MusicExtensions.
      _musicExtensions = new ArrayList();
      _musicExtensions.Add(".wma");
      _musicExtensions.Add(".mp3");
      _musicExtensions.Add(".wav");

      ValidMediaRights validMediaRightsStatus = this.EnsureFullAccessRights();

      // Makes the library playlist current and stops it, so the panel starts idle on its own
      // queue.
      IWMPPlaylist bmPlaylist = this.CreateOrGetPlaylistByName(_BM_PLAYLIST_NAME);
      if(bmPlaylist != null) {
        _WMPlayer.currentPlaylist = bmPlaylist;
        _WMPlayer.Ctlcontrols.stop();
      }

      // CreateControl forces the window handles of the panel and its child controls to be created
      // now.
      this.CreateControl();

      _active = true;	


      // Refused rights disable every Invoked_ command that checks Invoked_Active.
      if(validMediaRightsStatus == ValidMediaRights.Invalid) {
        Logging.WriteLog("PlayerPanel: Music player has been disabled.");
        _active = false;
      }
    }

    /// <summary>
    /// Swaps in a player. The previous player is only removed from Controls, not disposed, so
    /// whoever holds it stays responsible for it. A null player throws before anything changes.
    /// BeginInit and EndInit bracket adding the control to Controls, as hosted ActiveX controls
    /// require.
    /// </summary>
    public void AttachPlayer(ref NotSelectableMediaPlayer player) {
      if(player == null) throw new NullReferenceException("Cannot attach a null player");

      // remove the current player
      if(this._WMPlayer != null) 
        base.Controls.Remove(this._WMPlayer);

      this._WMPlayer = player;
      this._WMPlayer.BeginInit();
      this.SuspendLayout();
      this._WMPlayer.Visible = true;
      base.Controls.Add(this._WMPlayer);
      this._WMPlayer.EndInit();
      this.ResumeLayout();
      // Hides the player's own UI and context menu so that only the panel's commands drive it, and
      // turns loop mode on; DetachPlayer turns it off again.
      this._WMPlayer.uiMode = "none";
      this._WMPlayer.enableContextMenu = false;
      this._WMPlayer.settings.setMode("loop", true);
    }

    /// <summary>
    /// Hands the player back through the out parameter after removing it from Controls. The
    /// parameter is set to null first, so it is null if the method throws.
    /// </summary>
    public void DetachPlayer(out NotSelectableMediaPlayer player) {
      player = null;
      if(this._WMPlayer == null) throw new NullReferenceException("Cannot detach a null player");
      base.Controls.Remove(this._WMPlayer);
      player = this._WMPlayer;
      this._WMPlayer.settings.setMode("loop", false);
    }

    /// <summary>
    /// Treats a path as a playlist only if the file exists and its name ends in .wpl after
    /// lower-casing. A missing .wpl path is treated as ordinary media.
    /// </summary>
    public bool IsPlaylist(string name) {
      if(!File.Exists(name)) return false;
      return name.ToLower().EndsWith(_PLAYLIST_EXTENSION);
    }

    /// <summary>
    /// Disposes the player and clears the field, so Invoked_Active becomes false; any exception
    /// during disposal is swallowed.
    /// </summary>
    public void Dispose() {
      try {
        if(this._WMPlayer != null){
          this._WMPlayer.Dispose();
          this._WMPlayer = null;
        }
        base.Dispose();
      } catch {
        ;
      }
    }

    /// <summary>
    /// Delegate types whose signatures match the Invoked_ methods, so those methods can be wrapped
    /// in them by callers.
    /// </summary>
    protected delegate bool GetDisplayNameHandler(string id, out string name);
    protected delegate string GetAlbumNameHandler(string id);
    protected delegate System.Collections.ArrayList GetAllPlaylistsHandler(bool showAutoGenPlaylists);
    protected delegate void SetPropertyHandler(string name, Type returnType, object val);
    /// <summary>
    /// Sets a public property by name through reflection, for example ("Invoked_Shuffle",
    /// typeof(bool), true). A null argument, a name and type that match no property, or a read-only
    /// property makes the call do nothing.
    /// </summary>
    protected void Invoked_SetProperty(string name, Type returnType, object val) {
      if(name == null || returnType == null) return;
      PropertyInfo pi = this.GetType().GetProperty(name, returnType);
      if(pi == null) return;
      if(!pi.CanWrite) return;
      pi.SetValue(this, val, null);
    }

    protected delegate object GetPropertyHandler(string name, Type returnType);
    /// <summary>
    /// Reads a property the same way; it returns null for a null argument, an unmatched name or
    /// type, or a property with no getter.
    /// </summary>
    protected object Invoked_GetProperty(string name, Type returnType) {
      if(name == null || returnType == null) return null;
      PropertyInfo pi = this.GetType().GetProperty(name, returnType);
      if(pi == null) return null;
      if(!pi.CanRead) return null;
      return pi.GetValue(this, null);
    }

    protected delegate bool CheckFlagHandler();
    /// <summary>
    /// Transitioning counts as playing, so a track that is still starting up is already reported as
    /// playing.
    /// </summary>
    protected bool Invoked_IsPlaying() {
      bool retVal = _WMPlayer.playState == WMPPlayState.wmppsPlaying;
      retVal |= (this._WMPlayer.playState == WMPPlayState.wmppsTransitioning);
      return retVal;
    }

    protected bool Invoked_IsPaused() {
      return _WMPlayer.playState == WMPPlayState.wmppsPaused;
    }

    /// <summary>
    /// Undefined and Ready both count as stopped, so a player that has not started anything also
    /// reports stopped.
    /// </summary>
    protected bool Invoked_IsStopped() {
      bool retVal = (_WMPlayer.playState == WMPPlayState.wmppsStopped
        || _WMPlayer.playState == WMPPlayState.wmppsUndefined
        || _WMPlayer.playState == WMPPlayState.wmppsReady);
      return retVal;
    }

    /// <summary>
    /// Seeking means the rate is non-zero, whether or not Invoked_EmulateSeeking has moved the
    /// position yet.
    /// </summary>
    protected bool Invoked_IsSeeking() {
      bool retVal = (this._seekRate.Rate != 0);
      return retVal;
    }

    protected bool Invoked_IsPlayingAudio() {
      bool retVal = this.Invoked_IsPlaying();
      retVal &= this.Invoked_IsAudio();
      return retVal;
    }

    protected bool Invoked_IsSeekingAudio() {
      bool retVal = this.Invoked_IsAudio();
      retVal &= this.Invoked_IsSeeking();
      return retVal;
    }

    protected bool Invoked_IsPausedAudio() {
      bool retVal = this.Invoked_IsPaused();
      retVal &= this.Invoked_IsAudio();
      return retVal;
    }

    /// <summary>
    /// Reads the MediaType attribute, and only the exact value "audio" counts. A read error is
    /// logged and reported as not audio.
    /// </summary>
    protected bool Invoked_IsAudio() {
      if(_WMPlayer.currentMedia == null) return false;
      bool retVal = false;
      try {
        string mediaType = this._WMPlayer.currentMedia.getItemInfo(_MEDIA_TYPE_ID);
        retVal = (mediaType == _MEDIA_TYPE_AUDIO);
      } catch(Exception e) {
        Logging.WriteLog("PlayerPanel: an unknown error occurred while checking the media type (" + e.Message + ")");
      }

      return retVal;
    }

    /// <summary>
    /// Same check as Invoked_IsAudio, but for the exact value "video".
    /// </summary>
    protected bool Invoked_IsVideo() {
      if(_WMPlayer.currentMedia == null) return false;
      bool retVal = false;
      
      try {
        string mediaType = this._WMPlayer.currentMedia.getItemInfo(_MEDIA_TYPE_ID);
        retVal = (mediaType == _MEDIA_TYPE_VIDEO);
      } catch(Exception e) {
        Logging.WriteLog("PlayerPanel: an unknown error occurred while checking the media type (" + e.Message + ")");
      }
      return retVal;
    }

    /// <summary>
    /// Ignored while the panel is inactive. The seek rate is reset before play, and player errors
    /// are traced rather than thrown.
    /// </summary>
    protected void Invoked_Play() {
      if(!this.Invoked_Active) return;
      try {
        _seekRate.Reset();
        this._WMPlayer.Ctlcontrols.play();
        this._WMPlayer.stretchToFit = true;
      } catch(Exception) {
        Trace.WriteLine("PlayerPanel: unable to begin playing");
      }
    }

    /// <summary>
    /// Pausing also sets the seek rate to 0, so Invoked_EmulateSeeking stops moving the position.
    /// </summary>
    protected void Invoked_Pause() {
      if(!this.Invoked_Active) return;
      try {
        this._WMPlayer.Ctlcontrols.pause();
        _seekRate.Rate = 0;
      } catch(Exception) {
        Trace.WriteLine("PlayerPanel: unable to pause");
      }
    }

    /// <summary>
    /// While seeking, pauses instead of stopping, so playback stays at the position the seek
    /// reached; otherwise it stops. Either way the seek rate is reset afterwards.
    /// </summary>
    protected void Invoked_Stop() {
      if(!this.Invoked_Active) return;
      try {
        if(_seekRate.Rate == 0)
          this._WMPlayer.Ctlcontrols.stop();
        else
          this._WMPlayer.Ctlcontrols.pause();
        _seekRate.Reset();
      } catch(Exception) {
        Trace.WriteLine("PlayerPanel: unable to stop");
      }
    }

    /// <summary>
    /// Jumps back _skipBDuration (7 s) but not below 0, so from 5 s it goes to 0.
    /// </summary>
    protected void Invoked_SkipBack() {
      if(!Invoked_Active) return;
      try {
        double currentPosition = this._WMPlayer.Ctlcontrols.currentPosition;
        currentPosition -= _skipBDuration;
        if( currentPosition < 0 ) currentPosition = 0;
        this._WMPlayer.Ctlcontrols.currentPosition = currentPosition;
      } catch(Exception) {
        Trace.WriteLine("PlayerPanel: unable to skip back");
      }
    }

    /// <summary>
    /// Jumps forward _skipFDuration (30 s), capped at the media duration, so at 200 s of a 210 s
    /// track it goes to 210.
    /// </summary>
    protected void Invoked_SkipForward() {
      if(!Invoked_Active) return;
      try {
        double currentPosition = this._WMPlayer.Ctlcontrols.currentPosition;
        double duration = this._WMPlayer.currentMedia.duration;
        currentPosition += _skipFDuration;
        if( currentPosition > duration ) currentPosition = duration;
        this._WMPlayer.Ctlcontrols.currentPosition = currentPosition;
      } catch(Exception) {
        Trace.WriteLine("PlayerPanel: unable to skip forward");
      }
    }

    /// <summary>
    /// These two skip the Invoked_Active check and have no try block, so exceptions from the player
    /// reach the caller.
    /// </summary>
    protected void Invoked_PrevTrack() {
      this._seekRate.Reset();
      this._WMPlayer.Ctlcontrols.previous();
      this._WMPlayer.Ctlcontrols.play();
    }

    protected void Invoked_NextTrack() {
      this._seekRate.Reset();
      this._WMPlayer.Ctlcontrols.next();
      this._WMPlayer.Ctlcontrols.play();
    }

    /// <summary>
    /// Records the anchor for Invoked_EmulateSeeking first. For non-audio media, each call steps
    /// the rate down once more. For audio it toggles: from stopped or fast-forward it sets -1 and
    /// then steps down once more, and another press while rewinding resets the rate.
    /// </summary>
    protected void Invoked_Rewind() {
      if(!this.Invoked_Active) return;
      try {
        this._lastSeekTime = DateTime.Now;
        this._lastSeekPosition = _WMPlayer.Ctlcontrols.currentPosition;
        if(!this.Invoked_IsAudio()) { 
          this._seekRate--;
          return;
        }

        if(_seekRate.Rate >= 0) {
          this._seekRate.Rate = -1;
          this._seekRate--;
          return;
        }

        _seekRate.Reset();
      } catch(Exception) {
        Trace.WriteLine("PlayerPanel: unable to start rewind");
      }
    }

    /// <summary>
    /// Mirror of Invoked_Rewind. Non-audio media steps the rate up on each call, while audio goes
    /// from stopped or rewinding to 1 plus one step up, and resets on a repeat press.
    /// </summary>
    protected void Invoked_FastForward() {
      if(!this.Invoked_Active) return;
      try {
        this._lastSeekTime = DateTime.Now;
        this._lastSeekPosition = _WMPlayer.Ctlcontrols.currentPosition;

        if(!this.Invoked_IsAudio()) {
          this._seekRate++;
          return;
        }

        if(_seekRate.Rate <= 0) {
          this._seekRate.Rate = 1;
          this._seekRate++;
          return;
        }
        _seekRate.Reset();
      } catch(Exception) {
        Trace.WriteLine("PlayerPanel: unable to start fast-forward");
      }
    }

    protected delegate void SetModeHandler(string s, bool b);
    /// <summary>
    /// Passes the mode name straight to the player, the same call that Invoked_Shuffle and
    /// AttachPlayer use for "shuffle" and "loop".
    /// </summary>
    protected void Invoked_SetMode(string mode, bool state) {
      _WMPlayer.settings.setMode(mode, state);
    }

    protected delegate void EmulateSeekingHandler(DateTime dt);
    /// <summary>
    /// Moves the position from the seek anchor by speed times elapsed time. It must be called
    /// repeatedly for a seek to progress, and does nothing when the rate is 0 or there is no media.
    /// </summary>
    protected void Invoked_EmulateSeeking(DateTime currentTime) {
      // only emulate seeking during seek
      if(_seekRate.Rate == 0) return;

      if(_WMPlayer.currentMedia == null) return;

      double position = this._WMPlayer.Ctlcontrols.currentPosition;
      double duration = this._WMPlayer.currentMedia.duration;
      double newPosition = position;
      // Elapsed seconds since the last step, computed from DateTime ticks at 10,000,000 per
      // second.
      double timeDelta = (currentTime.Ticks - _lastSeekTime.Ticks)/10000000.0;

      // bail if too soon
      if(timeDelta < this._seekPulse) return;

      // Example: rate 2, anchor 100 s and 0.5 s elapsed gives 100 + 20 × 0.5 = 110 s. A rate
      // outside -3 to 3 leaves newPosition equal to the current position, so nothing changes.
      switch (_seekRate.Rate) {
        case -3:
          newPosition = _lastSeekPosition - (_SEEK_THREE * timeDelta);
          break;
        case -2:
          newPosition = _lastSeekPosition - (_SEEK_TWO * timeDelta);
          break;
        case -1:
          newPosition = _lastSeekPosition - (_SEEK_ONE * timeDelta);
          break;
        case 1:
          newPosition = _lastSeekPosition + (_SEEK_ONE * timeDelta);
          break;
        case 2:
          newPosition = _lastSeekPosition + (_SEEK_TWO * timeDelta);
          break;
        case 3:
          newPosition = _lastSeekPosition + (_SEEK_THREE * timeDelta);
          break;
      }

      // Reaching either end parks the position there and ends the seek by setting the rate to 0.
      if(newPosition < 0.0) { 
        this._WMPlayer.Ctlcontrols.currentPosition = 0.0;
        _seekRate.Rate = 0;
        return;
      } else if(newPosition >= duration) { 
        this._WMPlayer.Ctlcontrols.currentPosition = duration;
        _seekRate.Rate = 0;
        return;
      }

      // Only an actual move advances the anchor, so the next step measures its elapsed time from
      // this one.
      if(position != newPosition) {
        this._WMPlayer.Ctlcontrols.currentPosition = newPosition;
        this._lastSeekTime = currentTime;
        this._lastSeekPosition = newPosition;
      }
    }

    protected delegate bool PlayFilesHandler(ArrayList files, string startingFilename, double position);
    /// <summary>
    /// Replaces the library playlist's items with the given files, expanding existing .wpl files
    /// into their items, then plays from startingFile at position seconds. Entries that are not
    /// strings are skipped.
    /// </summary>
    protected bool Invoked_PlayFiles(ArrayList files, string startingFile, double position) {
      this._WMPlayer.Ctlcontrols.stop();
			
      IWMPPlaylist playlist = this.CreateOrGetPlaylistByName(_BM_PLAYLIST_NAME);
      if(playlist == null) return false;
      playlist.clear();

      IWMPMedia newCurMedia = null;

      // copy the new files to the bm playlist
      for(int i=0; i<files.Count; i++) {
        string fileName = files[i] as string;
        if(fileName == null) continue;

        if(!this.IsPlaylist(fileName)) {
          IWMPMedia media = this._WMPlayer.newMedia(fileName);
          playlist.appendItem(media);

          // A starting file at index 0 needs no selection, because play begins at the first item
          // anyway, so startingFile is nulled and later duplicates no longer match. When the file
          // first appears after index 0, its last occurrence is the one chosen.
          if(fileName == startingFile) {
            if(i == 0) {
              startingFile = null;
            } else {
              newCurMedia = media;
            }
          }

        } else {
          IWMPPlaylist newPlaylist = this._WMPlayer.newPlaylist(_BM_TEMP_PL_NAME, fileName);
          for(int j=0; j<newPlaylist.count; j++) {
            IWMPMedia media = newPlaylist.get_Item(j);
            playlist.appendItem(media);
          }
        }
      }
      return this.Invoked_PlayPlaylistByMedia(playlist, newCurMedia, position);
    }

    /// <summary>
    /// Appends to the library playlist, first copying any other current playlist into it. The
    /// foreach casts every entry to string, so a non-string entry throws.
    /// </summary>
    protected bool Invoked_AddFilesToCurrentPlaylist(ArrayList files) {
      if(files == null) return false;

      IWMPPlaylist playlist = this.EnsureCurrentPlaylistIsBMPlaylist();
      if(playlist == null) return false;

      // copy the new files to the bm playlist
      foreach(string fileName in files) {
        if(!this.IsPlaylist(fileName)) {
          IWMPMedia media = this._WMPlayer.newMedia(fileName);
          playlist.appendItem(media);
        } else {
          IWMPPlaylist newPlaylist = this._WMPlayer.newPlaylist(_BM_TEMP_PL_NAME, fileName);
          for(int i=0; i<newPlaylist.count; i++) {
            IWMPMedia media = newPlaylist.get_Item(i);
            playlist.appendItem(media);
          }
        }
      }

      return true;
    }

    protected delegate bool PlayPlaylistByMediaHandler(IWMPPlaylist playlist, IWMPMedia startingMedia, double position);
    /// <summary>
    /// A playlist other than the library playlist is copied into it, which replaces the library
    /// playlist's items and drops items whose files are missing, so the source itself is never
    /// changed. NewPlaylist is raised here only when the current playlist actually changes.
    /// </summary>
    protected bool Invoked_PlayPlaylistByMedia(IWMPPlaylist playlist, IWMPMedia startingMedia, double position) {
      if(playlist == null) return false;

      IWMPPlaylist newPlaylist = playlist;
      if(playlist.name != _BM_PLAYLIST_NAME) {
        newPlaylist = this.CreateOrGetPlaylistByName(_BM_PLAYLIST_NAME);
        if(newPlaylist == null) return false;
        newPlaylist.clear();
        if(!this.CopyPlaylist(playlist, newPlaylist)) return false;
      }

      // add the new playlist if it isn't already playing
      if(_WMPlayer.currentPlaylist == null 
        || !_WMPlayer.currentPlaylist.get_isIdentical(newPlaylist) ) {
        this._WMPlayer.currentPlaylist = newPlaylist;
        RaiseNewPlaylistEvent();
      }

      // Always stops before selecting, so playback restarts from the requested item and position;
      // an empty playlist stays stopped and returns false.
      _seekRate.Reset();
      this._WMPlayer.Ctlcontrols.stop();
      if(newPlaylist.count < 1) return false;
      try {
        // A null startingMedia leaves the current item unchanged. Position is in seconds.
        if(startingMedia != null)
          this._WMPlayer.Ctlcontrols.currentItem = startingMedia;
        this._WMPlayer.Ctlcontrols.currentPosition = position;
        this._WMPlayer.Ctlcontrols.play();
      } catch {
        Trace.WriteLine("PlayerPanel.Invoked_PlayPlaylistByMedia: failed to set the starting media (" + startingMedia.sourceURL + ")");
        return false;
      }
      return true;
    }

    protected delegate bool PlayPlaylistByIndexHandler(IWMPPlaylist playlist, int startingIndex, double position);
    /// <summary>
    /// Same flow as Invoked_PlayPlaylistByMedia, except that the playlist is assigned
    /// unconditionally and the item is chosen by 0-based index. An index of 0 or below leaves the
    /// current item as it is.
    /// </summary>
    protected bool Invoked_PlayPlaylistByIndex(IWMPPlaylist playlist, int startingIndex, double position) {
      if(playlist == null) return false;

      IWMPPlaylist newPlaylist = playlist;
      if(playlist.name != _BM_PLAYLIST_NAME) {
        newPlaylist = this.CreateOrGetPlaylistByName(_BM_PLAYLIST_NAME);
        if(newPlaylist == null) return false;
        newPlaylist.clear();
        if(!this.CopyPlaylist(playlist, newPlaylist)) return false;
      }

      this._WMPlayer.currentPlaylist = newPlaylist;

      _seekRate.Reset();
      this._WMPlayer.Ctlcontrols.stop();
      if(newPlaylist.count < 1) return false;

      try {
        if(startingIndex > 0) {
          IWMPMedia startingMedia = _WMPlayer.currentPlaylist.get_Item(startingIndex);
          _WMPlayer.Ctlcontrols.currentItem = startingMedia;
        }
        _WMPlayer.Ctlcontrols.currentPosition = position;
        _WMPlayer.Ctlcontrols.play();
      } catch(Exception e) {
        Logging.WriteLog("PlayerPanel: unable to load item " + startingIndex.ToString() + " from playlist " + playlist.name + "\r\n" + e);
        return false;
      }
      return true;
    }

    protected delegate bool AddPlaylistHandler(IWMPPlaylist playlist);
    /// <summary>
    /// Appends every non-null item of the playlist to the library playlist without checking whether
    /// the files exist, unlike the copy path.
    /// </summary>
    protected bool Invoked_AddPlaylist(IWMPPlaylist playlist) {
      if(playlist == null) return false;

      IWMPPlaylist curPlaylist = this.EnsureCurrentPlaylistIsBMPlaylist();
      if(curPlaylist == null) return false;

      return this.AppendPlaylist(playlist, curPlaylist);
    }

    protected delegate bool CurrentURLHandler(string url);
    /// <summary>
    /// If the URL is already the current media, calling stop and then play restarts it. Otherwise
    /// the first item in the current playlist with exactly that source URL is selected and played,
    /// and false is returned when none matches.
    /// </summary>
    protected bool Invoked_PlayCurrentURL(string url) {
      if(url == null || url == String.Empty) return false;

      if( (this._WMPlayer.currentMedia != null)
        && (url == this._WMPlayer.currentMedia.sourceURL) ) {
        _seekRate.Reset();
        this._WMPlayer.Ctlcontrols.stop();
        this._WMPlayer.Ctlcontrols.play();
        return true;
      }

      IWMPPlaylist playlist = _WMPlayer.currentPlaylist;
      if(playlist == null || playlist.count < 1)
        return false;

      // otherwise find the right media item
      for(int i=0; i<playlist.count; i++) {
        IWMPMedia curMedia = playlist.get_Item(i);
        if(curMedia != null && curMedia.sourceURL == url) {
          try {
            _seekRate.Reset();
            this._WMPlayer.Ctlcontrols.stop();
            this._WMPlayer.Ctlcontrols.currentItem = curMedia;
            this._WMPlayer.Ctlcontrols.play();
          } catch {
            Trace.WriteLine("PlayerPanel.Invoked_PlayCurrentURL failed to set the starting media for url: " + url);
            return false;
          }
          return true;
        }
      }

      return false;
    }

    protected delegate bool PlayCurrentIndexHandler(int index);
    /// <summary>
    /// The index is 0-based and must be below the playlist count. Selecting the media that is
    /// already current restarts it instead of reassigning it.
    /// </summary>
    protected bool Invoked_PlayCurrentIndex(int index) {
      if(_WMPlayer.currentPlaylist == null) return false;
      if(index < 0 || index > _WMPlayer.currentPlaylist.count - 1) return false;

      IWMPMedia curMedia = _WMPlayer.currentPlaylist.get_Item(index);
      if(curMedia == null) return false;

      if(curMedia.get_isIdentical(_WMPlayer.currentMedia)) {
        _seekRate.Reset();
        this._WMPlayer.Ctlcontrols.stop();
        this._WMPlayer.Ctlcontrols.play();
        return true;
      }

      try {
        _seekRate.Reset();
        this._WMPlayer.Ctlcontrols.stop();
        this._WMPlayer.Ctlcontrols.currentItem = curMedia;
        this._WMPlayer.Ctlcontrols.play();
      } catch { 
        Trace.WriteLine("PlayerPanel.Invoked_PlayCurrentIndex failed to set the starting media for index: " + index);
        return false;
      }
      return true;
    }

    protected delegate bool ClearPlaylistHandler();
    /// <summary>
    /// Clears the library playlist, after copying any other current playlist into it, then assigns
    /// it again and stops, leaving an empty, idle queue.
    /// </summary>
    protected bool Invoked_ClearCurrentPlaylist() {
      IWMPPlaylist playlist = this.EnsureCurrentPlaylistIsBMPlaylist();
      if(playlist == null) return false;

      playlist.clear();
      _WMPlayer.currentPlaylist = playlist;
      _WMPlayer.Ctlcontrols.stop();
      return true;
    }

    protected delegate bool ClearCurrentIndexHandler(int index);
    /// <summary>
    /// Removes the item at a 0-based index from the library playlist; an out-of-range index returns
    /// false. Playback is not restarted, even if the removed item was the current one.
    /// </summary>
    protected bool Invoked_ClearCurrentIndex(int index) {
      IWMPPlaylist playlist = this.EnsureCurrentPlaylistIsBMPlaylist();
      if(playlist == null) return false;

      if(index < 0 || index > playlist.count - 1) return false;

      IWMPMedia media = playlist.get_Item(index);
      if(media == null) return false;

      playlist.removeItem(media);
      return true;
    }

    /// <summary>
    /// Removes the first item whose source URL matches exactly. If that item was the current media
    /// and audio was playing, playback moves to the item that now occupies the same index, wrapping
    /// to 0, so removing index 4 of 5 plays index 0.
    /// </summary>
    protected bool Invoked_ClearCurrentURL(string sourceURL) {
      IWMPPlaylist playlist = this.EnsureCurrentPlaylistIsBMPlaylist();
      if(playlist == null) return false;

      if(playlist.count == 0) return false;
      IWMPMedia itemIter = null;
      int index = -1;
      bool nowPlaying = false;
      for(int i=0; i<playlist.count; i++) {
        itemIter = playlist.get_Item(i);
        if(itemIter != null && itemIter.sourceURL == sourceURL) {
          index = i;
          if(itemIter.get_isIdentical(_WMPlayer.currentMedia)) {
            nowPlaying = this.Invoked_IsPlayingAudio();
          }
          break;
        }
      }

      if(index < 0 || itemIter == null) return false;
      playlist.removeItem(itemIter);

      if(!nowPlaying) return true;

      if(index >= _WMPlayer.currentPlaylist.count)
        index = 0;
      this.Invoked_PlayCurrentIndex(index);

      return true;
    }

    protected delegate bool SaveCurrentPlaylistHandler(string playlistName);
    /// <summary>
    /// Copies the library playlist into a playlist with the given name, creating it if missing.
    /// CopyPlaylist clears the target first, so an existing playlist with that name is overwritten.
    /// </summary>
    protected bool Invoked_SaveCurrentPlaylist(string playlistName) {
      IWMPPlaylist curPlaylist = this.EnsureCurrentPlaylistIsBMPlaylist();
      if(curPlaylist == null) return false;

      IWMPPlaylist newPlaylist = this.CreateOrGetPlaylistByName(playlistName);
      if(newPlaylist == null) { 
        Trace.WriteLine("PlayerPanel.Invoked_SaveCurrentPlaylist failed creating the new playlist (" + playlistName + ")");
        return false; 
      }

      if(!this.CopyPlaylist(curPlaylist, newPlaylist)) { 
        Trace.WriteLine(false, "PlayerPanel.Invoked_SaveCurrentPlaylist failed copying the current playlist to the new playlist (" + playlistName + ")");
        return false; 
      }
      return true;
    }

    protected delegate bool GetCurrentPlaylistStateHandler(ref PlaylistState curState);
    /// <summary>
    /// curState must be a non-null instance; its fields are overwritten whatever the result.
    /// </summary>
    protected bool Invoked_GetCurrentPlaylistState(ref PlaylistState curState) {
      IWMPPlaylist curPlaylist = null; 
      IWMPMedia curMedia = null; 
      double curPosition;
      bool retVal = this.Invoked_GetCurrentPlaylistState(out curPlaylist, out curMedia, out curPosition);
      curState.CurPlaylist = curPlaylist;
      curState.CurMedia = curMedia;
      curState.CurPosition = curPosition;
      return retVal;
    }

    /// <summary>
    /// Returns false with a position of 0 when there is no current playlist or media; the playlist
    /// and media outs still receive whatever the player holds.
    /// </summary>
    protected bool Invoked_GetCurrentPlaylistState(out IWMPPlaylist curPlaylist, out IWMPMedia curMedia, out double curPosition) {
      curPlaylist = this._WMPlayer.currentPlaylist;
      curMedia  = this._WMPlayer.currentMedia;
      curPosition = 0.0;

      if(curPlaylist == null || curMedia == null) return false;
      curPosition = this._WMPlayer.Ctlcontrols.currentPosition;

      return true;
    }

    protected delegate bool LoadPlaylistForCDHandler(string drive);
    /// <summary>
    /// Switches to a drive's CD playlist, clearing the library playlist first. It returns true at
    /// once if that CD playlist is already current.
    /// </summary>
    protected bool Invoked_LoadPlaylistForCD(string drive) {
      if(drive == null) return false;
      IWMPCdrom cddrive = this._WMPlayer.cdromCollection.getByDriveSpecifier(drive);
      if(cddrive == null) return false;
      if(_WMPlayer.currentPlaylist.get_isIdentical(cddrive.Playlist)) return true;
      if(!this.Invoked_ClearCurrentPlaylist()) return false;
      _WMPlayer.currentPlaylist = cddrive.Playlist;
      _WMPlayer.Ctlcontrols.stop();
      return true;
    }

    protected delegate bool LoadPlaylistForCDIndexHandler(int drive, int track, long position);
    /// <summary>
    /// drive is a 0-based index into the player's CD collection and track is 1-based. The CD's
    /// items are appended to the emptied library playlist, so the library playlist stays current.
    /// For track 3, index 2 is selected if its URL differs from the current media's.
    /// </summary>
    protected bool Invoked_LoadPlaylistForCDIndex(int drive, int track, long position) {
      if(_WMPlayer.cdromCollection.count <= drive)
        return false;
      IWMPCdrom cddrive = _WMPlayer.cdromCollection.Item(drive);
      if(cddrive == null) return false;

      if(!this.Invoked_ClearCurrentPlaylist()) return false;
      if(!this.Invoked_AddPlaylist(cddrive.Playlist)) return false;

      track--; // track is 1 based, index is 0 based
      if(track >= _WMPlayer.currentPlaylist.count)
        return false;
      IWMPMedia media = _WMPlayer.currentPlaylist.get_Item(track);
      if(media.sourceURL != _WMPlayer.currentMedia.sourceURL)
        _WMPlayer.currentMedia = media;

      return true;
    }

    protected delegate bool ToggleQueuingHandler(string url);
    /// <summary>
    /// Toggles a URL in the queue: if removing it succeeds, it was queued and is now gone.
    /// Otherwise it is appended and, when the player is stopped, played at once.
    /// </summary>
    protected bool Invoked_ToggleQueuingItem(string url) {
      if(url == null || url == String.Empty) return false;
      if(this.Invoked_ClearCurrentURL(url)) return true;

      ArrayList urls = new ArrayList();
      urls.Add(url);
      bool retVal = this.Invoked_AddFilesToCurrentPlaylist(urls);

      // Play the chosen song if we're not already set to play something
      if (this.Invoked_IsStopped())
        this.Invoked_PlayCurrentURL(url);

      return retVal;
    }

    protected delegate bool AddFileHandler(string file);
    protected delegate bool AddFilesHandler(ArrayList files);
    /// <summary>
    /// Adds each path to the media library and raises Progress before each entry, using a counter
    /// that advances only past entries not skipped by a null or empty path or a null result. One
    /// LibraryChanged event then lists the source URLs the library returned, and the method returns
    /// true.
    /// </summary>
    protected bool Invoked_AddFilesToLibrary(ArrayList filePaths) {
      int i = 0;
      ArrayList sourceURLs = new ArrayList();
      foreach(string path in filePaths) {
        this.RaiseProgressEvent(i, 0, filePaths.Count);
        if(path == null || path == String.Empty) continue;
        try {
          IWMPMedia media = this._WMPlayer.mediaCollection.add(path);
          if(media == null) continue;
          sourceURLs.Add(media.sourceURL);
        } catch { }
        i++;
      }
      this.RaiseLibraryChangedEvent(LibraryChangeType.FilesAdded, sourceURLs);
      return true;
    }

    /// <summary>
    /// Errors from the library are swallowed and the method still returns true; it returns false
    /// only for a null or empty path.
    /// </summary>
    protected bool Invoked_AddFileToLibrary(string path) {
      if(path == null || path == String.Empty) return false;

      try {
        this._WMPlayer.mediaCollection.add(path);
        ArrayList changes = new ArrayList();
        changes.Add(path);
        this.RaiseLibraryChangedEvent(LibraryChangeType.FilesAdded, changes);
      } catch {
      }

      return true;
    }

    /// <summary>
    /// Removes the first library item whose SourceURL equals each path, raising Progress before
    /// each entry and swallowing errors. The LibraryChanged event carries the whole input list,
    /// whether or not each path was found.
    /// </summary>
    protected bool Invoked_RemoveFilesFromLibrary(ArrayList filePaths) {
      int i = 0;
      foreach(string path in filePaths) {
        try {
          this.RaiseProgressEvent(i, 0, filePaths.Count);
          if(path == null || path == String.Empty) continue;
          IWMPPlaylist results = this._WMPlayer.mediaCollection.getByAttribute("SourceURL", path);
          if(results == null) continue;
          if(results.count == 0) continue;
          this._WMPlayer.mediaCollection.remove(results.get_Item(0), false);
        } catch {
        }
      }
      this.RaiseLibraryChangedEvent(LibraryChangeType.FilesRemoved, filePaths);
      return true;
    }

    /// <summary>
    /// Returns false when the path is empty or no library item has that SourceURL; a failure during
    /// removal is swallowed and the method still returns true.
    /// </summary>
    protected bool Invoked_RemoveFileFromLibrary(string path) {
      if(path == null || path == String.Empty) return false;

      IWMPPlaylist results = this._WMPlayer.mediaCollection.getByAttribute("SourceURL", path);
      if(results == null) return false;
      if(results.count == 0) return false;

      try {
        this._WMPlayer.mediaCollection.remove(results.get_Item(0), false);
        ArrayList changes = new ArrayList();
        changes.Add(path);
        this.RaiseLibraryChangedEvent(LibraryChangeType.FilesRemoved, changes);
      } catch {
        ;
      }

      return true;
    }

    protected delegate IWMPPlaylist GetPlaylistHandler(string item);
    /// <summary>
    /// Different albums can share a name. So the name is looked up from the id, every audio item
    /// with that album name is fetched, and items whose AlbumID differs are then removed.
    /// </summary>
    protected IWMPPlaylist Invoked_GetAlbumPlaylist(string id) {
      string name = this.Invoked_GetAlbumNameFromID(id);
      IWMPPlaylist retFiles = this._WMPlayer.mediaCollection.getByAlbum(name);
      this.RemoveNonAudioItems(retFiles);

      // fix the playlist for items that have the same album but not the same id
      for(int i=0; i<retFiles.count; i++) {
        IWMPMedia item = retFiles.get_Item(i);
        if(item != null && id != item.getItemInfo("AlbumID")) {
          retFiles.removeItem(item);
          // Stepping i back revisits this index, because the removal shifts the next item into it.
          i--;
        }
      }

      // Finally drops items whose rooted file path no longer exists.
      this.PruneInvalidItems(ref retFiles);
      return retFiles;
    }

    /// <summary>
    /// The library's items by this author, limited to audio and with missing files pruned.
    /// </summary>
    protected IWMPPlaylist Invoked_GetArtistPlaylist(string sItem) {
      IWMPPlaylist retVal = this._WMPlayer.mediaCollection.getByAuthor(sItem);
      this.RemoveNonAudioItems(retVal);
      this.PruneInvalidItems(ref retVal);
      return retVal;
    }

    /// <summary>
    /// The library's items in this genre, limited to audio and with missing files pruned.
    /// </summary>
    protected IWMPPlaylist Invoked_GetGenrePlaylist(string sItem) {
      IWMPPlaylist retVal = this._WMPlayer.mediaCollection.getByGenre(sItem);
      this.RemoveNonAudioItems(retVal);
      this.PruneInvalidItems(ref retVal);
      return retVal;
    }

    /// <summary>
    /// Returns the first playlist with that name, with missing files pruned. It returns null when
    /// none exists or reading it throws.
    /// </summary>
    protected IWMPPlaylist Invoked_GetPlaylistPlaylist(string playlistName) {
      IWMPPlaylistArray array = this._WMPlayer.playlistCollection.getByName(playlistName);
      if(array.count == 0) return null;
      try {
        IWMPPlaylist retVal = array.Item(0);
        if(retVal == null) return null;
        this.PruneInvalidItems(ref retVal);
        return retVal;
      } catch(Exception e) {
        Logging.WriteLog("PlayerPanel Invoked_GetPlaylistPlaylist Exception: Playlist (" + playlistName + ") caused an error\r\n" + e); 
        return null;
      }
    }

    protected delegate ArrayList GetListHandler();
    /// <summary>
    /// Distinct values of the named attribute across audio items in the library, with empty values
    /// shown as "Unknown".
    /// </summary>
    protected ArrayList Invoked_GetAlbumIDs() {
      return this.FillHelper("AlbumID");
    }

    protected ArrayList Invoked_GetArtists() {
      return this.FillHelper("Artist");
    }

    protected ArrayList Invoked_GetGenres() {
      return this.FillHelper("Genre");
    }

    /// <summary>
    /// Lists playlist names. Auto playlists are skipped unless showAutoGenPlaylists is set, and so
    /// is any playlist without at least one valid item. A playlist that throws while being read is
    /// left out.
    /// </summary>
    protected ArrayList Invoked_GetPlaylists(bool showAutoGenPlaylists) {
      ArrayList retVal = new ArrayList();
      IWMPPlaylistArray all = this._WMPlayer.playlistCollection.getAll();
      for(int i=0; i<all.count; i++) {
        try {
          IWMPPlaylist itemi = all.Item(i);
          if(!showAutoGenPlaylists) {
            string type = itemi.getItemInfo(_PLAYLIST_TYPE);
            if(type == _PLAYLIST_TYPE_AUTO) continue;
          }
          if(this.HasValidItems(ref itemi))
            retVal.Add(itemi.name);
        } catch { 
          ;
        }
      }
      return retVal;
    }

    /// <summary>
    /// Resolves an album id to a name. For each album name that is a prefix of the id, it scans
    /// that album's items for one whose AlbumID equals the id. When nothing matches, the id itself
    /// is returned.
    /// </summary>
    protected string Invoked_GetAlbumNameFromID(string id) {
      ArrayList albumNames = this.FillHelper(_MEDIA_ALBUM_ID);
      foreach(string albumName in albumNames) {
        if(id.StartsWith(albumName)) {
          IWMPPlaylist search = this._WMPlayer.mediaCollection.getByAlbum(albumName);
          if(search.count >= 1) {
            for(int j=0; j<search.count; j++) {
              IWMPMedia item = search.get_Item(j);
              if(item != null) {
                string curAlbumID = item.getItemInfo("AlbumID");
                if(curAlbumID == id) 
                  return albumName;
              }
            }
          }
        }
      }
      return id;
    }

    /// <summary>
    /// Lists drive specifiers, each only once, for drives whose playlist is non-empty and whose
    /// first item's URL starts with CD_URL_START.
    /// </summary>
    protected ArrayList Invoked_GetCDs() {
      ArrayList retVal = new ArrayList();
      for(int i=0; i<this._WMPlayer.cdromCollection.count; i++) {
        IWMPCdrom drive = this._WMPlayer.cdromCollection.Item(i);
        if(drive == null) continue;
        string key = drive.driveSpecifier;
        if(key == null || key == String.Empty || retVal.Contains(key)) continue;
        if(drive.Playlist == null || drive.Playlist.count < 1) continue;
        IWMPMedia media = drive.Playlist.get_Item(0);
        if(media != null && media.sourceURL.StartsWith(CD_URL_START)) {
          retVal.Add(key);
        }
      }
      return retVal;
    }

    protected IWMPPlaylist Invoked_GetPlaylistForCD(string cdDrive) {
      IWMPCdrom drive = this._WMPlayer.cdromCollection.getByDriveSpecifier(cdDrive);
      if(drive == null) return null;
      return drive.Playlist;
    }

    /// <summary>
    /// Builds text such as "E: - (Artist) Album" from the first track's tags. It returns null when
    /// the drive, its tracks, the album or the artist is missing, or when a tag is still a
    /// placeholder starting with "Unknown Album" or "Unknown Artist".
    /// </summary>
    protected string Invoked_GetDisplayNameForCD(string cdDrive) {
      IWMPCdrom drive = this._WMPlayer.cdromCollection.getByDriveSpecifier(cdDrive);
      if(drive == null) return null;
      if(drive.Playlist == null || drive.Playlist.count < 1) return null;
      IWMPMedia item = drive.Playlist.get_Item(0);
      if(item == null) return null;
      string album = item.getItemInfo(_MEDIA_ALBUM_ID);
      if(album == null || album == String.Empty || album.StartsWith(_UNKNOWN_ALBUM)) return null;
      string artist = item.getItemInfo(_MEDIA_AUTHOR_ID);
      if(artist == null || artist == String.Empty || artist.StartsWith(_UNKNOWN_ARTIST)) return null;
      return cdDrive + " - (" + artist + ") " + album;
    }

    protected delegate bool IsCDStillThereHandler(int index);
    /// <summary>
    /// The index is 0-based; the CD counts as present when its drive specifier exists as a
    /// directory.
    /// </summary>
    protected bool Invoked_IsCDStillThere(int index) {
      if(this._WMPlayer.cdromCollection.count <= index)
        return false;
      IWMPCdrom drive = this._WMPlayer.cdromCollection.Item(index);
      if(drive == null) return false;
      if(drive.driveSpecifier == null) return false;
      return Directory.Exists(drive.driveSpecifier);
    }

    /// <summary>
    /// Makes the library playlist current and returns it. A null current playlist is replaced by an
    /// emptied library playlist. Any other playlist is copied in, carrying over the current item,
    /// position and playing state. A null result means one of these steps failed.
    /// </summary>
    private IWMPPlaylist EnsureCurrentPlaylistIsBMPlaylist() {
      // if the current playlist is null, make it the bmplaylist
      if(_WMPlayer.currentPlaylist == null) {
        IWMPPlaylist newPlaylist = this.CreateOrGetPlaylistByName(_BM_PLAYLIST_NAME);
        if(newPlaylist == null) return null;

        newPlaylist.clear();
        _WMPlayer.currentPlaylist = newPlaylist;
        _WMPlayer.Ctlcontrols.stop();
        return newPlaylist;
      }

      // check if the current playlist already is the bmplaylist
      IWMPPlaylist curPlaylist = _WMPlayer.currentPlaylist;
      if(curPlaylist.name == _BM_PLAYLIST_NAME) return curPlaylist;

      // get the bmplaylist
      IWMPPlaylist bmPlaylist = this.CreateOrGetPlaylistByName(_BM_PLAYLIST_NAME);
      if(bmPlaylist == null) {
        Trace.WriteLine("PlayerPanel.EnsureCurrentPlaylistIsBMPlaylist failed to create the bm playlist");
        return null;
      }

      // copy the current playlist
      if(!this.CopyPlaylist(curPlaylist, bmPlaylist)) { 
        Trace.WriteLine("PlayerPanel.EnsureCurrentPlaylistIsBMPlaylist failed to copy non-bmplaylist to bmplaylist");
        return null; 
      }

      // The state is captured before switching playlists so that it can be restored once the
      // library playlist is current.
      IWMPPlaylist curPlaying; IWMPMedia curMedia; double curPosition;
      bool bIsPlaying = this.Invoked_IsPlayingAudio();
      this.Invoked_GetCurrentPlaylistState(out curPlaying, out curMedia, out curPosition);

      // switch to the bmplaylist
      _WMPlayer.currentPlaylist = bmPlaylist;
      _WMPlayer.Ctlcontrols.stop();

      // If audio was playing, playback restarts on the same media and position; otherwise the item
      // and position are restored without playing.
      if(bIsPlaying) {
        if(!this.Invoked_PlayPlaylistByMedia(bmPlaylist, curMedia, curPosition)) { 
          Trace.WriteLine("PlayerPanel.EnsureCurrentPlaylistIsBMPlaylist failed to restart the playlist");
          return null; 
        }
        return bmPlaylist;
      }

      if(curMedia == null) return bmPlaylist;

      try {
        this._WMPlayer.Ctlcontrols.currentItem = curMedia;
        this._WMPlayer.Ctlcontrols.currentPosition = curPosition;
      } catch {
        Trace.WriteLine("PlayerPanel.EnsureCurrentPlaylistIsBMPlaylist failed to reset the playlist state");
        return null;
      }
      return bmPlaylist;
    }

		/// <summary>
		/// Replaces toPlaylist's items with those of fromPlaylist that pass IsValidItem. It returns
		/// true if everything or at least one item was copied, so a 5-item source with 2 valid
		/// items gives true, with 0 valid items false, and an empty source gives true.
		/// </summary>
		private bool CopyPlaylist(IWMPPlaylist fromPlaylist, IWMPPlaylist toPlaylist) {
      if(fromPlaylist == null || toPlaylist == null) return false;
      toPlaylist.clear();
      for(int i=0; i<fromPlaylist.count; i++) {
        IWMPMedia media = fromPlaylist.get_Item(i);

        // check if we can access the media, and skip invalid media
        if (!IsValidItem(ref media)) {
          Logging.WriteLog(string.Format("The playlist '{0}' contained item '{1}' which was not found at '{2}'.  Please run the SetupWizard to clean and search for media.", fromPlaylist.name, media.name, media.sourceURL));
          continue;
        }

        toPlaylist.appendItem(media);
      }
      return ((toPlaylist.count == fromPlaylist.count) || (toPlaylist.count > 0));
    }

    /// <summary>
    /// Appends without clearing the target or checking files; only null items are skipped.
    /// </summary>
    private bool AppendPlaylist(IWMPPlaylist fromPlaylist, IWMPPlaylist toPlaylist) {
      if(fromPlaylist == null || toPlaylist == null) return false;
      for(int i=0; i<fromPlaylist.count; i++) {
        IWMPMedia item = fromPlaylist.get_Item(i);
        if(item != null) {
          toPlaylist.appendItem(item);
        }
      }
      return true;		
    }


    /// <summary>
    /// Returns the first playlist with that name, creating a new one only when none is found; if
    /// creation fails, it returns null.
    /// </summary>
    private IWMPPlaylist CreateOrGetPlaylistByName(string name) {
      IWMPPlaylist retVal = this.GetPlaylistByName(name);
      if(retVal == null) {
        try {
          retVal = this._WMPlayer.playlistCollection.newPlaylist(name);
        } catch(Exception e) {
          Trace.WriteLine("PlayerPanel.CreateOrGetPlaylistByName: unable to create the " + name + " playlist: " + e.ToString());
          return null;
        }
      }

      return retVal;
    }

    /// <summary>
    /// Null when the lookup throws, nothing matches, or the first match can't be read. When several
    /// playlists share the name, the first is used.
    /// </summary>
    private IWMPPlaylist GetPlaylistByName(string name) {
      IWMPPlaylistArray playlists = null;
      try {
        playlists = this._WMPlayer.playlistCollection.getByName(name);
      } catch(Exception e) {
        Trace.WriteLine("PlayerPanel.GetPlaylistByName: unable to get the " + name + " playlist: " + e.ToString());
        return null;
      }

      if(playlists == null || playlists.count <= 0)
        return null;

      try {
        return playlists.Item(0);
      } catch(Exception e) {
        Logging.WriteLog("PlayerPanel GetPlaylistByName Exception: Playlist (" + name + ") caused an error\r\n" + e);
        return null;
      }
    }

    /// <summary>
    /// Asks the library for every value of the attribute among audio items, replacing empty values
    /// with _UNKNOWN.
    /// </summary>
    private ArrayList FillHelper(string attributeName) {
      ArrayList results = new ArrayList();
      IWMPStringCollection albums = this._WMPlayer.mediaCollection.getAttributeStringCollection(attributeName, _MEDIA_TYPE_AUDIO);
      for(int i=0; i<albums.count; i++) {
        string curAlbum = albums.Item(i);
        if(curAlbum.Length == 0) curAlbum = _UNKNOWN;
        results.Add(curAlbum);
      }
      return results;
    }

    /// <summary>
    /// Walks backward so that removals don't shift the items still to be visited.
    /// </summary>
    private void RemoveNonAudioItems(IWMPPlaylist playlist) {
      for(int i=playlist.count-1; i>=0; i--) {
        IWMPMedia item = playlist.get_Item(i);
        string mediaType = item.getItemInfo(_MEDIA_TYPE_ID);
        if(mediaType != _MEDIA_TYPE_AUDIO) {
          playlist.removeItem(item);
        }
      }
    }

    /// <summary>
    /// Traces every attribute name and value of a media item, between rule lines of 25 '='
    /// characters.
    /// </summary>
    private void PrintMediaInfo(IWMPMedia media) {
      if(media == null) return;

      Trace.WriteLine(new string('=', 25));
      Trace.WriteLine("Media Info for " + media.name + " at " + media.sourceURL);
      Trace.WriteLine(new string('=', 25));

      for(int i=0; i<media.attributeCount; i++) {
        string attributeName = media.getAttributeName(i);
        string attributeValue = media.getItemInfoByAtom(i);
        Trace.WriteLine(string.Format("{0}={1}", attributeName, attributeValue));
      }

      Trace.WriteLine(new string('=', 25));
    }

    /// <summary>
    /// An item is usable when it has a source URL and, if that URL is a rooted file path, the file
    /// exists. Non-rooted URLs, and ones that make IsPathRooted throw, are accepted without
    /// checking.
    /// </summary>
    private bool IsValidItem(ref IWMPMedia media) {
      if (media == null) return false;

      // make sure file is still accessible
      if (media.sourceURL == null || media.sourceURL == string.Empty) {
        return false;
      }

      // check if the path is rooted
      bool rooted = false;
      try {
        rooted = Path.IsPathRooted(media.sourceURL);
      } catch {
      }

      // if rooted then check if it exists
      if (rooted) {
        if (!File.Exists(media.sourceURL))
          return false;
      }

      return true;
    }

    /// <summary>
    /// Returns true at the first valid item, after logging each invalid item before it. An empty
    /// playlist, or one with no valid items, is logged and gives false.
    /// </summary>
    private bool HasValidItems(ref IWMPPlaylist playlist) {
      if (playlist == null) return false;

      for (int i = 0; i < playlist.count; i++) {
        IWMPMedia media = playlist.get_Item(i);
        if (!IsValidItem(ref media)) {
          Logging.WriteLog(string.Format("The playlist '{0}' contained item '{1}' which was not found at '{2}'.  Please run the SetupWizard to clean and search for media.", playlist.name, media.name, media.sourceURL));
          continue;
        }
        return true;
      }
      Logging.WriteLog(string.Format("The playlist '{0}' contained no valid items.  Please run the SetupWizard to clean and search for media.", playlist.name));
      return false;
    }

    /// <summary>
    /// Removes invalid items in place, walking backward so removals don't skip any items; each
    /// removal is logged.
    /// </summary>
    private void PruneInvalidItems(ref IWMPPlaylist playlist) {
      if(playlist == null) return;
      for(int i=playlist.count-1; i>=0; i--) {
        IWMPMedia media = playlist.get_Item(i);

        // check if we can access the media, and skip invalid media
        if (!this.IsValidItem(ref media)) {
          Logging.WriteLog(string.Format("The playlist '{0}' contained item '{1}' which was not found at '{2}'.  Please run the SetupWizard to clean and search for media.", playlist.name, media.name, media.sourceURL));
          playlist.removeItem(media);
          continue;
        }
      }
    }

    /// <summary>
    /// Reads the library access level, requests full access once if it is lower, then reads it
    /// again. Valid means full access was found or granted, Invalid means the request did not grant
    /// it, and Unknown means the settings interface was missing or a call threw.
    /// </summary>
    private ValidMediaRights EnsureFullAccessRights() {
      try {
        IWMPSettings2 settings2 = this._WMPlayer.settings as IWMPSettings2;
        if(settings2 == null) {
          Logging.WriteLog("Non-fatal failure: Unable to get the IWMPSettings2 interface to ensure that we have the proper access rights to the media library.");
          return ValidMediaRights.Unknown;
        }

        string rights = settings2.mediaAccessRights;
        if(rights == _WMP_MEDIA_RIGHTS) return ValidMediaRights.Valid;

        Logging.WriteLog("Requesting full access rights.");
        settings2.requestMediaAccessRights(_WMP_MEDIA_RIGHTS);
        rights = settings2.mediaAccessRights;
        if(rights == _WMP_MEDIA_RIGHTS) { 
          Logging.WriteLog("Full access rights granted.");
          return ValidMediaRights.Valid;
        }

        Logging.WriteLog("Non-fatal error: User has denied full access rights to the media library.");
        return ValidMediaRights.Invalid;

      } catch(Exception e) {
        Logging.WriteLog("Non-fatal error: Unable to ensure full access rights to the media library.");
        Logging.WriteLog(e.ToString());
      }
      return ValidMediaRights.Unknown;
    }

    /// <summary>
    /// Keeps the player filling the panel's client area whenever the panel's bounds change.
    /// </summary>
    protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified) {
      base.SetBoundsCore (x, y, width, height, specified);
      this._WMPlayer.Bounds = this.ClientRectangle;
    }

    /// <summary>
    /// Mirrors the shared volume and mute; ignored once Dispose has cleared the player.
    /// </summary>
    private void OnVolumeChanged(object sender, VolumeEventArgs vea) {
      if(this._WMPlayer == null) return;
      this._WMPlayer.settings.volume = vea.Volume;
      this._WMPlayer.settings.mute = vea.Mute;
    }

    /// <summary>
    /// Reapplies the shared volume and mute on every item change, so each new item plays at the
    /// shared level, then raises NewMedia.
    /// </summary>
    private void OnCurrentItemChange(object sender, AxMicrosoft.MediaPlayer.Interop._WMPOCXEvents_CurrentItemChangeEvent e) {
      this._WMPlayer.settings.volume = SingletonSoundCache.Instance.Volume;
      this._WMPlayer.settings.mute = SingletonSoundCache.Instance.Mute;
      RaiseNewMediaEvent();
    }
		
    /// <summary>
    /// Relays the player's playlist change as this panel's NewPlaylist event.
    /// </summary>
    private void OnCurrentPlaylistChange(object sender, AxMicrosoft.MediaPlayer.Interop._WMPOCXEvents_CurrentPlaylistChangeEvent e) {
      RaiseNewPlaylistEvent();
    }

    /// <summary>
    /// Relays every player state change as PlayStateChange, with no state details in the arguments.
    /// </summary>
    private void OnPlayStateChange(object sender, AxMicrosoft.MediaPlayer.Interop._WMPOCXEvents_PlayStateChangeEvent e) {
      RaisePlayStateChangeEvent();
    }

    /// <summary>
    /// Passes on the player's CD drive number.
    /// </summary>
    private void OnCdromMediaChange(object sender, AxMicrosoft.MediaPlayer.Interop._WMPOCXEvents_CdromMediaChangeEvent e) {
      this.RaiseCDChangeEvent(e.cdromNum);
    }

    public event ProgressEventHandler Progress;
    public event LibraryChangedHandler LibraryChanged;
    public event EventHandler NewMedia;
    public event EventHandler NewPlaylist;
    public event EventHandler PlayStateChange;
    /// <summary>
    /// Each Raise method does nothing when the event has no subscribers.
    /// </summary>
    private void RaiseNewMediaEvent() {
      if(this.NewMedia == null) return;      
      NewMedia(this, EventArgs.Empty);
    }

    private void RaiseNewPlaylistEvent() {
      if(this.NewPlaylist == null) return;      
      NewPlaylist(this, EventArgs.Empty);
    }

    private void RaisePlayStateChangeEvent() {
      if(this.PlayStateChange == null) return;      
      PlayStateChange(this, EventArgs.Empty);
    }

    /// <summary>
    /// The arguments carry the current value and a range from min to max, which callers pass as 0
    /// and the total entry count.
    /// </summary>
    private void RaiseProgressEvent(int current, int min, int max) {
      if(this.Progress == null) return;
      ProgressEventArgs pea = new ProgressEventArgs(current, min, max);
      this.Progress(this, pea);
    }

    public event CDChangeHandler CDChange;
    private void RaiseCDChangeEvent(int id) {
      if(this.CDChange == null) return;
      this.CDChange(this, new CDChangeEventArgs(id));
    }

    /// <summary>
    /// The change list is passed to subscribers as it was given.
    /// </summary>
    private void RaiseLibraryChangedEvent(LibraryChangeType changeType, ArrayList changes) {
      if(this.LibraryChanged == null) return;
      this.LibraryChanged(this, new LibraryChangedEventArgs(changeType, changes));
    }
  }
}
