// Plain stand-in for DirectShow's COM filter graph manager (CLSID_FilterGraph), its filters, pins and video
// renderer: no decoding, no video, no sound. It keeps what the callers read: run/pause/stop state, a position
// that advances with wall-clock time while running (100 ns units, capped at the stop position / duration), the
// duration read from the media file with TagLibSharp, stop/current positions, the filters added, the video
// window and basic-video values set, the volume, and graph events delivered to the notify window.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace RalnoVia.ViewScape.DirectShow
{
	/// <summary>HRESULT values the stand-in returns (winerror.h, vfwmsgs.h).</summary>
	internal static class HR
	{
		public const int S_OK = 0;
		public const int S_FALSE = 1;
		public const int VFW_S_DUPLICATE_NAME = 0x0004022D;
		public const int E_NOTIMPL = unchecked((int)0x80004001);
		public const int E_NOINTERFACE = unchecked((int)0x80004002);
		public const int E_POINTER = unchecked((int)0x80004003);
		public const int E_ABORT = unchecked((int)0x80004004);
		public const int E_FAIL = unchecked((int)0x80004005);
		public const int E_INVALIDARG = unchecked((int)0x80070057);
		public const int E_ACCESSDENIED = unchecked((int)0x80070005);
		public const int FILE_NOT_FOUND = unchecked((int)0x80070002);   // HRESULT_FROM_WIN32(ERROR_FILE_NOT_FOUND)
		public const int VFW_E_ALREADY_CONNECTED = unchecked((int)0x80040204);
		public const int VFW_E_NOT_CONNECTED = unchecked((int)0x80040209);
		public const int VFW_E_NOT_FOUND = unchecked((int)0x80040216);
		public const int VFW_E_CANNOT_RENDER = unchecked((int)0x80040218);
		public const int VFW_E_UNKNOWN_FILE_TYPE = unchecked((int)0x80040240);
		public const int VFW_E_INVALID_FILE_FORMAT = unchecked((int)0x80040241);
		public const int VFW_E_DVD_OPERATION_INHIBITED = unchecked((int)0x80040276);
		public const int VFW_E_DVD_INVALIDDOMAIN = unchecked((int)0x80040277);
		public const int VFW_E_DVD_NO_BUTTON = unchecked((int)0x80040278);
		public const int VFW_E_DVD_GRAPHNOTREADY = unchecked((int)0x80040279);
		public const int VFW_E_DVD_RENDERFAIL = unchecked((int)0x8004027A);
	}

	/// <summary>Monotonic clock in 100 ns units.</summary>
	internal static class StandInClock
	{
		private static readonly Stopwatch _watch = Stopwatch.StartNew();
		public static long Now { get { return _watch.Elapsed.Ticks; } }
	}

	/// <summary>What the graph needs from the stand-in filters it holds.</summary>
	internal interface IStandInFilter
	{
		void JoinGraph(FilterGraph graph, string name);
		void OnGraphStateChanged(FilterState state);
		IList<StandInPin> Pins { get; }
	}

	// ====================================================================== video window

	/// <summary>
	/// Keeps the values set through IVideoWindow (the project's interface, DirectShow.cs); every setter returns
	/// S_OK. Base of the graph (whose IVideoWindow stands for its video renderer) and of the video renderer filter.
	/// </summary>
	public class VideoWindowBase : IVideoWindow
	{
		protected readonly object _sync = new object();
		private string _caption = "ActiveMovie Window";
		private int _style, _styleEx, _autoShow = -1, _windowState, _backgroundPalette, _visible, _borderColor;
		private int _fullScreen, _cursorHidden;
		private int _left, _top, _width = 640, _height = 480;
		private IntPtr _owner, _drain;

		/// <summary>Native size of the picture (640x480 when the file does not tell).</summary>
		protected int _videoWidth = 640, _videoHeight = 480;

		public IntPtr Owner { get { lock (_sync) return _owner; } }
		public IntPtr MessageDrain { get { lock (_sync) return _drain; } }
		public bool WindowVisible { get { lock (_sync) return _visible != 0; } }
		public System.Drawing.Rectangle WindowPosition { get { lock (_sync) return new System.Drawing.Rectangle(_left, _top, _width, _height); } }

		public int put_Caption(string caption) { lock (_sync) _caption = caption; return HR.S_OK; }
		public int get_Caption(out string caption) { lock (_sync) caption = _caption; return HR.S_OK; }
		public int put_WindowStyle(int windowStyle) { lock (_sync) _style = windowStyle; return HR.S_OK; }
		public int get_WindowStyle(out int windowStyle) { lock (_sync) windowStyle = _style; return HR.S_OK; }
		public int put_WindowStyleEx(int windowStyleEx) { lock (_sync) _styleEx = windowStyleEx; return HR.S_OK; }
		public int get_WindowStyleEx(out int windowStyleEx) { lock (_sync) windowStyleEx = _styleEx; return HR.S_OK; }
		public int put_AutoShow(int autoShow) { lock (_sync) _autoShow = autoShow; return HR.S_OK; }
		public int get_AutoShow(out int autoShow) { lock (_sync) autoShow = _autoShow; return HR.S_OK; }
		public int put_WindowState(int windowState) { lock (_sync) _windowState = windowState; return HR.S_OK; }
		public int get_WindowState(out int windowState) { lock (_sync) windowState = _windowState; return HR.S_OK; }
		public int put_BackgroundPalette(int backgroundPalette) { lock (_sync) _backgroundPalette = backgroundPalette; return HR.S_OK; }
		public int get_BackgroundPalette(out int backgroundPalette) { lock (_sync) backgroundPalette = _backgroundPalette; return HR.S_OK; }
		public int put_Visible(int visible) { lock (_sync) _visible = visible; return HR.S_OK; }
		public int get_Visible(out int visible) { lock (_sync) visible = _visible; return HR.S_OK; }
		public int put_Left(int left) { lock (_sync) _left = left; return HR.S_OK; }
		public int get_Left(out int left) { lock (_sync) left = _left; return HR.S_OK; }
		public int put_Width(int width) { lock (_sync) _width = width; return HR.S_OK; }
		public int get_Width(out int width) { lock (_sync) width = _width; return HR.S_OK; }
		public int put_Top(int top) { lock (_sync) _top = top; return HR.S_OK; }
		public int get_Top(out int top) { lock (_sync) top = _top; return HR.S_OK; }
		public int put_Height(int height) { lock (_sync) _height = height; return HR.S_OK; }
		public int get_Height(out int height) { lock (_sync) height = _height; return HR.S_OK; }
		public int put_Owner(IntPtr owner) { lock (_sync) _owner = owner; return HR.S_OK; }
		public int get_Owner(out IntPtr owner) { lock (_sync) owner = _owner; return HR.S_OK; }
		public int put_MessageDrain(IntPtr drain) { lock (_sync) _drain = drain; return HR.S_OK; }
		public int get_MessageDrain(out IntPtr drain) { lock (_sync) drain = _drain; return HR.S_OK; }
		public int get_BorderColor(out int color) { lock (_sync) color = _borderColor; return HR.S_OK; }
		public int put_BorderColor(int color) { lock (_sync) _borderColor = color; return HR.S_OK; }
		public int get_FullScreenMode(out int fullScreenMode) { lock (_sync) fullScreenMode = _fullScreen; return HR.S_OK; }
		public int put_FullScreenMode(int fullScreenMode) { lock (_sync) _fullScreen = fullScreenMode; return HR.S_OK; }
		public int SetWindowForeground(int focus) { return HR.S_OK; }
		public int NotifyOwnerMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam) { return HR.S_OK; }

		public int SetWindowPosition(int left, int top, int width, int height)
		{
			lock (_sync) { _left = left; _top = top; _width = width; _height = height; }
			return HR.S_OK;
		}

		public int GetWindowPosition(out int left, out int top, out int width, out int height)
		{
			lock (_sync) { left = _left; top = _top; width = _width; height = _height; }
			return HR.S_OK;
		}

		public int GetMinIdealImageSize(out int width, out int height)
		{
			lock (_sync) { width = _videoWidth; height = _videoHeight; }
			return HR.S_OK;
		}

		public int GetMaxIdealImageSize(out int width, out int height)
		{
			lock (_sync) { width = _videoWidth; height = _videoHeight; }
			return HR.S_OK;
		}

		public int GetRestorePosition(out int left, out int top, out int width, out int height)
		{
			return GetWindowPosition(out left, out top, out width, out height);
		}

		public int HideCursor(int hideCursor) { lock (_sync) _cursorHidden = hideCursor; return HR.S_OK; }
		public int IsCursorHidden(out int hideCursor) { lock (_sync) hideCursor = _cursorHidden; return HR.S_OK; }
	}

	// ====================================================================== filter graph

	/// <summary>
	/// Stand-in filter graph manager. One object answers IGraphBuilder, IMediaControl, IMediaSeeking,
	/// IMediaEventEx, IVideoWindow, IBasicVideo2 and IBasicAudio, as the real graph does.
	/// </summary>
	/// <remarks>
	/// RenderFile: a missing file gives HRESULT_FROM_WIN32(ERROR_FILE_NOT_FOUND); a file TagLibSharp does not
	/// know gives VFW_E_UNKNOWN_FILE_TYPE, a damaged one VFW_E_INVALID_FILE_FORMAT, other read errors their own
	/// HRESULT (all &lt; 0). A file TagLibSharp reads without a duration (a stream that does not say its
	/// length) renders with duration unknown: GetDuration gives 0 (S_OK), the position then advances without
	/// a cap while running (no end is ever reached) unless a stop position &gt; 0 is set. No duration is made up.
	/// </remarks>
	public class FilterGraph : VideoWindowBase, IGraphBuilder, IMediaControl, IMediaSeeking, IMediaEventEx, IBasicVideo2, IBasicAudio
	{
		private struct Entry
		{
			public IBaseFilter Filter;
			public string Name;
		}

		private struct GraphEvent
		{
			public DsEvCode Code;
			public int Param1, Param2;
		}

		private static readonly MethodInfo _wndProc = typeof(Control).GetMethod("WndProc",
			BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(Message).MakeByRefType() }, null);

		private readonly List<Entry> _filters = new List<Entry>();
		private readonly Queue<GraphEvent> _events = new Queue<GraphEvent>();

		// play state and positions (100 ns)
		private FilterState _state = FilterState.StateStopped;
		private long _basePosition;      // position when the clock was last folded
		private long _runStart;          // StandInClock.Now when running began / position was set
		private long _duration;          // 0 = unknown
		private long _stop;              // stop position; <= 0 = none (duration unknown)
		private bool _completeSent;

		// file
		private string _fileName;
		private bool _hasVideo, _hasAudio;

		// basic video / audio
		private int _srcLeft, _srcTop, _srcWidth = 640, _srcHeight = 480;
		private int _volume;             // 1/100 dB, 0 = full

		// notification
		private IntPtr _notifyHwnd;
		private int _notifyMsg;
		private IntPtr _notifyParam;
		private Control _notifyControl;

		// ---------------------------------------------------------------- read-only view (for tests and tries)

		public FilterState State { get { lock (_sync) return _state; } }
		public string FileName { get { lock (_sync) return _fileName; } }
		public long Duration { get { lock (_sync) return _duration; } }
		public long Position { get { lock (_sync) return CurrentPositionLocked(); } }
		public int Volume { get { lock (_sync) return _volume; } }
		public bool HasVideo { get { lock (_sync) return _hasVideo; } }
		public bool HasAudio { get { lock (_sync) return _hasAudio; } }
		public int FilterCount { get { lock (_sync) return _filters.Count; } }
		public int PendingEvents { get { lock (_sync) return _events.Count; } }

		// ---------------------------------------------------------------- IGraphBuilder

		public int AddFilter(IBaseFilter filter, string name)
		{
			if (filter == null)
				return HR.E_POINTER;
			int hr = HR.S_OK;
			IStandInFilter standIn = filter as IStandInFilter;
			lock (_sync)
			{
				foreach (Entry e in _filters)
				{
					if (ReferenceEquals(e.Filter, filter))
						return HR.E_INVALIDARG;
				}
				if (string.IsNullOrEmpty(name))
				{
					FilterInfo info = new FilterInfo();
					filter.QueryFilterInfo(info);
					name = string.IsNullOrEmpty(info.achName) ? "Filter" : info.achName;
				}
				string unique = name;
				for (int n = 1; NameInUse(unique); n++)
				{
					unique = name + " " + n.ToString("0000");
					hr = HR.VFW_S_DUPLICATE_NAME;
				}
				Entry entry;
				entry.Filter = filter;
				entry.Name = unique;
				_filters.Add(entry);
				if (standIn != null)
					standIn.JoinGraph(this, unique);
			}
			return hr;
		}

		public int RemoveFilter(IBaseFilter filter)
		{
			if (filter == null)
				return HR.E_POINTER;
			lock (_sync)
			{
				for (int i = 0; i < _filters.Count; i++)
				{
					if (!ReferenceEquals(_filters[i].Filter, filter))
						continue;
					_filters.RemoveAt(i);
					IStandInFilter standIn = filter as IStandInFilter;
					if (standIn != null)
					{
						foreach (StandInPin pin in standIn.Pins)
							pin.Disconnect();
						standIn.JoinGraph(null, null);
					}
					return HR.S_OK;
				}
			}
			return HR.VFW_E_NOT_FOUND;
		}

		public int EnumFilters(out IEnumFilters enumFilters)
		{
			enumFilters = new FilterEnumerator(this);
			return HR.S_OK;
		}

		/// <summary>Direct connection of an output pin to an input pin.</summary>
		public int Connect(IPin pinOut, IPin pinIn)
		{
			StandInPin output = pinOut as StandInPin;
			StandInPin input = pinIn as StandInPin;
			if (pinOut == null || pinIn == null)
				return HR.E_POINTER;
			if (output == null || input == null)
				return HR.VFW_E_CANNOT_RENDER;
			if (output.Direction != PinDirection.Output || input.Direction != PinDirection.Input)
				return HR.E_INVALIDARG;
			lock (_sync)
			{
				if (output.Connection != null || input.Connection != null)
					return HR.VFW_E_ALREADY_CONNECTED;
				output.ConnectTo(input);
			}
			return HR.S_OK;
		}

		/// <summary>Renders an output pin: connects it to a stand-in renderer input.</summary>
		public int Render(IPin pinOut)
		{
			if (pinOut == null)
				return HR.E_POINTER;
			StandInPin output = pinOut as StandInPin;
			if (output == null || output.Direction != PinDirection.Output)
				return HR.VFW_E_CANNOT_RENDER;
			lock (_sync)
			{
				if (output.Connection != null)
					return HR.VFW_E_ALREADY_CONNECTED;
				StandInPin sink = new StandInPin(null, output.Name + " (rendered)", PinDirection.Input,
					output.MajorType, output.SubType, output.FormatType);
				output.ConnectTo(sink);
			}
			return HR.S_OK;
		}

		/// <summary>Opens a media file: reads its duration and picture size with TagLibSharp.</summary>
		public int RenderFile(string file, string playList)
		{
			if (string.IsNullOrEmpty(file))
				return HR.E_POINTER;
			if (!File.Exists(file))
				return HR.FILE_NOT_FOUND;

			long duration = 0;
			bool hasVideo = false, hasAudio = false;
			int width = 0, height = 0;
			try
			{
				using (TagLib.File media = TagLib.File.Create(file))
				{
					TagLib.Properties p = media.Properties;
					if (p != null)
					{
						duration = p.Duration.Ticks;   // TimeSpan ticks are 100 ns units
						hasVideo = (p.MediaTypes & TagLib.MediaTypes.Video) != 0;
						hasAudio = (p.MediaTypes & TagLib.MediaTypes.Audio) != 0;
						width = p.VideoWidth;
						height = p.VideoHeight;
					}
				}
			}
			catch (TagLib.UnsupportedFormatException)
			{
				return HR.VFW_E_UNKNOWN_FILE_TYPE;
			}
			catch (TagLib.CorruptFileException)
			{
				return HR.VFW_E_INVALID_FILE_FORMAT;
			}
			catch (UnauthorizedAccessException)
			{
				return HR.E_ACCESSDENIED;
			}
			catch (Exception e)
			{
				return e.HResult < 0 ? e.HResult : HR.E_FAIL;
			}

			lock (_sync)
			{
				_fileName = file;
				_duration = duration > 0 ? duration : 0;
				_stop = _duration;
				_basePosition = 0;
				_runStart = StandInClock.Now;
				_completeSent = false;
				_hasVideo = hasVideo;
				_hasAudio = hasAudio;
				if (width > 0 && height > 0)
				{
					_videoWidth = width;
					_videoHeight = height;
				}
				_srcLeft = 0;
				_srcTop = 0;
				_srcWidth = _videoWidth;
				_srcHeight = _videoHeight;
			}
			return HR.S_OK;
		}

		// ---------------------------------------------------------------- IMediaControl

		public int Run() { return ChangeState(FilterState.StateRunning); }
		public int Pause() { return ChangeState(FilterState.StatePaused); }
		/// <summary>Stops; the position stays where it was (as in DirectShow, Run resumes from there).</summary>
		public int Stop() { return ChangeState(FilterState.StateStopped); }

		private int ChangeState(FilterState state)
		{
			IStandInFilter[] members;
			lock (_sync)
			{
				if (_state == state)
					return HR.S_OK;
				_basePosition = CurrentPositionLocked();
				_runStart = StandInClock.Now;
				_state = state;
				members = StandInMembersLocked();
			}
			foreach (IStandInFilter f in members)
				f.OnGraphStateChanged(state);
			return HR.S_OK;
		}

		// ---------------------------------------------------------------- IMediaSeeking

		public int GetDuration(out long duration)
		{
			lock (_sync) duration = _duration;
			return HR.S_OK;
		}

		public int GetCurrentPosition(out long current)
		{
			bool complete;
			lock (_sync)
			{
				current = CurrentPositionLocked();
				complete = CheckCompleteLocked(current);
			}
			if (complete)
				QueueEvent(DsEvCode.Complete, 0, 0);
			return HR.S_OK;
		}

		public int GetPositions(out long current, out long stop)
		{
			lock (_sync)
			{
				current = CurrentPositionLocked();
				stop = _stop;
			}
			return HR.S_OK;
		}

		public int SetPositions(DsOptInt64 current, SeekingFlags currentFlags, DsOptInt64 stop, SeekingFlags stopFlags)
		{
			SeekingFlags curMode = currentFlags & SeekingFlags.PositioningBitsMask;
			SeekingFlags stopMode = stopFlags & SeekingFlags.PositioningBitsMask;
			if ((curMode != SeekingFlags.NoPositioning && current == null) || (stopMode != SeekingFlags.NoPositioning && stop == null))
				return HR.E_POINTER;
			lock (_sync)
			{
				long now = CurrentPositionLocked();
				long newPos = now;
				switch (curMode)
				{
					case SeekingFlags.AbsolutePositioning: newPos = current.Value; break;
					case SeekingFlags.RelativePositioning: newPos = now + current.Value; break;
					case SeekingFlags.IncrementalPositioning: newPos = now + current.Value; break;
				}
				long newStop = _stop;
				switch (stopMode)
				{
					case SeekingFlags.AbsolutePositioning: newStop = stop.Value; break;
					case SeekingFlags.RelativePositioning: newStop = _stop + stop.Value; break;
					case SeekingFlags.IncrementalPositioning: newStop = newPos + stop.Value; break;
				}
				if (_duration > 0 && (newStop > _duration || newStop <= 0))
					newStop = _duration;
				if (newStop < 0)
					newStop = 0;
				_stop = newStop;

				if (newPos < 0)
					newPos = 0;
				long cap = CapLocked();
				if (cap >= 0 && newPos > cap)
					newPos = cap;
				if (curMode != SeekingFlags.NoPositioning)
				{
					_basePosition = newPos;
					_runStart = StandInClock.Now;
					_completeSent = false;
				}
				if ((currentFlags & SeekingFlags.ReturnTime) != 0 && current != null)
					current.Value = CurrentPositionLocked();
				if ((stopFlags & SeekingFlags.ReturnTime) != 0 && stop != null)
					stop.Value = _stop;
			}
			return HR.S_OK;
		}

		/// <summary>Highest position: the stop position, else the duration, else none (-1).</summary>
		private long CapLocked()
		{
			if (_stop > 0)
				return _stop;
			if (_duration > 0)
				return _duration;
			return -1;
		}

		private long CurrentPositionLocked()
		{
			long pos = _basePosition;
			if (_state == FilterState.StateRunning)
				pos += StandInClock.Now - _runStart;
			long cap = CapLocked();
			if (cap >= 0 && pos > cap)
				pos = cap;
			return pos;
		}

		private bool CheckCompleteLocked(long position)
		{
			long cap = CapLocked();
			if (_state != FilterState.StateRunning || _completeSent || cap < 0 || position < cap || _fileName == null)
				return false;
			_completeSent = true;
			return true;
		}

		// ---------------------------------------------------------------- IMediaEventEx

		/// <summary>
		/// Names the window that gets <paramref name="msg"/> (wParam 0, lParam = instanceData) for each queued
		/// event; IntPtr.Zero stops the messages. The window must be a Windows Forms control of this process.
		/// </summary>
		public int SetNotifyWindow(IntPtr hwnd, int msg, IntPtr instanceData)
		{
			Control control = null;
			if (hwnd != IntPtr.Zero)
			{
				try { control = Control.FromHandle(hwnd); }
				catch (Exception) { control = null; }
			}
			bool pending;
			lock (_sync)
			{
				_notifyHwnd = hwnd;
				_notifyMsg = msg;
				_notifyParam = instanceData;
				_notifyControl = control;
				pending = _events.Count > 0;
			}
			if (pending)
				PostNotify();
			return HR.S_OK;
		}

		/// <summary>Takes the next event; E_ABORT when none came within <paramref name="msTimeout"/> (-1 = wait for ever).</summary>
		public int GetEvent(out DsEvCode eventCode, out int param1, out int param2, int msTimeout)
		{
			lock (_sync)
			{
				if (_events.Count == 0 && msTimeout != 0)
				{
					if (msTimeout < 0)
					{
						while (_events.Count == 0)
							Monitor.Wait(_sync);
					}
					else
					{
						long deadline = StandInClock.Now + msTimeout * 10000L;
						while (_events.Count == 0)
						{
							long left = (deadline - StandInClock.Now) / 10000L;
							if (left <= 0)
								break;
							Monitor.Wait(_sync, (int)Math.Min(left, int.MaxValue));
						}
					}
				}
				if (_events.Count == 0)
				{
					eventCode = DsEvCode.None;
					param1 = 0;
					param2 = 0;
					return HR.E_ABORT;
				}
				GraphEvent ev = _events.Dequeue();
				eventCode = ev.Code;
				param1 = ev.Param1;
				param2 = ev.Param2;
			}
			return HR.S_OK;
		}

		public int FreeEventParams(DsEvCode eventCode, int param1, int param2)
		{
			return HR.S_OK;
		}

		/// <summary>Queues an event and posts the notify message (used by the stand-in filters too).</summary>
		public void QueueEvent(DsEvCode code, int param1, int param2)
		{
			lock (_sync)
			{
				GraphEvent ev;
				ev.Code = code;
				ev.Param1 = param1;
				ev.Param2 = param2;
				_events.Enqueue(ev);
				Monitor.PulseAll(_sync);
			}
			PostNotify();
		}

		/// <summary>
		/// PostMessage(hwnd, msg, 0, lParam) done the managed way: the message is handed to the control's
		/// WndProc on its own thread (Control.BeginInvoke), as a posted message would be.
		/// </summary>
		private void PostNotify()
		{
			IntPtr hwnd, lParam;
			int msg;
			Control control;
			lock (_sync)
			{
				hwnd = _notifyHwnd;
				msg = _notifyMsg;
				lParam = _notifyParam;
				control = _notifyControl;
			}
			if (hwnd == IntPtr.Zero)
				return;
			try
			{
				if (control == null)
				{
					control = Control.FromHandle(hwnd);
					if (control == null)
						return;
					lock (_sync)
					{
						if (_notifyHwnd == hwnd)
							_notifyControl = control;
					}
				}
				if (control.IsDisposed || !control.IsHandleCreated)
					return;
				control.BeginInvoke(new MethodInvoker(delegate { Deliver(control, hwnd, msg, lParam); }));
			}
			catch (Exception)
			{
				// window gone: the event stays queued for GetEvent
			}
		}

		private void Deliver(Control control, IntPtr hwnd, int msg, IntPtr lParam)
		{
			lock (_sync)
			{
				if (_notifyHwnd != hwnd || _notifyMsg != msg)
					return;   // notification switched off or moved meanwhile
			}
			if (control.IsDisposed || _wndProc == null)
				return;
			object[] args = new object[] { Message.Create(hwnd, msg, IntPtr.Zero, lParam) };
			try
			{
				_wndProc.Invoke(control, args);
			}
			catch (TargetInvocationException e)
			{
				Trace.WriteLine("DirectShow stand-in: the notify window failed on message 0x" + msg.ToString("x") + ": " + e.InnerException);
			}
		}

		// ---------------------------------------------------------------- IBasicVideo2

		public int SetSourcePosition(int left, int top, int width, int height)
		{
			if (width <= 0 || height <= 0 || left < 0 || top < 0)
				return HR.E_INVALIDARG;
			lock (_sync) { _srcLeft = left; _srcTop = top; _srcWidth = width; _srcHeight = height; }
			return HR.S_OK;
		}

		public int GetSourcePosition(out int left, out int top, out int width, out int height)
		{
			lock (_sync) { left = _srcLeft; top = _srcTop; width = _srcWidth; height = _srcHeight; }
			return HR.S_OK;
		}

		public int SetDefaultSourcePosition()
		{
			lock (_sync) { _srcLeft = 0; _srcTop = 0; _srcWidth = _videoWidth; _srcHeight = _videoHeight; }
			return HR.S_OK;
		}

		public int SetDefaultDestinationPosition()
		{
			return HR.S_OK;
		}

		/// <summary>The picture's width:height when the file tells its frame size, else 4:3.</summary>
		public int GetPreferredAspectRatio(out int aspectX, out int aspectY)
		{
			lock (_sync)
			{
				if (_fileName != null && _hasVideo && _videoWidth > 0 && _videoHeight > 0)
				{
					int g = Gcd(_videoWidth, _videoHeight);
					aspectX = _videoWidth / g;
					aspectY = _videoHeight / g;
				}
				else
				{
					aspectX = 4;
					aspectY = 3;
				}
			}
			return HR.S_OK;
		}

		private static int Gcd(int a, int b)
		{
			while (b != 0) { int t = a % b; a = b; b = t; }
			return a == 0 ? 1 : a;
		}

		// ---------------------------------------------------------------- IBasicAudio

		/// <summary>Keeps the volume, -10000 (silence) .. 0 (full), 1/100 dB.</summary>
		public int put_Volume(int volume)
		{
			if (volume < -10000 || volume > 0)
				return HR.E_INVALIDARG;
			lock (_sync) _volume = volume;
			return HR.S_OK;
		}

		// ---------------------------------------------------------------- for the enumerator and the filters

		internal IBaseFilter FilterAt(int index)
		{
			lock (_sync)
				return index >= 0 && index < _filters.Count ? _filters[index].Filter : null;
		}

		internal string NameOf(IBaseFilter filter)
		{
			lock (_sync)
			{
				foreach (Entry e in _filters)
				{
					if (ReferenceEquals(e.Filter, filter))
						return e.Name;
				}
			}
			return null;
		}

		private bool NameInUse(string name)
		{
			foreach (Entry e in _filters)
			{
				if (string.Equals(e.Name, name, StringComparison.Ordinal))
					return true;
			}
			return false;
		}

		private IStandInFilter[] StandInMembersLocked()
		{
			List<IStandInFilter> list = new List<IStandInFilter>();
			foreach (Entry e in _filters)
			{
				IStandInFilter f = e.Filter as IStandInFilter;
				if (f != null)
					list.Add(f);
			}
			return list.ToArray();
		}
	}

	// ====================================================================== enumerators

	/// <summary>Enumerates the graph's filters live: removals are seen after Reset.</summary>
	internal sealed class FilterEnumerator : IEnumFilters
	{
		private readonly FilterGraph _graph;
		private int _index;

		public FilterEnumerator(FilterGraph graph) { _graph = graph; }

		public int Next(int cFilters, IBaseFilter[] filters, out int fetched)
		{
			fetched = 0;
			if (filters == null || cFilters < 0)
				return HR.E_POINTER;
			while (fetched < cFilters && fetched < filters.Length)
			{
				IBaseFilter f = _graph.FilterAt(_index);
				if (f == null)
					break;
				filters[fetched++] = f;
				_index++;
			}
			return fetched == cFilters ? HR.S_OK : HR.S_FALSE;
		}

		public int Reset() { _index = 0; return HR.S_OK; }
	}

	internal sealed class PinEnumerator : IEnumPins
	{
		private readonly IList<StandInPin> _pins;
		private int _index;

		public PinEnumerator(IList<StandInPin> pins) { _pins = pins; }

		public int Next(int cPins, IPin[] pins, out int fetched)
		{
			fetched = 0;
			if (pins == null || cPins < 0)
				return HR.E_POINTER;
			while (fetched < cPins && fetched < pins.Length && _index < _pins.Count)
				pins[fetched++] = _pins[_index++];
			return fetched == cPins ? HR.S_OK : HR.S_FALSE;
		}

		public int Reset() { _index = 0; return HR.S_OK; }
	}

	// ====================================================================== pins and filters

	/// <summary>A pin: name, direction, media type, connection. Input pins also take IMixerPinConfig.</summary>
	public sealed class StandInPin : IPin, IMixerPinConfig
	{
		private readonly IBaseFilter _filter;
		private StandInPin _connection;
		private AMAspectRatioMode _aspectRatioMode = AMAspectRatioMode.AM_ARMODE_LETTER_BOX;

		public StandInPin(IBaseFilter filter, string name, PinDirection direction, Guid majorType, Guid subType, Guid formatType)
		{
			_filter = filter;
			Name = name;
			Direction = direction;
			MajorType = majorType;
			SubType = subType;
			FormatType = formatType;
		}

		public string Name { get; private set; }
		public PinDirection Direction { get; private set; }
		public Guid MajorType { get; private set; }
		public Guid SubType { get; private set; }
		public Guid FormatType { get; private set; }
		public StandInPin Connection { get { return _connection; } }
		public AMAspectRatioMode AspectRatioMode { get { return _aspectRatioMode; } }

		internal void ConnectTo(StandInPin other)
		{
			_connection = other;
			other._connection = this;
		}

		internal void Disconnect()
		{
			StandInPin other = _connection;
			_connection = null;
			if (other != null && other._connection == this)
				other._connection = null;
		}

		public int ConnectedTo(out IPin pin)
		{
			pin = _connection;
			return pin != null ? HR.S_OK : HR.VFW_E_NOT_CONNECTED;
		}

		public int ConnectionMediaType(AMMediaType mediaType)
		{
			if (mediaType == null)
				return HR.E_POINTER;
			if (_connection == null)
				return HR.VFW_E_NOT_CONNECTED;
			mediaType.majorType = MajorType;
			mediaType.subType = SubType;
			mediaType.formatType = FormatType;
			return HR.S_OK;
		}

		public int QueryPinInfo(PinInfo info)
		{
			if (info == null)
				return HR.E_POINTER;
			info.filter = _filter;
			info.dir = Direction;
			info.achName = Name;
			return HR.S_OK;
		}

		public int QueryDirection(out PinDirection direction)
		{
			direction = Direction;
			return HR.S_OK;
		}

		public int SetAspectRatioMode(AMAspectRatioMode mode)
		{
			if (Direction != PinDirection.Input)
				return HR.E_NOTIMPL;
			_aspectRatioMode = mode;
			return HR.S_OK;
		}
	}

	/// <summary>
	/// A plain filter: class id, name (its name in the graph once added), pins. Does nothing with data.
	/// </summary>
	public class StandInFilter : IBaseFilter, IStandInFilter
	{
		private readonly Guid _clsid;
		private readonly List<StandInPin> _pins = new List<StandInPin>();
		private string _name;
		private FilterGraph _graph;

		public StandInFilter(Guid clsid, string name)
		{
			_clsid = clsid;
			_name = name;
		}

		public Guid ClassID { get { return _clsid; } }
		public string Name { get { return _name; } }
		public FilterGraph Graph { get { return _graph; } }
		public IList<StandInPin> Pins { get { return _pins.AsReadOnly(); } }

		protected StandInPin AddPin(string name, PinDirection direction, Guid majorType, Guid subType, Guid formatType)
		{
			StandInPin pin = new StandInPin(this, name, direction, majorType, subType, formatType);
			_pins.Add(pin);
			return pin;
		}

		void IStandInFilter.JoinGraph(FilterGraph graph, string name)
		{
			_graph = graph;
			if (name != null)
				_name = name;
			OnJoinedGraph(graph);
		}

		void IStandInFilter.OnGraphStateChanged(FilterState state)
		{
			OnGraphStateChanged(state);
		}

		protected virtual void OnJoinedGraph(FilterGraph graph) { }
		protected virtual void OnGraphStateChanged(FilterState state) { }

		public int GetClassID(out Guid classID)
		{
			classID = _clsid;
			return HR.S_OK;
		}

		public int EnumPins(out IEnumPins enumPins)
		{
			enumPins = new PinEnumerator(_pins.AsReadOnly());
			return HR.S_OK;
		}

		public int QueryFilterInfo(FilterInfo info)
		{
			if (info == null)
				return HR.E_POINTER;
			info.achName = _name;
			info.pUnk = _graph;
			return HR.S_OK;
		}
	}

	/// <summary>A video renderer filter: IBaseFilter with one "Input" pin, plus IVideoWindow.</summary>
	public class VideoRendererFilter : VideoWindowBase, IBaseFilter, IStandInFilter
	{
		private readonly Guid _clsid;
		private readonly List<StandInPin> _pins = new List<StandInPin>();
		private string _name;
		private FilterGraph _graph;

		public VideoRendererFilter(Guid clsid, string name)
		{
			_clsid = clsid;
			_name = name;
			_pins.Add(new StandInPin(this, "Input", PinDirection.Input, MediaType.Video, Guid.Empty, Guid.Empty));
		}

		public string Name { get { return _name; } }
		public FilterGraph Graph { get { return _graph; } }
		public IList<StandInPin> Pins { get { return _pins.AsReadOnly(); } }

		void IStandInFilter.JoinGraph(FilterGraph graph, string name)
		{
			_graph = graph;
			if (name != null)
				_name = name;
		}

		void IStandInFilter.OnGraphStateChanged(FilterState state) { }

		public int GetClassID(out Guid classID)
		{
			classID = _clsid;
			return HR.S_OK;
		}

		public int EnumPins(out IEnumPins enumPins)
		{
			enumPins = new PinEnumerator(_pins.AsReadOnly());
			return HR.S_OK;
		}

		public int QueryFilterInfo(FilterInfo info)
		{
			if (info == null)
				return HR.E_POINTER;
			info.achName = _name;
			info.pUnk = _graph;
			return HR.S_OK;
		}
	}
}
