/*
 * Shows a list of photo file names as a timed slideshow with crossfades and slow pan animations,
 * with keyboard and hotbar controls for navigation, rotation, zoom and panning. Navigation only
 * sets _futureSelection and asks the full-photo cache to precache that photo and its neighbours.
 * FrameMove completes the switch once the cache holds the photo, and auto-advances after five idle
 * seconds unless paused. Each switch picks a new random pan path and keeps the previous animator,
 * so the outgoing photo keeps moving while it fades out. Render draws the outgoing and current
 * textures with complementary alpha under the same lock that FrameMove holds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using RalnoVia.Commands;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Input;

namespace RalnoVia.ViewScape.Widgets
{
	public class SlideShow : Window
	{
		/// <summary>
		/// TimeSpan ticks are 100 ns, so ten million ticks make one second. _timeout is compared
		/// with TimeSpan.Ticks and the animation span is built with the TimeSpan(long ticks)
		/// constructor, so every duration here is in ticks.
		/// </summary>
		private const int _ONE_SECOND						= 10000000;

		/// <summary>
		/// Idle time before FrameMove auto-advances: 50,000,000 ticks, or five seconds since
		/// _lastAction.
		/// </summary>
		private const int _DEFAULT_TIMEOUT				= 5 * _ONE_SECOND;
		private const int _DEFAULT_SWAP_TIME			= 1 * _ONE_SECOND;
		/// <summary>
		/// Length of each pan animation, seven seconds.
		/// </summary>
		private const int _DEFAULT_ANIMATION_SPAN		= 7 * _ONE_SECOND;

		/// <summary>
		/// Hotbar group shown while the slideshow is visible; HandleButtons ignores clicks from any
		/// other group and matches the button IDs below against ButtonID.
		/// </summary>
		private const string _HOTBAR_BUTTONS_ID			= "SlideShowButtons";

		private const string _PREVIOUS_BUTTON_ID			= "Previous";
		private const string _NEXT_BUTTON_ID			= "Next";
		private const string _PLAY_BUTTON_ID			= "Play";
		private const string _PAUSE_BUTTON_ID			= "Pause";
		private const string _ROTATE_CW_ID				= "RotateCW";
		private const string _ROTATE_CCW_ID				= "RotateCCW";
		private const string _ZOOM_IN_ID				= "ZoomIn";
		private const string _ZOOM_OUT_ID				= "ZoomOut";

		// Private members

		private const int _DEFAULT_PAN_INC				= 20;

		/// <summary>
		/// _lastFilename is the photo fading out and _currentFilename the one fading in; Render
		/// draws the first only while the two differ.
		/// </summary>
		private string _lastFilename						= null;
		private string _currentFilename						= null;

		private int _currentSelection					= 0;
		/// <summary>
		/// Index waiting to be shown once cached, or -1 when no switch is pending; FrameMove only
		/// auto-advances while it is negative.
		/// </summary>
		private int _futureSelection					= 0;

		private ArrayList _photos							= null;

		private int _timeout							= _DEFAULT_TIMEOUT;

		/// <summary>
		/// Starting at MinValue means the timeout has already expired on the first frame; switches,
		/// resizes, resumes and the photo controls reset it.
		/// </summary>
		private DateTime _lastAction						= DateTime.MinValue;

		/// <summary>
		/// Alpha values in 0..255, recomputed each frame from _fader so that they always sum to
		/// 255.
		/// </summary>
		private int _lastPhotoOpacity					= 0;
		private int _currentPhotoOpacity				= 255;

		private Rectangle _lastAnimationBounds				= new Rectangle();		// Bounds in previous animation frame
		private Rectangle _currentAnimationBounds			= new Rectangle();		// Bounds in this animation frame
		private Animator _animator 						= new Animator();
		/// <summary>
		/// Animator of the previous photo, kept so the outgoing photo continues its own pan during
		/// the crossfade.
		/// </summary>
		private Animator _lastAnimator						= new Animator();
		private Fader _fader								= new Fader();
		/// <summary>
		/// -1 matches no animation type, so the first random pick is never rejected.
		/// </summary>
		private int _lastAnimationType					= -1;
		private Random _rnd								= new Random();

		private bool _paused							= false;

		private int _panIncrement						= _DEFAULT_PAN_INC;
		private double _defaultZoom						= 1;
		/// <summary>
		/// Set by the DefaultZoom setter; once true, FinishPhotoSwitch applies _defaultZoom to each
		/// new photo and pauses the show.
		/// </summary>
		private bool _useDefaultZoom						= false;
		private bool _alignToTopLeft						= false;

		private ArrayList _prevPhotoKeys					= new ArrayList( GlobalKeys.Left );
		private ArrayList _nextPhotoKeys					= new ArrayList( GlobalKeys.Right );
		private ArrayList _togglePauseKeys				= new ArrayList( GlobalKeys.Toggle );

		/// <summary>
		/// Rotate, zoom, pan-left and pan-right start with empty lists, so those actions have no
		/// keys until their string setters run.
		/// </summary>
		private ArrayList _rotateLeftKeys					= new ArrayList();
		private ArrayList _rotateRightKeys				= new ArrayList();

		private ArrayList _zoomInKeys						= new ArrayList();
		private ArrayList _zoomOutKeys					= new ArrayList();

		private ArrayList _panUpKeys						= new ArrayList( GlobalKeys.Up );
		private ArrayList _panDownKeys						= new ArrayList( GlobalKeys.Down );
		private ArrayList _panLeftKeys					= new ArrayList();
		private ArrayList _panRightKeys					= new ArrayList();

		// Properties

		public ArrayList Photos
		{
			get
			{ 
				return _photos; 
			}
			// A null value is replaced by an empty list. Both file names are set to the first
			// photo, so no crossfade is drawn, and _futureSelection is set to 0 so FrameMove makes
			// the first switch (and picks an animation) once that photo is cached.
			set
			{ 
				if ( null != value )
				{
					_photos = value;
				}
				else
				{
					_photos = new ArrayList();
				}

				_currentSelection = 0;
				_lastFilename = null;
				_currentFilename = null;

				// With no photos the file names stay null, so Render draws nothing, and
				// PrecacheAroundFuture is skipped because it indexes the list.
				if ( 0 == _photos.Count )
				{
					return;
				}

				_lastFilename = (string) _photos[_currentSelection];
				_currentFilename = (string) _photos[_currentSelection];
				_futureSelection = _currentSelection;

				PrecacheAroundFuture();
			}
		}

		public int PanIncrement
		{
			get { return _panIncrement; }
			set { _panIncrement = value; }
		}

		public double DefaultZoom
		{
			get { return _defaultZoom; }
			// Any assignment, even 1, turns on the default-zoom path in FinishPhotoSwitch, which
			// also pauses the show on every photo switch.
			set { _useDefaultZoom = true; _defaultZoom = value; }
		}

		public bool AlignToTopLeft
		{
			get { return _alignToTopLeft; }
			set { _alignToTopLeft = value; }
		}

		public int Selection
		{
			get 
			{ 
				return _currentSelection; 
			}
			// Reads _photos.Count, so Photos must be assigned first. An out-of-range value, such
			// as -1 or 7 in a five-photo list, selects index 0. The chosen photo becomes both
			// current and last and is made the pending switch, as in the Photos setter.
			set 
			{ 
				// Index is out of bounds.
				if ( ( value < 0 ) || ( value >= _photos.Count ) )
				{
					_currentSelection = 0;
				}
				else
				{
					_currentSelection = value;
				}

				if ( 0 == _photos.Count )
				{
					return;
				}

				_lastFilename = (string) _photos[_currentSelection];
				_currentFilename = (string) _photos[_currentSelection];
				_futureSelection = _currentSelection;

				PrecacheAroundFuture();
			}
		}

		public bool Paused
		{
			get															{ return _paused; }
			set															{ _paused = value; }
		}

		public bool Animates
		{
			get
			{
				bool enabled;

				// Read from configuration on every call, so FrameMove picks up a change on the
				// next frame.
				SingletonConfig.Instance.GetPropertyAsBool( "SlideShowAnimation", out enabled );

				return enabled;
			}
		}

		/// <summary>
		/// Each key setter passes the current list and the text to InputHelpers.ParseKeys and
		/// stores the list that it returns.
		/// </summary>
		public string PrevPhotoKeys						{ set { _prevPhotoKeys = InputHelpers.ParseKeys( _prevPhotoKeys, value ); } }
		public string NextPhotoKeys						{ set { _nextPhotoKeys = InputHelpers.ParseKeys( _nextPhotoKeys, value ); } }
		public string TogglePauseKeys					{ set { _togglePauseKeys = InputHelpers.ParseKeys( _togglePauseKeys, value ); } }

		public string RotateLeftKeys					{ set { _rotateLeftKeys = InputHelpers.ParseKeys( _rotateLeftKeys, value ); } }
		public string RotateRightKeys					{ set { _rotateRightKeys = InputHelpers.ParseKeys( _rotateRightKeys, value ); } }

		public string ZoomInKeys						{ set { _zoomInKeys = InputHelpers.ParseKeys( _zoomInKeys, value ); } }
		public string ZoomOutKeys						{ set { _zoomOutKeys = InputHelpers.ParseKeys( _zoomOutKeys, value ); } }

		public string PanUpKeys							{ set { _panUpKeys = InputHelpers.ParseKeys( _panUpKeys, value ); } }
		public string PanDownKeys						{ set { _panDownKeys = InputHelpers.ParseKeys( _panDownKeys, value ); } }
		public string PanLeftKeys						{ set { _panLeftKeys = InputHelpers.ParseKeys( _panLeftKeys, value ); } }
		public string PanRightKeys						{ set { _panRightKeys = InputHelpers.ParseKeys( _panRightKeys, value ); } }

		// Methods

		public void Play()
		{
			// Only a real resume restarts the pan animation and the idle timer, so the next
			// auto-advance comes a full timeout after resuming; the hotbar buttons are resynced
			// either way.
			if ( true == Paused )
			{
				_animator.Reset( DateTime.Now );
				_lastAction = DateTime.Now;
				Paused = false;
			}

			SyncPlayPauseButtons();
		}

		public void Pause()
		{
			// Pausing stops the pan animation and auto-advance in FrameMove, but manual navigation
			// still switches photos once they are cached.
			Paused = true;

			SyncPlayPauseButtons();
		}

		public override void OnKeyDown( object sender, KeyEventArgs e )
		{
			// The lists are tested in this order and only the first match acts, so a key bound to
			// two actions triggers only the earlier one; unmatched keys leave e.Handled unchanged.
			if ( _prevPhotoKeys.Contains( e.KeyData ) )
			{
				PrevPhoto();
				e.Handled = true;
			}
			else if ( _nextPhotoKeys.Contains( e.KeyData ) )
			{
				NextPhoto();
				e.Handled = true;
			}
			else if ( _togglePauseKeys.Contains( e.KeyData ) )
			{
				PlayPause();
				e.Handled = true;
			}
			else if ( _rotateLeftKeys.Contains( e.KeyData ) )
			{
				RotateLeft();
				e.Handled = true;
			}
			else if ( _rotateRightKeys.Contains( e.KeyData ) )
			{
				RotateRight();
				e.Handled = true;
			}
			else if ( _zoomInKeys.Contains( e.KeyData ) )
			{
				ZoomIn();
				e.Handled = true;
			}
			else if ( _zoomOutKeys.Contains( e.KeyData ) )
			{
				ZoomOut();
				e.Handled = true;
			}
			else if ( _panUpKeys.Contains( e.KeyData ) )
			{
				PanUp();
				e.Handled = true;
			}
			else if ( _panDownKeys.Contains( e.KeyData ) )
			{
				PanDown();
				e.Handled = true;
			}
			else if ( _panLeftKeys.Contains( e.KeyData ) )
			{
				PanLeft();
				e.Handled = true;
			}
			else if ( _panRightKeys.Contains( e.KeyData ) )
			{
				PanRight();
				e.Handled = true;
			}
		}

		public override void FrameMove( DateTime currentTime )
		{
			base.FrameMove( currentTime );

			// The whole frame update holds the lock, so Render and the navigation methods see
			// selections, file names and bounds changed together.
			lock( this )
			{
				// Next Photo if nothing is going on
				DateTime now = currentTime;
				TimeSpan diff = now - _lastAction;

				// Example: with _lastAction 5.1 s ago, diff.Ticks is 51,000,000, which is above
				// 50,000,000, so the show advances. _lastAction stays unchanged until
				// FinishPhotoSwitch, so this test passes on every frame, but the _futureSelection
				// < 0 check stops repeated NextPhoto calls.
				if ( diff.Ticks > _timeout )
				{
					if ( ( false == Paused ) && ( _futureSelection < 0 ) )
					{
						NextPhoto();
					}
				}

				// Check for photo switch
				if ( ( _futureSelection >= 0 ) && 
					 ( _futureSelection < _photos.Count ) )
				{
					// The switch waits until the cache holds the target photo, so a slow load
					// keeps the old photo on screen; FinishPhotoSwitch then sets _futureSelection
					// back to -1.
					string filename = (string) _photos[_futureSelection];

					if ( true == SingletonFullPhotoCache.Instance.IsCached( filename ) )
					{
						FinishPhotoSwitch();
					}
				}

				// Fading
				_currentPhotoOpacity = _fader.Fade( currentTime );						
				// Crossfade: a fader value of 64 gives the new photo alpha 64 and the old photo
				// 191.
				_lastPhotoOpacity = 255 - _currentPhotoOpacity;

				// Repaints are requested here only while fading or animating.
				if ( true == _fader.Active( currentTime ) )
				{
					RaiseDirtyEvent();
				}
			
				if ( ( false == Animates ) || ( true == Paused ) )
				{
					// Without animation, both photos fill Bounds exactly.
					_lastAnimationBounds = Bounds;
					_currentAnimationBounds = Bounds;
				}
				else
				{
					// Animating
					_lastAnimationBounds = _lastAnimator.Animate( currentTime );
					// Both animators run at once: the outgoing photo keeps its previous path while
					// the new photo starts its own.
					_currentAnimationBounds = _animator.Animate( currentTime );

					if ( ( true == _lastAnimator.Active( currentTime ) ) ||
						 ( true == _animator.Active( currentTime ) ) )
					{
						RaiseDirtyEvent();
					}

					// Disable screensavers, powersavers, etc.
					VideoActiveMode videoActiveMode = VideoActiveMode.VideoAndSlideShow;
					string overrideValue;

					if ( SingletonConfig.Instance.GetPropertyAsString(
							"SystemPMOverride",
							out overrideValue ) )
					{
						// The override is parsed case-insensitively into VideoActiveMode, and
						// Enum.Parse throws if the value names no member. Only VideoAndSlideShow
						// raises the video-active event, while HideScreenSaver fires on every
						// animated frame.
						videoActiveMode = ( VideoActiveMode ) 
							Enum.Parse( typeof( VideoActiveMode ), overrideValue, true );
					}
					
					if ( videoActiveMode == VideoActiveMode.VideoAndSlideShow )
					{
						RaiseVideoActiveEvent();
					}

					StandardCommands.Application.HideScreenSaver.Fire();
				}
			}
		}

		public override void Render()
		{
			SSTexture tex;
			bool cached = false;

			lock( this )
			{
				// The outgoing photo is drawn first so the current one blends over it; it is
				// skipped when it is the same file, fully transparent, or not cached.
				if ( ( null != _lastFilename ) && 
					 ( _lastFilename != _currentFilename ) &&
					 ( _lastPhotoOpacity > 0 ) )
				{
					cached = SingletonFullPhotoCache.Instance.Get( _lastFilename, out tex );

					if ( true == cached )
					{
						DrawTextureToScale( tex, PanZoomBounds( _lastAnimationBounds, tex ), Color.FromArgb( _lastPhotoOpacity, 255, 255, 255 ), false );
					}
				}

				if ( null != _currentFilename )
				{
					cached = SingletonFullPhotoCache.Instance.Get( _currentFilename, out tex );

					if ( true == cached )
					{
						DrawTextureToScale( tex, PanZoomBounds( _currentAnimationBounds, tex ), Color.FromArgb( _currentPhotoOpacity, 255, 255, 255 ), false );
					}
				}
			}

			base.Render();
		}

		protected override void OnParentVisibleChanged( EventArgs e )
		{
			base.OnParentVisibleChanged( e );

			// Hidden
			if ( false == Visible )
			{
				return;
			}

			// Parent Hidden
			if ( false == Parent.Visible )
			{
				// A hidden parent cancels precaching and hides the hotbar group, as when this
				// window itself is hidden.
				Cleanup();
				return;
			}

			// When both this window and its parent are visible, the hotbar group is shown and the
			// stored paused state is re-applied, so the Play and Pause buttons match it.
			SingletonHotbar.Instance.ShowGroup( _HOTBAR_BUTTONS_ID );

			// Paused
			if ( true == _paused )
			{
				Pause();
				return;
			}

			// Play
			Play();
		}

		protected override void OnVisibleChanged( EventArgs e )
		{
			base.OnVisibleChanged( e );

			// Hide hotbar if we are Hidden
			if ( false == Visible )
			{
				Cleanup();
				return;
			}

			SingletonHotbar.Instance.ShowGroup( _HOTBAR_BUTTONS_ID );

			// Becoming visible always starts paused; SlideShowScreen calls Play afterwards when
			// its arguments ask for it.
			Pause();
		}

		public override void OnSSMsg( SSMsgEvent msg )
		{
			base.OnSSMsg( msg );

			if ( true == msg.Handled )
			{
				return;
			}

			// Hotbar clicks are ignored while the window is not shown, even when they come from
			// this group.
			if ( false == IsWindowShown() )
			{
				return;
			}

			SSMsg message = msg.Message;

			if ( message == SSMsg.HotbarClick )
			{
				// Only SSHotbarEvent carries the group and button IDs; other HotbarClick messages
				// are left unhandled.
				if ( ( msg is SSHotbarEvent ) == false )
				{
					return;
				}

				HandleButtons( msg as SSHotbarEvent );
				msg.Handled = true;
			}
		}

		protected override void SetBoundsCore( int x, int y, int width, int height )
		{
			base.SetBoundsCore( x, y, width, height );

			// Choose a new animation effect.
			SelectAnimation();

			// Restarting the idle timer stops a resize from triggering an immediate auto-advance;
			// SelectAnimation has already rebuilt the pan paths for the new Bounds and reset the
			// fader.
			_lastAction = DateTime.Now;
		}

		// Event Handlers

		public void OnNextPhotoButton( object sender, EventArgs e )
		{
			NextPhoto();
		}

		public void OnPrevPhotoButton( object sender, EventArgs e )
		{
			PrevPhoto();
		}

		public void OnPauseButton( object sender, EventArgs e )
		{
			Pause();
		}

		public void OnPlayButton( object sender, EventArgs e )
		{
			Play();
		}

		// Real methods

		private Rectangle PanZoomBounds( Rectangle target, SSTexture tex )
		{
			// Turns an animation rectangle into the rectangle actually drawn for tex, applying its
			// zoom and, when zoomed in, its clamped pan offset. A null texture or a zoom of
			// exactly 1 returns target unchanged.
			if ( null == tex )
			{
				return target;
			}

			if ( false == ( 1 != tex.Zoom ) )
			{
				return target;
			}

					// Inflate the rectangle to fit more.

			Point topLeft = target.Location;
			// The zoomed rectangle is centred on target: for target 0,0,800x600 and zoom 2 the
			// size is 1600x1200 at -400,-300, and for zoom 0.5 it is 400x300 at 200,150.
			Size zoomSize = new Size( (int) ( (double) target.Width * tex.Zoom ),
									  (int) ( (double) target.Height * tex.Zoom ) );
			
			topLeft.X += ( target.Width - zoomSize.Width ) / 2;
			topLeft.Y += ( target.Height - zoomSize.Height ) / 2;				

					// If we are zooming in then we can pan around.
			
			if ( tex.Zoom < 1 )
			{
				// Zoomed out, there is no pan: the smaller centred rectangle is returned and
				// OffCenter is ignored.
				return new Rectangle( topLeft, zoomSize );
			}
			
					// We are zoomed in, so bound check.

			Rectangle bounds = new Rectangle( topLeft, zoomSize );
			Rectangle fittedBounds = bounds;
			
			// fittedBounds is the part of the zoomed rectangle that the image covers at its aspect
			// ratio. For angles other than 0 and 180 degrees the ratio is inverted because width
			// and height swap, and a ratio of 0 or less keeps the whole rectangle.
			if ( tex.OriginalAspectRatio > 0 )
			{
				if ( ( (int) tex.Angle == 0 ) || ( ImageAngle.Rotate180 == tex.Angle ) )
				{
					fittedBounds = FindImageInRect( bounds, tex.OriginalAspectRatio );
				}
				else
				{
					fittedBounds = FindImageInRect( bounds, 1 / tex.OriginalAspectRatio );
				}
			}
			
			// The offset is clamped from target.Right - fittedBounds.Right up to target.X -
			// fittedBounds.X, and likewise vertically. With target 0..800 and fittedBounds
			// -400..1200 the range is -400..400: -400 puts the image's left edge at 0 and 400 puts
			// its right edge at 800. If the limits cross, the later check wins.
			Point off = tex.OffCenter;
			
			if ( off.X > ( target.X - fittedBounds.X ) )
			{
				off.X = ( target.X - fittedBounds.X );
			}

			if ( off.Y > ( target.Y - fittedBounds.Y ) )
			{
				off.Y = ( target.Y - fittedBounds.Y );
			}


			// The lower limits are applied second, so the Int32.MinValue offset set by
			// FinishPhotoSwitch lands on them, aligning the image's left and top edges with
			// target.
			if ( off.X <= ( target.Right - fittedBounds.Right ) )
			{
				off.X = ( target.Right - fittedBounds.Right );
			}

			if ( off.Y <= ( target.Bottom - fittedBounds.Bottom ) )
			{
				off.Y = ( target.Bottom - fittedBounds.Bottom );
			}
					
					// So we don't snap back to 0,0 remembering the updated value.

			tex.OffCenter = off;
			
			// Subtracting moves the image opposite to the offset, so a positive X shifts it left.
			topLeft.X -= off.X;
			topLeft.Y -= off.Y;
			
			return new Rectangle( topLeft, zoomSize );
		}

		private Rectangle FindImageInRect( System.Drawing.Rectangle target, double aspectRatio )
		{
			// Fit the aspect ratio in the rect.
			double rectAspectRatio = ( (double) target.Width / (double) target.Height );

			// Returns the largest rectangle of the given aspect ratio centred in target. A
			// 1600x1200 target (ratio 1.333) with ratio 1.0 is too wide: width 1600 * 1.0 / 1.333
			// = 1200 at X + 200. With ratio 2.0 it is too tall: height 1200 * 1.333 / 2.0 = 800 at
			// Y + 200.
			if ( rectAspectRatio == aspectRatio )
			{
				return target;
			}

			// Too wide
			if ( rectAspectRatio > aspectRatio )
			{
				// Center rect horizontally
				int width = (int) ( (double) target.Width * aspectRatio / rectAspectRatio );
				int left = target.X + ( ( target.Width - width ) / 2 );

				return new Rectangle( left, target.Y, width, target.Height );
			}

			// Too tall
			int height = (int) ( (double) target.Height * rectAspectRatio / aspectRatio );
			int top = target.Y + ( ( target.Height - height ) / 2 );

			return new Rectangle( target.X, top, target.Width, height );
		}

		// Handle hotbar buttons.

		private void HandleButtons( SSHotbarEvent msg )
		{
			// Null events and clicks from other groups are ignored; unknown button IDs fall
			// through to the empty default. RotateCW maps to RotateRight and RotateCCW to
			// RotateLeft.
			if ( null == msg )
			{
				return;
			}

			// If this is not our hotbar, we don't care.
			if ( msg.GroupID != _HOTBAR_BUTTONS_ID )
			{
				return;
			}

			switch( msg.ButtonID )
			{
				case _PREVIOUS_BUTTON_ID:					{ PrevPhoto(); break; }
				case _NEXT_BUTTON_ID:						{ NextPhoto(); break; }
				case _PLAY_BUTTON_ID:						{ Play(); break; }
				case _PAUSE_BUTTON_ID:						{ Pause(); break; }
				case _ROTATE_CW_ID:							{ RotateRight(); break; }
				case _ROTATE_CCW_ID:						{ RotateLeft(); break; }
				case _ZOOM_IN_ID:							{ ZoomIn(); break; }
				case _ZOOM_OUT_ID:							{ ZoomOut(); break; }
				default:									{ break; }
			}
		}

		// Update photo methods

		private void PrevPhoto()
		{
			// Only sets the pending index and starts precaching; FrameMove shows the photo once it
			// is cached. The change sound plays when the SlideShowSound setting is on.
			lock( this )
			{
				if ( 0 == _photos.Count )
				{
					return;
				}

				// SOUND
				bool enabled;

				SingletonConfig.Instance.GetPropertyAsBool( "SlideShowSound", out enabled );

				if ( enabled == true )
				{
					SingletonSoundCache.Instance.PlaySound( DefaultSoundList.PhotoChange );
				}

				// Wraps backwards: in a five-photo list, index 0 or any index past 4 goes to 4,
				// and index 3 goes to 2.
				_futureSelection = _currentSelection - 1;

				if ( ( _currentSelection <= 0 ) || ( _currentSelection > ( _photos.Count - 1 ) ) )
				{
					_futureSelection = _photos.Count - 1;
				}

				PrecacheAroundFuture();
			}
		}

		private void NextPhoto()
		{
			lock( this )
			{
				if ( 0 == _photos.Count )
				{
					return;
				}

				// SOUND
				bool enabled;

				SingletonConfig.Instance.GetPropertyAsBool( "SlideShowSound", out enabled );

				if ( enabled == true )
				{
					SingletonSoundCache.Instance.PlaySound( DefaultSoundList.PhotoChange );
				}

				// Wraps forwards: in a five-photo list, index 4 or any index outside 0..3 goes to
				// 0, and index 2 goes to 3.
				_futureSelection = _currentSelection + 1;

				if ( ( _currentSelection < 0 ) || ( _currentSelection >= ( _photos.Count - 1 ) ) )
				{
					_futureSelection = 0;
				}

				PrecacheAroundFuture();
			}
		}

		// This is called when cacheManager.Get( _photos[_futureSelection] )

		private void FinishPhotoSwitch()
		{
			// Called from FrameMove while its lock is held; Monitor locks are re-entrant, so this
			// nested lock does not block. The current photo becomes the fading-out photo, the
			// pending index becomes current, _futureSelection returns to -1 and the idle timer
			// restarts.
			lock( this )
			{
				// Choose a new animation effect.
				SelectAnimation();

				_lastFilename = _currentFilename;
				_currentFilename = (string) _photos[_futureSelection];
				_lastAction = DateTime.Now;

				_currentSelection = _futureSelection;
				_futureSelection = -1;

				// Don't bother getting the photo, since this is not always cheap.

				if ( ( false == _useDefaultZoom ) && ( false == _alignToTopLeft ) )
				{
					// Without a default zoom or top-left alignment nothing more is needed;
					// otherwise the show pauses on every switch and the new texture is adjusted.
					return;
				}

				Pause();

				SSTexture tex;
				bool cached = SingletonFullPhotoCache.Instance.Get( _currentFilename, out tex );

				if ( ( false == cached ) || ( null == tex ) )
				{
					return;
				}

				if ( _useDefaultZoom )
				{
					// The default zoom overwrites any zoom already set on this texture.
					tex.Zoom = _defaultZoom;
				}

				// Alignment matters only when zoomed in, because PanZoomBounds ignores OffCenter
				// at zoom 1 or less.
				if ( tex.Zoom <= 1 )
				{
					return;
				}

				if ( ( ! _alignToTopLeft ) == true )
				{
					return;
				}

				// Int32.MinValue on both axes lies below any allowed offset, so PanZoomBounds
				// clamps it to the lower limits and stores the result, which shows the image's
				// top-left corner.
				tex.OffCenter = new Point( Int32.MinValue, Int32.MinValue );
			}
		}

		private void PrecacheAroundFuture()
		{
			// Kill previous precaching.

			SingletonFullPhotoCache.Instance.ClearPrecacheRequests();

			// Requires a valid _futureSelection in a non-empty list, because it indexes _photos
			// directly. Earlier requests are dropped, then the target and one neighbour on each
			// side are queued, wrapping at the ends: in five photos, index 0 queues 0, 4 and 1,
			// and index 4 queues 4, 3 and 0.
			string filename = (string) _photos[_futureSelection];
			SingletonFullPhotoCache.Instance.Precache( filename );

			int index1 = _futureSelection - 1;

			if ( ( index1 < 0 ) || ( index1 >= ( _photos.Count - 1 ) ) )
			{
				index1 = _photos.Count - 1;
			}

			filename = (string) _photos[index1];
			SingletonFullPhotoCache.Instance.Precache( filename );

			int index2 = _futureSelection + 1;

			if ( ( index2 < 0 ) || ( index2 >= _photos.Count ) )
			{
				index2 = 0;
			}

			filename = (string) _photos[index2];
			SingletonFullPhotoCache.Instance.Precache( filename );
		}

		private void SelectAnimation()
		{
			// Compute an image a bit bigger than our area
			// That way we can move the image around while not exposing black border.
			// Choose random values 

			Rectangle target = new Rectangle( 0, 0, 100, 100 );		// Default values, should never be used.

			// The pan rectangle is 10% larger than Bounds, using integer division: 800x600 becomes
			// 880x660, which leaves 80 by 60 pixels of travel.
			target.Width = Bounds.Width + Bounds.Width / 10;		// Other dimension doesn't matter, just need to know proper ratio.
			target.Height = Bounds.Height + Bounds.Height / 10;

			// Random
			int anim = 0;

			// Get new animation type that is different than the last one.

			while ( true )
			{
				// Redraws until the type differs from the previous one, so the same path never
				// plays twice in a row.
				anim = GenerateRandom( 0, 7 );

				if ( anim != _lastAnimationType )
				{
					break;
				}
			}

			_lastAnimationType = anim;

			// Keep track of last, so we can animate on top of each other.

			_lastAnimator = _animator;
			_animator = new Animator();

			// The new animator starts now and the fader restarts, so every photo switch or resize
			// begins a fresh crossfade.
			_animator.AnimationSpan = new TimeSpan( _DEFAULT_ANIMATION_SPAN );
			_animator.Reset( DateTime.Now );
			_fader.Reset( DateTime.Now );

			// All offsets are zero or negative, so the enlarged rectangle covers Bounds at both
			// ends. With Bounds 800x600 (target 880x660), case 0 moves from (0,-30) to (-80,-30),
			// a horizontal pan at the vertical centre, and case 3 moves diagonally from (-80,-60)
			// to (0,0).
			switch( anim )
			{
				// 2 - Start = Left Middle, End = Right Middle
				// Vertical Only
				case 0:
				{
					_animator.Start = new Rectangle( 0, 
													 -( ( target.Height - Bounds.Height ) / 2 ), 
													 target.Width, target.Height );

					_animator.End = new Rectangle( -( target.Width - Bounds.Width ), 
												   -( ( target.Height - Bounds.Height ) / 2 ),
												   target.Width, target.Height );

					break;
				}

				// 2 - Start = Left Top, End = Right Bottom
				// Vertical only
				case 1:
				{
					_animator.Start = new Rectangle( 0, 
													 -( target.Height - Bounds.Height ), 
													 target.Width, target.Height );

					_animator.End = new Rectangle( -( target.Width - Bounds.Width ), 
												   0,
												   target.Width, target.Height );

					break;
				}

				// 2 - Start = Middle Top, End = Middle Bottom
				// Horizontal only
				case 2:
				{
					_animator.Start = new Rectangle( -( ( target.Width - Bounds.Width ) / 2 ), 
													 -( target.Height - Bounds.Height ), 
													 target.Width, target.Height );

					_animator.End = new Rectangle( -( ( target.Width - Bounds.Width ) / 2 ), 
												   0,
												   target.Width, target.Height );

					break;
				}

				// Start = Right Top, End = Left Bottom
				// Both Vertical and Horizontal
				case 3:
				{
					_animator.Start = new Rectangle( -( target.Width - Bounds.Width ), 
													 -( target.Height - Bounds.Height ), 
													 target.Width, target.Height );

					_animator.End = new Rectangle( 0, 
												   0,
												   target.Width, target.Height );

					break;
				}

				// 2 - Start = Right Middle, End = Left Middle
				// Vertical only
				case 4:
				{
					_animator.Start = new Rectangle( -( target.Width - Bounds.Width ), 
													 -( ( target.Height - Bounds.Height ) / 2 ), 
													 target.Width, target.Height );

					_animator.End = new Rectangle( 0, 
												   -( ( target.Height - Bounds.Height ) / 2 ),
												   target.Width, target.Height );
					break;
				}

				// 2 - Start = Right Bottom, End = Left Top
				// Vertical only
				case 5:
				{
					_animator.Start = new Rectangle( -( target.Width - Bounds.Width ), 
													 0, 
													 target.Width, target.Height );

					_animator.End = new Rectangle( 0, 
												   -( target.Height - Bounds.Height ),
												   target.Width, target.Height );
					break;
				}

				// 2 - Start = Middle Bottom, End = Middle Top
				// Horizontal only
				case 6:
				{
					_animator.Start = new Rectangle( -( ( target.Width - Bounds.Width ) / 2 ), 
													 0, 
													 target.Width, target.Height );

					_animator.End = new Rectangle( -( ( target.Width - Bounds.Width ) / 2 ), 
												   -( target.Height - Bounds.Height ),
												   target.Width, target.Height );
					break;
				}

				// Start = Left Bottom, End = Right Top
				// Both Vertical and Horizontal
				case 7:
				{
					_animator.Start = new Rectangle( 0, 
													 0, 
													 target.Width, target.Height );

					_animator.End = new Rectangle( -( target.Width - Bounds.Width ), 
												   -( target.Height - Bounds.Height ),
												   target.Width, target.Height );
					break;
				}

				default:
				{
					// Same path as case 0.
					_animator.Start = new Rectangle( 0, 
													 -( ( target.Height - Bounds.Height ) / 2 ), 
													 target.Width, target.Height );

					_animator.End = new Rectangle( -( target.Width - Bounds.Width ), 
												   -( ( target.Height - Bounds.Height ) / 2 ),
												   target.Width, target.Height );
					break;
				}
			}
		}

		private int GenerateRandom( int min, int max )
		{
			// NextDouble is in [0, 1), so the truncated result runs from min to max - 1:
			// GenerateRandom(0, 7) gives 0 through 6.
			return (int) ( ( _rnd.NextDouble() * ( max - min ) ) + min );
		}

		#region Controls

		// Photo Display controls

		private void PlayPause()
		{
			// Toggles through Play and Pause, so the animator reset and the button sync still
			// happen.
			if ( true == Paused )
			{
				Play();
			}
			else
			{
				Pause();
			}
		}

		private void RotateLeft()
		{
			SSTexture tex;

			// Acts only on the cached texture of the current photo and does nothing when it is not
			// cached.
			bool cached = SingletonFullPhotoCache.Instance.Get( _currentFilename, out tex );

			if ( ( false == cached ) || ( null == tex ) )
			{
				return;
			}

			tex.RotateLeft();

			// Resetting _lastAction after each control restarts the auto-advance countdown, so the
			// show does not move on right after the user acts; the zoom and pan controls below do
			// the same.
			_lastAction = DateTime.Now;
		}

		private void RotateRight()
		{
			SSTexture tex;

			bool cached = SingletonFullPhotoCache.Instance.Get( _currentFilename, out tex );

			if ( ( false == cached ) || ( null == tex ) )
			{
				return;
			}

			tex.RotateRight();

			_lastAction = DateTime.Now;
		}

		private void ZoomIn()
		{
			SSTexture tex;

			bool cached = SingletonFullPhotoCache.Instance.Get( _currentFilename, out tex );

			if ( ( false == cached ) || ( null == tex ) )
			{
				return;
			}

			// A false result plays the NoMove sound, and the idle timer is reset either way.
			cached = tex.ZoomIn();

			if ( ! cached )
			{
				SingletonSoundCache.Instance.PlaySound( DefaultSoundList.NoMove );
			}

			_lastAction = DateTime.Now;
		}

		private void ZoomOut()
		{
			SSTexture tex;

			bool cached = SingletonFullPhotoCache.Instance.Get( _currentFilename, out tex );

			if ( ( false == cached ) || ( null == tex ) )
			{
				return;
			}

			cached = tex.ZoomOut();

			if ( ! cached )
			{
				SingletonSoundCache.Instance.PlaySound( DefaultSoundList.NoMove );
			}

			_lastAction = DateTime.Now;
		}

		private void PanUp()
		{
			SSTexture tex;

			bool cached = SingletonFullPhotoCache.Instance.Get( _currentFilename, out tex );

			if ( ( false == cached ) || ( null == tex ) )
			{
				return;
			}

			// Moves by _panIncrement, which is 20 unless PanIncrement has been set.
			tex.PanUp( _panIncrement );

			_lastAction = DateTime.Now;
		}

		private void PanDown()
		{
			SSTexture tex;

			bool cached = SingletonFullPhotoCache.Instance.Get( _currentFilename, out tex );

			if ( ( false == cached ) || ( null == tex ) )
			{
				return;
			}

			tex.PanDown( _panIncrement );

			_lastAction = DateTime.Now;
		}

		private void PanLeft()
		{
			SSTexture tex;

			bool cached = SingletonFullPhotoCache.Instance.Get( _currentFilename, out tex );

			if ( ( false == cached ) || ( null == tex ) )
			{
				return;
			}

			tex.PanLeft( _panIncrement );

			_lastAction = DateTime.Now;
		}

		private void PanRight()
		{
			SSTexture tex;

			bool cached = SingletonFullPhotoCache.Instance.Get( _currentFilename, out tex );

			if ( ( false == cached ) || ( null == tex ) )
			{
				return;
			}

			tex.PanRight( _panIncrement );

			_lastAction = DateTime.Now;
		}

		#endregion

		#region Hostbar visibility managment

		// Cleanup photo cache request, and hide hotbar.
		private void Cleanup()
		{
			// Cancel all pending cache requests.
			SingletonFullPhotoCache.Instance.ClearPrecacheRequests();

			// Hide buttons.
			SingletonHotbar.Instance.HideGroup( _HOTBAR_BUTTONS_ID );
		}

		private void SyncPlayPauseButtons()
		{
			// Shows only the button for the opposite action: Play while paused, Pause while
			// playing.
			if ( _paused )
			{
				SingletonHotbar.Instance.ShowButton( _HOTBAR_BUTTONS_ID, _PLAY_BUTTON_ID );
				SingletonHotbar.Instance.HideButton( _HOTBAR_BUTTONS_ID, _PAUSE_BUTTON_ID );
			}
			else
			{
				SingletonHotbar.Instance.ShowButton( _HOTBAR_BUTTONS_ID, _PAUSE_BUTTON_ID );
				SingletonHotbar.Instance.HideButton( _HOTBAR_BUTTONS_ID, _PLAY_BUTTON_ID );
			}
		}

		#endregion
	}
}
