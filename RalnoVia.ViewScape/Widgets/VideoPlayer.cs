using System;
using System.Collections;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RalnoVia.Commands;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.DirectShow;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
    /// Extremely experimental.  Use at your own discretion
    /// </summary>
	public class VideoPlayer : AnimationWindow
	{
		// resetting a video player's options
		public static readonly Command ResetOptionsCmd = SingletonCommandManager.Instance.Register("VideoPlayer.ResetOptions");

		// config defines
		public const string ASPECT_RATIO_CONFIG = "VideoAspectRatio";
		public const string MPEG2_ASPECT_RATIO_CONFIG = "Mpeg2AspectRatioControl";

        // used to create windows with direct show rendering targets
        private const int WS_CHILD		        = 0x40000000;	//window is a child window.
	    private const int WS_CLIPCHILDREN	    = 0x02000000;	//does not draw into child windows
	    private const int WS_CLIPSIBLINGS	    = 0x04000000;	//does not draw into it's sibling windows

		// error values returned from direct show
		private const int VFW_S_DUPLICATE_NAME  = 0x00004022;   // 16418

		// constants used in converting normalized volume to decibels
		private const int _MUTE_VOLUME   = -10000;
		private const int _MIN_VOLUME    = -4000;
		private const int _MAX_VOLUME    = 0;

		// seeking timing constants
		private const long _SEEK_ONE           = 20000000;   // 2 seconds
		private const long _SEEK_TWO           = 200000000;  // 20 seconds
		private const long _SEEK_THREE         = 600000000;	 // 60 seconds
		private const long _MIN_POSITION       = 0;

		// default skip interval - 1.0 seconds
		private const long _DEFAULT_SEEK_INTERVAL = 10000000;

		// configuration constants
		private const string _FF_TEXT = "FF";			// fast forward text				
		private const string _RW_TEXT = "RW";			// rewind text
		private const string _PLAY_TEXT = "Play";		// play text
		private const string _PAUSE_TEXT = "Pause";		// pause text
		private const string _STOP_TEXT = "Stop";		// stop text

		// error handling constants
		private const string _ERROR_MSG = "Unable to play the selected file";
		private const int    _ERROR_DIALOG_TIMEOUT_MS = 15000;

        // end of video constants
		private const string _RETURN_TEXT               = "Return to the previous screen";
        private const string _RESTART_TEXT              = "Restart playback of this file";
		private const int    _END_DIALOG_TIMEOUT_MS     = 15000;

		// enum for various classes that may be returned by OpenFile
		public enum GraphBuildStatus {OK,FilterCreationFailure,FilterUseFailure,InvalidFilter,InvalidMedia,DirectShowFailure,AlreadyOpen,TurnOffMpeg2AR,UnknownFailure,WmpAssert};

		// the aspect ratio modes the player supports
		public enum AspectRatio {Auto,Stretch,FourByThree,SixteenByNine,Letterboxed};

		// data members
		protected bool				        _initialized;	// is initialized?
		protected bool				        _open;	        // open?
		protected IGraphBuilder		        _graph;	        // the filter graph manager
		protected IMediaControl		        _control;	    // media control
		protected IMediaEventEx		        _mediaEvent;	// media event
		protected IMediaSeeking		        _seeking;       // media seeking
		protected IVideoWindow		        _video;	        // video window
		protected MoviePanel                _renderTarget;  // the intended render target
		protected int				        _rotCookie;	    // cookie for graph editing app
		protected Hud			            _hud;
		protected long                      _lastSeekPosition;
		protected DateTime                  _lastSeekTime;
		protected PlayRate                  _seekRate;		// the actual seeking rate
		protected long			            _skipFDuration;	// skip forward amount
		protected long			            _skipBDuration;	// skip backward amount
		protected long		                _seekInterval;	// time between seek position updates
		protected FilterState		        _graphState;	// the state of our filter graph
		protected FilterState		        _seekingState;	// the state of our filter graph the last time we seeked
		protected int				        _cancelID;              // id assigned to the cancel command
		protected int                       _aspectRatioID;         // id assigned to the aspect ratio command
		protected int                       _resetID;               // id assigned to the reset command

		// cut list from the RalnoViaDVD service
		protected SSCutList			        _cutList;

		// error handling data members
		protected MenuBox			        _errorDialog;

		// options
		protected OptionListItem           _aspectRatioOption;

		// end of video data members
		protected MenuBox			        _endDialog;		// return / restart dialog
		protected int				        _restartIndex;	// index of the restart item
		protected int				        _returnIndex;	// index of the exit item

		// keep track of this so we can clean up if the rendertarget changes size
		protected int                       _windowLeft;
		protected int                       _windowTop;

		// keys used to control our player's behavior
		protected ArrayList	_exitKeys;
		protected ArrayList	_playKeys;
		protected ArrayList _pauseKeys;
		protected ArrayList	_stopKeys;
		protected ArrayList	_skipForwardKeys;
		protected ArrayList	_skipBackwardKeys;
		protected ArrayList	_rewindKeys;
		protected ArrayList	_fastForwardKeys;
		protected ArrayList _nextSChapKeys;
		protected ArrayList _prevSChapKeys;

		/// <summary>
		/// The HUD
		/// </summary>
		[DefaultSkinnable()]
		public Hud Hud
		{
			get{return _hud;}
		}

		/// <summary>
		/// Current position, in REFFERENCE_TIME units.
		/// 1 REFFERENCE_TIME = 1e-7 seconds
		/// This can be read while running.
		/// </summary>
		public virtual long Position
		{
			get
			{
				long filterPosition = 0;
				lock(this)
				{
					try
					{
						if(_seeking != null)
						{
							int retVal = _seeking.GetCurrentPosition(out filterPosition);
							if(retVal < 0)
							{
								Logging.WriteLog("VideoPlayer::Position (get) was unable to get the current position from the IMediaSeeking interface");
								filterPosition = 0;
							}
						}
					}
					catch(Exception e)
					{
						Logging.WriteLog("VideoPlayer::Position (get) failed (" + e.Message + ")");
					}
				}
				return filterPosition;
			}
			set
			{
				lock(this)
				{
					try
					{
						if(_seeking == null)
						{
							Logging.WriteLog("VideoPlayer::Position (set) called without a seeking interface yet");
							return;
						}

						// get the current positions
						long filterStop, filterPosition;
						int retVal = _seeking.GetPositions(out filterPosition, out filterStop);
						if(retVal < 0)
						{
							Logging.WriteLog("VideoPlayer::Position (set) was unable to get the current position");
							return;
						}

						// don't set if we don't have to
						if(filterPosition == value)
						{
							return;
						}

						// build the new start and stop times and record the current state
						// stop must stay the same
						DsOptInt64 startFilterPosition = new DsOptInt64(value);
						DsOptInt64 stopFilterPosition = new DsOptInt64(filterStop);
						FilterState tempGraphState = GraphState;

						// stop the graph
						retVal = _control.Stop();
						if(retVal < 0)
						{
							Logging.WriteLog("VideoPlayer::Position (set) was unable to stop the graph");
							return;
						}

						// set the new start positions
						retVal = _seeking.SetPositions(startFilterPosition, SeekingFlags.AbsolutePositioning, stopFilterPosition, SeekingFlags.AbsolutePositioning);
						if(retVal < 0)
						{
							Logging.WriteLog("VideoPlayer::Position (set) was unable to set the next positions");
							return;
						}

						// don't restart if it wasn't running
						if(tempGraphState == FilterState.StateStopped)
						{
							return;
						}

						// start the graph again
						retVal = _control.Run();
						if(retVal < 0)
						{
							Logging.WriteLog("VideoPlayer::Position (set) was unable to restart the graph");
							return;
						}

						// pause the graph again if it was paused
						if(tempGraphState == FilterState.StatePaused)
						{
							retVal = _control.Pause();
							if(retVal < 0)
							{
								Logging.WriteLog("VideoPlayer::Position (set) was unable to pause the graph after restarting it");
								return;
							}
							_graphState = FilterState.StatePaused;  // since we sent a Pause() directly to the control interface
						}
					}
					catch(Exception e)
					{
						Logging.WriteLog("VideoPlayer::Position (set) was unable to set the position for an unknown reason (" + e.Message + ")");
                        return;
					}
				}
			}
		}

		/// <summary>
		/// A formatted string representing the interval since the beginning of the video/sound clip.
		/// </summary>
		public string PositionString
		{
			get
			{
                string timeString = FormatTime(Position);
                if (timeString.StartsWith("0"))
                {
                    timeString = timeString.Remove(0, 1);
                }
                return timeString;
			}
		}

		/// <summary>
		/// Total length, in REference_TIME units.
		/// 1 REFFERENCE_TIME = 1e-7 seconds
		/// This can be read while running.
		/// </summary>
		public virtual long Duration
		{
			get
			{
				long duration = 0;
				try
				{
					if(_seeking != null)
					{
						int retVal = _seeking.GetDuration(out duration);
						if(retVal < 0)
						{
							Logging.WriteLog("VideoPlayer::Duration (get) was unable to get the duration from the IMediaSeeking interface");
							duration = 0;
						}
					}
				}
				catch(Exception e)
				{
					Logging.WriteLog("VideoPlayer::Duration (set) was unable to set the position for an unknown reason (" + e.Message + ")");
				}
				return duration;
			}
		}

		//// <summary>
		/// A formatted string representing the duration of the video/sound clip.
		/// </summary>
		public string DurationString
		{
			get
			{
				string timeString = FormatTime(Duration);
                if (timeString.StartsWith("0"))
                {
                    timeString = timeString.Remove(0, 1);
                }
                return timeString;
			}
		}

		/// <summary>
		/// Current seek rate.
		/// Negative values => rewind
		/// Positive values => fast forward
		/// Range: [-3..3]
		/// This can be read while running.
		/// </summary>
		public int Rate
		{
			get{return _seekRate.Rate;}
		}

		/// <summary>
		/// Emulate seeking, the amount of time between pos updates in hundred nanoseconds
		/// </summary>
		public long SeekInterval
		{
			get{return _seekInterval;}
			set{_seekInterval = value;}
		}

		/// <summary>
		/// A detailed error message when file playability could not be determined
		/// </summary>
		[DefaultSkinnable()]
		public MenuBox ErrorDialog
		{
			get {return _errorDialog;}
		}

		/// <summary>
		/// Used when the end of the file/clip has been reached
		/// </summary>
		[DefaultSkinnable()]
		public MenuBox EndDialog
		{
			get {return _endDialog;}
		}

		/// <summary>
		/// Declares the keys required to exit this player from RalnoVia TV without causing an error.
		/// </summary>
		public string ExitKeys
		{
			set{_exitKeys = InputHelpers.ParseKeys(_exitKeys, value);}
		}

		/// <summary>
		/// Declares the keys required to (re)start playback.
		/// </summary>
		public string PlayKeys
		{
			set{_playKeys = InputHelpers.ParseKeys(_playKeys, value);}
		}

		/// <summary>
		/// Declares the keys required to pause playback.
		/// </summary>
		public string PauseKeys
		{
			set{_pauseKeys = InputHelpers.ParseKeys(_pauseKeys, value);}
		}

		/// <summary>
		/// Declares the keys required to stop playback.
		/// </summary>
		public string StopKeys
		{
			set{_stopKeys = InputHelpers.ParseKeys(_stopKeys, value);}
		}

		/// <summary>
		/// Declares the keys required to jump forward the skip forward duration.
		/// </summary>
		public string SkipForwardKeys
		{
			set{_skipForwardKeys = InputHelpers.ParseKeys(_skipForwardKeys, value);}
		}

		/// <summary>
		/// Declares the keys required to jump backward the skip backward duration.
		/// </summary>
		public string SkipBackwardKeys
		{
			set{_skipBackwardKeys = InputHelpers.ParseKeys(_skipBackwardKeys, value);}
		}

		/// <summary>
		/// Declares the keys required to increase rewinding speed/start rewinding.
		/// </summary>		
		public string RewindKeys
		{
			set{_rewindKeys = InputHelpers.ParseKeys(_rewindKeys, value);}
		}

		/// <summary>
		/// Declares the keys required to increase fast-forwarding speed/start fast-forwarding.
		/// </summary>
		public string FastForwardKeys
		{
			set{_fastForwardKeys = InputHelpers.ParseKeys(_fastForwardKeys, value);}
		}
		/// <summary>
		/// Declares the keys required to skip forward to the next smart chapter.
		/// </summary>
		public string NextSChapKeys
		{
			set{_nextSChapKeys = InputHelpers.ParseKeys(_nextSChapKeys, value);}
		}
		/// <summary>
		/// Declares the keys required to skip backward to the previous smart chapter.
		/// </summary>
		public string PrevSChapKeys
		{
			set{_prevSChapKeys = InputHelpers.ParseKeys(_prevSChapKeys, value);}
		}

		/// <summary>
		/// Protect direct access to the underlying render panel
		/// </summary>
		protected Control RenderTarget
		{
			get{return _renderTarget;}
			set{_renderTarget = (MoviePanel)value;}
		}

		/// <summary>
		/// Provide a clean way to get the underlying Direct Show state
		/// </summary>
		protected FilterState GraphState
		{
			get{return _graphState;}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public VideoPlayer()
		{
			// data member initialization
			_initialized		    = false;
			_open				    = false;
			_graph				    = null;
			_control			    = null;
			_mediaEvent			    = null;
			_seeking			    = null;
			_video				    = null;
			_renderTarget		    = null;
			_rotCookie			    = -1;
			_hud				    = null;
			_lastSeekPosition	    = 0;
			_seekRate 			    = null;
			_skipFDuration		    = 300000000;	// 30 seconds
			_skipBDuration		    = 70000000;	// 7 seconds
			_seekInterval		    = _DEFAULT_SEEK_INTERVAL;
			_graphState			    = FilterState.StateStopped;
			_seekingState		    = FilterState.StateRunning;
			_cancelID 			    = -1;
            _aspectRatioID          = -1;
            _resetID                = -1;

			// key lists
			_exitKeys			    = new ArrayList();
			_playKeys			    = new ArrayList();
			_pauseKeys			    = new ArrayList();
			_stopKeys			    = new ArrayList();
			_skipForwardKeys	    = new ArrayList();
			_skipBackwardKeys	    = new ArrayList();
			_rewindKeys			    = new ArrayList();
			_fastForwardKeys	    = new ArrayList();
			_nextSChapKeys		    = new ArrayList();
			_prevSChapKeys		    = new ArrayList();

			// must have an rendering target before
			// anything else so it doesn't get clobbered
			CreateRenderTarget();

			// create the play rate
			_seekRate = new PlayRate();
			
			// watch for resizing events
			RenderTarget.Resize += new System.EventHandler(OnWindowResize);

			// watch for events on the window
			RenderTarget.MouseMove += new System.Windows.Forms.MouseEventHandler(OnRenderTargetMouseMove);
			RenderTarget.MouseDown += new MouseEventHandler(OnRenderTargetMouseDown);
			RenderTarget.MouseUp += new System.Windows.Forms.MouseEventHandler(OnRenderTargetMouseUp);

			// create the cut list
			_cutList = new SSCutList();

			// create the HUD and pass the cut list to the trackbar
			_hud = new Hud();
			_hud.TrackBar.CutList = _cutList;
			_hud.Bounds = this.Bounds;
			_hud.Visible = true;
			Add(_hud);
			_hud.Focus();

			// watch the events on the HUD
			_hud.Play       += new EventHandler(OnPlayClick);
            _hud.Pause      += new EventHandler(OnPauseClick);
			_hud.Stop       += new EventHandler(OnStopClick);
            _hud.Next       += new System.EventHandler(OnNextClick);
            _hud.Previous   += new System.EventHandler(OnPreviousClick);
			_hud.FastForward += new EventHandler(OnFastForwardClick);
			_hud.Rewind     += new EventHandler(OnRewindClick);
			_hud.Option     += new EventHandler(OnOptionClick);
			_hud.Exit       += new EventHandler(OnExitClick);
			_hud.SetPosition += new PositionEventHandler(OnHudSetPosition);
			
			// initialize and add the generic error dialog
			_errorDialog = new MenuBox();
			_errorDialog.Message = _ERROR_MSG;
			_errorDialog.AddMenuItem(_RETURN_TEXT);
			_errorDialog.Executed += new MenuBoxEventHandler(OnErrorDialogExecuted);
			_errorDialog.Canceled += new MenuBoxEventHandler(OnErrorDialogCanceled);
			_errorDialog.Timeout  += new EventHandler(OnErrorDialogTimeout);
			_errorDialog.Visible  = false;
			Add(_errorDialog);

			// initialize and add the end of file dialog
			_endDialog = new MenuBox();
			_endDialog.AddMenuItem(_RETURN_TEXT, out _returnIndex);
			_endDialog.AddMenuItem(_RESTART_TEXT, out _restartIndex);
			_endDialog.Executed +=new MenuBoxEventHandler(OnEndDialogExecuted);
			_endDialog.Canceled +=new MenuBoxEventHandler(OnEndDialogCanceled);
			_endDialog.Timeout += new EventHandler(OnEndDialogTimeout);
			_endDialog.Visible = false;
			Add(_endDialog);

            // watch for sound events
            SingletonSoundCache.Instance.VolumeChanged += new SoundCache.VolumeEventHandler(OnVolumeChanged);

			// set the base command keys assuming no secondary command keys are specified
			_exitKeys.AddRange(GlobalKeys.Exit);
            _playKeys.Add(Keys.P);
			_pauseKeys.Add(Keys.Space);
			_stopKeys.Add(Keys.S);
			_skipForwardKeys.Add(Keys.OemPeriod);
			_skipBackwardKeys.Add(Keys.Oemcomma);
			_fastForwardKeys.Add(Keys.OemQuotes);
			_rewindKeys.Add(Keys.OemSemicolon);
			_nextSChapKeys.Add(Keys.Up);
			_nextSChapKeys.Add(Keys.PageUp);
			_prevSChapKeys.Add(Keys.Down);
			_prevSChapKeys.Add(Keys.PageDown);

            // the hud shouldn't cover the video itself
            this.PaintChildrenOverOverlay = true;

			// get the aspect ratio option
			CommandExecuteArgs mycea = new CommandExecuteArgs(new string[]{"VideoPlayer.Options","AspectRatio"});
			StandardCommands.Application.FindOptionCommand.Fire(mycea);
			_aspectRatioOption = mycea.ReturnData as OptionListItem;
			if(_aspectRatioOption != null)
			{
				// get the old value from config
				string oldValue;
				SingletonConfig.Instance.GetPropertyAsString(VideoPlayer.ASPECT_RATIO_CONFIG, out oldValue);
				
				// set his display text
				_aspectRatioOption.Text = "Aspect Ratio";
				_aspectRatioOption.ConfigName = VideoPlayer.ASPECT_RATIO_CONFIG;
				
				// add the selector values
				_aspectRatioOption.AddSelectorItem("Auto", VideoPlayer.AspectRatio.Auto.ToString());
				_aspectRatioOption.AddSelectorItem("Stretch", VideoPlayer.AspectRatio.Stretch.ToString());
				_aspectRatioOption.AddSelectorItem("4:3", VideoPlayer.AspectRatio.FourByThree.ToString());
				_aspectRatioOption.AddSelectorItem("16:9", VideoPlayer.AspectRatio.SixteenByNine.ToString());
				_aspectRatioOption.AddSelectorItem("Letterboxed", VideoPlayer.AspectRatio.Letterboxed.ToString());

				// set the old value as the selector's selected value
				_aspectRatioOption.Selector.SelectedValue = oldValue;
				
				// watch for selection changes
				_aspectRatioOption.Selector.SelectedIndexChanged += new EventHandler(OnSelectorIndexChanged);

				// id it so we can identify it 
				_aspectRatioOption.Selector.ID = VideoPlayer.ASPECT_RATIO_CONFIG;
			}

            // be sure to watch for commands that want all options reset
            VideoPlayer.ResetOptionsCmd.Execute += new CommandExecuteHandler(this.OnResetOptions);
			
			// finished initializing...
            _initialized = true;
            _visible = false;

			// don't apply the defaults if we are a subclass, they're hooking up stuff after we are done
			if(typeof (VideoPlayer) == this.GetType())
			{
				ApplyDefaults();
			}
		}

		/// <summary>
		/// A strongly typed function to allow subclasses to specify what they use as
		/// the render target
		/// </summary>
		protected virtual void CreateRenderTarget()
		{
			if(!_initialized)
			{
				RenderTarget = new MoviePanel();
			}
		}

		/// <summary>
		/// Attempts to open filename for playback.
		/// </summary>
		/// <param name="filename"></param>
		/// <returns>A GRAPH_BUILD_STATUS value indicating success or a specific reason for failure.</returns>
		public virtual GraphBuildStatus OpenFile(string filename)
		{
            // Check to see if we are supposed to automatically set the aspect ratio
            bool mpeg2ARControl;
            SingletonConfig.Instance.GetPropertyAsBool(VideoPlayer.MPEG2_ASPECT_RATIO_CONFIG, out mpeg2ARControl);

			// open with the aspect ratio control
			GraphBuildStatus retVal = OpenFile(filename, mpeg2ARControl);

			// Some renderers such as Roxio incorrectly set a ROT with the
			// source filter that is not liked by the Overlay Mixer.  Since
			// this is a per graph issue we can not set or turn off the source
			// filter's ROT until we manually build the graph.  We can, however,
			// fix the ROT at this point and reattempt the build on without
			// the overlay mixer if needed.
			if(retVal == GraphBuildStatus.TurnOffMpeg2AR)
			{
				CloseFile();
				retVal = OpenFile(filename, false);
			}

			// done
			return retVal;
		}

		/// <summary>
		/// Attempts to open filename for playback.
		/// </summary>
		/// <param name="filename"></param>
		/// <returns>A GRAPH_BUILD_STATUS value indicating success or a specific reason for failure.</returns>
		public virtual GraphBuildStatus OpenFile(string filename, bool mpeg2ARControl)
		{
			// give us some status
			int hr = 0;
			GraphBuildStatus retVal = GraphBuildStatus.UnknownFailure;

			// sanity checks
			if(filename == null || filename == String.Empty)
			{
				Logging.WriteLog("VideoPlayer.OpenFile() encountered an invalid filename");
				return GraphBuildStatus.InvalidMedia;
			}
			if(!File.Exists(filename))
			{
				Logging.WriteLog("VideoPlayer.OpenFile(): failed to play " + filename + " because it doesn't exist");
				return GraphBuildStatus.InvalidMedia;
			}

			// non-reentrant
			lock(this)
			{
				// sanity checks
				if(!_initialized || _open)
				{
					Logging.WriteLog("Warning: VideoPlayer::OpenFile() was called while init=" + _initialized + " and open=" + _open);
					return GraphBuildStatus.AlreadyOpen;
				}

				try
				{
					// hide an old error dialog
					_errorDialog.Visible = false;

					// Get an instance of a graph building object
					// Get pointers to necessary interfaces on the graph
					// build object
					GraphBuildStatus temp = GetInterfaces(filename);
					if(temp != GraphBuildStatus.OK)
					{
						Logging.WriteLog("Error: VideoPlayer::OpenFile() could not obtain the interfaces");
						retVal = temp;
						throw new ApplicationException("Error: Unable to obtain the interfaces to render file " + filename);
					}

					// build the graph...
					// we are likely to add/remove/connect other filters to make files
					// with multiple audio streams/break down files/etc.

					// optional overlay mixer
					IBaseFilter overlay2 = null;
					if(mpeg2ARControl)
					{
						// create the filter via the generic COM APIs
						Type mixType = Type.GetTypeFromCLSID(FilterClassID.Overlay_Mixer2);
						object mixObject = DsStandIn.Create(FilterClassID.Overlay_Mixer2);
						overlay2 = mixObject as IBaseFilter;
						if(overlay2 == null)
						{
							retVal = GraphBuildStatus.FilterCreationFailure;
							throw new ApplicationException("Error: Unable to create the overlay mixer");
						}

						hr = _graph.AddFilter(overlay2, "Overlay Mixer2");
						if(hr != 0)
						{
							retVal = GraphBuildStatus.FilterUseFailure;
							throw new ApplicationException("Error: Unable to add the overlay mixer to the graph");
						}
					}
				
					// render the file            
					hr = _graph.RenderFile(filename, null);
					switch(hr)
					{
						case 0:	// Success
						case VFW_S_DUPLICATE_NAME:
							retVal = GraphBuildStatus.OK;

							// Check for some renderers that fail when we try to get
							// an overlay mixer in the mix
							if(mpeg2ARControl)
							{
								if(UsingRoxio(ref _graph))
								{
									retVal = GraphBuildStatus.TurnOffMpeg2AR;
								}
						
								// Overlay Mixer 2.0 does not assist with aspect ratio or
								// MPEG sizing if no one connects to it
								if(OverlayNeeded(ref overlay2, ref _graph))
								{
									TurnOffAutoAR(ref overlay2);
								}
							}

							// attach the graph's video
							AttachVideo();

							// parse the cutlist if any
							ParseCutList(filename);

							// set the hud's title
							_hud.Title.Text = Path.GetFileName(filename);

							// flag things as open and get on with playback
							_open = true;
							break;
						default:	// Failure
							retVal = GraphBuildStatus.InvalidMedia;
							Logging.WriteLog("Error: Unable to render file " + filename);
							throw new ApplicationException("Error: Unable to render file " + filename);
					}
				}
				catch(Exception e)
				{
					// show the error and clean up
					ShowErrorDialog();
					Logging.WriteLog("Error: VideoPlayer::OpenFile() failed (" + e.Message + ")");
					CloseFile(); // release interfaces and clean up a half-opened file
					if(retVal == GraphBuildStatus.OK)
					{
						retVal = GraphBuildStatus.UnknownFailure;
					}
					return retVal;
				}
			}

			// done
			return retVal;
		}

		/// <summary>
		/// Close the source media.
		/// </summary>
		public virtual void CloseFile()
		{
			// non-reentrant
			lock(this)
			{
				try
				{
					// set the open variable to false
					_open = false;

					// Stop playing now... the controls will be released
					if(_control != null)
					{
						try
						{
							int hr = _control.Stop();
							if(hr < 0)
							{
								Logging.WriteLog("Warning: VideoPlayer::CloseFile() could not stop the graph");
							}
						}
						catch(Exception)
						{
						}
					}

					// Tell the video window to stop sending window messages 
					DetachVideo();

					// release interfaces
					if(!ReleaseInterfaces())
					{
						Logging.WriteLog("Error: VideoPlayer::CloseFile() could not release the interfaces");
						return;
					}
					_seekRate.Reset();
				}
				catch(Exception e)
				{
					Logging.WriteLog("Error: VideoPlayer::CloseFile() failed (" + e.Message + ")");
					return;
				}
			}
		}

		/// <summary>
		/// Set up our graph's video window.
		/// </summary>
		protected virtual void AttachVideo()
		{
			// non-reentrant
			lock(this)
			{
				try
				{
					// set the window's owner, parent, size and message drain
					int hr = _video.put_Owner(RenderTarget.Handle);
					if(hr < 0)
					{
						Logging.WriteLog("Error: VideoPlayer::AttachVideo() could not set the video window owner");
						throw new ApplicationException("Error: could not set the video window owner");
					}
					hr = _video.put_WindowStyle(WS_CHILD | WS_CLIPCHILDREN | WS_CLIPSIBLINGS);
					if(hr < 0)
					{
						Logging.WriteLog("Error: VideoPlayer::AttachVideo() could not set the video window style");
						throw new ApplicationException("Error: could not set the video window styles");
					}

					// move our control to the top of the z-order
					PlayerControlArgs pca = new PlayerControlArgs();
					pca.TheControl = _renderTarget;
					// create it fullscreen so the direct show video can take up the whole screen
					pca.FullScreen = true;
					AppForm.AddControlCommand.Fire(new CommandExecuteArgs(pca));

					// resize to make sure the window is the right size...
					// AddControlCommand.Fire doesn't send resize events
					this.OnWindowResize(this, EventArgs.Empty);

					// make sure we are set up to the proper volume level -
					// if the sound is muted, use mute.
					SetVolume(SingletonSoundCache.Instance.Mute, SingletonSoundCache.Instance.Volume);

					// make sure we are ready to receive messages
					hr = _video.put_MessageDrain(_renderTarget.Handle);
					if(hr < 0)
					{
						Logging.WriteLog("Error VideoPlayer::AttachVideo() unable to attach to the message drain.");
						throw new ApplicationException("Error: unable to attach to the message drain");
					}
				}
				catch(Exception e)
				{
					Logging.WriteLog("Error: VideoPlayer::AttachVideo() failed");
					throw e;
				}
			}
		}

		/// <summary>
		/// Release our video window.
		/// </summary>
		protected virtual void DetachVideo()
		{
			// non-reentrant
			lock(this)
			{
				try
				{
					// release the video interface
					if(_video != null)
					{
						try
						{
							// don't want our drain to get messages anymore
							_video.put_MessageDrain(System.IntPtr.Zero);
							// don't need our window anymore either
							_video.put_Visible(0);
							// stop receiving out messages too
							_video.put_Owner(System.IntPtr.Zero);
						}
						catch(Exception)
						{
						}
						if (Marshal.IsComObject(_video) && (object)_video != _graph) Marshal.ReleaseComObject(_video);
						_video = null;
					}

					// remove our control
					PlayerControlArgs pca = new PlayerControlArgs();
					pca.TheControl = _renderTarget;
					pca.FullScreen = true;
					AppForm.RemoveControlCommand.Fire(new CommandExecuteArgs(pca));
				}
				catch(Exception e)
				{
					Logging.WriteLog("Error: VideoPlayer::DetachVideo() failed");
					throw e;
				}
			}
		}

		/// <summary>
		/// Play the graph.
		/// </summary>
		protected virtual void Play()
		{
			// stop seeking
			_seekRate.Reset();

			// sanity checks
			if(_control == null)
			{
				return;
			}

			// start the graph
			int hr = _control.Run();
			if(hr < 0)
			{
				Trace.WriteLine("VideoPlayer::Play() was unable to run the graph.");
			}
			else
			{
				_graphState = FilterState.StateRunning;
			}
			
			// set hud state
			_hud.Playing = true;
		}

		/// <summary>
		/// Pause the graph.
		/// </summary>
		protected virtual void Pause()
		{
			// stop seeking
			_seekRate.Reset();

			// sanity checks
			if(_control == null)
			{
				return;
			}

			// no use in repeating yourself...
			if(GraphState == FilterState.StateStopped)
			{
				return;
			}

			int hr;
			if(GraphState == FilterState.StatePaused)
			{
				// pause is a toggle for us
				hr = _control.Run();
				if(hr < 0)
				{
					Logging.WriteLog("VideoPlayer::Pause() was unable to run the graph.");
				}
				else
				{
					_graphState = FilterState.StateRunning;
				}

				// set our hud play / pause indicator state
				_hud.Playing = true;
			}
			else
			{
				// pause
				hr = _control.Pause();
				if(hr < 0)
				{
					Logging.WriteLog("VideoPlayer::Pause() was unable to pause the graph.");
				}
				else
				{
					_graphState = FilterState.StatePaused;
				}

				// set our hud play / pause indicator state
				_hud.Playing = false;
			}
		}

		/// <summary>
		/// Stop the graph.
		/// </summary>
		protected virtual void Stop()
		{
			// go to the beginning of the video if we aren't seeking
			if(_seekRate.Rate == 0)
			{
				this.Position = 0;
			}

			// stop seeking
			_seekRate.Reset();

			// sanity checks
			if(_control == null)
			{
				return;
			}

			// for those + fb-m1521's that can not smoothly stop on thier own
			int hr = _control.Pause();
			if(hr < 0)
			{
				Logging.WriteLog("VideoPlayer::Stop() was unable to pause the graph.");
			}
			else
			{
				_graphState = FilterState.StateStopped;
			}

			// set our hud play / pause indicator state
			_hud.Playing = false;
		}

		/// <summary>
		/// Skip forward a standard duration in the current media.
		/// </summary>
		protected virtual void SkipForward()
		{
			// get the current position
			try
			{
				long currentPosition = this.Position;
				long duration = this.Duration;

				// skip if we won't end up past the end of the file
				currentPosition = currentPosition + _skipFDuration;
				if(currentPosition > duration)
				{
					// go to last possible frame we can safely show
					currentPosition = duration - 1;
				}

				// set the new position
				this.Position = currentPosition;
			}
			catch(Exception)
			{
				Logging.WriteLog("VideoPlayer: unable to skip forward");
			}
		}

		/// <summary>
		/// Skip backward a standard duration in the current media.
		/// </summary>
		protected virtual void SkipBack()
		{
			try
			{
				// get the current position
				long currentPosition = this.Position;

				// skip if we won't end up before the beginning of the file
				currentPosition = currentPosition - _skipBDuration;
				if(currentPosition < 0)
				{
					currentPosition = 0;
				}

				// set the new position
				this.Position = currentPosition;
			}
			catch(Exception)
			{
				Logging.WriteLog("VideoPlayer: unable to skip back");
			}
		}

		/// <summary>
		/// Increment our simulated play speed in the forward direction.
		/// </summary>
		protected virtual bool FastForward()
		{
			try
			{
				// Don't fast forward if we're at the end of the clip/file	
				if(this.Position >= Duration)
				{
					return false;
				}

				// don't bother seeking if we are already running.
				if(GraphState != FilterState.StateRunning)
				{
					// record old state
					_seekingState = GraphState;

					// start the filtergraph
					int hr = _control.Run();
					if(hr < 0)
					{
						Logging.WriteLog("VideoPlayer::FastForward()) was unable to run the graph");
						return false;
					}
					_graphState = FilterState.StateRunning;
				}

				// increase our simulated play speed
				_seekRate++;

				// record our last seek position and time
				_lastSeekTime = DateTime.Now;
				_lastSeekPosition = this.Position;

				// if this is the last time they ff and they
				// were previously paused restart with a pause
				if(_seekRate.Rate == 0)
				{
					if(_seekingState == FilterState.StatePaused)
					{
						Pause();
					}
					else
					{
						Play();
					}
				}
			}
			catch(Exception)
			{
				Logging.WriteLog("VideoPlayer: unable to start fast-forward");
			}

			// done
			return true;
		}

		/// <summary>
		/// Decrement our simulated play speed in the reverse direction.
		/// </summary>
		protected virtual bool Rewind()
		{
			try
			{
				// Don't rewind if we're at the beginning of the clip/file	
				if(this.Position <= 0)
				{
					return false;
				}

				// don't bother seeking if we are already running.
				if(GraphState != FilterState.StateRunning)
				{
					// record old state
					_seekingState = GraphState;

					// start the filtergraph
					int hr = _control.Run();
					if(hr < 0)
					{
						Logging.WriteLog("VideoPlayer::FastForward()) was unable to run the graph");
						return false;
					}
					_graphState = FilterState.StateRunning;
				}

				// increase our simulated rewind speed
				_seekRate--;

				// record our last seek position and time
				_lastSeekTime = DateTime.Now;
				_lastSeekPosition = this.Position;

				// if this is the last time they rw and they
				// were previously paused restart with a pause
				if(_seekRate.Rate == 0)
				{
					if(_seekingState == FilterState.StatePaused)
					{
						Pause();
					}
				}
			}
			catch(Exception)
			{
				Logging.WriteLog("VideoPlayer: unable to start rewind");
			}

			// done
			return true;
		}

		/// <summary>
		/// Skip forward to the next smart chapter.
		/// </summary>
		protected virtual void NextSmartChapter()
		{
			this.Position = (long)_cutList.FindNextChapter((ulong)this.Position);
		}

		/// <summary>
		/// Skip backward to the previous smart chapter.
		/// </summary>
		protected virtual void PrevSmartChapter()
		{
			this.Position = (long)_cutList.FindPrevChapter((ulong)this.Position);
		}

		/// <summary>
		/// Obtain the filter graph interfaces from the directshow libraries.
		/// </summary>
		protected virtual GraphBuildStatus GetInterfaces(string file)
		{
			GraphBuildStatus retVal = GraphBuildStatus.UnknownFailure;
			Type comType = null;
			Object comObj = null;

			// non-reentrant
			lock(this)
			{
				try
				{
					// Get DirectShow interfaces
					comType = System.Type.GetTypeFromCLSID(Clsid.FilterGraph);
					if(comType == null)
					{
						Logging.WriteLog("Error: VideoPlayer::GetInterfaces() was unable to obtain the filter graph");
						retVal = GraphBuildStatus.DirectShowFailure;
						throw new NotSupportedException("Please make sure that DirectX 9 is installed properly");
					}
					comObj = DsStandIn.Create(Clsid.FilterGraph);

					// Retrieve the GraphBuilder interface
					_graph = comObj as IGraphBuilder;

					// Retrieve the media control interface.
					_video = _graph as IVideoWindow;
					_control = _graph as IMediaControl;
					_seeking = _graph as IMediaSeeking;

					// this is done with the com object...
					comObj = null;

					// OK
					retVal = GraphBuildStatus.OK;
				}
				catch(Exception)
				{
					Logging.WriteLog("Error: VideoPlayer::GetInterfaces() was unable to obtain all of the needed interfaces");
                    if (retVal== GraphBuildStatus.OK)
                    {
                        retVal = GraphBuildStatus.UnknownFailure;
                    }
				}
			}

			// done
			return retVal;
		}

		/// <summary>
		/// Release the filter graph interfaces.
		/// </summary>
		protected virtual bool ReleaseInterfaces()
		{
            bool retVal = false;

			// non-reentrant
			lock(this)
			{
				try
				{
					// We are already stopped
					if(_control != null)
					{
						try
						{
							_control.Stop();
						}
						catch(Exception)
						{
						}
						_control = null;
					}

					// This value is null because we are using one graph
					if(_mediaEvent != null)
					{
						_mediaEvent = null;
					}

					// The video window is part of the graph:
					// it is released with the filter graph.
					if(_video != null)
					{
						if (Marshal.IsComObject(_video) && (object)_video != _graph) Marshal.ReleaseComObject(_video);
						_video = null;
					}

					// The ISeekingPassThru interface is created internally 
					// and doesn't have to be explicitly released.  
					if(_seeking != null)
					{
						_seeking = null;
					}

					// All done 
					if(_graph != null)
					{
						if (Marshal.IsComObject(_graph)) Marshal.ReleaseComObject(_graph);
						_graph = null;
					}

					// done
					retVal = true;
				}
				catch(Exception e)
				{
					Logging.WriteLog("Error: VideoPlayer::ReleaseInterfaces() failed (" + e.Message + ")");
				}
			}

			// done
			return retVal;
		}

		/// <summary>
		/// Handle window resizing.
		/// </summary>
		protected void OnWindowResize(object sender, EventArgs ea)
		{
			if(_video == null || _graph == null)
			{
				return;
			}

			// get the basic video interface
			IBasicVideo2 basicVideo = _graph as IBasicVideo2;
			if(basicVideo == null)
			{
				return;
			}

			// another check
			if(this.Bounds.Width < 1 || this.Bounds.Height < 1)
			{
				return;
			}

			try
			{
				// from the configuration file
				VideoPlayer.AspectRatio ratio = VideoPlayer.AspectRatio.Auto;
				string temp;
				if(SingletonConfig.Instance.GetPropertyAsString(VideoPlayer.ASPECT_RATIO_CONFIG, out temp))
				{
					ratio = (VideoPlayer.AspectRatio)Enum.Parse(typeof(VideoPlayer.AspectRatio), temp, true);
				}

				// what we want
				double windowAR = (double)this.Bounds.Width / (double)this.Bounds.Height;
				double desiredAR = 0;
				double arModifier = 1;
				int left = Bounds.Left;
				int top = Bounds.Top;
				int width = Bounds.Width;
				int height = Bounds.Height;

				// handle errors yourself!
				int hr = 0;

				// reset the transformations applied by other code
				basicVideo.SetDefaultDestinationPosition();
				basicVideo.SetDefaultSourcePosition();

				// determine what we can do with the rest of the window
				switch(ratio)
				{
					case AspectRatio.Auto:
					{
						// let direct show do the work
						int arWidth, arHeight;
						basicVideo.GetPreferredAspectRatio(out arWidth, out arHeight);
						desiredAR = (double)arWidth/(double)arHeight;

						// done
						break;
					}
					case AspectRatio.FourByThree:
					{
						desiredAR = 4.0/3.0;
						break;
					}
					case AspectRatio.SixteenByNine:
					{
						desiredAR = 16.0/9.0;
						break;
					}
					case AspectRatio.Letterboxed:
					{
						int sLeft, sTop, sWidth, sHeight;

						hr = basicVideo.GetSourcePosition(out sLeft, out sTop, out sWidth, out sHeight);
						if(hr != 0)
						{
							Trace.WriteLine("Unable to get the position in letterboxed mode");
						}

						// see if a wider time code is the same as a narrower 4x3
						long upperSize = (long)((double)sHeight * 3.0/4.0);
						long newTop = (sHeight - upperSize)/2;
						hr = basicVideo.SetSourcePosition(sLeft, (int)newTop, sWidth, (int)upperSize);
						if(hr != 0)
						{
							Trace.WriteLine("Unable to set the position in letterboxed mode");
						}

						// scale content so it is as wide as the window and let the clipping rectangle cut off the ends for a normal widow
						// this is different from just moving the source clip window since we don't get subtitles moving around
						desiredAR = windowAR;
						break;
					}
					case AspectRatio.Stretch:
					{
						// to prevent an exception...
						break;
					}
					default:
					{
						// to prevent an exception...
						break;
					}
				}

				// Calculate the current modifier to the aspect ratio using */pixel and */window
				if(desiredAR != 0)
				{
					arModifier = (double)desiredAR/(double)windowAR;
                    if (arModifier<= 0)
                    {
                        Trace.WriteLine("VideoPlayer: Invalid aspect ratio modifier: " + arModifier);
                        arModifier = 1;
                    }
					int tempWidth = (int)(width*arModifier);
					int tempHeight = height;
					if(arModifier > 1.0)
					{
						tempHeight = (int)(height/arModifier);
						tempWidth = width;
					}

					// calculate our new top and left based on the old
					left = (width - tempWidth)/2;
					top = (height - tempHeight)/2;

					// set the new width and height
					width = tempWidth;
					height = tempHeight;
				}

				// record these for later
				_windowLeft = left;
				_windowTop = top;

				// resize the video to fit the window
				hr = _video.SetWindowPosition(left, top, width, height);
				if(hr != 0)
				{
					Logging.WriteLog("Unable to set the window position in the video player.");
				}

				// debug
				Trace.WriteLine(String.Format("Video player resize: x,y={0},{1} w,h={2},{3} : mode {4} : Current Ratio = {5}, Desired Ratio = {6}, Modifier = {7}", left, top, width, height, ratio.ToString(), windowAR, desiredAR, arModifier));
			}
			catch(Exception e)
			{
				Logging.WriteLog("Error: VideoPlayer::OnWindowResize() had an unknown exception (" + e.Message + ")");
			}
		}

		/// <summary>
		/// Emulate seeking by changing the positions ourselves.
		/// </summary>
		/// <param name="currentTime">The current time that this frame is being shown at.</param>
		protected virtual void EmulateSeeking(DateTime currentTime)
		{
			// get our current position
			long currentPosition = this.Position;
			long duration = this.Duration;

			// don't do a half seek, if we're past the seek interval
			long lastSeekPosition = currentPosition;
			long timeDifference = currentTime.Ticks - _lastSeekTime.Ticks;
			if(timeDifference < _seekInterval)
			{
				return;
			}
			double timeDiffInSeconds = (double)timeDifference/(double)10000000;

			// safety check
			if(duration <= 0)
			{
				return;
			}

			// determine the simulated rate
			switch(_seekRate.Rate)
			{
				case -3:
				{
					lastSeekPosition = _lastSeekPosition - (long)(_SEEK_THREE * timeDiffInSeconds);
					break;
				}
				case -2:
				{
					lastSeekPosition = _lastSeekPosition - (long)(_SEEK_TWO * timeDiffInSeconds);
					break;
				}
				case -1:
				{
					lastSeekPosition = _lastSeekPosition - (long)(_SEEK_ONE * timeDiffInSeconds);
					break;
				}
				case 1:
				{
					lastSeekPosition = _lastSeekPosition + (long)(_SEEK_ONE * timeDiffInSeconds);
					break;
				}
				case 2:
				{
					lastSeekPosition = _lastSeekPosition + (long)(_SEEK_TWO * timeDiffInSeconds);
					break;
				}
				case 3:
				{
					lastSeekPosition = _lastSeekPosition + (long)(_SEEK_THREE * timeDiffInSeconds);
					break;
				}
				default:
				{
					// not seeking, show the end dialog if we reached the end
					if(this.Position >= duration - 1)
					{
						lock(this)
						{
							ShowEndDialog();
						}
					}

					return;
				}
			}

			// update our fading sphere
		   _hud.FadeIn();

			// check fo overrun
			if(lastSeekPosition < 0)
			{
				// set the new position
				this.Position = 0;

				// no use in repeating ourselves...
				_seekRate.Rate = 0;
			}
			else if (lastSeekPosition >= duration)
			{
				// we are done... stay on the last frame
				this.Position = duration - 1;

				// pause to reset the rate
				_seekRate.Rate = 0;
				Pause();
			}
			else if(lastSeekPosition != currentPosition)
			{

				// set the new position 
				this.Position = lastSeekPosition;

				// update our state to emulate how a direct show seek works
				_lastSeekTime = currentTime;
				_lastSeekPosition = lastSeekPosition;
			}
		}

		/// <summary>
		/// Show the end dialog if it isn't visible.
		/// </summary>
		protected virtual void ShowEndDialog()
		{
			if(!_endDialog.Visible)
			{
				_endDialog.FadeIn();
				_endDialog.SetTimeout(_END_DIALOG_TIMEOUT_MS, false);
			}
		}

		/// <summary>
		/// Show the error dialog if it isn't visible.
		/// </summary>
		protected virtual void ShowErrorDialog()
		{
			if(!_errorDialog.Visible)
			{
				_errorDialog.FadeIn();
				_errorDialog.SetTimeout(_ERROR_DIALOG_TIMEOUT_MS, false);
			}
		}

		/// <summary>
		/// Shut off all our notification sources and let the active page know we are gone.
		/// </summary>
		protected virtual void ExitSafely()
		{
			// so nothing is unexpectedly triggered as we are exiting
			_endDialog.Visible = false;	
			_errorDialog.Visible = false;

			// non-reentrant
			lock(this)
			{
				// send out our sound...
                SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);

				// let anyone interested know we are done
				RaiseExitEvent();
			}
		}

		/// <summary>
		/// Add a filter to an existing graph
		/// </summary>
		/// <param name="classID">The class ID of the filter</param>
		/// <param name="name">The filter's name per direct show</param>
		/// <param name="graph">The target graph</param>
		/// <param name="filter">The instantiated filter</param>
		/// <returns>true if successful</returns>
		protected bool AddFilterToGraph(Guid classID, string name, ref IGraphBuilder graph, out IBaseFilter filter)
		{
			// give ourself some sane values for failure contingencies
			filter = null;

			// sanity checks
			if(graph == null)
			{
				return false;
			}

			// variables
			Type graphType = null;
			Object graphObject = null;
			int hr = 0;

			// create the filter via the generic COM APIs
			graphType = Type.GetTypeFromCLSID(classID);
			graphObject = DsStandIn.Create(classID);
			filter = graphObject as IBaseFilter;

			// make it part of the graph
			hr = graph.AddFilter(filter, name);

			// done...
			return (hr==0);
		}

		/// <summary>
		/// Create an instance of a filter
		/// </summary>
		/// <param name="classID">the clsID of the wanted filter</param>
		/// <returns></returns>
		protected IBaseFilter CreateFilterFromGuid(Guid classID)
		{
			// post hold
			IBaseFilter filter = null;

			// create the filter via the generic COM APIs
			Type filterType = Type.GetTypeFromCLSID(classID, false);
			if(filterType == null)
			{
                Trace.WriteLine("Unable to find the filter for Class ID " + classID.ToString());
				return null;
			}
			object filterObject = DsStandIn.Create(classID);
			if(filterObject == null)
			{
                Trace.WriteLine("Unable to create the filter for Class ID " + classID.ToString());
				return null;
			}
			filter = filterObject as IBaseFilter;
		
			// done
			return filter;
		}

		/// <summary>
		/// Find a filter in the given graph by ClassID.
		/// </summary>
		/// <param name="classID">The ClassID of the filter to find.</param>
		/// <param name="graph">The graph to look in.</param>
		/// <param name="filter">The filter that we found or null if it wasn't in the graph.</param>
		/// <returns>True if we found the filter or false otherwise.</returns>
		protected bool FindFilter(Guid classID, ref IGraphBuilder graph, out IBaseFilter filter)
		{
			// so we can just return if we don't find it
			filter = null;

			// sanity checks
			if(graph == null)
			{
				return false;
			}

			// variables
			IEnumFilters filterEnumerator = null;
			IBaseFilter[] filters = new IBaseFilter[1];
			int numFetched = 1;
			int hr = 0;

			// always called first...
			hr = graph.EnumFilters(out filterEnumerator);
			if(hr != 0 || filterEnumerator == null)
			{
				return false;
			}

			// start on a clean footing - not all filters support this
			filterEnumerator.Reset();

			// look through the filters for our class id
			while(filterEnumerator.Next(1, filters, out numFetched) == 0 && numFetched > 0)
			{
				FilterInfo info = new FilterInfo();
				filters[0].QueryFilterInfo(info);

				Guid id;
				filters[0].GetClassID(out id);

				if(id == classID)
				{
					filter = filters[0];
					return true;
				}
			}

			// fall through
			return false;
		}

		/// <summary>
		/// A version of find filter that doesn't return an interface
		/// </summary>
		/// <param name="classID">Class ID of the filter sought</param>
		/// <param name="graph">The graph</param>
		/// <returns>true if found</returns>
		protected bool FindFilter(Guid classID, ref IGraphBuilder graph)
		{
			// sanity checks
			if(graph == null)
			{
				return false;
			}

			// variables
			IEnumFilters filterEnumerator = null;
			IBaseFilter[] filters = new IBaseFilter[1];
			int numFetched = 1;
			int hr = 0;

			// always called first...
			hr = graph.EnumFilters(out filterEnumerator);
			if(hr != 0 || filterEnumerator == null)
			{
				return false;
			}

			// start on a clean footing - not all filters support this
			filterEnumerator.Reset();

			// look through the filters for our class id
			while(filterEnumerator.Next(1, filters, out numFetched) == 0 && numFetched > 0)
			{
				FilterInfo info = new FilterInfo();
				filters[0].QueryFilterInfo(info);

				Guid id;
				filters[0].GetClassID(out id);

				if(id == classID)
				{
					return true;
				}
			}

			// fall through
			return false;
		}

		/// <summary>
		/// Connect an unconnected pin (that isn't a certain way connected) to a pin.
		/// </summary>
		/// <param name="filter">The filter that will own the unconnected pin.</param>
		/// <param name="knownPin">The known good pin.</param>
		/// <param name="graph">The graph with both filters in it.</param>
		/// <returns></returns>
		protected bool ConnectFilterToPin(IBaseFilter filter, IPin knownPin, ref IGraphBuilder graph)
		{
			// sanity checks
			if(filter == null || knownPin == null || graph == null)
			{
				return false;
			}

			// variables
			PinDirection knownDir;
			IEnumPins pinEnumerator;
			IPin[] pins = new IPin[1];
			int numFetched = 1;

			// make sure pins are valid
			int hr = knownPin.QueryDirection(out knownDir);
			if(hr != 0)
			{
				return false;
			}

			// start the enumerator
			hr = filter.EnumPins(out pinEnumerator);
			if(hr != 0 || pinEnumerator == null)
			{
				return false;
			}

			// start on a clean footing - not all filters support this
			pinEnumerator.Reset();

			// look for connected pins
			while(pinEnumerator.Next(1, pins, out numFetched) == 0 && numFetched > 0)
			{
				IPin pin = pins[0];
				if(pin != null)
				{
					PinDirection pinDir;
					hr = pin.QueryDirection(out pinDir);
					if(hr == 0 && pinDir != knownDir)
					{
						if(knownDir == PinDirection.Input)
						{
							if(ConnectPins(pin, knownPin, ref graph))
							{
								return true;
							}
						}
						else
						{
							if(ConnectPins(knownPin, pin, ref graph))
							{
								return true;
							}
						}
					}
				}
			}

			// fall through means didn't work
			return false;
		}

		/// <summary>
		/// Connect two pins.
		/// </summary>
		/// <param name="outPin">The pin to connect from.</param>
		/// <param name="inPin">The pin to connect to.</param>
		/// <param name="graph">The graph to connect in.</param>
		/// <returns>True if successful or false otherwise.</returns>
		protected bool ConnectPins(IPin outPin, IPin inPin, ref IGraphBuilder graph)
		{
			// sanity checks
			if(outPin == null || inPin == null || graph == null)
			{
				return false;
			}

			// try a direct connect and return true if it worked
			try
			{
				int hr = graph.Connect(outPin, inPin);
				return (hr == 0);
			}
			catch(Exception)
			{
				// fall through === false
			}

			// didn't work
			return false;
		}

		/// <summary>
		/// Find a pin in a filter according to the provided attributes. All matching attributes 
		/// must be exactly met for this to return success.
		/// </summary>
		/// <param name="filter">The filter containing the pin.</param>
		/// <param name="name">The name of the pin (use null for don't care).</param>
		/// <param name="majorType">The major type of the pin or Empty for don't care.</param>
		/// <param name="subType">The sub type of the pin or Empty for don't care.</param>
		/// <param name="format">The format type of the pin or Empty for don't care.</param>
		/// <param name="dir">The direction of the pin.</param>
		/// <param name="pin">The target pin if found or null if not found.</param>
		/// <returns>True if successful or false otherwise.</returns>
		protected bool FindPin(IBaseFilter filter, string name, Guid majorType, Guid subType, Guid format, PinDirection dir, out IPin pin)
		{
			// sanity checks
			pin = null;
			if(filter == null)
			{
				return false;
			}

			// variables
			IEnumPins pinEnumerator = null;
			IPin[] pins = new IPin[1];
			int numFetched = 1;
			int hr = 0;

			// always called first...
			hr = filter.EnumPins(out pinEnumerator);
			if(hr != 0 || pinEnumerator == null)
			{
				return false;
			}

			// start on a clean footing - not all filters support this
			pinEnumerator.Reset();

			// look through the pins for a match
			while(pinEnumerator.Next(1, pins, out numFetched) == 0 && numFetched > 0)
			{
				// get pin info
				PinInfo info = new PinInfo();
				hr = pins[0].QueryPinInfo(info);

				// sanity check
				if(hr == 0 && info.dir == dir)
				{
					// check name if provided
					if(name == null || name == info.achName)
					{
						// is only name specified
						if(format == Guid.Empty && majorType == Guid.Empty && subType == Guid.Empty)
						{
							// found a match
							pin = pins[0];
							return true;
						}

						// get the connection type
						AMMediaType mediaType = new AMMediaType();
						hr = pins[0].ConnectionMediaType(mediaType);
						if(hr == 0)
						{
							// make sure all clauses were satisfied
							if(mediaType.formatType == format || format == Guid.Empty)
							{
								if(mediaType.majorType == majorType || majorType  == Guid.Empty)
								{
									if(mediaType.subType   == subType || subType == Guid.Empty)
									{
										// found a match
										pin = pins[0];
										return true;
									}
								}
							}
						}
					}
				}
			}

			// couldn't find it... clean up and be done
			return false;
		}

		/// <summary>
		/// Remove all filters connected directly to the passed filter.
		/// </summary>
		/// <param name="filter">The filter to clean up.</param>
		/// <param name="graph">The graph that holds it.</param>
		/// <returns>True if successful or false otherwise.</returns>
		protected bool RemoveDirectConnects(ref IBaseFilter filter, ref IGraphBuilder graph)
		{
			// sanity check
			if(filter == null)
			{
				return false;
			}
			if(graph == null)
			{
				return false;
			}

			// variables
			IEnumPins pinEnumerator;
			IPin[] pins = new IPin[1];
			int numPins = 1;
			int hr = 0;

			// always called first...
			hr = filter.EnumPins(out pinEnumerator);
			if(hr != 0 || pinEnumerator == null)
			{
				return false;
			}

			// start on a clean footing - not all filters support this
			pinEnumerator.Reset();

			// for each pin get how it is connected to other filters
			while(pinEnumerator.Next(1, pins, out numPins) == 0 && numPins > 0)
			{
				// enumerate filters in the graph
				IEnumFilters filterEnumerator = null;
				IBaseFilter[] filters = new IBaseFilter[1];
				int numFilters = 1;

				// always called first...
				hr = graph.EnumFilters(out filterEnumerator);
				if(hr == 0 && filterEnumerator != null)
				{
					// start on a clean footing - not all filters support this
					filterEnumerator.Reset();

					// for each filter in the graph, enumerate its pins and
					// see if any are connected to the provided filter
					while(filterEnumerator.Next(1, filters, out numFilters) == 0 && numFilters > 0)
					{
						// get pins of this filter...
						IEnumPins pinEnum;
						IPin[] pinArray = new IPin[1];
						int numPinners = 1;
						hr = filters[0].EnumPins(out pinEnum);
						if(hr == 0 && pinEnum != null)
						{
							// start on a clean footing - not all filters support this
							pinEnum.Reset();

							// for each pin see if it is connected to our filter
							while(pinEnum.Next(1, pinArray, out numPinners) == 0 && numPinners > 0)
							{
								// see if we are connected to the other pin
								IPin otherPin;
								hr = pinArray[0].ConnectedTo(out otherPin);
								if(hr == 0 && otherPin != null && otherPin == pins[0])
								{
									// clean up the disconnect before removing the filter
									graph.RemoveFilter(filters[0]);
									filterEnumerator.Reset();
									break;
								}
							}
						}
					}
				}
			}

			// done
			return true;
		}

		/// <summary>
		/// Parse the cut list that came with the file.
		/// </summary>
		protected virtual void ParseCutList(string filename)
		{
			// clean up any old lists since we may not find a new one
			_cutList.Clear();

			// sanity checks
			if(filename == null)
			{
				return;
			}
			if(!File.Exists(filename))
			{
				return;
			}

			// load if it exists
			string cutFile = filename + SSCutList.CUTLIST_FILE_EXTENSION;
			if(!File.Exists(cutFile))
			{
				return;
			}
			_cutList.LoadCutListFromFile(cutFile);
		}

		/// <summary>
		/// Can the Overlay Mixer 2.0 affect inclusion of a filter in our graph?
		/// </summary>
		/// <param name="overlay">The overlay mixer filter to examine.</param>
		/// <param name="graph">The graph for the given overlay.</param>
		/// <returns>True if the Overlay Mixer 2.0 should remain connected or false
		/// if our contribution to the graph is wholely unneeded and should be removed.</returns>
		protected bool OverlayNeeded(ref IBaseFilter overlay, ref IGraphBuilder graph)
		{
			// sanity checks
			if(overlay == null || graph == null)
			{
				return false;
			}

			// only look for output pins that are connected
			// remove overlay if we don't find any
			IEnumPins pinEnumerator;
			int hr = overlay.EnumPins(out pinEnumerator);
			if(hr != 0 || pinEnumerator == null)
			{
				graph.RemoveFilter(overlay);
				if (Marshal.IsComObject(overlay)) Marshal.ReleaseComObject(overlay);
				return false;
			}

			// for each pin
			IPin[] pins = new IPin[1];
			int numFetched = 0;
			while(pinEnumerator.Next(1, pins, out numFetched) == 0 && numFetched == 1)
			{
				// get the pin direction
				if(pins.Length == 1 && pins[0] != null)
				{
					// get the connection
					PinDirection dir;
					hr = pins[0].QueryDirection(out dir);
					if(hr == 0 && dir == PinDirection.Output)
					{
						IPin connection;
						hr = pins[0].ConnectedTo(out connection);
						if(hr == 0 && connection != null) // we're still needed
						{
							// clean up and be done
							if (Marshal.IsComObject(pinEnumerator)) Marshal.ReleaseComObject(pinEnumerator);
							return true;
						}
					}
				}
			}

			// when we get here we didn't find any connected output connectors 
			// leading to a decodable (sub)stream, remove self from graph
			// clean up and be done
			if (Marshal.IsComObject(pinEnumerator)) Marshal.ReleaseComObject(pinEnumerator);
			graph.RemoveFilter(overlay);
			if (Marshal.IsComObject(overlay)) Marshal.ReleaseComObject(overlay);
			return false;
		}

		/// <summary>
		/// Turn off the Overlay Mixer 2.0's automatic aspect ratio.
		/// </summary>
		/// <param name="overlay">The Overlay Mixer 2.0 to tweak.</param>
		protected void TurnOffAutoAR(ref IBaseFilter overlay)
		{
			//sanity check
			if(overlay == null)
			{
				return;
			}

			// get the pins
			IEnumPins pinEnumerator;
			overlay.EnumPins(out pinEnumerator);
			if(pinEnumerator == null)
			{
				return;
			}

			// for each pin
			IPin[] pins = new IPin[1];
			int numFetched = 0;
			while(pinEnumerator.Next(1, pins, out numFetched) == 0 && numFetched == 1)
			{
				// get the pin direction
				if(pins.Length == 1 && pins[0] != null)
				{
					// get the connection
					int hr = 0;
					PinDirection dir;
					hr = pins[0].QueryDirection(out dir);
					if(hr == 0 && dir == PinDirection.Input)
					{
						// get the interface to set the aspect ratio
						IMixerPinConfig config = pins[0] as IMixerPinConfig;
						if(config != null)
						{
							hr = config.SetAspectRatioMode(AMAspectRatioMode.AM_ARMODE_STRETCHED);
							if(hr != 0)
							{
								Trace.WriteLine("Unable to set aspect ratio mode to stretched");
							}
						}
					}
				}
			}

			// clean up and be done
			if (Marshal.IsComObject(pinEnumerator)) Marshal.ReleaseComObject(pinEnumerator);
		}

		/// <summary>
		/// Remove everything but the passed filter from the provided graph.
		/// </summary>
		/// <param name="filter">The one filter to remain in the graph.</param>
		/// <param name="graph">The graph to remove filters from.</param>
		/// <returns></returns>
		protected bool RemoveAllExcept(ref IBaseFilter filter, ref IGraphBuilder graph)
		{
			// sanity checks
			if(filter == null || graph == null)
			{
				return false;
			}

			// enumerate filters in the graph
			int hr = 0;
			IEnumFilters filterEnumerator;
			IBaseFilter[] filters = new IBaseFilter[1];
			int numFilters = 1;

			// always called first...
			hr = graph.EnumFilters(out filterEnumerator);
			if(hr != 0 || filterEnumerator == null)
			{
				return false;
			}

			// start on a clean footing - not all filters support this
			filterEnumerator.Reset();

			// for each filter in the graph, remove anything not the target
			while(filterEnumerator.Next(1, filters, out numFilters) == 0 && numFilters > 0)
			{
				// see if this is the one we want
				if(filters[0] != filter)
				{
					// remove it from the graph
					hr = graph.RemoveFilter(filters[0]);
					if (Marshal.IsComObject(filters[0])) Marshal.ReleaseComObject(filters[0]);
					if(hr != 0)
					{
						return false;
					}

					// make sure we catch everything...
					filterEnumerator.Reset();
				}
			}

			// done
			return true;
		}

		/// <summary>
		/// Print all the filters in the given graph to the trace output stream.
		/// </summary>
		/// <param name="graph">The graph to analyze.</param>
		protected static void PrintGraph(IGraphBuilder graph)
		{
			// sanity checks
			if(graph == null)
			{
				return;
			}

			Trace.WriteLine("===== Attempting to print filter information in the graph =====");

			// enumerate
			int hr = 0;
			IEnumFilters filterEnumerator;
			IBaseFilter[] filter = new IBaseFilter[1];
			int numFilters = 1;
			hr = graph.EnumFilters(out filterEnumerator);
			if(hr != 0 || filterEnumerator == null)
			{
				return;
			}

			// start on a clean footing - not all filters support this
			filterEnumerator.Reset();

			// for each filter...
			while(filterEnumerator.Next(1, filter, out numFilters) == 0 && numFilters == 1)
			{
				if(filter.Length == 1 && filter[0] != null)
				{
					// get and print the class id
					Guid classId;
					hr = filter[0].GetClassID(out classId);
					if(hr != 0 || classId == Guid.Empty)
					{
						Trace.WriteLine("Unable to obtain Class ID for a filter.  Skipping this one.");
						continue;
					}

					// get and print the filter info
					FilterInfo info = new FilterInfo();
					hr = filter[0].QueryFilterInfo(info);
					if(hr != 0 || info == null)
					{
						Trace.WriteLine("Unable to obtain filter info for Class ID: " + classId.ToString());
					}
					else if(info.achName == null || info.achName == String.Empty)
					{
						Trace.WriteLine("Filter Class ID: " + classId.ToString() + " Name: Unknown");
					}
					else
					{
						Trace.WriteLine("Filter Class ID: " + classId.ToString() + " Name: " + info.achName);
					}
				}
			}

			Trace.WriteLine("===== Done printing filter information from the graph =====");
		}

		/// <summary>
		/// Reference time (100 nanosecond units) into a string
		/// </summary>
		/// <param name="time">The reference time</param>
		/// <returns>A string that includes hours, minutes and seconds</returns>
		private string FormatTime(long time)
		{
			// exclude negative time
			if(time < 0)
			{
				time = 0;
			}

			// only want whole seconds
			// truncate to the DEFAULT_SEEK_INTERVAL
			time = time - (time % _DEFAULT_SEEK_INTERVAL);
			
			TimeSpan ts = new TimeSpan(time);
			return ts.ToString();
		}

		/// <summary>
		/// React to volume changes
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="vea">The new mute state and volume</param>
		private void OnVolumeChanged(object sender, VolumeEventArgs vea)
		{

			// sanity check
			if(vea == null) // setting volume...
			{
				return;
			}

			// volume only works when not seeking (no audio while seeking in DX)
			if(_seekRate.Rate != 0)
			{
				return;
			}

			SetVolume(vea.Mute, vea.Volume);
		}

		/// <summary>
		/// Set the volume level.
		/// </summary>
		/// <param name="mute"></param>
		/// <param name="volume"></param>
		private void SetVolume(bool mute, int volume)
		{
			// local data
			IBasicAudio pAudio = null;

			// non-reentrant
			lock(this)
			{
				// sanity-check
				if(_graph == null)
				{
					return;
				}

				try
				{
					// Get DirectShow interfaces
					pAudio = _graph as IBasicAudio;
					if(pAudio == null)
					{
                        Logging.WriteLog("SetVolume() was unable to obtain the Basic Audio interface.");
					}

					// adjust the volume
					if(mute)
					{
						pAudio.put_Volume(_MUTE_VOLUME);
					}
					else if(volume <= 0)
					{
						pAudio.put_Volume(_MUTE_VOLUME);
					}
					else if(volume > 100)
					{
						pAudio.put_Volume(_MAX_VOLUME);
					}
					else
					{
						// linear interpolation between min and max
						int newVolume = (int)(((double)volume/(double)100)*((double)_MAX_VOLUME - (double)_MIN_VOLUME)) + _MIN_VOLUME;
						pAudio.put_Volume(newVolume);
					}
				}
				catch(Exception)
				{
                    Logging.WriteLog("The Player Player could not set the volume for an unknown reason");
				}
			}
		}

		/// <summary>
		/// Reset our options
		/// </summary>
		private void ResetOptions()
		{
			SingletonConfig.Instance.SetProperty(ASPECT_RATIO_CONFIG, VideoPlayer.AspectRatio.Auto.ToString());
			SyncOptions();
		}

		/// <summary>
		/// Sync our UI with our configurations
		/// </summary>
		private void SyncOptions()
		{
			if(_aspectRatioOption == null)
			{
				return;
			}

			// sync the aspect ratio
			string val;
			SingletonConfig.Instance.GetPropertyAsString(ASPECT_RATIO_CONFIG, out val);
			_aspectRatioOption.Selector.SelectedValue = val;
		}

		/// <summary>
		/// Is the graph using a Roxio MPEG source filter?
		/// </summary>
		/// <param name="graph">The graph to check.</param>
		/// <returns>True if using Roxio or false otherwise</returns>
		private bool UsingRoxio(ref IGraphBuilder graph)
		{
			// sanity check
			if(graph == null)
			{
				return false;
			}

			// look for the filter
			return FindFilter(FilterClassID.Roxio_Video_Decoder, ref graph);
		}

		/// <summary>
		/// Executed when another animation window has focus and the elapsed time has passed.  
		/// This is friendlier than using timers because it won't show in the middle of a screen transition.
		/// </summary>
		public override void FrameMove(DateTime currentTime)
		{
			// set up vars
			VideoActiveMode activeMode = VideoActiveMode.VideoAndSlideShow;
			string temp;
			if(SingletonConfig.Instance.GetPropertyAsString("SystemPMOverride", out temp))
			{
				activeMode = (VideoActiveMode)Enum.Parse(typeof(VideoActiveMode), temp, true);
			}

			// if we are playing, pause or seeking make sure the screensaver doesn't come on
			if(_graphState != FilterState.StatePaused)
			{
				StandardCommands.Application.HideScreenSaver.Fire();

				if(activeMode == VideoActiveMode.VideoAndSlideShow)
				{
					RaiseVideoActiveEvent();
				}
			}

			// update our seeking if any 
			EmulateSeeking(currentTime);

			// update our playing status
			_hud.Position.Text = PositionString;
			_hud.TotalTime.Text = DurationString;
			_hud.TrackBar.Duration = Duration;
			_hud.TrackBar.Position = Position;
			if(Rate <= -1)
			{
				_hud.CurrentState.Text = _RW_TEXT + " " + Math.Abs(Rate) + "x";
				_hud.Playing = false;
				RaiseDirtyEvent();

				// reset the volume
				SetVolume(true, SingletonSoundCache.Instance.Volume);
			}
			else if (Rate >= 1)
			{
				_hud.CurrentState.Text = _FF_TEXT + " " + Math.Abs(Rate) + "x";
				_hud.Playing = false;
				RaiseDirtyEvent();

				// reset the volume
				SetVolume(true, SingletonSoundCache.Instance.Volume);
			}
			else
			{
				if(GraphState == FilterState.StatePaused)
				{
					_hud.CurrentState.Text = _PAUSE_TEXT;
					_hud.Playing = false;
				}
				else if(GraphState == FilterState.StateStopped)
				{
					_hud.CurrentState.Text = _STOP_TEXT;
					_hud.Playing = false;
				}
				else
				{
					_hud.CurrentState.Text = _PLAY_TEXT;
					_hud.Playing = true;
				}

				// make sure we reset the volume back
				SetVolume(SingletonSoundCache.Instance.Mute, SingletonSoundCache.Instance.Volume);
			}

			// done
			base.FrameMove(currentTime);
		}

		/// <summary>
		/// Process input from away and remote
		/// </summary>
		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			// nice and easy
			base.OnKeyDown(sender, e);
			if(e.Handled)
			{
				return;
			}

			// exit
			if(_exitKeys.Contains(e.KeyData))
			{
				// go up a level
				ExitSafely();
				e.Handled = true;
			}
			else if(_playKeys.Contains(e.KeyData))
			{
				// this is a play only when paused toggle
				if(_seekRate.Rate == 0 && GraphState == FilterState.StateRunning)
				{
					// toggle hud
					if(_hud.Visible)
					{
						_hud.FadeOut();
					}
					else
					{
						_hud.FadeIn();
					}
				}
				else 
				{
					_hud.FadeIn();
				}

				// toggle play
				Play();
				e.Handled = true;
			}
			else if(_pauseKeys.Contains(e.KeyData))
			{
				// toggle pause
				Pause();

				// always show cursor
				_hud.FadeIn();

				// done
				e.Handled = true;
			}
			else if(_stopKeys.Contains(e.KeyData))
			{
				// stop
				Stop();

				// always show cursor
				_hud.FadeIn();

				// done
				e.Handled = true;
			}
			else if(_skipForwardKeys.Contains(e.KeyData))
			{
                SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Jump);
				SkipForward();
				_hud.FadeIn();
				e.Handled = true;
			}
			else if(_skipBackwardKeys.Contains(e.KeyData))
			{
                SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Jump);
				SkipBack();
				_hud.FadeIn();
				e.Handled = true;
			}
			else if(_rewindKeys.Contains(e.KeyData))
			{
				// make sure we don't break paused playback
				if(Rewind())
				{
                    SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
					_hud.FadeIn();
					e.Handled = true;
				}
			}
			else if(_fastForwardKeys.Contains(e.KeyData))
			{
				// make sure we don't break paused playback
				if(FastForward())
				{
                    SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
					_hud.FadeIn();
					e.Handled = true;
				}
			}
			else if(_cutList.Count > 0)
			{
				// we have a cut list... 
				if(_nextSChapKeys.Contains(e.KeyData))
				{
					// go to the next smart chapter
					NextSmartChapter();
					_hud.FadeIn();
					e.Handled = true;
				}
				else if(_prevSChapKeys.Contains(e.KeyData))
				{
					// go to the previous smart chapter
					PrevSmartChapter();
					_hud.FadeIn();
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Process window clicks.
		/// </summary>
		public override void OnMouseUp(object sender, MouseEventArgs e)
		{
			// nice and easy
			base.OnMouseUp(sender, e);

			// left click
			if(e.Button != MouseButtons.Left)
			{
				return;
			}

			// left click to show or hide
			if(_hud.Visible)
			{
				_hud.FadeOut();
			}
			else
			{
				_hud.FadeIn();
			}
		}

		/// <summary>
		/// Process mouse wheel events
		/// </summary>
		public override void OnMouseWheel(object sender, MouseEventArgs e)
		{
			// nice and easy
			base.OnMouseWheel(sender, e);

			// take action only if we have a cut list
			if(_cutList.Count > 0)
			{
				if(e.Delta > 0)
				{
					// go to the next smart chapter
					NextSmartChapter();
					_hud.FadeIn();
				}
				else
				{
					// go to the previous smart chapter
					PrevSmartChapter();
					_hud.FadeIn();
				}
			}
		}

		/// <summary>
		/// React to visibility changes
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			lock(this)
			{
				if(_initialized)
				{
					if(this.Visible)
					{
						Play();
						_hud.FadeIn();
					}
					else
					{
						_hud.FadeOut();
						CloseFile();
						_errorDialog.Visible = false;
						_endDialog.Visible = false;
					}
				}
			}
		}

		/// <summary>
		/// RalnoVia Media Server messages
		/// </summary>
		public override void OnSSMsg(SSMsgEvent msg)
		{
			// nice and easy
			base.OnSSMsg(msg);
			if(msg.Handled)
			{
				return;
			}

			// act based upon the command
			switch(msg.Message)
			{
				case SSMsg.Home:
				{
					if(!this.Visible)
					{
						break;
					}

					Visible = false;

					// exit safely
					ExitSafely();
					break;
				}
				case SSMsg.Back:
				{
					// only do this if the player is visible
					if(!this.Visible)
					{
						break;
					}

					// go back a page
					ExitSafely();
					msg.Handled = true;
					break;
				}
				default:
				{
					// don't know...
					break;
				}
			}
		}

		/// <summary>
		/// We are done.
		/// </summary>
		protected override void DisposeCore()
		{
			// save the base class...
			base.DisposeCore();

			// release our interfaces
			CloseFile();
		}

		/// <summary>
		/// Play the filter graph.
		/// </summary>
		private void OnPlayClick(object sender, EventArgs e)
		{
			Play();
		}

		/// <summary>
		/// Pause the filter graph.
		/// </summary>
		private void OnPauseClick(object sender, EventArgs e)
		{
			Pause();
		}

		/// <summary>
		/// Stop the filter graph.
		/// </summary>
		private void OnStopClick(object sender, EventArgs e)
		{
			Stop();
		}

		/// <summary>
		/// Skip forward the skip forward duration in the media.
		/// </summary>
		protected virtual void OnNextClick(object sender, EventArgs e)
		{
			SkipForward();
		}

		/// <summary>
		/// Skip backward the skip backward duration in the media.
		/// </summary>
		protected virtual void OnPreviousClick(object sender, EventArgs e)
		{
			SkipBack();
		}

		/// <summary>
		/// Fast forward a little bit in the media.
		/// </summary>
		private void OnFastForwardClick(object sender, EventArgs e)
		{
			FastForward();
		}

		/// <summary>
		/// Rewind a little bit in the media.
		/// </summary>
		private void OnRewindClick(object sender, EventArgs e)
		{
			Rewind();
		}

		/// <summary>
		/// Show the options menu.
		/// </summary>
		private void OnOptionClick(object sender, EventArgs e)
		{
			StandardCommands.Application.ToggleOptionsCommand.Fire();
		}

		/// <summary>
		/// Return to the previous screen.
		/// </summary>
		private void OnExitClick(object sender, EventArgs e)
		{
			ExitSafely();
		}

		/// <summary>
		/// Respond to hud position events.
		/// </summary>
		private void OnHudSetPosition(object sender, PositionEventArgs pea)
		{
			// set the position...
			this.Position = pea.Position;
		}

		/// <summary>
		/// Template function to allow subclasses to react to the event.
		/// </summary>
		protected virtual void OnRenderTargetMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		}

		/// <summary>
		/// Template function to allow subclasses to react to the event.
		/// </summary>
		protected virtual void OnRenderTargetMouseDown(object sender, MouseEventArgs e)
		{
		}

		/// <summary>
		/// React to mouse clicks.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void OnRenderTargetMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// figure out if we are using the mouse as an input device
			bool enabled = false;
			SingletonConfig.Instance.GetPropertyAsBool("MouseEnabled", out enabled);
			if(!enabled)
			{
				// mouse input is turned off
				return;
			}

			// always reset so hud doesn't fade away
			_hud.SetTimer();

			// remote-control mode... all essentials events come with mouse clicks...
			if(e.Button == MouseButtons.Right)
			{
				// always toggle display the options menu...
				StandardCommands.Application.ToggleOptionsCommand.Fire();
				return;
			}
			else if(e.Button != MouseButtons.Left)
			{
				// done
				return;
			}

			// left click to show or hide
			if(_hud.Visible)
			{
				_hud.FadeOut();
			}
			else
			{
				_hud.FadeIn();
			}
		}

		/// <summary>
		/// Reset the options if they want it
		/// </summary>
		protected virtual void OnResetOptions(object sender, CommandExecuteArgs args)
		{
			this.ResetOptions();
		}

		/// <summary>
		/// Apply aspect ratio changes made in the options selector.
		/// </summary>
		protected virtual void OnSelectorIndexChanged(object sender, EventArgs e)
		{
			// drill to the selector item
			Selector selector = sender as Selector;
			if(selector == null)
			{
				return;
			}

			// aspect ratio control
			if(selector.ID == VideoPlayer.ASPECT_RATIO_CONFIG)
			{
				// send off this change to the config service
				SingletonConfig.Instance.SetProperty(selector.ID, selector.SelectedValue);
				
				// make the change effective immediately
				this.OnWindowResize(this, EventArgs.Empty);
			}
		}

		#region Handler Functions

		protected virtual void OnEndDialogExecuted(object sender, MenuBoxEventArgs e)
		{
			_endDialog.Visible = false;
			if(e.ID == _returnIndex)
			{
				// want to go back to the Video home page
				ExitSafely();
			}
			else if(e.ID == _restartIndex)
			{
				// want to restart so start seeking at the beginning
                SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
				Position = 0;
				Play();
			}
		}
    
		protected virtual void OnEndDialogCanceled(object sender, MenuBoxEventArgs e)
		{
			// return to the video home page
			ExitSafely();
		}

		protected virtual void OnEndDialogTimeout(object sender, EventArgs e)
		{
			// return to the video home page
			ExitSafely();
		}

		protected virtual void OnErrorDialogExecuted(object sender, MenuBoxEventArgs e)
		{
			ExitSafely();
		}
    
		protected virtual void OnErrorDialogCanceled(object sender, MenuBoxEventArgs e)
		{
			ExitSafely();
		}
		protected virtual void OnErrorDialogTimeout(object sender, EventArgs e)
		{
			ExitSafely();
		}

		#endregion // Handler Functions

		#region VideoPlayer Events

		public event EventHandler Exit;
        
		protected void RaiseExitEvent()
		{
			if(Exit != null)
			{
				Exit(this, EventArgs.Empty);
			}
		}

		#endregion // VideoPlayer Events
	}
}
