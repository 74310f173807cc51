/*
 * Drives a compact music overlay that mirrors and controls the shared player singleton. Input
 * arrives through the key lists in OnKeyDown, the base Hud's Raise*Event overrides and commands,
 * and each route leads into the Music* methods. Those methods act on the player, resync the state
 * label and mark the HUD dirty. FrameMove polls the player at most every half second to refresh
 * the title, times and track bar. The display mode is set through SetMode and undone by Restore;
 * it decides whether the HUD shows, fades or ignores input, and two restore flags carry playback
 * and visibility across a mode change.
 */
using System;
using System.Windows.Forms;
using RalnoVia.Configuration;
using RalnoVia.Commands;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.ViewScape.Input;

namespace RalnoVia.BeyondMedia
{
	public class MiniMusicHud : Hud
	{
        /// <summary>
        /// Compared against DateTime.Ticks in FrameMove, where 5,000,000 ticks of 100 ns is half a
        /// second; the same value is also passed to FadeIn and is SetActive's default fade time.
        /// </summary>
        private const int _MUSICHUD_POLL_TIME = 5 * 1000000;
        /// <summary>
        /// Evaluates to 50,000,000; RestartFadeoutIfNeeded hands it to FadeOut in transition mode.
        /// </summary>
        public static int DEFAULT_TRANSITION_TICKS = (100 * 1000000) / 2;

        /// <summary>
        /// Shown in the Position label when the player returns a null or empty position string.
        /// </summary>
        private const string _ZERO_POSITION = "0:00";

        /// <summary>
        /// _currentMode gates every Music* method and FrameMove; _prevMode holds the mode before
        /// the last Set* call so Restore can return to it.
        /// </summary>
        private MiniHudMode _currentMode = MiniHudMode.Active;
        private MiniHudMode _prevMode = MiniHudMode.Active;

        /// <summary>
        /// Set when a mode change leaves a playing or visible state, and read by Restore and
        /// SetActive to resume play or reshow the HUD; stopping clears both so a stopped track is
        /// not restarted.
        /// </summary>
        private bool _playAfterRestore = false;
        private bool _showAfterRestore = false;
        /// <summary>
        /// Starts at construction, so the first poll in FrameMove waits until half a second after
        /// the HUD is created.
        /// </summary>
        private DateTime _lastPollTime = DateTime.Now;
        private int _trackNumber;
        private string _artist;
        private string _songTitle;
        private MiniDisplayActions _actionEnum;
        /// <summary>
        /// Looked up lazily by SyncShuffleOption and cleared by ResetSkin so the rebuilt options
        /// checkbox is found again.
        /// </summary>
        private CheckBoxListItem _shuffleOption;

        /// <summary>
        /// Each list holds Keys values matched against KeyEventArgs.KeyData in OnKeyDown;
        /// MiniHudCreation refills them with one default key each.
        /// </summary>
        private System.Collections.ArrayList _prevTrackKeys = new System.Collections.ArrayList();
        private System.Collections.ArrayList _nextTrackKeys = new System.Collections.ArrayList();
        private System.Collections.ArrayList _playKeys = new System.Collections.ArrayList();
        private System.Collections.ArrayList _pauseKeys = new System.Collections.ArrayList();
        private System.Collections.ArrayList _stopKeys = new System.Collections.ArrayList();
        private System.Collections.ArrayList _rewindKeys = new System.Collections.ArrayList();
        private System.Collections.ArrayList _fastForwardKeys = new System.Collections.ArrayList();
        private System.Collections.ArrayList _toggleShuffleKeys = new System.Collections.ArrayList();

        #region Public Properties

        public MiniDisplayActions Action
        {
            get
            {
                return _actionEnum;
            }
            set
            {
                // Only the six listed values update the CurrentState label with their enum name;
                // any other value is stored without changing the text.
                switch (value)
                {
                    case MiniDisplayActions.PLAY:
                        CurrentState.Text = MiniDisplayActions.PLAY.ToString();
                        break;
                    case MiniDisplayActions.STOP:
                        CurrentState.Text = MiniDisplayActions.STOP.ToString();
                        break;
                    case MiniDisplayActions.PAUSE:
                        CurrentState.Text = MiniDisplayActions.PAUSE.ToString();
                        break;
                    case MiniDisplayActions.FFWD:
                        CurrentState.Text = MiniDisplayActions.FFWD.ToString();
                        break;
                    case MiniDisplayActions.RWND:
                        CurrentState.Text = MiniDisplayActions.RWND.ToString();
                        break;
                    case MiniDisplayActions.SHUFFLE:
                        CurrentState.Text = MiniDisplayActions.SHUFFLE.ToString();
                        break;
                }
                _actionEnum = value;
            }
        }

        public string Artist
        {
            get
            {
                return _artist;
            }
            set
            {
                // Null becomes an empty string so SetTitleText can read Length without a null
                // check.
                _artist = value;
                if (_artist == null)
                    _artist = String.Empty;
                SetTitleText();
            }
        }

        public string SongTitle
        {
            get
            {
                return _songTitle;
            }
            set
            {
                _songTitle = value;
                if (_songTitle == null)
                    _songTitle = String.Empty;
                SetTitleText();
            }
        }

        public int TrackNumber
        {
            get
            {
                return _trackNumber;
            }
            set
            {
                // Every setter here rebuilds the title, so FrameMove's three assignments rebuild
                // it three times per poll.
                _trackNumber = value;
                SetTitleText();
            }
        }

        public string PrevTrackKeys
        { 
            set
            { 
                // The current list is handed to ParseKeys and its result replaces the field; a
                // later ResetSkin runs MiniHudCreation, which puts the defaults back over any keys
                // set here.
                _prevTrackKeys = InputHelpers.ParseKeys(_prevTrackKeys, value);
            } 
        }

        public string NextTrackKeys
        {  
            set
            { 
                _nextTrackKeys = InputHelpers.ParseKeys(_nextTrackKeys, value);
            } 
        }

        public string PlayKeys
        {
            set
            {
                _playKeys = InputHelpers.ParseKeys(_playKeys, value);
            }
        }

        public string PauseKeys
        {
            set
            {
                _pauseKeys = InputHelpers.ParseKeys(_pauseKeys, value);
            }
        }

        public string StopKeys
        {
            set
            {
                _stopKeys = InputHelpers.ParseKeys(_stopKeys, value);
            }
        }

        public string RewindKeys
        { 
            set
            {
                _rewindKeys = InputHelpers.ParseKeys(_rewindKeys, value);
            }
        }

        public string FastForwardKeys
        { 
            set
            {
                _fastForwardKeys = InputHelpers.ParseKeys(_fastForwardKeys, value);
            }
        }

        public string ToggleShuffleKeys
        {
            set
            {
                _toggleShuffleKeys = InputHelpers.ParseKeys(_toggleShuffleKeys, value);
            }
        }


        #endregion

        #region Public Methods

        public MiniMusicHud() : base()
        {
            // Both strings must be non-null before anything calls SetTitleText, which reads their
            // Length.
            _songTitle = String.Empty;
            _artist = String.Empty;

            // Fills the default key lists and sets the HUD's overlay and click flags.
            MiniHudCreation();
            _actionEnum = MiniDisplayActions.STOP;

            bool shuffleState;
            // Pushes the persisted shuffle flag into the player; ToggleShuffle writes it back
            // under the same key.
            SingletonConfig.Instance.GetPropertyAsBool("ShuffleState", out shuffleState);
            SingletonWMPlayer.Instance.Shuffle = shuffleState;

            // These handlers keep the title and fade state current when the player changes media,
            // play state or playlist outside this HUD.
            SingletonWMPlayer.Instance.NewMedia += new EventHandler(OnNewMedia);
            SingletonWMPlayer.Instance.PlayStateChange += new EventHandler(OnPlayStateChange);
            SingletonWMPlayer.Instance.NewPlaylist += new EventHandler(OnNewPlaylist);
           
            StandardCommands.Player.StopAudio.Execute += new CommandExecuteHandler(StopAudio_Execute);
        }

        public void MusicPrev()
        {
            // Each Music* method ignores input while the track bar cannot hide, while the HUD is
            // Inactive, and when the player is not on audio.
            if (!TrackBar.CanHide())
                return;
            if (_currentMode == MiniHudMode.Inactive)
                return;
            if (SingletonWMPlayer.Instance.IsAudio())
            {
                SingletonWMPlayer.Instance.PrevTrack();
                RaiseDirtyEvent();
            }
        }

        public void MusicNext()
        {
            if (!TrackBar.CanHide())
                return;
            if (_currentMode == MiniHudMode.Inactive)
                return;
            if (SingletonWMPlayer.Instance.IsAudio())
            {
                SingletonWMPlayer.Instance.NextTrack();
                RaiseDirtyEvent();
            }
        }

        public void MusicPlay()
        {
            if (!TrackBar.CanHide())
                return;
            if (_currentMode == MiniHudMode.Inactive)
                return;
            if (SingletonWMPlayer.Instance.IsAudio())
            {
                SingletonWMPlayer.Instance.Play();
                SyncActionText();
                RaiseDirtyEvent();
                // Inactive is already excluded above, so a hidden HUD fades in in Active or
                // ActiveOnTransition mode, while ActiveNotVisible keeps it hidden.
                if (!this.Visible && _currentMode != MiniHudMode.Inactive && _currentMode != MiniHudMode.ActiveNotVisible)
                    FadeIn(_MUSICHUD_POLL_TIME);
                RestartFadeoutIfNeeded();
            }
        }

        public void MusicStop()
        {
            if (!TrackBar.CanHide())
                return;
            if (_currentMode == MiniHudMode.Inactive)
                return;
            if (!SingletonWMPlayer.Instance.IsAudio())
                return;

            // Stop while already stopped clears the playlist instead, so pressing stop twice
            // empties it.
            if (SingletonWMPlayer.Instance.IsStopped())
            {
                SingletonWMPlayer.Instance.ClearCurrentPlaylist();
                return;
            }

            // Clearing both flags keeps a later Restore or SetActive from reshowing the HUD or
            // restarting the track.
            _showAfterRestore = false;
            _playAfterRestore = false;
            SingletonWMPlayer.Instance.Stop();
            SyncActionText();
            RaiseDirtyEvent();
            // Fades out only if the player reports stopped after Stop.
            if(SingletonWMPlayer.Instance.IsStopped())
                FadeOut(2500000);

        }

        public void MusicFF()
        {
            if (!TrackBar.CanHide())
                return;
            if (_currentMode == MiniHudMode.Inactive)
                return;
            if (SingletonWMPlayer.Instance.IsAudio())
            {
                SingletonWMPlayer.Instance.FastForward();
                RestartFadeoutIfNeeded();
                SyncActionText();
                RaiseDirtyEvent();
            }
        }

        public void MusicRW()
        {
            if (!TrackBar.CanHide())
                return;
            if (_currentMode == MiniHudMode.Inactive)
                return;
            if (SingletonWMPlayer.Instance.IsAudio())
            {
                SingletonWMPlayer.Instance.Rewind();
                RestartFadeoutIfNeeded();
                SyncActionText();
                RaiseDirtyEvent();
            }
        }

        public void MusicTogglePause()
        {
            if (!TrackBar.CanHide())
                return;
            if (_currentMode == MiniHudMode.Inactive)
                return;
            if (!SingletonWMPlayer.Instance.IsAudio())
                return;
            
            // The fadeout restarts even when the player is neither playing nor paused, in which
            // case nothing else happens.
            RestartFadeoutIfNeeded();
            if (SingletonWMPlayer.Instance.IsPlaying())
            {
                SingletonWMPlayer.Instance.Pause();
                SyncActionText();
                RaiseDirtyEvent();
            }
            else if (SingletonWMPlayer.Instance.IsPaused())
            {
                SingletonWMPlayer.Instance.Play();
                SyncActionText();
                RaiseDirtyEvent();
            }
        }

        public void ToggleShuffle()
        {
            // Unlike the Music* methods, shuffle toggles in every mode and for any media; the new
            // value is saved under the key the constructor reads.
            SingletonWMPlayer.Instance.Shuffle = !SingletonWMPlayer.Instance.Shuffle;
            SingletonConfig.Instance.SetProperty("ShuffleState", SingletonWMPlayer.Instance.Shuffle);
            SyncShuffleOption();
            SyncActionText();
            RestartFadeoutIfNeeded();
            RaiseDirtyEvent();
        }
        
        public void SetMode(MiniHudMode mode)
        {
            // Values outside the four modes fall through and leave the mode unchanged.
            switch (mode)
            {
                case MiniHudMode.Inactive:
                    SetInactive();
                    break;
                case MiniHudMode.Active:
                    SetActive();
                    break;
                case MiniHudMode.ActiveOnTransition:
                    SetActiveOnTransition();
                    break;
                case MiniHudMode.ActiveNotVisible:
                    SetActiveNotVisible();
                    break;
                default:
                    break;
            }
        }

        public void SetMode(MiniHudMode mode, int fadeTime)
        {
            // Same dispatch, but the caller's fade time replaces the defaults of the one-argument
            // form: _MUSICHUD_POLL_TIME for Active and 2,500,000 for the other three.
            switch (mode)
            {
                case MiniHudMode.Inactive:
                    SetInactive(fadeTime);
                    break;
                case MiniHudMode.Active:
                    SetActive(fadeTime);
                    break;
                case MiniHudMode.ActiveOnTransition:
                    SetActiveOnTransition(fadeTime);
                    break;
                case MiniHudMode.ActiveNotVisible:
                    SetActiveNotVisible(fadeTime);
                    break;
                default:
                    break;
            }
        }

        public void Restore()
        {
            lock (this)
            {
                // _prevMode is not updated here, so after one Restore the modes match and further
                // calls return at once until another Set* call.
                if (_currentMode == _prevMode)
                    return;

                _currentMode = _prevMode;
                // Shows the HUD if audio is already playing or if the HUD was visible when the
                // mode was left.
                if (SingletonWMPlayer.Instance.IsPlayingAudio() || _showAfterRestore == true)
                    FadeIn(_MUSICHUD_POLL_TIME);
                if (_playAfterRestore == true)
                {
                    // Resumes only if the player is on audio and not already playing, for example
                    // after SetInactive paused it.
                    if (SingletonWMPlayer.Instance.IsAudio() && !SingletonWMPlayer.Instance.IsPlaying())
                        SingletonWMPlayer.Instance.Play();
                }
            }
        }

        public void ResetSkin()
        {
            try
            {
                // Dropping the cached checkbox makes the next SyncShuffleOption look up and
                // subscribe to the rebuilt one.
                _shuffleOption = null;
                lock (this._childWindowsArray)
                {
                    // Walks backwards so removing an entry never shifts an index still to be
                    // visited.
                    for (int i = this._childWindowsArray.Count - 1; i >= 0; i--)
                    {
                        Window window = _childWindowsArray[i] as Window;
                        if (window != null)
                        {
                            this.Remove(window);
                            IDisposable disposable = window as IDisposable;
                            if (disposable != null)
                                disposable.Dispose();
                        }
                    }
                    // Rebuilds the widgets and, through MiniHudCreation, resets every key list to
                    // its defaults; any exception in the loop or rebuild is caught and dropped.
                    InitializeChildren();
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Hud Overrides

        public override void OnKeyDown(object sender, KeyEventArgs e)
        {
            // The base handler goes first, and a key it marks as handled never reaches the music
            // lists.
            base.OnKeyDown (sender, e);
            if (e.Handled)
                return;

            // The checks are independent, so a key placed in several lists runs each matching
            // action in this order. KeyData carries modifier flags, so Shift+S does not match the
            // plain S stop key.
            if (_prevTrackKeys.Contains(e.KeyData))
            {
                MusicPrev();
                e.Handled = true;
            }
            if (_nextTrackKeys.Contains(e.KeyData))
            {
                MusicNext();
                e.Handled = true;
            }
            if (_pauseKeys.Contains(e.KeyData))
            {
                MusicTogglePause();
                e.Handled = true;
            }
            if (_playKeys.Contains(e.KeyData))
            {
                MusicPlay();
                e.Handled = true;
            }
            if (_stopKeys.Contains(e.KeyData))
            {
                MusicStop();
                e.Handled = true;
            }
            if (_rewindKeys.Contains(e.KeyData))
            {
                MusicRW();
                e.Handled = true;
            }
            if (_fastForwardKeys.Contains(e.KeyData))
            {
                MusicFF();
                e.Handled = true;
            }
            if (_toggleShuffleKeys.Contains(e.KeyData))
            {
                ToggleShuffle();
                e.Handled = true;
            }
        }

        public override void FrameMove(DateTime currentTime)
        {
            base.FrameMove(currentTime);

            // While hidden, the poll continues only when the mode is not Inactive, the player is
            // active, and audio is playing or paused. Only Active mode makes the HUD visible here;
            // the other modes keep polling while it stays hidden.
            if (Visible == false)
            {
                if (_currentMode == MiniHudMode.Inactive)
                    return;
                if (!SingletonWMPlayer.Instance.Active)
                    return;
                if (SingletonWMPlayer.Instance.IsPlayingAudio() || SingletonWMPlayer.Instance.IsPausedAudio())
                {
                    if (_currentMode == MiniHudMode.Active)
                        this.Visible = true;
                }
                else
                    return;
            }

            // Throttles the refresh: against the 5,000,000-tick limit, a frame 0.3 s after the
            // last poll returns here, while one 0.6 s after it proceeds.
            if (currentTime.Ticks - _lastPollTime.Ticks < _MUSICHUD_POLL_TIME)
                return;

            _lastPollTime = currentTime;
            TrackBar.Position = SingletonWMPlayer.Instance.Position;
            TrackBar.Duration = SingletonWMPlayer.Instance.Duration;
            Artist = SingletonWMPlayer.Instance.Artist;
            SongTitle = SingletonWMPlayer.Instance.Title;
            Position.Text = SingletonWMPlayer.Instance.PositionString;
            if (Position.Text == null || Position.Text == String.Empty)
                Position.Text = _ZERO_POSITION;
            TotalTime.Text = SingletonWMPlayer.Instance.DurationString;
            TrackNumber = SingletonWMPlayer.Instance.Track;

            // Called with the frame time on every poll that gets past the throttle.
            SingletonWMPlayer.Instance.EmulateSeeking(currentTime);

            // Playing is true only while audio plays with Rate at zero; SyncActionText treats a
            // Rate at or beyond plus or minus 1 as seeking.
            if (SingletonWMPlayer.Instance.IsPlayingAudio() && SingletonWMPlayer.Instance.Rate == 0)
                Playing = true;
            else
                Playing = false;

            SyncShuffleOption();
            SyncActionText();

            // A nonzero Rate raises the dirty event on each poll so the changing position is
            // redrawn.
            if (SingletonWMPlayer.Instance.Rate != 0)
                RaiseDirtyEvent();
        }

        protected override bool TimerExpired()
        {
            // This override never reports the timer as expired.
            return false;
        }

        protected override void TryToShowVolume()
        {
            // Volume is shown only while the HUD is visible, and showing it restarts the
            // transition fadeout.
            if (!Visible)
                return;

            base.TryToShowVolume ();
            RestartFadeoutIfNeeded();
        }

        protected override void OnTrackBarScroll(object sender, RalnoVia.ViewScape.Widgets.ScrollEventArgs sea)
        {
            // Playback is paused on each scroll step while the position follows the bar, and Play
            // runs once the scroll ends.
            SingletonWMPlayer.Instance.Pause();
            SingletonWMPlayer.Instance.Position = sea.NewValue;
            RestartFadeoutIfNeeded();
            if (sea.Type == ScrollEventType.EndScroll)
                SingletonWMPlayer.Instance.Play();
        }

        protected override void RaisePrevEvent()
        {
            // Each Raise* override lets the base raise its event first and then performs the
            // matching player action.
            base.RaisePrevEvent();
            MusicPrev();
        }

        protected override void RaiseNextEvent()
        {
            base.RaiseNextEvent();
            MusicNext();
        }

        protected override void RaiseRewindEvent()
        {
            base.RaiseRewindEvent();
            MusicRW();
        }

        protected override void RaiseFastForwardEvent()
        {
            base.RaiseFastForwardEvent();
            MusicFF();
        }

        protected override void RaisePlayEvent()
        {
            base.RaisePlayEvent();
            MusicPlay();
        }

        protected override void RaisePauseEvent()
        {
            base.RaisePauseEvent();
            MusicTogglePause();
        }

        protected override void RaiseStopEvent()
        {
            base.RaiseStopEvent();
            MusicStop();
        }

        #endregion

        #region Private Methods

        private void RestartFadeoutIfNeeded()
        {
            // Only transition mode fades: the HUD jumps to full alpha and then fades out over
            // DEFAULT_TRANSITION_TICKS, so each action keeps it visible for another full fade.
            if (_currentMode != MiniHudMode.ActiveOnTransition)
                return;

            FadeIn(0);
            WindowAlpha = 255;
            FadeOut(DEFAULT_TRANSITION_TICKS);
        }

        private void SetTitleText()
        {
            // An empty title blanks the text even when the artist or track is known. Otherwise
            // track 3, title "Song" and artist "Band" give "3 - Song - Band"; track 0 or an empty
            // artist drops that part.
            if (_songTitle.Length < 1)
            {
                Title.Text = "";
                return;
            }

            Title.Text = _songTitle;
            if (_artist.Length > 0)
                Title.Text += " - " + _artist;
            if (_trackNumber > 0)
                Title.Text = _trackNumber + " - " + Title.Text;
        }

        private void OnNewMedia(object sender, EventArgs e)
        {
            RestartFadeoutIfNeeded();
            SetTitleText();
        }

        private void OnNewPlaylist(object sender, EventArgs e)
        {
            RestartFadeoutIfNeeded();
            SetTitleText();
        }

        private void OnPlayStateChange(object sender, EventArgs e)
        {
            // On stop the label reads STOP and the HUD fades out; the title is refreshed in every
            // case.
            if (SingletonWMPlayer.Instance.IsStopped() == true)
            {
                SyncActionText();
                this.FadeOut(2500000);
            }
            SetTitleText();
        }
        
        private void StopAudio_Execute(object sender, CommandExecuteArgs e)
        {
            // Clears the restore flags so a later Restore or SetActive does not restart the
            // stopped track.
            _playAfterRestore = false;
            _showAfterRestore = false;
            if (SingletonWMPlayer.Instance.IsAudio())
                SingletonWMPlayer.Instance.Stop();
        }

        private void SetActive()
        {
            SetActive(_MUSICHUD_POLL_TIME);
        }

        private void SetActive(int fadeTime)
        {
            lock (this)
            {
                // Returns early when already Active, leaving _prevMode unchanged.
                if (_currentMode == MiniHudMode.Active)
                    return;
                // Resumes audio paused by SetInactive; the fade-in below checks IsPlaying on any
                // media, not only audio.
                if (_playAfterRestore == true)
                {
                    if (SingletonWMPlayer.Instance.IsAudio() && !SingletonWMPlayer.Instance.IsPlaying())
                        SingletonWMPlayer.Instance.Play();
                }
                if (SingletonWMPlayer.Instance.IsPlaying())
                    FadeIn(fadeTime);
                // The old mode is saved before switching so Restore can return to it.
                _prevMode = _currentMode;
                _currentMode = MiniHudMode.Active;
            }
        }

        private void SetInactive()
        {
            SetInactive(2500000);
        }

        private void SetInactive(int fadeTime)
        {
            lock (this)
            {
                if (_currentMode == MiniHudMode.Inactive)
                    return;
                // Both flags are reset and then set from the current state: playing audio is
                // paused and remembered, and a visible HUD is faded out and remembered for
                // Restore.
                _showAfterRestore = false;
                _playAfterRestore = false;
                if (SingletonWMPlayer.Instance.IsPlayingAudio())
                {
                    _playAfterRestore = true;
                    SingletonWMPlayer.Instance.Pause();
                }
                if (Visible == true)
                {
                    _showAfterRestore = true;
                    FadeOut(fadeTime);
                }
                _prevMode = _currentMode;
                _currentMode = MiniHudMode.Inactive;
            }
        }

        private void SetActiveOnTransition()
        {
            SetActiveOnTransition(2500000);
        }

        private void SetActiveOnTransition(int fadeTime)
        {
            lock (this)
            {
                if (_currentMode == MiniHudMode.ActiveOnTransition)
                    return;
                _showAfterRestore = false;
                _playAfterRestore = false;
                // Unlike SetInactive, audio keeps playing here; the flag only records that it was
                // playing.
                if (SingletonWMPlayer.Instance.IsPlayingAudio())
                    _playAfterRestore = true;
                if (Visible == true)
                {
                    _showAfterRestore = true;
                    FadeOut(fadeTime);
                }
                _prevMode = _currentMode;
                _currentMode = MiniHudMode.ActiveOnTransition;
            }
        }

        private void SetActiveNotVisible()
        {
            SetActiveNotVisible(2500000);
        }

        private void SetActiveNotVisible(int fadeTime)
        {
            lock (this)
            {
                if (_currentMode == MiniHudMode.ActiveNotVisible)
                    return;
                _showAfterRestore = false;
                _playAfterRestore = false;
                // As in transition mode, audio is not paused; only the visible HUD is faded out
                // and remembered.
                if (SingletonWMPlayer.Instance.IsPlayingAudio())
                    _playAfterRestore = true;
                if (Visible == true)
                {
                    _showAfterRestore = true;
                    FadeOut(fadeTime);
                }
                _prevMode = _currentMode;
                _currentMode = MiniHudMode.ActiveNotVisible;
            }
        }

        private void SyncShuffleOption()
        {
            // The checkbox is found through FindOptionCommand with the options path and item name.
            // If nothing comes back, the method returns and tries again on the next call, which
            // FrameMove makes on every poll.
            if (_shuffleOption == null)
            {
                // Get the checkbox
                CommandExecuteArgs getTheOption = new CommandExecuteArgs(new string[] 
                                                                        { 
                                                                          "MusicPlayer.Options", 
                                                                          "Shuffle"
                                                                        });
                StandardCommands.Application.FindOptionCommand.Fire(getTheOption);
                _shuffleOption = getTheOption.ReturnData as CheckBoxListItem;


                // Set the shuffle checkbox up to respond to clicks
                if (_shuffleOption == null)
                    return;

                // Subscribed once, when the checkbox is first cached; the cache keeps later calls
                // from subscribing again.
                _shuffleOption.CheckBoxChanged += new EventHandler(OnShuffleCheckBoxChanged);
            }

            // Set the state
            if (SingletonWMPlayer.Instance.Shuffle)
                _shuffleOption.Checked = true;
            else
                _shuffleOption.Checked = false;
        }

        private void SyncActionText()
        {
            // Priority runs from stopped to seeking to paused or playing. While seeking, a Rate
            // strictly between -1 and 1 leaves Action unchanged, as does a state that matches none
            // of the checks.
            if (SingletonWMPlayer.Instance.IsStopped())
                Action = MiniDisplayActions.STOP;
            else if (SingletonWMPlayer.Instance.IsSeekingAudio())
            {
                if (SingletonWMPlayer.Instance.Rate >= 1)
                    Action = MiniDisplayActions.FFWD;
                if (SingletonWMPlayer.Instance.Rate <= -1)
                    Action = MiniDisplayActions.RWND;
            }
            else
            {
                if (SingletonWMPlayer.Instance.IsPausedAudio())
                    Action = MiniDisplayActions.PAUSE;
                if (SingletonWMPlayer.Instance.IsPlayingAudio())
                {
                    Action = MiniDisplayActions.PLAY;
                    // Shuffled playback shows SHUFFLE instead of PLAY.
                    if (SingletonWMPlayer.Instance.Shuffle)
                        Action = MiniDisplayActions.SHUFFLE;
                }
            }
        }

        /// <summary>
        /// Builds the child widgets in this order, then reapplies the default keys and HUD flags.
        /// </summary>
        private void InitializeChildren()
        {
            CreateMainAndVolume();
            CreateTextObjects();
            CreateButtons();
            CreateTrackBar();
            FinalCreation();
            
            MiniHudCreation();
        }

        private void MiniHudCreation()
        {
            // Defaults are OemOpenBrackets for previous, OemCloseBrackets for next, P for play,
            // Space for pause, S for stop, OemSemicolon for rewind, OemQuotes for fast forward and
            // R for shuffle. Each list is cleared first so repeated calls do not duplicate keys.
            _prevTrackKeys.Clear();
            _prevTrackKeys.Add(Keys.OemOpenBrackets);
            _nextTrackKeys.Clear();
            _nextTrackKeys.Add(Keys.OemCloseBrackets);
            _playKeys.Clear();
            _playKeys.Add(Keys.P);
            _pauseKeys.Clear();
            _pauseKeys.Add(Keys.Space);
            _stopKeys.Clear();
            _stopKeys.Add(Keys.S);
            _rewindKeys.Clear();
            _rewindKeys.Add(Keys.OemSemicolon);
            _fastForwardKeys.Clear();
            _fastForwardKeys.Add(Keys.OemQuotes);
            _toggleShuffleKeys.Clear();
            _toggleShuffleKeys.Add(Keys.R);

            NeverPaintOverOverlay = true;
            LeftClickHides = false;
        }

        /// <summary>
        /// Wired only by SingletonMiniMusicHud to the ToggleShuffle command.
        /// </summary>
        protected void OnToggleShuffleCommand(object sender, CommandExecuteArgs e)
        {
            ToggleShuffle();
        }

        /// <summary>
        /// Raised by the options checkbox subscribed in SyncShuffleOption.
        /// </summary>
        protected void OnShuffleCheckBoxChanged(object sender, EventArgs e)
        {
            ToggleShuffle();
        }

        #endregion

    }

    public sealed class SingletonMiniMusicHud : MiniMusicHud
    {
        /// <summary>
        /// Created during type initialization; the constructor adds the ToggleShuffle command
        /// subscription that plain MiniMusicHud instances lack.
        /// </summary>
        public static readonly SingletonMiniMusicHud Instance = new SingletonMiniMusicHud();

        public SingletonMiniMusicHud()
        {
            StandardCommands.Player.ToggleShuffle.Execute += new CommandExecuteHandler(OnToggleShuffleCommand);
        }
    }
}
