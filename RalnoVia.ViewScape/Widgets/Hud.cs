/*
 * A media-playback overlay that builds its child widgets, turns button clicks and trackbar
 * releases into public events, and hides itself after a timeout. The constructor runs its creation
 * steps in a fixed order: the button strip and volume widget must exist before buttons are added
 * to them, and the buttons must exist before Playing is set. SetTimer pushes HideTime forward on
 * fade-in and mouse movement, and FrameMove fades the overlay out once that time passes.
 * Sound-cache volume events drive the mute buttons, and mouse-activity messages fade the button
 * strip in or out. Per-child regions are cached for CoveredRegion and dropped when bounds change
 * or device objects are deleted.
 */
using System;
using System.Drawing;
using System.Collections;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using WinFormsInput = System.Windows.Forms;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// Summary description for Hud.
	/// </summary>
	public class Hud : AnimationWindow
	{
		#region Safe button accessors for skins

		/// <summary>
		/// Read-only accessors, marked for skinning, expose the child widgets built in the
		/// constructor; skins can style them but cannot replace the references.
		/// </summary>
		[DefaultSkinnable]
		public Button PlayButton
		{
			get {return _playButton;}
		}

		[DefaultSkinnable]
		public Button PauseButton
		{
			get {return _pauseButton;}
		}

		[DefaultSkinnable]
		public Button StopButton
		{
			get {return _stopButton;} 
		}

		[DefaultSkinnable]
		public Button PrevButton
		{
			get {return _prevButton;} 
		}

		[DefaultSkinnable]
		public Button NextButton
		{
			get {return _nextButton;}
		}

		[DefaultSkinnable]
		public Button FastForwardButton
		{
			get {return _fastForwardButton;} 
		}

		[DefaultSkinnable]
		public Button RewindButton
		{
			get {return _rewindButton;} 
		}

		[DefaultSkinnable]
		public Button OptionButton
		{
			get {return _optionButton;}
		}

		[DefaultSkinnable]
		public Button MuteButton
		{
			get {return _muteButton;}
		}

		/// <summary>
		/// Shown instead of MuteButton while sound is muted; both buttons use the same click
		/// handler, which toggles the mute state.
		/// </summary>
		[DefaultSkinnable]
		public Button UnMuteButton
		{
			get {return _unmuteButton;} 
		}

		[DefaultSkinnable]
		public Button ExitButton
		{
			get {return _exitButton;}
		}

		#endregion

		#region Safe text object accessors for skins

		/// <summary>
		/// The text windows are added to the Hud itself, not to the button strip, so they stay
		/// visible when the strip fades out.
		/// </summary>
		[DefaultSkinnable]
		public TextWindow Position
		{
			get {return _position;}
		}

		[DefaultSkinnable]
		public TextWindow TotalTime
		{
			get {return _totalTime;}
		}

		[DefaultSkinnable]
		public TextWindow Title 
		{
			get {return _title;}
		}

		[DefaultSkinnable]
		public TextWindow CurrentState
		{
			get {return _currentState;}
		}
		#endregion

		#region Playing Property

		/// <summary>
		/// Setting this swaps play and pause visibility so exactly one of them shows. The setter
		/// touches both buttons, so it can only run after CreateButtons; FinalCreation sets it to
		/// true, so pause shows first.
		/// </summary>
		public bool Playing
		{
			set
			{
				_playing = value;

				if(_playing)
				{
					_playButton.Visible = false;
					_pauseButton.Visible = true;
				}
				else
				{
					_playButton.Visible = true;
					_pauseButton.Visible = false;
				}
			}

			get {return _playing;}
		}
		#endregion

		#region HideTime Property

		/// <summary>
		/// The moment after which FrameMove fades the overlay out; SetTimer sets it to now plus the
		/// configured timeout.
		/// </summary>
		DateTime _hideTime;
		public DateTime HideTime
		{
			get {return _hideTime;} 
			set {_hideTime = value;} 
		}
		#endregion		

		#region TrackBar Property

		[DefaultSkinnable]
		public TrackBar TrackBar
		{
			get {return _trackBar;} 
		}
		#endregion		

		#region Volume Property

		[DefaultSkinnable]
		public Volume Volume
		{
			get {return _volume;} 
		}
		#endregion		

		#region MainWindow Property

		[DefaultSkinnable]
		public Window MainWindow
		{
			get {return _mainWindow;}
		}
		#endregion		

		#region ButtonWindow Property

		[DefaultSkinnable]
		public Window ButtonWindow
		{
			get {return _buttonWindow;}
		}
		#endregion

		#region Covered Region Property

		/// <summary>
		/// Builds a new Region on every read, so each caller gets its own object. The main window
		/// is always included; the button strip and volume are added only while visible. Their
		/// regions are cached lazily and rebuilt after SetBoundsCore or DeleteDeviceObjects clears
		/// them.
		/// </summary>
		public override Region CoveredRegion
		{
			get 
			{
				Region coveredRegion = new Region();
				// A Region made with the parameterless constructor covers an infinite area, so it
				// must be emptied before the unions, or the result would cover everything.
				coveredRegion.MakeEmpty();

				if(this._mainWindowRegion == null)
					this._mainWindowRegion = Window.CreateRegionFromWindow(this._mainWindow,true);

				if(this._buttonWindowRegion == null)
					this._buttonWindowRegion = Window.CreateRegionFromWindow(this._buttonWindow,true);

				if(this._volumeRegion == null)
					this._volumeRegion = Window.CreateRegionFromWindow(this._volume,true);

				coveredRegion.Union(this._mainWindowRegion);

				if(this._buttonWindow.Visible)
					coveredRegion.Union(this._buttonWindowRegion);

				if(this._volume.Visible)
					coveredRegion.Union(this._volumeRegion);

				return coveredRegion;
			}
		}
		#endregion

		#region Left Click Hides Property

		/// <summary>
		/// Defaults to true, so a left mouse-up fades the overlay out unless a skin turns this off.
		/// </summary>
		private bool _leftClickHides = true;

		[DefaultSkinnable]
		public bool LeftClickHides
		{
			get {return _leftClickHides;}
			set {_leftClickHides = value;} 
		}
		#endregion

		#region ToggleKeys Property

		public string ToggleKeys
		{
			set
			{
				_toggleKeys = InputHelpers.ParseKeys(_toggleKeys,value);
			}
		}
		#endregion

		#region Hud private members

		private TextWindow _position = null;
		private TextWindow _totalTime = null;
		private TextWindow _title = null;
		private TextWindow _currentState = null;
		private Button _playButton = null;
		private Button _pauseButton = null;
		private Button _stopButton = null;
		private Button _prevButton = null;
		private Button _nextButton = null;
		private Button _fastForwardButton = null;
		private Button _rewindButton = null;
		private Button _optionButton = null;
		private Button _muteButton = null;
		private Button _unmuteButton = null;
		private Button _exitButton = null;
		private TrackBar _trackBar = null;
		private Volume _volume = null;
		private Window _mainWindow = null;
		/// <summary>
		/// Typed as AnimationWindow so SyncButtonsVisible can fade it in and out.
		/// </summary>
		private AnimationWindow _buttonWindow = null;
		/// <summary>
		/// Lazily built caches for CoveredRegion; null means the region must be rebuilt.
		/// </summary>
		private Region _mainWindowRegion = null;
		private Region _volumeRegion = null;
		private Region _buttonWindowRegion = null;
		private bool _playing = false;
		/// <summary>
		/// Set and cleared by the MouseActive and MouseInactive messages; decides whether the
		/// button strip is shown.
		/// </summary>
		private bool _mouseActive = false;
		private ArrayList _toggleKeys = new ArrayList();
		#endregion

		#region Hud Constructor

		/// <summary>
		/// The order matters. CreateButtons adds buttons to _buttonWindow, which
		/// CreateMainAndVolume creates. FinalCreation sets Playing, which needs the buttons.
		/// </summary>
		public Hud()
		{
			CreateMainAndVolume();
			CreateTextObjects();
			CreateButtons();
			CreateTrackBar();
			FinalCreation();
		}
		#endregion

		#region Hud Init overrides

		/// <summary>
		/// The button strip and volume widget start hidden; the strip is shown later by
		/// SyncButtonsVisible and the volume by TryToShowVolume.
		/// </summary>
		protected void CreateMainAndVolume()
		{
			this._mainWindow = new Window();
			this.Add(this._mainWindow);
			this._buttonWindow = new AnimationWindow();
			this.Add(this._buttonWindow);
			this._buttonWindow.Visible = false;
			this._volume = new Volume();
			this.Add(this._volume);
			this._volume.Visible = false;
		}

		protected void CreateTextObjects()
		{
			this._position = new TextWindow();
			this.Add(this._position);
			this._totalTime = new TextWindow();
			this.Add(this._totalTime);
			this._title = new TextWindow();
			this.Add(this._title);
			this._currentState = new TextWindow();
			this.Add(this._currentState);
		}

		/// <summary>
		/// Transport buttons and exit go into the button strip and fade with it. Mute and unmute
		/// are added to the Hud directly, so they stay visible when the strip hides.
		/// </summary>
		protected void CreateButtons()
		{
			this._playButton = new Button();
			this._buttonWindow.Add(this._playButton);
			this._playButton.Click += new EventHandler(this.OnPlayButtonClick);

			this._pauseButton = new Button();
			this._buttonWindow.Add(this._pauseButton);
			this._pauseButton.Click += new EventHandler(this.OnPauseButtonClick);

			this._stopButton = new Button();
			this._buttonWindow.Add(this._stopButton);
			this._stopButton.Click += new EventHandler(this.OnStopButtonClick);

			this._nextButton = new Button();
			this._buttonWindow.Add(this._nextButton);
			this._nextButton.Click += new EventHandler(this.OnNextButtonClick);

			this._prevButton = new Button();
			this._buttonWindow.Add(this._prevButton);
			this._prevButton.Click += new EventHandler(this.OnPrevButtonClick);

			this._fastForwardButton = new Button();
			this._buttonWindow.Add(this._fastForwardButton);
			this._fastForwardButton.Click += new EventHandler(this.OnFastForwardButtonClick);

			this._rewindButton = new Button();
			this._buttonWindow.Add(this._rewindButton);
			this._rewindButton.Click += new EventHandler(this.OnRewindButtonClick);

			this._optionButton = new Button();
			this._buttonWindow.Add(this._optionButton);
			this._optionButton.Click += new EventHandler(this.OnOptionButtonClick);

			this._muteButton = new Button();
			this.Add(this._muteButton);
			this._muteButton.Click += new EventHandler(this.OnMuteButtonClick);

			this._unmuteButton = new Button();
			this.Add(this._unmuteButton);
			this._unmuteButton.Click += new EventHandler(this.OnMuteButtonClick);

			this._exitButton = new Button();
			this._buttonWindow.Add(this._exitButton);
			this._exitButton.Click += new EventHandler(this.OnExitButtonClick);


			// attach SoundCache volume change event
			SingletonSoundCache.Instance.VolumeChanged += new SoundCache.VolumeEventHandler(this.OnVolumeChanged);

			//attach mouse move for volume to mute buttons
			this._muteButton.MouseMove += new WinFormsInput.MouseEventHandler(this.OnMuteMouseMove);
			this._unmuteButton.MouseMove += new WinFormsInput.MouseEventHandler(this.OnMuteMouseMove);

			// Starting visibility mirrors the current mute state; after this, only OnVolumeChanged
			// swaps the two buttons.
			bool mute = SingletonSoundCache.Instance.Mute;
			this._muteButton.Visible = !mute;
			this._unmuteButton.Visible = mute;

			// _mouseActive is still false here, so this starts the button strip on a fade-out.
			SyncButtonsVisible();
		}

		protected void CreateTrackBar()
		{
			this._trackBar = new TrackBar();
			this.Add(this._trackBar);
			this._trackBar.Scroll += new ScrollEventHandler(this.OnTrackBarScroll);
		}

		/// <summary>
		/// Sets both fade durations to the same DefaultFadeOutTicks value. ApplyDefaults runs only
		/// when the exact runtime type is Hud, so subclasses skip it.
		/// </summary>
		protected void FinalCreation()
		{
			this.PaintChildrenOverOverlay = true;
			this.Playing = true;

			// setup toggle keys
			this._toggleKeys.Add(WinFormsInput.Keys.I);
			this._toggleKeys.Add(WinFormsInput.Keys.Return);

			// simplistic effects
            this.DefaultFadeIn = AnimationWindow.DefaultFadeOutTicks;
            this.DefaultFadeOut = AnimationWindow.DefaultFadeOutTicks;

			// default attributes should only be applied to widgets which
			// do not have sub widgets
			if( this.GetType() == typeof(Hud) )
				this.ApplyDefaults();
		}
		#endregion

		#region Hide/Show code

		/// <summary>
		/// Falls back to 5000 ms when HudTimeoutMs is missing or cannot be read. Example: 5000 ×
		/// 10,000 ticks per ms = 50,000,000 ticks, so HideTime is five seconds from now. A zero or
		/// negative setting puts HideTime at or before now, and the next frame hides the overlay.
		/// </summary>
		public void SetTimer()
		{
			long timeout;
			if (!SingletonConfig.Instance.GetPropertyAsLong("HudTimeoutMs", out timeout))
				timeout = 5000;
			TimeSpan hideTimeout = new TimeSpan(timeout * TimeSpan.TicksPerMillisecond);
			this.HideTime = new DateTime(DateTime.Now.Ticks + hideTimeout.Ticks);
		}

		/// <summary>
		/// Both FadeIn overloads restart the timer first, so a stale HideTime cannot make a freshly
		/// shown overlay fade out at once.
		/// </summary>
		public override void FadeIn ()
		{
			SetTimer();
			base.FadeIn ();
		}

		public override void FadeIn (int ticks)
		{
			SetTimer();
			base.FadeIn (ticks);
		}

		#endregion

		#region Overrides

		/// <summary>
		/// A toggle key fades the overlay out only when it is visible and not already fading.
		/// During a fade, or while hidden, it fades in instead, so a press during a fade-out
		/// reverses it. The key is marked handled, but the base class still receives it.
		/// </summary>
		public override void OnKeyDown(object sender, WinFormsInput.KeyEventArgs e)
		{
			if(this._toggleKeys.Contains(e.KeyData))
			{
				if(Visible && !Fading)
					FadeOut(); 
				else
					FadeIn(); 
				e.Handled = true;
			}

			base.OnKeyDown (sender,e);
		}

		/// <summary>
		/// Hit-tests only the child windows, so points in gaps between children fall through. The
		/// screen point is converted to client coordinates first. The child list is enumerated
		/// under a lock on this object, and the method returns on the first hit.
		/// </summary>
		public override bool Contains(Point pt)
		{
			Point clientPt = this.PointToClient (pt);
			lock(this)
			{
				foreach (Window window in this._childWindowsArray)
				{
					if (window.Contains(clientPt))
						return true;
					 
				}
			}

			return false;
		}

		/// <summary>
		/// Any mouse movement over the overlay pushes the hide deadline forward.
		/// </summary>
		public override void OnMouseMove(object sender, WinFormsInput.MouseEventArgs e)
		{
			SetTimer();
			base.OnMouseMove (sender, e);
		}

		/// <summary>
		/// Only a left mouse-up with LeftClickHides set fades the overlay out; other buttons pass
		/// straight to the base class. The base handler runs in both cases.
		/// </summary>
		public override void OnMouseUp(object sender, WinFormsInput.MouseEventArgs e)
		{
			if (e.Button != WinFormsInput.MouseButtons.Left || !this._leftClickHides)
			{
				base.OnMouseUp (sender, e);
				return;
			}
			this.FadeOut ();
			base.OnMouseUp (sender, e);
		}

		public override void OnMouseWheel(object sender, WinFormsInput.MouseEventArgs e)
		{
			FadeIn ();
			base.OnMouseWheel(sender, e);
		}

		/// <summary>
		/// The base runs first, then the event matching the new visibility is raised.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);
			if(Visible)
				RaiseShowHudEvent();
			else
				RaiseHideHudEvent();
		}

		/// <summary>
		/// While the trackbar or volume reports it cannot hide, the timer is reset every frame, so
		/// the overlay stays up. Otherwise it fades out once the timer has expired, but only if it
		/// is visible and not already fading.
		/// </summary>
		public override void FrameMove(DateTime currentTime)
		{
			base.FrameMove (currentTime);

			if(!_trackBar.CanHide() || !_volume.CanHide())
			{
				SetTimer();
				return;
			}

			if (TimerExpired() && Visible && !Fading)
			    FadeOut();
		}

		/// <summary>
		/// The cached regions follow child geometry, so they are dropped only when the new
		/// rectangle differs from the current bounds. Repeated calls with the same bounds keep the
		/// cache.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			// dispose of regions if bounds are changing
			if (new Rectangle(x, y, width, height) != Bounds)
			{
				if (_mainWindowRegion != null) 
				{
					_mainWindowRegion.Dispose();
					_mainWindowRegion = null;
				}
				if (_buttonWindowRegion != null) 
				{
					_buttonWindowRegion.Dispose();
					_buttonWindowRegion = null;
				}
				if (_volumeRegion != null) 
				{
					_volumeRegion.Dispose();
					_volumeRegion = null;
				}
			}
			base.SetBoundsCore (x, y, width, height);
		}

		/// <summary>
		/// Releases the cached regions after the base cleanup; CoveredRegion rebuilds them on the
		/// next read.
		/// </summary>
		public override void DeleteDeviceObjects(object sender, EventArgs e)
		{
			base.DeleteDeviceObjects (sender, e);
			
			// dispose of regions
			if (_mainWindowRegion != null) 
			{
				_mainWindowRegion.Dispose();
				_mainWindowRegion = null;
			}
			if (_buttonWindowRegion != null) 
			{
				_buttonWindowRegion.Dispose();
				_buttonWindowRegion = null;
			}
			if (_volumeRegion != null) 
			{
				_volumeRegion.Dispose();
				_volumeRegion = null;
			}
		}
		#endregion

		#region Overidden methods

		/// <summary>
		/// Messages already handled by the base class are ignored. SyncButtonsVisible runs for
		/// every unhandled message, not just the two mouse-activity ones.
		/// </summary>
		public override void OnSSMsg(SSMsgEvent msg)
		{
			base.OnSSMsg (msg);
			if( msg.Handled )
				return;

			switch (msg.Message)
			{
				case SSMsg.MouseActive:
					_mouseActive = true;
					break;

				case SSMsg.MouseInactive:
					_mouseActive = false;
					break;
			}
			SyncButtonsVisible();
		}
		#endregion

		#region Hud Overrideable protected methods

		/// <summary>
		/// Uses DateTime.Now, the same local clock SetTimer uses to compute HideTime.
		/// </summary>
		protected virtual bool TimerExpired()
		{
			return (HideTime <= DateTime.Now);
		}

		/// <summary>
		/// Brings the whole overlay in first if it is hidden or mid-fade, then shows the volume
		/// widget and starts its own timeout.
		/// </summary>
		protected virtual void TryToShowVolume()
		{
			if(!Visible || Fading)
				FadeIn();
			this._volume.FadeIn();
			this._volume.SetTimeout();
		}

		/// <summary>
		/// The strip is brought to the front before fading in so it draws above its siblings.
		/// </summary>
		protected virtual void SyncButtonsVisible()
		{
			if (this._mouseActive)
			{
				this._buttonWindow.BringToFront();
				this._buttonWindow.FadeIn ();
			}
			else
				this._buttonWindow.FadeOut ();
		}
		#endregion

		#region UI event Handlers

		private void OnPlayButtonClick(object sender, EventArgs e)
		{
			RaisePlayEvent();
		}

		private void OnPauseButtonClick(object sender, EventArgs e)
		{
			RaisePauseEvent();
		}

		private void OnStopButtonClick(object sender, EventArgs e)
		{
			RaiseStopEvent();
		}

		private void OnNextButtonClick(object sender, EventArgs e)
		{
			RaiseNextEvent();
		}

		private void OnPrevButtonClick(object sender, EventArgs e)
		{
			RaisePrevEvent();
		}

		private void OnFastForwardButtonClick(object sender, EventArgs e)
		{
			RaiseFastForwardEvent();
		}

		private void OnRewindButtonClick(object sender, EventArgs e)
		{
			RaiseRewindEvent();
		}

		private void OnOptionButtonClick(object sender, EventArgs e)
		{
			RaiseOptionEvent();
		}

		/// <summary>
		/// Only flips the shared mute flag; the mute and unmute buttons are swapped in
		/// OnVolumeChanged.
		/// </summary>
		private void OnMuteButtonClick(object sender, EventArgs e)
		{
			SingletonSoundCache.Instance.Mute = !SingletonSoundCache.Instance.Mute;
		}

		/// <summary>
		/// Every volume change, mute toggles included, brings the overlay and volume widget into
		/// view before the buttons are synced.
		/// </summary>
		private void OnVolumeChanged(object sender, RalnoVia.ViewScape.Services.VolumeEventArgs e)
		{
			TryToShowVolume();
			if (e.Mute)
			{
				this._muteButton.Visible = false;
				this._unmuteButton.Visible = true;
			}
			else
			{
				this._muteButton.Visible = true;
				this._unmuteButton.Visible = false;
			}
		}

		private void OnMuteMouseMove(object sender, WinFormsInput.MouseEventArgs e)
		{
			TryToShowVolume();
		}

		private void OnExitButtonClick(object sender, EventArgs e)
		{
			RaiseExitEvent();
		}

		/// <summary>
		/// ThumbTrack updates are skipped, so dragging sends no positions; a position is sent for
		/// other scroll types, such as the final one when the thumb is released. NewValue is
		/// widened to long.
		/// </summary>
		protected virtual void OnTrackBarScroll(object sender, ScrollEventArgs sea)
		{
			if( sea.Type == WinFormsInput.ScrollEventType.ThumbTrack )
				return;

			RaiseSetPositionEvent(sea.NewValue);
		}
		#endregion
	
		#region Event Declarations

		public event EventHandler Play;
		public event EventHandler Pause;
		public event EventHandler Stop;
		public event EventHandler Next;
		public event EventHandler Previous;
		public event EventHandler FastForward;
		public event EventHandler Rewind;
		public event EventHandler Option;
		public event EventHandler HideHud;
		public event EventHandler ShowHud;
		public event PositionEventHandler SetPosition;
		public event EventHandler Exit;

		/// <summary>
		/// Each Raise method returns early when nothing is subscribed.
		/// </summary>
		protected virtual void RaisePlayEvent()
		{
			if (Play == null)
				return;

			Play(this, EventArgs.Empty);
		}

		protected virtual void RaisePauseEvent()
		{
			if (Pause == null)
				return;

			Pause(this, EventArgs.Empty);
		}

		protected virtual void RaiseStopEvent()
		{
			if (Stop == null)
				return;

			Stop(this, EventArgs.Empty);
		}

		protected virtual void RaiseNextEvent()
		{
			if (Next == null)
				return;

			Next(this, EventArgs.Empty);
		}

		protected virtual void RaisePrevEvent()
		{
			if (Previous == null)
				return;

			Previous(this, EventArgs.Empty);
		}

		protected virtual void RaiseFastForwardEvent()
		{
			if (FastForward == null)
				return;

			FastForward(this, EventArgs.Empty);
		}

		protected virtual void RaiseRewindEvent()
		{
			if (Rewind == null)
				return;

			Rewind(this, EventArgs.Empty);
		}

		protected virtual void RaiseOptionEvent()
		{
			if (Option == null)
				return;

			Option(this, EventArgs.Empty);
		}

		/// <summary>
		/// Because of the early return, RaiseDirtyEvent runs only when ShowHud has subscribers;
		/// RaiseHideHudEvent behaves the same way.
		/// </summary>
		protected virtual void RaiseShowHudEvent()
		{
			if (ShowHud == null)
				return;

			ShowHud(this, EventArgs.Empty);
			RaiseDirtyEvent();
		}

		protected virtual void RaiseHideHudEvent()
		{
			if (HideHud == null)
				return;

			HideHud(this, EventArgs.Empty);
			RaiseDirtyEvent();
		}

		/// <summary>
		/// Wraps the trackbar value in PositionEventArgs for subscribers.
		/// </summary>
		protected virtual void RaiseSetPositionEvent(long position)
		{
			if (SetPosition == null)
				return;

			PositionEventArgs args = new PositionEventArgs(position);
			SetPosition(this, args);
		}

		protected virtual void RaiseExitEvent()
		{
			if (Exit == null)
				return;

			Exit(this, EventArgs.Empty);
		}
		#endregion
	}
}
