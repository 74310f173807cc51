using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.Win32;

using RalnoVia.Configuration;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.DirectShow;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.Commands;

using Util = RalnoVia.ViewScape.Util;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// Implementation of a DVD video player
	/// </summary>
	public class DVDPlayer : VideoPlayer
	{
		public const string DOLBY_CHANNELS_CONFIG = "DVDDolbyChannels";
		
		private const int WM_DVD_EVENT = 0x8002;
		private const string _VIDEO_FILTER_NAME = "Beyond Media Video Decoder";
		private const string _AUDIO_FILTER_NAME = "Beyond Media Audio Decoder";
		private const string _AUDIO_RENDERER_NAME = "DirectSound Renderer";
		private const string _AUDIO_RENDERER_IN = "Audio Input pin (rendered)";
		private const string _VIDEO_RENDERER_NAME = "Video Renderer";
		private const string _VIDEO_RENDERER_IN = "Input";
		private const string _OVERLAY_NAME = "Overlay Mixer";
		private const string _OVERLAY_VIDEO_IN = "Input0";
		private const string _OVERLAY_OUT = "Output";
		private const string _LINE21_NAME = "Line21 Decoder";
		private const string _LINE21_IN = "XForm In";
		private const string _LINE21_OUT = "XForm Out";
		private const string _DVDNAV_NAME = "DVD Navigator";
		private const string _DVDNAV_VIDEO_OUT = "Video";
		private const string _DVDNAV_AUDIO_OUT = "AC3";
		private const string _DVDNAV_SP_OUT = "SubPicture";
		private const string _DVD_OPTIONS = "DVDPlayer.Options";
		private const string _DOLBY_CHANNELS_LABEL = "Dolby Channels";
		private const string _DOLBY_CHANNELS_OPTION = "DolbyChannels";
		private const string _AUDIO_STREAM_LABEL = "Audio Track";
		private const string _AUDIO_STREAM_OPTION = "AudioStream";
		private const string _SUBPICTURE_LABEL = "Subtitles";
		private const string _SUBPICTURE_OPTION = "SubPicture";
		private const string _CYBERLINK_VIDEO_FILTER = "9bc1b781-85e3-11d2-98d0-0080c84e9c39";
		private const string _CYBERLINK_AUDIO_FILTER = "9bc1b780-85e3-11d2-98d0-0080c84e9c39";
		private const string _INVALID_MEDIA_TEXT = "No DVD Volume was found.";
		private const string _UNKNOWN_ERROR_TEXT = "An error occurred.  Please check the log file for details.";

		/// <summary>
		/// DVD specific render target
		/// </summary>
		private DVDMoviePanel _dvdPanel;
		/// <summary>
		/// COM interface that provides status information about the DVD
		/// </summary>
		private IDvdInfo2 _dvdInfo;
		/// <summary>
		/// COM interface that allows DVD commands to be sent
		/// </summary>
		private IDvdControl2 _dvdControl;
		/// <summary>
		/// COM interface that can create a custom graph from a DVD
		/// </summary>
		private IDvdGraphBuilder _dvdGraph;
		/// <summary>
		/// Current chapter number
		/// </summary>
		private int _chapter;
		/// <summary>
		/// Current title number
		/// </summary>
		private int _title;
		/// <summary>
		/// Current position time
		/// </summary>
		private long _position;
		/// <summary>
		/// Total movie time
		/// </summary>
		private long _duration;
		/// <summary>
		/// Current DVD playback mode
		/// </summary>
		private DvdMode _mode;
		/// <summary>
		/// Window that shows error text
		/// </summary>
		private TextWindow _error;
		/// <summary>
		/// Path to be used when inserting new diss
		/// </summary>
		private string _nextDvdPath;
		/// <summary>
		/// Option to set the number of Dolby Channels supported
		/// </summary>
		private OptionListItem _dolbyChannelsOption;
		/// <summary>
		/// Option to set the current audio stream
		/// </summary>
		private OptionListItem _audioStreamOption;
		/// <summary>
		/// Option to set the current subpicture stream
		/// </summary>
		private OptionListItem _subPictureOption;
		/// <summary>
		/// Virtual keys that trigger the next chapter event
		/// </summary>
		private ArrayList _nextChapterKeys;
		/// <summary>
		/// Virtual keys that trigger the previous chapter event
		/// </summary>
		private ArrayList _prevChapterKeys;
        /// <summary>
        /// Virtual keys that trigger the DVD nav left event
        /// </summary>
        private ArrayList _dvdNavLeftKeys;
        /// <summary>
        /// Virtual keys that trigger the DVD nav right event
        /// </summary>
        private ArrayList _dvdNavRightKeys;
        /// <summary>
        /// Virtual keys that trigger the DVD nav up event
        /// </summary>
        private ArrayList _dvdNavUpKeys;
        /// <summary>
        /// Virtual keys that trigger the DVD nav down event
        /// </summary>
        private ArrayList _dvdNavDownKeys;
        /// <summary>
        /// Virtual keys that trigger the DVD nav enter event
        /// </summary>
        private ArrayList _dvdNavEnterKeys;
		/// <summary>
		/// Virtual keys that trigger the DVD root menu event
		/// </summary>
		private ArrayList _rootMenuKeys;
		/// <summary>
		/// Virtual keys that trigger the DVD title menu event
		/// </summary>
		private ArrayList _titleMenuKeys;

		/// <summary>
		/// Allows the skin to determine which control displays the errors
		/// </summary>
		[DefaultSkinnable]
		public TextWindow ErrorText
		{
			get
			{
				return _error;
			}
		}
		/// <summary>
		/// Current play position (read only)
		/// </summary>
		/// <remarks>
		/// This will check the current media event, and use the event body to determine the current 
		/// location (unlike other video widgets) Position is implemented here for consistency.
		/// </remarks>
		public override long Position
		{
			get
			{
				return _position;
			}
			set
			{
                if (_dvdControl != null)
                {
                    int hr = 0;
                    DvdTimeCode tc = new DvdTimeCode();
                    int seconds = (int)(value / TimeSpan.TicksPerSecond); //convert to seconds

                    tc.bSeconds = (byte)(seconds % 60);     //extract seconds
                    seconds /= 60;                          //toss out seconds
                    tc.bMinutes = (byte)(seconds % 60);     //extract minutes
                    seconds /= 60;                          //toss out minutes
                    tc.bHours = (byte)seconds;              //extract hours

                    if (value == Position)                  //renderer prevents duplicate seeks
                        return;

                    hr = _dvdControl.PlayAtTime(ref tc, DvdCmdFlags.Flush, null);
                    if (hr < 0)
                    {
                        Logging.WriteLog("DVDPlayer::Position (set) was unable to seek to the new position");
                    }
                }
            }
		}
		/// <summary>
		/// Total length of the current title
		/// </summary>
		public override long Duration
		{
			get
			{
				return _duration;
			}
		}

		/// <summary>
		/// True if the player has a DVD open
		/// </summary>
		public bool Open
		{
			get
			{
				return _open;
			}
		}

		/// <summary>
		/// Allows the skin to raise the skip to next chapter event using custom keys
		/// </summary>
		public string NextChapterKeys
		{
			set
			{
				_nextChapterKeys = InputHelpers.ParseKeys(_nextChapterKeys, value);
			}
		}
		
		/// <summary>
		/// Allows the skin to raise the skip to previous chapter event using custom keys
		/// </summary>
		public string PrevChapterKeys
		{
			set
			{
				_prevChapterKeys = InputHelpers.ParseKeys(_prevChapterKeys, value);
			}
		}
        
        /// <summary>
        /// Allows the skin to raise the DVD nav left event using custom keys
        /// </summary>
        public string DvdNavLeftKeys
        {
            set
            {
                _dvdNavLeftKeys = InputHelpers.ParseKeys(_dvdNavLeftKeys, value);
            }
        }

        /// <summary>
        /// Allows the skin to raise the DVD nav right event using custom keys
        /// </summary>
        public string DvdNavRightKeys
        {
            set
            {
                _dvdNavRightKeys = InputHelpers.ParseKeys(_dvdNavRightKeys, value);
            }
        }

        /// <summary>
        /// Allows the skin to raise the DVD nav up event using custom keys
        /// </summary>
        public string DvdNavUpKeys
        {
            set
            {
                _dvdNavUpKeys = InputHelpers.ParseKeys(_dvdNavUpKeys, value);
            }
        }

        /// <summary>
        /// Allows the skin to raise the DVD nav down event using custom keys
        /// </summary>
        public string DvdNavDownKeys
        {
            set
            {
                _dvdNavDownKeys = InputHelpers.ParseKeys(_dvdNavDownKeys, value);
            }
        }

        /// <summary>
        /// Allows the skin to raise the DVD nav enter event using custom keys
        /// </summary>
        public string DvdNavEnterKeys
        {
            set
            {
                _dvdNavEnterKeys = InputHelpers.ParseKeys(_dvdNavEnterKeys, value);
            }
        }

		/// <summary>
		/// Allows the skin to raise the DVD root menu event using custom keys
		/// </summary>
		public string RootMenuKeys
		{
			set
			{
				_rootMenuKeys = InputHelpers.ParseKeys(_rootMenuKeys, value);
			}
		}
		
		/// <summary>
		/// Allows the skin to raise the DVD title menu event using custom keys
		/// </summary>
		public string TitleMenuKeys
		{
			set
			{
				_titleMenuKeys = InputHelpers.ParseKeys(_titleMenuKeys, value);
			}
		}
 
		public DVDPlayer()
		{
			_chapter = 0;
			_title = 0;
			_position = 0;
			_duration = 0;
			_mode = DvdMode.Still;
			_nextChapterKeys = new ArrayList();
			_prevChapterKeys = new ArrayList();
            _dvdNavLeftKeys = new ArrayList();
            _dvdNavRightKeys = new ArrayList();
            _dvdNavUpKeys = new ArrayList();
            _dvdNavDownKeys = new ArrayList();
            _dvdNavEnterKeys = new ArrayList();
			_rootMenuKeys = new ArrayList();
			_titleMenuKeys = new ArrayList();

			_dvdPanel = (DVDMoviePanel)RenderTarget;
			_dvdPanel.DVDEvent += new DVDEventHandler(OnDVDEvent);

			_error = new TextWindow();
			_error.Text = _UNKNOWN_ERROR_TEXT;
			Add(_error);

			_nextChapterKeys.Add(Keys.OemCloseBrackets); //default for 'next chapter' is "]"
			_prevChapterKeys.Add(Keys.OemOpenBrackets); //default for 'previous chapter' is "["
			_dvdNavLeftKeys.AddRange(GlobalKeys.Left);
			_dvdNavRightKeys.AddRange(GlobalKeys.Right);
			_dvdNavUpKeys.AddRange(GlobalKeys.Up);
			_dvdNavDownKeys.AddRange(GlobalKeys.Down);
			_dvdNavEnterKeys.AddRange(GlobalKeys.Select);
			_rootMenuKeys.Add(Keys.R);   // "R" for 'root menu'
			_titleMenuKeys.Add(Keys.T);  // "T" for 'title menu'

			//Automatically create option items so the front end can display them.
			string[] osd = {_DVD_OPTIONS, _DOLBY_CHANNELS_OPTION};
			CommandExecuteArgs args = new CommandExecuteArgs(osd);
			StandardCommands.Application.FindOptionCommand.Fire(args);
			_dolbyChannelsOption = args.ReturnData as OptionListItem;
			if (_dolbyChannelsOption != null)
			{
				string txt = null;
				SingletonConfig.Instance.GetPropertyAsString(DOLBY_CHANNELS_CONFIG, out txt);
				
				_dolbyChannelsOption.Text = _DOLBY_CHANNELS_LABEL;
				_dolbyChannelsOption.ConfigName = DOLBY_CHANNELS_CONFIG;
				_dolbyChannelsOption.AddSelectorItem("2", DolbyChannels.Two.ToString());
				_dolbyChannelsOption.AddSelectorItem("5.1", DolbyChannels.Six.ToString());
				_dolbyChannelsOption.AddSelectorItem("7.1", DolbyChannels.Eight.ToString());
				_dolbyChannelsOption.AddSelectorItem("SPDIF", DolbyChannels.Spdif.ToString());
				_dolbyChannelsOption.Selector.SelectedValue = txt;
				_dolbyChannelsOption.Selector.SelectedIndexChanged += new EventHandler(OnDolbyChannelsChanged);
				_dolbyChannelsOption.Selector.ID = DOLBY_CHANNELS_CONFIG;
			}

			osd[1] = _AUDIO_STREAM_OPTION;
			StandardCommands.Application.FindOptionCommand.Fire(args);
			_audioStreamOption = args.ReturnData as OptionListItem;
			if (_audioStreamOption != null)
			{
				_audioStreamOption.Text = _AUDIO_STREAM_LABEL;
				_audioStreamOption.Selector.SelectedIndexChanged += new EventHandler(OnAudioStreamChanged);
				_audioStreamOption.Selector.ID = _AUDIO_STREAM_OPTION;
			}
			
			osd[1] = _SUBPICTURE_OPTION;
			StandardCommands.Application.FindOptionCommand.Fire(args);
			_subPictureOption = args.ReturnData as OptionListItem;
			if (_subPictureOption != null)
			{
				_subPictureOption.Text = _SUBPICTURE_LABEL;
				_subPictureOption.Selector.SelectedIndexChanged += new EventHandler(OnSubPictureChanged);
				_subPictureOption.Selector.ID = _SUBPICTURE_OPTION;
			}
            
			StandardCommands.Application.ToggleOptionsCommand.Execute += new CommandExecuteHandler(ToggleOptionsCommand_Execute);

			//If the type is this exact type, then apply the DVDPlayer skin.
			if (typeof(DVDPlayer) == this.GetType())
			{
				ApplyDefaults();
			}
		}
		/// <summary>
		/// Replaces the render target for this player (DirectShow only)
		/// </summary>
		protected override void CreateRenderTarget()
		{
			this.RenderTarget = new DVDMoviePanel();
		}

		/// <summary>
		/// Called when the DVD is inserted, stops the current movie
		/// </summary>
		public void OnMediaInserted()
		{
            lock (this)
            {
                if (Visible)
                    RaiseExitEvent();
            }
		}

		/// <summary>
		/// Called when the DVD is removed
		/// </summary>
		public void OnMediaRemoved()
		{
            lock (this)
            {
                if (Visible)
                    RaiseExitEvent();
            }
		}


		/// <summary>
		/// Checks the Registry for the existance of a CLSID
		/// </summary>
		/// <param name="clsid" type="string">
		///     Class ID to look up, with or without braces.
		/// </param>
		/// <returns>
        /// True if the CLSID exists, otherwise false.
		/// </returns>
		private static bool IsFilterRegistered(string clsid)
		{
			RegistryKey clsids = Registry.ClassesRoot.OpenSubKey("CLSID");
			if (clsids == null)
				return false;

			if (!clsid.StartsWith("{"))
				clsid = "{" + clsid;

			if (!clsid.EndsWith("}"))
				clsid = clsid + "}";

			RegistryKey runtimeFilter = clsids.OpenSubKey(clsid);
			if (runtimeFilter == null)
			{
				clsids.Close();
				return false;
			}
			
			runtimeFilter.Close();
			clsids.Close();
			return true;
		}

		/// <summary>
		/// Gets a list of execution filters to use for video decoding
		/// </summary>
		/// <returns>A sorted list of the available video filters</returns>
		public static SortedList GetVideoFilters()
		{
			SortedList list = new SortedList();
			// Get our static video filter list from the config file.
			PropertyBag vidFilterBag = null;
			if (!SingletonConfig.Instance.GetPropertyBag("DVDVideoFilters", out vidFilterBag))
			{
				// If the illegal cast or invalid property name,
				// Just return an empty list.
				return list;
			}
			// Enumerate the video filters that were found in the config file,
			// And add them to the list
			foreach (Property prop in vidFilterBag.Properties.Values)
			{
				if (IsFilterRegistered(prop.Value))
				{
					string name = prop.Name;
					System.Guid guid = prop.ValueAsGuid;
					list.Add(name, guid);
				}
			}
			return list;
		}

		/// <summary>
		/// Gets a list of execution filters to use for audio decoding
		/// </summary>
		/// <returns>A sorted list of the available audio filters</returns>
		public static SortedList GetAudioFilters()
		{
			SortedList list = new SortedList();
			// Get our static audio filter list from the config file.
			PropertyBag audFilterBag = null;
			if (!SingletonConfig.Instance.GetPropertyBag("DVDAudioFilters",out audFilterBag))
			{
				// If the illegal cast or invalid property name,
				// Just return an empty list.
				return list;
			}
			// Enumerate the audio filters that were found in the config file,
			// And add them to the list
			foreach (Property prop in audFilterBag.Properties.Values)
			{
				if (IsFilterRegistered(prop.Value))
				{
					string name = prop.Name;
					System.Guid guid = prop.ValueAsGuid;
					list.Add(name, guid);
				}
			}
			return list;
		}

		/// <summary>
		/// Checks to see if the CyberLink audio/video filters are installed
		/// </summary>
		/// <returns>True if the filter are both installed, otherwise false</returns>
		public static bool UsingCyberLinkFilters()
		{
			string videoClsid;
			SingletonConfig.Instance.GetPropertyAsString("DVDVideoDecoder", out videoClsid);
			string audioClsid;
			SingletonConfig.Instance.GetPropertyAsString("DVDAudioDecoder", out audioClsid);
			if (videoClsid != _CYBERLINK_VIDEO_FILTER)
				return false;
			if (audioClsid != _CYBERLINK_AUDIO_FILTER)
				return false;
			if (!IsFilterRegistered(_CYBERLINK_VIDEO_FILTER))
				return false;
			if (!IsFilterRegistered(_CYBERLINK_AUDIO_FILTER))
				return false;
			return true;
		}

		/// <summary>
		/// Opens a new DVD movie from the PlayMedia command
		/// </summary>
		public void OpenFile()
		{
			//Opens the path stored for the next inserted disc, then clears it.
			OpenFile(_nextDvdPath);
			_nextDvdPath = null;
		}

		/// <summary>
		/// Opens a new DVD movie
		/// </summary>
		/// <param name="directory">Volume directory</param>
		/// <returns>A GraphBuildStatus enum value for success of creating an interface</returns>
		public override VideoPlayer.GraphBuildStatus OpenFile(string directory)
		{
			lock (this)
			{
				_visible = true;
                if (_open)
                    CloseFile();

                try
                {
                    //Reset all of the values
                    _chapter = 0;
                    _title = 0;
                    _hud.Position.Text = string.Empty;
                    _hud.TotalTime.Text = string.Empty;
                    _hud.Title.Text = string.Empty;
                    _hud.CurrentState.Text = string.Empty;
                    _position = 0;
                    _duration = 0;

                    _error.Visible = false;

                    //Set the Dolby Channels option
                    if (_dolbyChannelsOption != null)
                    {
                        string dolbyChannels = null;
                        SingletonConfig.Instance.GetPropertyAsString(DOLBY_CHANNELS_CONFIG, out dolbyChannels);
                        _dolbyChannelsOption.Selector.SelectedValue = dolbyChannels;
                    }

                    // try to open it
                    GraphBuildStatus status = GetInterfaces(directory);
                    if (status != GraphBuildStatus.OK)
                    {
                        Logging.WriteLog("DVDPlayer::OpenFile() could not attach to the DirectShow interfaces!");
                        CloseFile();
                        SetErrorText(status);
                        return status;
                    }

                    //turn on HMSF time events
                    int hr = _dvdControl.SetOption(DvdOptionFlag.HmsfTimeCodeEvt, true);
                    if (hr < 0)
                    {
                        Logging.WriteLog("DVDPlayer::OpenFile() unable to turn on HMSF time events.");
                        CloseFile();
                        SetErrorText(GraphBuildStatus.FilterUseFailure);
                        return GraphBuildStatus.FilterUseFailure;
                    }

                    hr = _dvdControl.SetOption(DvdOptionFlag.ResetOnStop, false);
                    if (hr < 0)
                    {
                        Logging.WriteLog("DVDPlayer::OpenFile() unable to turn off Reset on Stop.");
                        CloseFile();
                        SetErrorText(GraphBuildStatus.FilterUseFailure);
                        return GraphBuildStatus.FilterUseFailure;
                    }
				
                    // now we can subscribe to events
                    hr = _mediaEvent.SetNotifyWindow(this.RenderTarget.Handle, WM_DVD_EVENT, IntPtr.Zero);

                    if (hr < 0)
                    {
                        Logging.WriteLog("DVDPlayer::OpenFile() unable to subscribe to DVD Events.");
                        CloseFile();
                        SetErrorText(GraphBuildStatus.FilterUseFailure);
                        return GraphBuildStatus.FilterUseFailure;
                    }

                    AttachVideo();

                    // if we have a directory, set this as the source for the DVD else, just open the empty DirectShow graph
                    // (array is null if we did not find any DVD video tracks)
                    if (directory != null && Directory.Exists(directory))
                    {
                        // this will open the volume's video tracks
                        hr = _dvdControl.SetDVDDirectory(directory);
                        if (hr < 0)
                        {
                            Logging.WriteLog("DVDPlayer::OpenFile() was unable to render the directory " + directory);
                            CloseFile();
                            SetErrorText(GraphBuildStatus.InvalidMedia);
                            return GraphBuildStatus.InvalidMedia;
                        }
                    }

					Play();

					//Ensure the HUD is visible when starting a new title
					_hud.FadeIn();

					//Open the DVD options group
					StandardCommands.Application.ShowOptionGroupCommand.Fire(new CommandExecuteArgs(_DVD_OPTIONS));

					// it was good
					_open = true;
				}
				catch (Exception e)
				{
					Logging.WriteLog("Error: DVDPlayer::OpenFile() had trouble opening the DVD interfaces:\n" + e.Message);
					CloseFile();
					SetErrorText(GraphBuildStatus.UnknownFailure);
					return GraphBuildStatus.UnknownFailure;
				}
			}
			SetErrorText(GraphBuildStatus.OK);
			return GraphBuildStatus.OK;
		}

		/// <summary>
		/// Closes the DirectShow file
		/// </summary>
		public override void CloseFile()
		{
			lock (this)
			{
				//Reset all the values
				//The position, duration, time are reset by the last event fired from DVD graph specifically 
				//DVD_TITLE_AND_CHAPTER_CHANGE.
				_chapter = 0;
				_title = 0;
				_hud.Position.Text = string.Empty;
				_hud.TotalTime.Text = string.Empty;
				_hud.Title.Text = string.Empty;
				_hud.CurrentState.Text = string.Empty;
				_position = 0;
				_duration = 0;

				_error.Visible = true;

				//Close the DVD options group (if it's open)
				StandardCommands.Application.HideOptionGroupCommand.Fire(new CommandExecuteArgs(_DVD_OPTIONS));

				//Fade the HUD closed.
				_hud.FadeOut();
				Stop();
				
				base.CloseFile();
			}
		}

		/// <summary>
		/// Retrieves interfaces from DirectShow
		/// </summary>
		/// <param name="file">Directory that contains a DVD volume</param>
		protected override GraphBuildStatus GetInterfaces(string file)
		{
			int hr = 0;
			Type t = null;
			object o = null;
			Guid uuid = Guid.Empty;
			
			//Default to an UnknownFailure result
			GraphBuildStatus result = GraphBuildStatus.UnknownFailure;			

			lock(this)
			{
				try
				{
					// make the volume accessor
					t = Type.GetTypeFromCLSID(Clsid.DvdGraphBuilder);
					if (t == null)
					{
						Logging.WriteLog("DVDPlayer::GetInterfaces() was unable to obtain the DVD graph.");
						result = GraphBuildStatus.DirectShowFailure;
						throw new NotSupportedException("Please make sure that DirectX 9 is installed.");
					}

					o = DsStandIn.Create(Clsid.DvdGraphBuilder);
					_dvdGraph = o as IDvdGraphBuilder;
					o = null;
					
					// get the graph
					hr = _dvdGraph.GetFiltergraph(out _graph);
					if (hr < 0)
					{
						Logging.WriteLog("DVDPlayer::GetInterfaces() was unable to obtain the Filter Graph.");
						result = GraphBuildStatus.DirectShowFailure;
						Marshal.ThrowExceptionForHR(hr);
					}

					DvdRenderStatus drs = new DvdRenderStatus();

					// use try/catch because we may have issues without the correct filters
					bool useAnyFilters = false;

					Guid audioFilter;
					Guid videoFilter;

					SingletonConfig.Instance.GetPropertyAsGuid("DVDAudioDecoder", out audioFilter);
					SingletonConfig.Instance.GetPropertyAsGuid("DVDVideoDecoder", out videoFilter);

					try
					{
						hr = RenderDvdVideoVolume(file, audioFilter, videoFilter, ref _graph, out drs);
					}
					catch
					{
						useAnyFilters = true;
					}

					if (hr != 0 || useAnyFilters)
					{
						// create the graph using DirectShow default filters
						bool useAnyDvdFilters = false;
						SingletonConfig.Instance.GetPropertyAsBool("TryAnyDVDFilters", out useAnyDvdFilters);
						if (!useAnyDvdFilters)
						{
							Logging.WriteLog("DVDPlayer::GetInterfaces() was unable to render the DVD graph with the specified filters.");
							Marshal.ThrowExceptionForHR(hr);
							return GraphBuildStatus.FilterUseFailure;
						}
						else
						{
							Logging.WriteLog("DVDPlayer::GetInterfaces() was unable render the DVD graph with the specified filters.  Trying for any filters.");
							hr = _dvdGraph.RenderDvdVideoVolume( file, DvdGraphFlags.Default, out drs);
							if (hr < 0)
							{
								Logging.WriteLog("DVDPlayer::GetInterfaces() was not able to render the graph with any filters.");
								Marshal.ThrowExceptionForHR(hr);
								return GraphBuildStatus.FilterUseFailure;
							}
							
							// get the IDvdInfo2, IDvdControl2 and IVideoWindow
							uuid = typeof(IDvdInfo2).GUID;
							hr = _dvdGraph.GetDvdInterface(ref uuid, out o);
							_dvdInfo = o as IDvdInfo2;
							o = null;
							if (hr < 0 || _dvdInfo == null)
							{
								Logging.WriteLog("DVDPlayer::GetInterfaces() was not able to get the IDvdInfo2 interface");
								Marshal.ThrowExceptionForHR(hr);
								return GraphBuildStatus.FilterUseFailure;
							}

							uuid = typeof(IDvdControl2).GUID;
							hr = _dvdGraph.GetDvdInterface( ref uuid, out o);
							_dvdControl = o as IDvdControl2;
							o = null;
							if ( hr < 0 || _dvdControl == null)
							{
								Logging.WriteLog("DVDPlayer::GetInterfaces() was not able to get the IDvdControl2 interface" );
								Marshal.ThrowExceptionForHR(hr);
								return GraphBuildStatus.FilterUseFailure;
							}
						
							uuid = typeof(IVideoWindow).GUID;
							hr = _dvdGraph.GetDvdInterface( ref uuid, out o);
							_video = o as IVideoWindow;
							o = null;
							if ( hr < 0 || _video == null)
							{
								Logging.WriteLog("DVDPlayer::GetInterfaces() was not able to get the IVideoWindow interface");
								Marshal.ThrowExceptionForHR(hr);
								return GraphBuildStatus.FilterUseFailure;
							}
						}
					}

					// check for disk
					if ( drs.volInvalid || drs.volUnknown)
					{
						Logging.WriteLog("DVDPlayer::GetInterfaces() failed because no DVD volume was found");
						return GraphBuildStatus.InvalidMedia;
					}

					_mediaEvent = _graph as IMediaEventEx;
					_control = _graph as IMediaControl;
					_seeking = _graph as IMediaSeeking;

					result = GraphBuildStatus.OK;
				}
				catch (Exception ex)
				{
					System.Diagnostics.Trace.WriteLine("DVDPlayer.GetInterfaces() failed: " + ex.ToString());
					if (result == GraphBuildStatus.OK)
						result = GraphBuildStatus.UnknownFailure;
				}
				finally
				{
					// if o is good, release it
					if (o != null)
					{
						if (Marshal.IsComObject(o)) Marshal.ReleaseComObject(o);
						o = null;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Releases DirectShow interfaces (but not the graph)
		/// </summary>
		protected override bool ReleaseInterfaces()
		{
			// default values
			bool result = false;
			int hr = 0;
			lock(this)
			{
				try
				{
					if (_dvdControl != null)
					{
						hr = _dvdControl.SetOption(DvdOptionFlag.ResetOnStop, true);
						if (Marshal.IsComObject(_dvdControl)) Marshal.ReleaseComObject(_dvdControl);
						_dvdControl = null;
					}

					if (_control != null)
					{
						// stop the graph
						hr = _control.Stop();
						if (hr < 0)
						{
							Logging.WriteLog("DVDPlayer::ReleaseInterfaces() was unable to stop the graph");
						}
						_control = null;
					}
					
					if (_seeking != null)
					{
						_seeking = null;
					}
					
					if (_mediaEvent != null)
					{
						// make sure we don't try to receive events anymore
						hr = _mediaEvent.SetNotifyWindow(IntPtr.Zero,	WM_DVD_EVENT, IntPtr.Zero);
						_mediaEvent = null;
					}

					if (_dvdInfo != null)
					{
						if (Marshal.IsComObject(_dvdInfo)) Marshal.ReleaseComObject(_dvdInfo);
						_dvdInfo = null;
					}
					
					if (_graph != null)
					{
						// release the graph
						if (Marshal.IsComObject(_graph)) Marshal.ReleaseComObject(_graph);
						_graph = null;
					}
					
					if (_dvdGraph != null)
					{
						if (Marshal.IsComObject(_dvdGraph)) Marshal.ReleaseComObject(_dvdGraph);
						_dvdGraph = null;
					}

					result = true;
				}
				catch (Exception ex)
				{
					Logging.WriteLog("Error: ReleaseInterfaces() had trouble closing the DVD interfaces. (" + ex.Message + ")");
				}
			}
			return result;
		}		

		/// <summary>
		/// Rewinds to the beginning of the current title (when in normal playback mode)
		/// </summary>
		protected override bool Rewind()
		{
			if (_mode == DvdMode.Normal)
				return base.Rewind();
			return false;
		}

		/// <summary>
		/// Advances to the next chapter (when in normal playback mode)
		/// </summary>
		protected override bool FastForward()
		{
			if (_mode == DvdMode.Normal)
				return base.FastForward();
			return false;
		}
		
		/// <summary>
		/// Stops the player (when in normal playback mode)
		/// </summary>
		protected override void Stop()
		{
			if (_mode == DvdMode.Normal)
				base.Stop();
		}

		/// <summary>
		///  Pauses the player (when in normal playback mode)
		/// </summary>
		protected override void Pause()
		{
			if (_mode == DvdMode.Normal)
				base.Pause();
		}

		/// <summary>
		/// Called when the Next button is clicked on the HUD
		/// </summary>
		protected override void OnNextClick(object sender, EventArgs e)
		{
			DVDPlayNextChap();
		}
		
		/// <summary>
		/// Called when the Previous button is clicked on the HUD
		/// </summary>
		protected override void OnPreviousClick(object sender, EventArgs e)
		{
			DVDPlayPrevChap();
		}

		protected override void ShowEndDialog()
		{
		}

		protected override void OnVisibleChanged(System.EventArgs e)
		{
		}

		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			//Set the bounds of the error window
			_error.Bounds = new System.Drawing.Rectangle(width / 20, height / 2, (width * 18) / 20, height / 16);
			//Call this last so the regular sizing happens as well
			base.SetBoundsCore(x, y, width, height);
		}

        /// <summary>
        /// Handles key presses
        /// </summary>
        public override void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (_prevChapterKeys.Contains(e.KeyData) && _mode != DvdMode.Buttons) //if it's the prev chapter key, but we're in buttons mode, drop to the next check
            {
                bool success = DVDPlayPrevChap();
                if (success)
                    _hud.FadeIn();
                e.Handled = true;
            }
            else if (_nextChapterKeys.Contains(e.KeyData) && _mode != DvdMode.Buttons)
            {
                bool success = DVDPlayNextChap();
                if (success)
                    _hud.FadeIn();
                e.Handled = true;
            }
            else if (_dvdNavLeftKeys.Contains(e.KeyData) && _mode == DvdMode.Buttons)
            {
                DVDLeft();
                e.Handled = true;
            }
            else if (_dvdNavRightKeys.Contains(e.KeyData) && _mode == DvdMode.Buttons)
            {
                DVDRight();
                e.Handled = true;
            }
            else if (_dvdNavUpKeys.Contains(e.KeyData) && _mode == DvdMode.Buttons)
            {
                DVDUp();
                e.Handled = true;
            }
            else if (_dvdNavDownKeys.Contains(e.KeyData) && _mode == DvdMode.Buttons)
            {
                DVDDown();
                e.Handled = true;
            }
            else if ((_dvdNavEnterKeys.Contains(e.KeyData) || _playKeys.Contains(e.KeyData)) && _mode == DvdMode.Buttons)
            {
                DVDEnter();
                e.Handled = true;
            }
            else if (_rootMenuKeys.Contains(e.KeyData))                 //if root menu key is pressed, try to go there
            {
                DVDRootMenu();
                e.Handled = true;
            }
            else if (_titleMenuKeys.Contains(e.KeyData))                //if title menu key is pressed, go there (no back - yet)
            {
                DVDTitleMenu();
                e.Handled = true;
            }
            else if (!InMenuMode() && _exitKeys.Contains(e.KeyData))    //if a menu exit key is pressed, and we're not in menu mode.
            {
                e.Handled = DVDTitleMenu();
                if (!e.Handled)
                    e.Handled = DVDRootMenu();
            }
            //Call the base version if we didn't handle it ourself
            if (!e.Handled)
            {
                base.OnKeyDown(sender, e);
            }
        }

		/// <summary>
		/// Handles mouse button up events
		/// </summary>
		public override void OnMouseUp(object sender, MouseEventArgs e)
		{
			if (_mode == DvdMode.Buttons)
				return; //We do a special action on mouse up
			base.OnMouseUp(sender, e);
		}

		//DVD specific functions to allow the front end to send commands
		private void DVDLeft()
		{
			if (_dvdControl != null)
			{
				int hr = _dvdControl.SelectRelativeButton(DvdRelButton.Left);
				if (hr < 0)
				{
					Logging.WriteLog("DVDPlayer::DVDLeft() was unable to move left.");
				}
			}
		}
		private void DVDRight()
		{
			if (_dvdControl != null)
			{
				int hr = _dvdControl.SelectRelativeButton(DvdRelButton.Right);
				if (hr < 0)
				{
					Logging.WriteLog("DVDPlayer::DVDRight() was unable to move right.");
				}
			}
		}
		private void DVDUp()
		{
			if (_dvdControl != null)
			{
				int hr = _dvdControl.SelectRelativeButton(DvdRelButton.Upper);
				if (hr < 0)
				{
					Logging.WriteLog("DVDPlayer::DVDUp() was unable to move up.");
				}
			}
		}
		private void DVDDown()
		{
			if (_dvdControl != null)
			{
				int hr = _dvdControl.SelectRelativeButton(DvdRelButton.Lower);
				if (hr < 0)
				{
					Logging.WriteLog("DVDPlayer::DVDDown() was unable to move down.");
				}
			}
		}
		private void DVDEnter()
		{
			if (_dvdControl != null)
			{
				int hr = _dvdControl.ActivateButton();
				if (hr < 0)
				{
					Logging.WriteLog("DVDPlayer::DVDEnter() was unable to activate the button.");
				}
			}
		}
		private bool DVDPlayPrevChap()
		{
			if (_dvdControl != null)
			{
				int hr = _dvdControl.PlayPrevChapter(DvdCmdFlags.Flush | DvdCmdFlags.Block, null);
				if (hr < 0)
				{
					Logging.WriteLog("DVDPlayer::DVDPlayPrevChap() was unable to play the previous chapter.");
					return false;
				}
				return true;
			}
			return false;
		}
		private bool DVDPlayNextChap()
		{
			if (_dvdControl != null)
			{
				int hr = _dvdControl.PlayNextChapter(DvdCmdFlags.Flush | DvdCmdFlags.Block, null);
				if (hr < 0)
				{
					Logging.WriteLog("DVDPlayer::DVDPlayNextChap() was unable to play the next chapter.");
					return false;
				}
				return true;
			}
			return false;
		}
		private bool DVDRootMenu()
		{
			if (_dvdControl != null)
			{
				int hr = _dvdControl.ShowMenu(DvdMenuID.Root, DvdCmdFlags.Flush | DvdCmdFlags.Block, null);
				if (hr < 0)
				{
					Logging.WriteLog("DVDPlayer::DVDRootMenu() was unable to change to the root menu.");
					return false;
				}
				return true;
			}
			return false;
		}
		private bool DVDTitleMenu()
		{
			if (_dvdControl != null)
			{
				int hr = _dvdControl.ShowMenu(DvdMenuID.Title, DvdCmdFlags.Flush | DvdCmdFlags.Block, null);
				if (hr < 0)
				{
					Logging.WriteLog("DVDPlayer::DVDTitleMenu() was unable to change to the title menu.");
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Inserts audio and video filters into a graph
		/// </summary>
		/// <param name="graph">Filter graph to modify</param>
		private bool InsertAVFilters(System.Guid audioFilter, System.Guid videoFilter, ref IGraphBuilder graph)
		{
			if (graph == null)
				return false;

			IBaseFilter dvdNav, audioFil, videoFil, audioRen, overlay, line21;
			IPin audioOut, audioIn, videoOut, videoIn, svidOut, svidIn;

			bool ok = false;

			ok = FindFilter(FilterClassID.DVD_Navigator, ref graph, out dvdNav);
			if (!ok || dvdNav == null)
				return false;

			ok = FindFilter(FilterClassID.DSound_Renderer, ref graph, out audioRen);
			if (!ok || audioRen == null)
				return false;

			ok = FindFilter(FilterClassID.Overlay_Mixer, ref graph, out overlay);
			if (!ok || overlay == null)
				return false;

			ok = FindFilter(FilterClassID.Line21_Decoder, ref graph, out line21);
			if (!ok || line21 == null)
				return false;

			ok = FindPin(dvdNav, null, MediaType.DvdEncryptedPack, MediaSubType.AC3Audio, FormatType.WaveEx, PinDirection.Output, out audioOut);
			if (!ok)
				return false;

			ok = FindPin(audioRen, null, MediaType.Audio, MediaSubType.PCM, FormatType.WaveEx, PinDirection.Input, out audioIn);
			if (!ok)
				return false;

			ok = FindPin(dvdNav, null, MediaType.DvdEncryptedPack, MediaSubType.Mpeg2Video, FormatType.Mpeg2Video, PinDirection.Output, out videoOut);
			if (!ok)
				return false;

			ok = FindPin(overlay, null, MediaType.Video, MediaSubType.YUY2, FormatType.VideoInfo2, PinDirection.Input, out videoIn);
			if (!ok)
				return false;

			ok = FindPin(dvdNav, null, MediaType.DvdEncryptedPack, MediaSubType.SubPicture, FormatType.Mpeg2Video, PinDirection.Output, out svidOut);
			if (!ok)
				return false;

			ok = FindPin(line21, null, MediaType.AUXLine21Data, MediaSubType.Line21GOPPacket, FormatType.None, PinDirection.Input, out svidIn);
			if (!ok)
				return false;

			//Just in case, remove all direct connections (ie. if the can't be removed, we have to abort)
			ok = RemoveDirectConnects(ref dvdNav, ref graph);

			if (!ok)
				return false;

			//New filters
			ok = AddFilterToGraph(videoFilter, _VIDEO_FILTER_NAME, ref graph, out videoFil);
			if (!ok || videoFil == null)
				return false;
			ok = AddFilterToGraph(audioFilter, _AUDIO_FILTER_NAME, ref graph, out audioFil);
			if (!ok || audioFil == null)
				return false;
			//New connections
			ok = ConnectFilterToPin(audioFil, audioOut, ref graph);
			if (!ok)
				return false;

			ok = ConnectFilterToPin(audioFil, audioIn, ref graph);
			if (!ok)
				return false;

			ok = ConnectFilterToPin(videoFil, videoOut, ref graph);
			if (!ok)
				return false;
			ok = ConnectFilterToPin(videoFil, videoIn, ref graph);
			if (!ok)
				return false;
			ok = ConnectFilterToPin(videoFil, svidOut, ref graph);
			if (!ok)
				return false;
			ok = ConnectFilterToPin(videoFil, svidIn, ref graph);
			if (!ok)
				return false;
			return true;
		}

		/// <summary>
		/// Turns off visible closed captions for the rendered graph
		/// </summary>
		protected bool TurnOffClosedCaption()
		{
			IBaseFilter line21;
			bool ok = false;
			int hr = 0;

			if (_graph == null)
				return false;

			ok = FindFilter(FilterClassID.Line21_Decoder, ref _graph, out line21);
			if (!ok || line21 == null)
				return false;

			IAMLine21Decoder line21Decoder = line21 as IAMLine21Decoder;
			if (line21Decoder == null)
				return false;

			hr = line21Decoder.SetCurrentService( AMLine21CCService.None);
			if (hr != 0)
				return false;

			return true;
		}

		/// <summary>
		/// Sets the title and chapters
		/// </summary>
		/// <param name="titleNum">Title number</param>
		/// <param name="chapterNum">Chapter number</param>
		private void SetTitleAndChapters(int titleNum, int chapterNum)
		{
			_title = titleNum;
			_chapter = chapterNum;

			int numChapters = 1;

			if (_dvdInfo != null)
			{
				_dvdInfo.GetNumberOfChapters(_title, out numChapters);
			}

			_hud.Title.Text = string.Format("DVD Title: {0} Ch: {1}/{2}", _title, _chapter, numChapters);
		}

		/// <summary>
		/// Retrieves the total time fro the current title
		/// </summary>
		private void GetTotalTime()
		{
			DvdTimeCode totalTime = new DvdTimeCode();
			totalTime.bHours = 0;
			totalTime.bMinutes = 0;
			totalTime.bSeconds = 0;
			int framesPerSecond = 0;

			if (_dvdInfo != null)
			{
				_dvdInfo.GetTotalTitleTime(out totalTime, out framesPerSecond);
			}

			//And take the total time (in minutes and seconds) and calculate the number of clicks.
			_duration = totalTime.bHours;
			_duration = _duration * 60 + totalTime.bMinutes;
			_duration = _duration * 60 + totalTime.bSeconds;
			_duration *= TimeSpan.TicksPerSecond;
		}




		/// <summary>
		/// Rebuilds the graph around the DVD Navigator using the given audio and video filters.
		/// </summary>
		/// <param name="audioFilter">Audio filter class ID</param>
		/// <param name="videoFilter">Video filter class ID</param>
		/// <param name="graph">Filter graph to modify</param>
		private bool FixGraph(System.Guid audioFilter, System.Guid videoFilter, ref IGraphBuilder graph)
		{
			bool ok = false;
			int hr = 0;
			object o;
			Type t;
			IPin pout, pin;
			IBaseFilter dvdNav, videoFil, audioFil, line21, overlay, videoRen, audioRen;

			ok = FindFilter(FilterClassID.DVD_Navigator, ref graph, out dvdNav);
			if (!ok)
			{
				Logging.WriteLog("Unable to find the DVD Navigator");
				return false;
			}

			ok = RemoveAllExcept(ref dvdNav, ref graph);

			if (!ok)
			{
				Logging.WriteLog("Unable to remove all of the filters from the graph except the DVD Navigator");
				return false;
			}

			t = Type.GetTypeFromCLSID(videoFilter, false);
			if (t == null)
			{
				Logging.WriteLog("Unable to find the Video Filter for Class ID " + videoFilter.ToString());
				return false;
			}
			o = DsStandIn.Create(videoFilter);
			if (o == null)
			{					
				Logging.WriteLog("Unable to create the Video Filter for Class ID " + videoFilter.ToString());
				return false;
			}
			videoFil = o as IBaseFilter;
			if (videoFil == null)
			{
				Logging.WriteLog("Unable to cast the Video Filter for Class ID " + videoFilter.ToString());
				return false;
			}
			hr = graph.AddFilter(videoFil, _VIDEO_FILTER_NAME);
			if (hr != 0)
			{
				Logging.WriteLog("Unable to add the Video Filter for Class ID " + videoFilter.ToString());
				return false;
			}

			t = Type.GetTypeFromCLSID(audioFilter, false);
			if (t == null)
			{
				Logging.WriteLog("Unable to find the Audio Filter for Class ID " + audioFilter.ToString());
				return false;
			}
			o = DsStandIn.Create(audioFilter);
			if (o == null)
			{					
				Logging.WriteLog("Unable to create the Audio Filter for Class ID " + audioFilter.ToString());
				return false;
			}
			audioFil = o as IBaseFilter;
			if (audioFil == null)
			{
				Logging.WriteLog("Unable to cast the Audio Filter for Class ID " + audioFilter.ToString());
				return false;
			}
			hr = graph.AddFilter(audioFil, _AUDIO_FILTER_NAME);
			if (hr != 0)
			{
				Logging.WriteLog("Unable to add the Audio Filter for Class ID " + audioFilter.ToString());
				return false;
			}

			t = Type.GetTypeFromCLSID(FilterClassID.Line21_Decoder, false);
			if (t == null)
			{
				Logging.WriteLog("Unable to find the Line21 Decoder for Class ID " + FilterClassID.Line21_Decoder.ToString());
				return false;
			}
			o = DsStandIn.Create(FilterClassID.Line21_Decoder);
			if (o == null)
			{					
				Logging.WriteLog("Unable to create the Line21 Decoder for Class ID " + FilterClassID.Line21_Decoder.ToString());
				return false;
			}
			line21 = o as IBaseFilter;
			if (line21 == null)
			{
				Logging.WriteLog("Unable to cast the Line21 Decoder for Class ID " + FilterClassID.Line21_Decoder.ToString());
				return false;
			}
			hr = graph.AddFilter(line21, _LINE21_NAME);
			if (hr != 0)
			{
				Logging.WriteLog("Unable to add the Line21 Decoder for Class ID " + FilterClassID.Line21_Decoder.ToString());
				return false;
			}

			t = Type.GetTypeFromCLSID(FilterClassID.Overlay_Mixer, false);
			if (t == null)
			{
				Logging.WriteLog("Unable to find the Overlay Mixer for Class ID " + FilterClassID.Overlay_Mixer.ToString());
				return false;
			}
			o = DsStandIn.Create(FilterClassID.Overlay_Mixer);
			if (o == null)
			{					
				Logging.WriteLog("Unable to create the Overlay Mixer for Class ID " + FilterClassID.Overlay_Mixer.ToString());
				return false;
			}
			overlay = o as IBaseFilter;
			if (overlay == null)
			{
				Logging.WriteLog("Unable to cast the Overlay Mixer for Class ID " + FilterClassID.Overlay_Mixer.ToString());
				return false;
			}
			hr = graph.AddFilter(overlay, _OVERLAY_NAME);
			if (hr != 0)
			{
				Logging.WriteLog("Unable to add the Overlay Mixer for Class ID " + FilterClassID.Overlay_Mixer.ToString());
				return false;
			}

			t = Type.GetTypeFromCLSID(FilterClassID.Video_Renderer, false);
			if (t == null)
			{
				Logging.WriteLog("Unable to find the Video Renderer for Class ID " + FilterClassID.Video_Renderer.ToString());
				return false;
			}
			o = DsStandIn.Create(FilterClassID.Video_Renderer);
			if (o == null)
			{					
				Logging.WriteLog("Unable to create the Video Renderer for Class ID " + FilterClassID.Video_Renderer.ToString());
				return false;
			}
			videoRen = o as IBaseFilter;
			if (videoRen == null)
			{
				Logging.WriteLog("Unable to cast the Video Renderer for Class ID " + FilterClassID.Video_Renderer.ToString());
				return false;
			}
			hr = graph.AddFilter(videoRen, _VIDEO_RENDERER_NAME);
			if (hr != 0)
			{
				Logging.WriteLog("Unable to add the Video Renderer for Class ID " + FilterClassID.Video_Renderer.ToString());
				return false;
			}

			t = Type.GetTypeFromCLSID(FilterClassID.DSound_Renderer, false);
			if (t == null)
			{
				Logging.WriteLog("Unable to find the DirectSound Renderer for Class ID " + FilterClassID.DSound_Renderer.ToString());
				return false;
			}
			o = DsStandIn.Create(FilterClassID.DSound_Renderer);
			if (o == null)
			{					
				Logging.WriteLog("Unable to create the DirectSound Renderer for Class ID " + FilterClassID.DSound_Renderer.ToString());
				return false;
			}
			audioRen = o as IBaseFilter;
			if (audioRen == null)
			{
				Logging.WriteLog("Unable to cast the DirectSound Renderer for Class ID " + FilterClassID.DSound_Renderer.ToString());
				return false;
			}
			hr = graph.AddFilter(audioRen, _AUDIO_RENDERER_NAME);
			if (hr != 0)
			{
				Logging.WriteLog("Unable to add the DirectSound Renderer for Class ID " + FilterClassID.DSound_Renderer.ToString());
				return false;
			}

			ok = FindPin(dvdNav, _DVDNAV_VIDEO_OUT, Guid.Empty, Guid.Empty, Guid.Empty, PinDirection.Output, out pout);
			if (!ok)
			{
				Logging.WriteLog("Unable to find the Video pin on the DVD Navigator");
				return false;
			}
			ok = ConnectFilterToPin(videoFil, pout, ref graph);
			if (!ok)
			{
				Logging.WriteLog("Unable to connect the DVD Navigator Video pin to Video Filter " + videoFilter.ToString());
				return false;
			}

			ok = FindPin(dvdNav, _DVDNAV_SP_OUT, Guid.Empty, Guid.Empty, Guid.Empty, PinDirection.Output, out pout);
			if (!ok)
			{
				Logging.WriteLog("Unable to find the SubPicture pin on the DVD Navigator");
				return false;
			}
			ok = ConnectFilterToPin(videoFil, pout, ref graph);
			if (!ok)
			{
				Logging.WriteLog("Unable to connect the DVD Navigator SubPicture pin to Video Filter " + videoFilter.ToString());
				return false;
			}

			ok = FindPin(dvdNav, _DVDNAV_AUDIO_OUT, Guid.Empty, Guid.Empty, Guid.Empty, PinDirection.Output, out pout);
			if (!ok)
			{
				Logging.WriteLog("Unable to find the AC3 pin on the DVD Navigator");
				return false;
			}
			ok = ConnectFilterToPin(audioFil, pout, ref graph);
			if (!ok)
			{
				Logging.WriteLog("Unable to connect the DVD Navigator AC3 pin to Audio Filter " + audioFilter.ToString());
				return false;
			}

			ok = FindPin(line21, _LINE21_IN, Guid.Empty, Guid.Empty, Guid.Empty, PinDirection.Input, out pin);
			if (!ok)
			{
				Logging.WriteLog("Unable to find the XForm In pin on the Line21 Decoder");
				return false;
			}
			ok = ConnectFilterToPin(videoFil, pin, ref graph);
			if (!ok)
			{
				Logging.WriteLog("Unable to connect the Line21 Decoder XForm In pin to Video Filter " + videoFilter.ToString());
				return false;
			}

			ok = FindPin(overlay, _OVERLAY_VIDEO_IN, Guid.Empty, Guid.Empty, Guid.Empty, PinDirection.Input, out pin);
			if (!ok)
			{
				Logging.WriteLog("Unable to find the Input0 pin on the Overlay Mixer");
				return false;
			}
			ok = ConnectFilterToPin(videoFil, pin, ref graph);
			if (!ok)
			{
				Logging.WriteLog("Unable to connect the Overlay Mixer Input0 pin to Video Filter " + videoFilter.ToString());
				return false;
			}

			ok = FindPin(line21, _LINE21_OUT, Guid.Empty, Guid.Empty, Guid.Empty, PinDirection.Output, out pout);
			if (!ok)
			{
				Logging.WriteLog("Unable to find the XForm Out pin on the Line21 Decoder");
				return false;
			}
			ok = ConnectFilterToPin(overlay, pout, ref graph);
			if (!ok)
			{
				Logging.WriteLog("Unable to connect the Line21 Decoder XForm Out pin to Overlay Mixer");
				return false;
			}

			ok = FindPin(overlay, _OVERLAY_OUT, Guid.Empty, Guid.Empty, Guid.Empty, PinDirection.Output, out pout);
			if (!ok)
			{
				Logging.WriteLog("Unable to find the Output pin on the Overlay Mixer");
				return false;
			}

			ok = FindPin(videoRen, _VIDEO_RENDERER_IN, Guid.Empty, Guid.Empty, Guid.Empty, PinDirection.Input, out pin);
			if (!ok)
			{
				Logging.WriteLog("Unable to find the Input pin on the Video Renderer");
				return false;
			}
			ok = ConnectPins(pout, pin, ref graph);
			if (!ok)
			{
				Logging.WriteLog("Unable to connect the Overlay Mixer Output pin to the Video Renderer Input pin");
				return false;
			}

			ok = FindPin(audioRen, _AUDIO_RENDERER_IN, Guid.Empty, Guid.Empty, Guid.Empty, PinDirection.Input, out pin);
			if (!ok)
			{
				Logging.WriteLog("Unable to find the Audio Input pin (rendered) pin on the DirectSound Renderer");
				return false;
			}
			ok = ConnectFilterToPin(audioFil, pin, ref graph);
			if (!ok)
			{
				Logging.WriteLog("Unable to connect the DirectSound Renderer Audio Input pin (rendered) pin to Audio Filter " + audioFilter.ToString());
				return false;
			}

			return true;
		}

		/// <summary>
		/// Renders a custom graph for a DVD
		/// </summary>
		/// <param name="path">Volume path</param>
		/// <param name="audio">Audio filter type</param>
		/// <param name="video">Video filter type</param>
		/// <param name="graph">Filter graph</param>
		/// <param name="status">Status of the graph</param>
		/// <returns>Result of the operation</returns>
		/// <remarks>.
		/// This method assumes you have AC3 output and uses the AC3 renderer built
		/// into DirectShow when possible. If you do not have one, see the documentation to insert a splitter
		/// in the graph. Developers can add other audio/video filters, and should
		/// change the code accordingly to enumerate filters that support a given format and
		/// add them to the list of possible filters.
		/// </remarks>
		private int RenderDvdVideoVolume(string path, Guid audio, Guid video, ref IGraphBuilder graph, out DvdRenderStatus status)
		{
			status = new DvdRenderStatus();

			//Create and add the base filters to the graph
			int hr;

			IBaseFilter dvdNav = CreateFilterFromGuid(FilterClassID.DVD_Navigator);
			if (dvdNav == null)
				return 1;
			hr = graph.AddFilter(dvdNav, _DVDNAV_NAME);
			if (hr != 0)
			{
				Trace.WriteLine("Failed to add the DVD Navigator");
				return 1;
			}

			IBaseFilter videoFilter = CreateFilterFromGuid(video);
			if (videoFilter == null)
				return 1;
			hr = graph.AddFilter(videoFilter, "Beyond Media Video Filter");
			if (hr != 0)
			{
				Trace.WriteLine("Failed to add the video filter: " + video.ToString());
				return 1;
			}

			IBaseFilter audioFilter = CreateFilterFromGuid(audio);
			if (audioFilter == null)
				return 1;
			hr = graph.AddFilter(audioFilter, "Beyond Media Audio Filter");
			if (hr != 0)
			{
				Trace.WriteLine("Failed to add the audio filter: " + audio.ToString());
				return 1;
			}

			IBaseFilter overlayMixer = CreateFilterFromGuid(FilterClassID.Overlay_Mixer);
			if (overlayMixer == null)
				return 1;
			hr = graph.AddFilter(overlayMixer, _OVERLAY_NAME);
			if (hr != 0)
			{
				Trace.WriteLine("Failed to add the overlay mixer filter: " + FilterClassID.Overlay_Mixer.ToString());
				return 1;
			}

			IBaseFilter videoRenderer = CreateFilterFromGuid(FilterClassID.Video_Renderer);
			if (videoRenderer == null)
				return 1;
			hr = graph.AddFilter(videoRenderer, _VIDEO_RENDERER_NAME);
			if (hr != 0)
			{
				Trace.WriteLine("Failed to add the video renderer filter: " + FilterClassID.Video_Renderer.ToString());
				return 1;
			}

			IBaseFilter audioRenderer = CreateFilterFromGuid(FilterClassID.DSound_Renderer);
			if (audioRenderer == null)
				return 1;
			hr = graph.AddFilter(audioRenderer, "Audio Renderer");
			if (hr != 0)
			{
				Trace.WriteLine("Failed to add the audio renderer filter: " + FilterClassID.DSound_Renderer.ToString());
				return 1;
			}

			IBaseFilter l21Dec = CreateFilterFromGuid(FilterClassID.Line21_Decoder);
			if (l21Dec == null)
				return 1;
			hr = graph.AddFilter(l21Dec, _LINE21_NAME);
			if (hr != 0)
			{
				Trace.WriteLine("Failed to add the line 21 decoder: " + FilterClassID.Line21_Decoder.ToString());
				return 1;
			}
			
			// Connect the pins
			bool ok;
			IPin outPin;
			ok = FindPin(dvdNav, _DVDNAV_VIDEO_OUT, Guid.Empty, Guid.Empty, Guid.Empty, PinDirection.Output, out outPin);
			if (!ok)
			{
				Trace.WriteLine("Failed to find the video output of the DVD Navigator");
				return 1;
			}
			hr = graph.Render(outPin);
			if (hr != 0)
			{
				Trace.WriteLine("Failed to render the video output of the DVD Navigator");
				return 1;
			}
			
			ok = FindPin(dvdNav, "SubPicture", Guid.Empty, Guid.Empty, Guid.Empty, PinDirection.Output, out outPin);
			if (!ok)
			{
				Trace.WriteLine("Failed to find the subpicture output of the DVD Navigator");
				return 1;
			}
			hr = graph.Render(outPin);
			if (hr != 0)
			{
				Trace.WriteLine("Failed to render the subpicture output of the DVD Navigator");
				return 1;
			}

			ok = FindPin(dvdNav, _DVDNAV_AUDIO_OUT, Guid.Empty, Guid.Empty, Guid.Empty, PinDirection.Output, out outPin);
			if (!ok)
			{
				Trace.WriteLine("Failed to find the audio output of the DVD Navigator");
				return 1;
			}
			hr = graph.Render(outPin);
			if (hr != 0)
			{
				Trace.WriteLine("Failed to render the audio output of the DVD Navigator");
				return 1;
			}

			_dvdInfo = dvdNav as IDvdInfo2;
			_dvdControl = dvdNav as IDvdControl2;
			_video = videoRenderer as IVideoWindow;

			//Check for a DVD in the drive			
			status.volInvalid = false;
			status.volUnknown = false;
			long discid = 0;
			hr =_dvdInfo.GetDiscID(path, out discid);
			if (hr != 0 || discid == 0)
			{
				status.volInvalid = true;
				status.volUnknown = true;
			}

			//Setup audio output
			SetDolbyMode(audioFilter);

			//Turn off auto AR on the overlay mixer
            TurnOffAutoAR(ref overlayMixer);

			return 0;
		}

		/// <summary>
		/// Sets the Dolby output configuration
		/// </summary>
		/// <param name="filter">Filter containing the property</param>
		private void SetDolbyMode(IBaseFilter filter)
		{
			bool ok = false;
			DolbyChannels dolby = DolbyChannels.Two;
			string channels;
			if (SingletonConfig.Instance.GetPropertyAsString(DOLBY_CHANNELS_CONFIG, out channels))
			{
				dolby = (DolbyChannels)Enum.Parse(typeof(DolbyChannels), channels);
			}
			switch (dolby)
			{
				case DolbyChannels.Two:
				{
					ok = SetDolbyMode(filter, Util.AU_OUTPUT.AU_OUTPUT_MULTSPK2);
					break;
				}
				case DolbyChannels.Six:
				{
					ok = SetDolbyMode(filter, Util.AU_OUTPUT.AU_OUTPUT_MULTSPK6);
					break;
				}
				case DolbyChannels.Eight:
				{
					ok = SetDolbyMode(filter, Util.AU_OUTPUT.AU_OUTPUT_MULTSPK8);
					break;
				}
				case DolbyChannels.Spdif:
				{
					ok = SetDolbyMode(filter, Util.AU_OUTPUT.AU_OUTPUT_SPDIF);
					break;
				}
			}
			if (!ok)
			{
				Trace.WriteLine("Unable to set Dolby channels to " + dolby.ToString());
			}
		}

		/// <summary>
		/// Sets the Dolby output configuration
		/// </summary>
		/// <param name="filter">Filter containing the property</param>
		private bool SetDolbyMode(IBaseFilter filter, Util.AU_OUTPUT channels)
		{
			UInt32 hr = 0;

			if (filter == null)
				return false;

			Util.ICLAudProp3 audProp = filter as Util.ICLAudProp3;
			if (audProp == null)
			{
				Logging.WriteLog("Unable to set Dolby output: " + _AUDIO_FILTER_NAME + " not found.");
				return false;
			}

			UInt32 presentDolby = 0;
			hr = audProp.GetOutputInterfaceCaps(ref presentDolby);
			if (hr != 0)
			{
				Logging.WriteLog("Unable to set Dolby output: " + _AUDIO_FILTER_NAME + " was not able to identify its capabilities.");
				return false;
			}
			
			if ((presentDolby & (UInt32)channels) == 0)
			{
				Logging.WriteLog("Unable to set Dolby output: " + channels.ToString()+ " is not supported by the filter.");
				return false;
			}

			//Set the output format
			hr = audProp.SetOutputInterface((UInt32)channels);
			if (hr != 0)
			{
				Logging.WriteLog("Unable to set Dolby output: " + _AUDIO_FILTER_NAME + " failed to set the proper output configuration.");
				return false;
			}

			//And check to see if it was actually changed
			UInt32 checkDolby = 0;
			hr = audProp.GetOutputInterface(ref checkDolby);
			if (hr != 0)
			{
				Logging.WriteLog("Unable to set Dolby output: " + _AUDIO_FILTER_NAME + " was unable to verify that " + channels.ToString() + " mode was enabled.");
				return false;
			}
			if (checkDolby != (UInt32)channels)
			{
				Logging.WriteLog("Unable to set Dolby output: " + _AUDIO_FILTER_NAME + " refused to change to " + channels.ToString() + " mode.");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Checks to see if the DVD is playing back now.
		/// </summary>
		private bool InMenuMode()
		{
			if (_dvdInfo == null)
				return false;

			int hr;
			DvdDomain domain;
			hr = _dvdInfo.GetCurrentDomain(out domain);
			if (hr != 0)
			{
				return false;
			}
			if (domain == DvdDomain.VideoManagerMenu ||
				domain == DvdDomain.VideoTitleSetMenu)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Populates the OSD option items and makes them visible
		/// </summary>
		private void PopulateOptions()
		{
			if (_dvdInfo == null)
				return;

			int streams = 0;
			int curStream = 0;
			bool curDisabled = true;
			int hr = 0;

			if (_audioStreamOption != null)
			{
				hr = _dvdInfo.GetCurrentAudio(out streams, out curStream);
				if (hr != 0)
				{
					_audioStreamOption.AddSelectorItem("N/A", (-1).ToString());
					_audioStreamOption.Selector.SelectedIndex = 0;
				}
				else
				{
					_audioStreamOption.ClearSelectorItems();
					for (int i=0; i<streams; i++)
					{
						int lcid = 0;
						hr = _dvdInfo.GetAudioLanguage(i, out lcid);
						if (hr != 0)
						{
							//Reduce the index if it's too small cause of an error with the previous one
							if (i < curStream)
								curStream--;
							continue;
						}
						CultureInfo ci = null;
						
						try
						{
							ci = new CultureInfo(lcid);
						}
						catch (Exception)
						{
							//Reduce the index if it's too small cause of an error with the previous one
							if (i < curStream)
								curStream--;
							continue;
						}
						_audioStreamOption.AddSelectorItem((i + 1) + " " + ci.DisplayName, i.ToString());
						Trace.WriteLine("Adding audio stream language " + ci.DisplayName + ": " + i.ToString());
					}
					_audioStreamOption.Selector.SelectedIndex = curStream;
					//Make sure the option has at least one valid value
					if (_audioStreamOption.Selector.Count < 1)
					{
						_audioStreamOption.AddSelectorItem("N/A", (-1).ToString());
						_audioStreamOption.Selector.SelectedIndex = 0;
					}
				}
			}
			if (_subPictureOption != null)
			{
				hr = _dvdInfo.GetCurrentSubpicture( out streams, out curStream, out curDisabled);
				if (hr != 0)
				{
					_subPictureOption.AddSelectorItem("N/A", (-1).ToString());
					_subPictureOption.Selector.SelectedIndex = 0;
				}
				else
				{
					_subPictureOption.ClearSelectorItems();
					_subPictureOption.AddSelectorItem("Off", (-1).ToString());
					for (int i=0; i<streams; i++)
					{
						int lcid = 0;
						hr = _dvdInfo.GetSubpictureLanguage(i, out lcid);
						if (hr != 0)
						{
							//Reduce the index if it's too small cause of an error with the previous one
							if (i < curStream)
								curStream--;
							continue;
						}
						CultureInfo ci = null;
						
						try
						{
							ci = new CultureInfo(lcid);
						}
						catch (Exception)
						{
							//Reduce the index if it's too small cause of an error with the previous one
							if (i < curStream)
								curStream--;
							continue;
						}
						_subPictureOption.AddSelectorItem((i + 1) + " " + ci.DisplayName, i.ToString());
						Trace.WriteLine("Adding subpicture language " + ci.DisplayName + ": " + i.ToString());
					}
					if (curDisabled)
						_subPictureOption.Selector.SelectedIndex = 0; //Off
					else
						_subPictureOption.Selector.SelectedIndex = curStream + 1; //Because we added an OFF value, this is all shifted by 1
				}
			}
		}

		private void ClearOptions()
		{
			if (_audioStreamOption != null)
				_audioStreamOption.ClearSelectorItems();
			if (_subPictureOption != null)
				_subPictureOption.ClearSelectorItems();
		}

		private void SetErrorText(GraphBuildStatus status)
		{
			switch (status)
			{
				case GraphBuildStatus.OK:
				{
					_error.Text = string.Empty;
					break;
				}
				case GraphBuildStatus.InvalidMedia:
				{
					_error.Text = _INVALID_MEDIA_TEXT;
					break;
				}
				default:
				{
					_error.Text = _UNKNOWN_ERROR_TEXT;
					break;
				}
			}
		}

		protected override void OnRenderTargetMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			base.OnRenderTargetMouseMove(sender, e);

			//Only need to do something special in buttons mode - so drop out if we're not in buttons mode.
			if (_mode != DvdMode.Buttons)
				return;

			if (_dvdControl == null)
				return;

            DsPOINT point;
			point.X = e.X;
			point.Y = e.Y;
			try
			{
				_dvdControl.SelectAtPosition(point);
			}
			catch (Exception)
			{
				Logging.WriteLog("Unable to set DVD mouse cursor position.");
			}
		}

		protected override void OnRenderTargetMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Left && _dvdControl != null && _mode == DvdMode.Buttons)
			{
				DsPOINT point;
				point.X = e.X - _windowLeft;
				point.Y = e.Y - _windowTop;
				try
				{
					_dvdControl.ActivateAtPosition(point);
				}
				catch (Exception)
				{
					Logging.WriteLog("Unable to activate at DVD mouse cursor position.");
				}
			}
			else
			{
				base.OnRenderTargetMouseUp(sender, e);
			}
		}

		//The following two methods work in concert to see the events from the DVD graph.
		//
		// This method checks the DVD events as the come, and in some cases calls a special
		// function to handle it.
		//
		//As a special NOTE - because of issues with the DVD media and playback mode, it's important that the DVD events
		// are handled one at a time.  this is why the threading issue is enforced here.
		private void OnDVDEvent()
		{			
			int param1, param2, hr = 0;
			DsEvCode evCode;

			lock(this)
			{
				do
				{
					//First check for null interface, and drop out if we get one.
					if (_mediaEvent == null)
					{
						return;
					}

					// GetEvent() method sits in a while!=NOABORT loop internally, so we should be cool.
					hr = _mediaEvent.GetEvent(out evCode, out param1, out param2, 0);
					if (hr < 0)
					{
						break; //for the while loop.
					}
					switch (evCode)
					{
						//This event is called everytime the current positions change during the
						//DVD playback.
						case DsEvCode.DvdCurrentHmsfTime:
						{
							byte[] s = System.BitConverter.GetBytes(param1);
							_position = s[0];
							_position = _position * 60 + s[1];
							_position = _position * 60 + s[2];
							_position *= TimeSpan.TicksPerSecond;
							GetTotalTime();
							break;
						}
							//This event is called when the DVD video switches titles.
						case DsEvCode.DvdTitleChange:
						{
							SetTitleAndChapters(param1, 0);
							GetTotalTime();
							break;
						}
						case DsEvCode.DvdChaptStart:
						{
							//This event changed when the video switches chapters
							SetTitleAndChapters(_title, param1);
							GetTotalTime();
							break;
						}
							//Events that specifically effect the mode the player is in
						case DsEvCode.DvdStillOn:
						{
							if (param1 == 0)
								_mode = DvdMode.Buttons;
							else
								_mode = DvdMode.Still;
							break;
						}
						case DsEvCode.DvdStillOff:
						{
							if (_mode == DvdMode.Still)
								_mode = DvdMode.Normal;
							break;
						}
						case DsEvCode.DvdCmdEnd:
						{
							//These events are queued asynchronously (as different commands finish) and must be
							//processed in order.
							OnCmdComplete(param1, param2);
							break;
						}
						case DsEvCode.DvdButtonChange:
						{
							//This event can be called when the button state changes (such as when moving into or
							//out of a menu)
							if (param1 <= 0)
								_mode = DvdMode.Normal;
							else
								_mode = DvdMode.Buttons;
							break;
						}
						case DsEvCode.DvdNoFpPgc:
						{
							//Play the first title when this event occurs.
							if (_dvdControl != null)
							{
								hr = _dvdControl.PlayTitle(1, DvdCmdFlags.None, null);
							}
							break;
						}
						//Events that are mostly unhandled
						case DsEvCode.DvdDomChange:
						case DsEvCode.DvdAudioStChange:
						case DsEvCode.DvdSubPicStChange:
						case DsEvCode.DvdAngleChange:
						case DsEvCode.DvdValidUopsChange:
						case DsEvCode.DvdCmdStart:
						case DsEvCode.DvdDiscEjected:
						case DsEvCode.DvdDiscInserted:
							break;
					}
					if (_mediaEvent != null)
					{
						hr = _mediaEvent.FreeEventParams(evCode, param1, param2);
					}
				}
				while (hr >= 0);
			}
			return;
		}

		//This function is called when a command is finally completed.
		private void OnCmdComplete(int param1, int param2)
		{
			Logging.WriteLog("OnCmdComplete() called.........");

			//This code doesn't do anything, but it's here to show a potential way
			//that you can manage the commands being sent from the OSD.
			IDvdCmd cmdComplete;
			int hr = _dvdInfo.GetCmdFromEvent(param1, out cmdComplete);
			if (hr != 0 || cmdComplete == null)
			{
				Logging.WriteLog("Error: DVDPlayer::OnCmdComplete() failed to get the command");
				return;
			}
			if (Marshal.IsComObject(cmdComplete)) Marshal.ReleaseComObject(cmdComplete);
			cmdComplete = null;
		}

		private void ToggleOptionsCommand_Execute(object sender, CommandExecuteArgs e)
		{
			if (!this.Visible)
				return;

			//Show or hide option values:
			//Clear the option list
			ClearOptions();
			//And rebuild it using the current DVD state
			PopulateOptions();
		}

		/// <summary>
		/// Sets the immediate Dolby channels for the selected movie
		/// </summary>
		private void OnDolbyChannelsChanged(object sender, EventArgs e)
		{
			Selector selector = sender as Selector;
			if (selector == null)
				return;

			if (selector.ID == DOLBY_CHANNELS_CONFIG)
			{
				//Reset the config value
				SingletonConfig.Instance.SetProperty(selector.ID, selector.SelectedValue);

				if (_graph == null)
					return;

				//Then apply it to the streaming movie if the movie is playing
				IBaseFilter audioFilter;
				Guid audioGuid;
				SingletonConfig.Instance.GetPropertyAsGuid("DVDAudioDecoder", out audioGuid);
				bool ok = FindFilter(audioGuid, ref _graph, out audioFilter);
				if (ok && audioFilter != null)
				{
					SetDolbyMode(audioFilter);
				}
			}
		}
		/// <summary>
		/// Sets the immediate audio stream for the selected movie
		/// </summary>
		private void OnAudioStreamChanged(object sender, EventArgs e)
		{
			if (_dvdControl == null)
				return;
			
			Selector selector = sender as Selector;
			if (selector == null)
				return;
				
			int stream = int.Parse(selector.SelectedValue);
			int hr = _dvdControl.SelectAudioStream(stream, DvdCmdFlags.None, null);
			if (hr != 0)
			{
				System.Diagnostics.Trace.WriteLine("Unable to set audio stream to " + stream);
			}
		}

		/// <summary>
		/// Sets the immediate subpicture channel for the selected movie
		/// </summary>
		private void OnSubPictureChanged(object sender, EventArgs e)
		{
			if (_dvdControl == null)
				return;
			
			Selector selector = sender as Selector;
			if (selector == null)
				return;

			int stream = -1; //When the selected value is off, there is no stream
			stream = int.Parse(selector.SelectedValue);
			if (stream == -1)
			{
				int chr = _dvdControl.SetSubpictureState(false, DvdCmdFlags.None, null);
				if (chr != 0)
				{
					System.Diagnostics.Trace.WriteLine("Unable to turn off subpicture");
				}
				return;
			}
			else
			{
				int chr = _dvdControl.SetSubpictureState(true, DvdCmdFlags.None, null);
				if (chr != 0)
				{
					System.Diagnostics.Trace.WriteLine("Unable to turn on subpicture");
				}
			}
				
			int hr = _dvdControl.SelectSubpictureStream(stream, DvdCmdFlags.None, null);
			if (hr != 0)
			{
				System.Diagnostics.Trace.WriteLine("Unable to set subpicture to " + stream);
			}
		}
	}
}
