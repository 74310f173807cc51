// Plain stand-in for DirectShow's DVD graph builder (CLSID_DvdGraphBuilder) and DVD Navigator filter: no
// decoding, no video, no sound, no menus. The "disc" is a folder holding VIDEO_TS: its titles are the
// VTS_nn_0.IFO files, the chapters of a title are its VTS_nn_k.VOB files (k = 1..9; at least one), each chapter
// lasting a fixed five minutes (stand-in choice: the real chapter times sit in the IFO program chains, which are
// not read). Audio and subpicture streams and their languages come from the IFO header when it is a real one.
// The navigator plays while its graph runs and tells the player through graph events (DvdDomChange,
// DvdTitleChange, DvdChaptStart, DvdCurrentHmsfTime about once a second when that option is on, ...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace RalnoVia.ViewScape.DirectShow
{
	/// <summary>A DVD volume read from a VIDEO_TS folder.</summary>
	public sealed class DvdVolume
	{
		/// <summary>Stand-in length of every chapter: five minutes, in 100 ns units.</summary>
		public const long ChapterLength = 5L * 60 * 10000000;

		public sealed class Title
		{
			public int TitleSet;                 // nn of VTS_nn_0.IFO
			public int Chapters;                 // >= 1
			public int[] AudioLanguages = new int[0];      // LCIDs, 0 = not said
			public int[] SubpictureLanguages = new int[0]; // LCIDs, 0 = not said
			public long Length { get { return Chapters * ChapterLength; } }
		}

		private DvdVolume(string videoTs, List<Title> titles)
		{
			VideoTsPath = videoTs;
			Titles = titles.AsReadOnly();
		}

		public string VideoTsPath { get; private set; }
		public IList<Title> Titles { get; private set; }

		/// <summary>Nonzero id made from the VIDEO_TS folder path (64-bit FNV-1a).</summary>
		public long DiscID
		{
			get
			{
				ulong hash = 14695981039346656037UL;
				foreach (byte b in Encoding.UTF8.GetBytes(VideoTsPath))
				{
					hash ^= b;
					hash *= 1099511628211UL;
				}
				return hash == 0 ? 1 : unchecked((long)hash);
			}
		}

		/// <summary>
		/// The VIDEO_TS folder for a path naming either that folder or the folder / drive root above it (names
		/// matched without case); null when there is none. A null path means the default DVD drive: the first
		/// ready CD/DVD drive holding VIDEO_TS.
		/// </summary>
		public static string FindVideoTs(string path)
		{
			if (path == null)
			{
				try
				{
					foreach (DriveInfo drive in DriveInfo.GetDrives())
					{
						if (drive.DriveType == DriveType.CDRom && drive.IsReady)
						{
							string found = FindVideoTs(drive.RootDirectory.FullName);
							if (found != null)
								return found;
						}
					}
				}
				catch (Exception)
				{
				}
				return null;
			}
			try
			{
				string full = Path.GetFullPath(path.Trim());
				if (!Directory.Exists(full))
					return null;
				string trimmed = full.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				if (trimmed.Length == 0)
					trimmed = full;
				if (string.Equals(Path.GetFileName(trimmed), "VIDEO_TS", StringComparison.OrdinalIgnoreCase))
					return trimmed;
				foreach (string dir in Directory.GetDirectories(full))
				{
					if (string.Equals(Path.GetFileName(dir), "VIDEO_TS", StringComparison.OrdinalIgnoreCase))
						return dir;
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		/// <summary>Reads the volume for <paramref name="path"/> (see FindVideoTs); null when there is no VIDEO_TS.</summary>
		public static DvdVolume Open(string path)
		{
			string videoTs = FindVideoTs(path);
			if (videoTs == null)
				return null;

			Regex ifo = new Regex(@"^VTS_(\d\d)_0\.IFO$", RegexOptions.IgnoreCase);
			Regex vob = new Regex(@"^VTS_(\d\d)_([1-9])\.VOB$", RegexOptions.IgnoreCase);
			SortedDictionary<int, string> ifoFiles = new SortedDictionary<int, string>();
			Dictionary<int, int> vobCounts = new Dictionary<int, int>();
			string[] files;
			try
			{
				files = Directory.GetFiles(videoTs);
			}
			catch (Exception)
			{
				files = new string[0];
			}
			foreach (string file in files)
			{
				string name = Path.GetFileName(file);
				Match m = ifo.Match(name);
				if (m.Success)
				{
					ifoFiles[int.Parse(m.Groups[1].Value)] = file;
					continue;
				}
				m = vob.Match(name);
				if (m.Success)
				{
					int set = int.Parse(m.Groups[1].Value);
					int count;
					vobCounts.TryGetValue(set, out count);
					vobCounts[set] = count + 1;
				}
			}

			List<Title> titles = new List<Title>();
			foreach (KeyValuePair<int, string> pair in ifoFiles)
			{
				Title t = new Title();
				t.TitleSet = pair.Key;
				int chapters;
				vobCounts.TryGetValue(pair.Key, out chapters);
				t.Chapters = Math.Max(1, chapters);
				ReadStreams(pair.Value, t);
				titles.Add(t);
			}
			return new DvdVolume(videoTs, titles);
		}

		/// <summary>Audio / subpicture stream languages from a VTS IFO header (VTSI_MAT), when it is one.</summary>
		private static void ReadStreams(string ifoFile, Title title)
		{
			try
			{
				byte[] head = new byte[0x256 + 32 * 6];
				int read;
				using (FileStream fs = new FileStream(ifoFile, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					read = 0;
					int n;
					while (read < head.Length && (n = fs.Read(head, read, head.Length - read)) > 0)
						read += n;
				}
				if (read < head.Length || Encoding.ASCII.GetString(head, 0, 12) != "DVDVIDEO-VTS")
					return;
				int audio = Math.Min(8, (head[0x202] << 8) | head[0x203]);
				title.AudioLanguages = new int[audio];
				for (int i = 0; i < audio; i++)
				{
					int at = 0x204 + i * 8;
					bool hasLanguage = ((head[at] >> 2) & 3) == 1;
					title.AudioLanguages[i] = hasLanguage ? Lcid(head[at + 2], head[at + 3]) : 0;
				}
				int sub = Math.Min(32, (head[0x254] << 8) | head[0x255]);
				title.SubpictureLanguages = new int[sub];
				for (int i = 0; i < sub; i++)
				{
					int at = 0x256 + i * 6;
					bool hasLanguage = (head[at] & 3) == 1;
					title.SubpictureLanguages[i] = hasLanguage ? Lcid(head[at + 2], head[at + 3]) : 0;
				}
			}
			catch (Exception)
			{
			}
		}

		private static int Lcid(byte a, byte b)
		{
			try
			{
				return new CultureInfo(new string(new char[] { (char)a, (char)b }).ToLowerInvariant()).LCID;
			}
			catch (Exception)
			{
				return 0;
			}
		}
	}

	/// <summary>
	/// Stand-in DVD Navigator filter: IBaseFilter with output pins "Video", "SubPicture" and "AC3", plus
	/// IDvdControl2 and IDvdInfo2. Time runs while the graph it was added to runs; events go to that graph.
	/// </summary>
	/// <remarks>
	/// Stand-in choices: the disc has no menus (ShowMenu: VFW_E_DVD_OPERATION_INHIBITED) and no buttons
	/// (button calls: VFW_E_DVD_NO_BUTTON); the first Run plays title 1 from chapter 1; PlayNextChapter on the
	/// last chapter fails (VFW_E_DVD_OPERATION_INHIBITED), PlayPrevChapter on chapter 1 restarts it; at the end of
	/// a title the next title plays, after the last one time stays at its end and DvdPlaybStopped is posted.
	/// Commands given a non-null OptIDvdCmd get no command object (callers pass null); GetCmdFromEvent fails.
	/// </remarks>
	public class DvdNavigator : StandInFilter, IDvdControl2, IDvdInfo2
	{
		/// <summary>CLSID_DVDNavigator.</summary>
		public static readonly Guid ClassId = new Guid("9b0425d5-0224-4a82-8454-c536b3ded6d0");
		private const int TimerPeriodMs = 200;
		private const int FramesPerSecond = 30;
		private const int TimeCodeFlag30fps = 2;   // DVD_TC_FLAG_30fps

		private struct PendingEvent
		{
			public DsEvCode Code;
			public int P1, P2;
		}

		private readonly object _lock = new object();
		private readonly List<PendingEvent> _pending = new List<PendingEvent>();
		private DvdVolume _volume;
		private bool _volumeTried;
		private bool _resetOnStop = true;
		private bool _hmsfEvents;
		private bool _parentalEvents;
		private DvdDomain _domain = DvdDomain.Stop;
		private int _title;          // 1-based, 0 = none
		private int _chapter;        // 1-based, 0 = none
		private long _timeBase;      // title time when the clock was last folded (100 ns)
		private long _runStart;
		private bool _running;
		private bool _atEnd;
		private long _lastSecond = -1;
		private int _audioStream, _subpictureStream;
		private bool _subpictureOn;
		private Timer _timer;

		public DvdNavigator() : base(ClassId, "DVD Navigator")
		{
			AddPin("Video", PinDirection.Output, MediaType.DvdEncryptedPack, MediaSubType.Mpeg2Video, FormatType.Mpeg2Video);
			AddPin("SubPicture", PinDirection.Output, MediaType.DvdEncryptedPack, MediaSubType.SubPicture, FormatType.Mpeg2Video);
			AddPin("AC3", PinDirection.Output, MediaType.DvdEncryptedPack, MediaSubType.AC3Audio, FormatType.WaveEx);
		}

		// ---------------------------------------------------------------- read-only view

		public DvdVolume Volume { get { lock (_lock) return _volume; } }
		public int CurrentTitle { get { lock (_lock) return _title; } }
		public int CurrentChapter { get { lock (_lock) return _chapter; } }
		public long CurrentTime { get { lock (_lock) return TitleTimeLocked(); } }

		/// <summary>Used by the DVD graph builder: the volume it rendered.</summary>
		internal void SetVolume(DvdVolume volume)
		{
			lock (_lock)
			{
				_volume = volume;
				_volumeTried = true;
			}
		}

		// ---------------------------------------------------------------- graph state

		protected override void OnGraphStateChanged(FilterState state)
		{
			lock (_lock)
			{
				if (state == FilterState.StateRunning)
				{
					if (!_volumeTried)
					{
						_volume = DvdVolume.Open(null);   // the default DVD drive
						_volumeTried = true;
					}
					if (_domain != DvdDomain.Title && _volume != null && _volume.Titles.Count > 0)
						StartTitleLocked(1, 0);
					_runStart = StandInClock.Now;
					_running = true;
					if (_timer == null)
						_timer = new Timer(OnTick, null, TimerPeriodMs, TimerPeriodMs);
				}
				else
				{
					_timeBase = TitleTimeLocked();
					_running = false;
					StopTimerLocked();
					if (state == FilterState.StateStopped && _resetOnStop && _domain != DvdDomain.Stop)
					{
						_domain = DvdDomain.Stop;
						_title = 0;
						_chapter = 0;
						_timeBase = 0;
						_atEnd = false;
						AddEventLocked(DsEvCode.DvdDomChange, (int)DvdDomain.Stop, 0);
					}
				}
			}
			Flush();
		}

		private void StopTimerLocked()
		{
			if (_timer != null)
			{
				_timer.Dispose();
				_timer = null;
			}
		}

		private void OnTick(object state)
		{
			lock (_lock)
			{
				if (!_running || _domain != DvdDomain.Title)
					return;
				DvdVolume.Title title = _volume.Titles[_title - 1];
				long t = TitleTimeLocked();
				if (t >= title.Length && !_atEnd)
				{
					if (_title < _volume.Titles.Count)
					{
						StartTitleLocked(_title + 1, 0);
						t = 0;
					}
					else
					{
						_atEnd = true;
						_timeBase = title.Length;
						_runStart = StandInClock.Now;
						PostTimeLocked(title.Length);
						AddEventLocked(DsEvCode.DvdPlaybStopped, 0, 0);
					}
				}
				if (!_atEnd)
				{
					int chapter = ChapterAt(_volume.Titles[_title - 1], t);
					if (chapter != _chapter)
					{
						_chapter = chapter;
						AddEventLocked(DsEvCode.DvdChaptStart, chapter, 0);
					}
					if (t / 10000000 != _lastSecond)
						PostTimeLocked(t);
				}
			}
			Flush();
		}

		// ---------------------------------------------------------------- time and events

		private long TitleTimeLocked()
		{
			if (_domain != DvdDomain.Title)
				return 0;
			long t = _timeBase;
			if (_running && !_atEnd)
				t += StandInClock.Now - _runStart;
			long length = _volume.Titles[_title - 1].Length;
			return t > length ? length : t;
		}

		private static int ChapterAt(DvdVolume.Title title, long time)
		{
			int chapter = (int)(time / DvdVolume.ChapterLength) + 1;
			return Math.Max(1, Math.Min(title.Chapters, chapter));
		}

		private void StartTitleLocked(int title, long time)
		{
			if (_domain != DvdDomain.Title)
			{
				_domain = DvdDomain.Title;
				AddEventLocked(DsEvCode.DvdDomChange, (int)DvdDomain.Title, 0);
			}
			_title = title;
			_atEnd = false;
			AddEventLocked(DsEvCode.DvdTitleChange, title, 0);
			SeekLocked(time, true);
		}

		/// <summary>Moves within the current title; posts the chapter (if changed or forced) and the time.</summary>
		private void SeekLocked(long time, bool forceChapter)
		{
			_timeBase = time;
			_runStart = StandInClock.Now;
			_atEnd = false;
			int chapter = ChapterAt(_volume.Titles[_title - 1], time);
			if (forceChapter || chapter != _chapter)
			{
				_chapter = chapter;
				AddEventLocked(DsEvCode.DvdChaptStart, chapter, 0);
			}
			PostTimeLocked(time);
		}

		/// <summary>DvdCurrentHmsfTime: param1 bytes = hours, minutes, seconds, frames (when the option is on).</summary>
		private void PostTimeLocked(long time)
		{
			_lastSecond = time / 10000000;
			if (!_hmsfEvents)
				return;
			long seconds = time / 10000000;
			int frames = (int)(time % 10000000 * FramesPerSecond / 10000000);
			int h = (int)Math.Min(255, seconds / 3600);
			int m = (int)(seconds / 60 % 60);
			int s = (int)(seconds % 60);
			int param1 = h | (m << 8) | (s << 16) | (frames << 24);
			AddEventLocked(DsEvCode.DvdCurrentHmsfTime, param1, TimeCodeFlag30fps);
		}

		private void AddEventLocked(DsEvCode code, int p1, int p2)
		{
			PendingEvent e;
			e.Code = code;
			e.P1 = p1;
			e.P2 = p2;
			_pending.Add(e);
		}

		/// <summary>Hands the pending events to the graph (outside the navigator's lock).</summary>
		private void Flush()
		{
			PendingEvent[] events;
			lock (_lock)
			{
				events = _pending.ToArray();
				_pending.Clear();
			}
			FilterGraph graph = Graph;
			if (graph == null)
				return;
			foreach (PendingEvent e in events)
				graph.QueueEvent(e.Code, e.P1, e.P2);
		}

		private int InTitle()
		{
			if (_volume == null)
				return HR.VFW_E_DVD_GRAPHNOTREADY;
			return _domain == DvdDomain.Title ? HR.S_OK : HR.VFW_E_DVD_INVALIDDOMAIN;
		}

		private DvdVolume.Title CurrentTitleLocked()
		{
			return _domain == DvdDomain.Title ? _volume.Titles[_title - 1] : null;
		}

		// ---------------------------------------------------------------- IDvdControl2

		public int PlayTitle(int title, DvdCmdFlags flags, OptIDvdCmd cmd)
		{
			lock (_lock)
			{
				if (_volume == null)
					return HR.VFW_E_DVD_GRAPHNOTREADY;
				if (title < 1 || title > _volume.Titles.Count)
					return HR.E_INVALIDARG;
				StartTitleLocked(title, 0);
			}
			Flush();
			return HR.S_OK;
		}

		public int PlayAtTime(ref DvdTimeCode time, DvdCmdFlags flags, OptIDvdCmd cmd)
		{
			lock (_lock)
			{
				int hr = InTitle();
				if (hr != HR.S_OK)
					return hr;
				if (time.bMinutes > 59 || time.bSeconds > 59 || time.bFrames >= FramesPerSecond)
					return HR.E_INVALIDARG;
				long t = ((time.bHours * 60L + time.bMinutes) * 60L + time.bSeconds) * 10000000L
					+ time.bFrames * 10000000L / FramesPerSecond;
				if (t >= CurrentTitleLocked().Length)
					return HR.E_INVALIDARG;
				SeekLocked(t, false);
			}
			Flush();
			return HR.S_OK;
		}

		public int PlayNextChapter(DvdCmdFlags flags, OptIDvdCmd cmd)
		{
			lock (_lock)
			{
				int hr = InTitle();
				if (hr != HR.S_OK)
					return hr;
				if (_chapter >= CurrentTitleLocked().Chapters)
					return HR.VFW_E_DVD_OPERATION_INHIBITED;
				SeekLocked(_chapter * DvdVolume.ChapterLength, true);
			}
			Flush();
			return HR.S_OK;
		}

		public int PlayPrevChapter(DvdCmdFlags flags, OptIDvdCmd cmd)
		{
			lock (_lock)
			{
				int hr = InTitle();
				if (hr != HR.S_OK)
					return hr;
				int chapter = Math.Max(1, _chapter - 1);
				SeekLocked((chapter - 1) * DvdVolume.ChapterLength, true);
			}
			Flush();
			return HR.S_OK;
		}

		public int ShowMenu(DvdMenuID menu, DvdCmdFlags flags, OptIDvdCmd cmd)
		{
			lock (_lock)
				return _volume == null ? HR.VFW_E_DVD_GRAPHNOTREADY : HR.VFW_E_DVD_OPERATION_INHIBITED;
		}

		public int SelectRelativeButton(DvdRelButton button) { return HR.VFW_E_DVD_NO_BUTTON; }
		public int ActivateButton() { return HR.VFW_E_DVD_NO_BUTTON; }
		public int SelectAtPosition(DsPOINT point) { return HR.VFW_E_DVD_NO_BUTTON; }
		public int ActivateAtPosition(DsPOINT point) { return HR.VFW_E_DVD_NO_BUTTON; }

		public int SelectAudioStream(int stream, DvdCmdFlags flags, OptIDvdCmd cmd)
		{
			lock (_lock)
			{
				int hr = InTitle();
				if (hr != HR.S_OK)
					return hr;
				if (stream < 0 || stream >= CurrentTitleLocked().AudioLanguages.Length)
					return HR.E_INVALIDARG;
				_audioStream = stream;
				AddEventLocked(DsEvCode.DvdAudioStChange, stream, 0);
			}
			Flush();
			return HR.S_OK;
		}

		public int SelectSubpictureStream(int stream, DvdCmdFlags flags, OptIDvdCmd cmd)
		{
			lock (_lock)
			{
				int hr = InTitle();
				if (hr != HR.S_OK)
					return hr;
				if (stream < 0 || stream >= CurrentTitleLocked().SubpictureLanguages.Length)
					return HR.E_INVALIDARG;
				_subpictureStream = stream;
				AddEventLocked(DsEvCode.DvdSubPicStChange, stream, _subpictureOn ? 1 : 0);
			}
			Flush();
			return HR.S_OK;
		}

		public int SetSubpictureState(bool enable, DvdCmdFlags flags, OptIDvdCmd cmd)
		{
			lock (_lock)
			{
				int hr = InTitle();
				if (hr != HR.S_OK)
					return hr;
				_subpictureOn = enable;
				AddEventLocked(DsEvCode.DvdSubPicStChange, _subpictureStream, enable ? 1 : 0);
			}
			Flush();
			return HR.S_OK;
		}

		/// <summary>Takes the volume under <paramref name="path"/> (VIDEO_TS or the folder above it).</summary>
		public int SetDVDDirectory(string path)
		{
			DvdVolume volume = DvdVolume.Open(path);
			if (volume == null)
				return HR.E_INVALIDARG;
			lock (_lock)
			{
				bool same = _volume != null && _volume.VideoTsPath == volume.VideoTsPath;
				_volume = volume;
				_volumeTried = true;
				if (!same && _domain == DvdDomain.Title)
				{
					// another disc: start over
					_domain = DvdDomain.Stop;
					_title = 0;
					_chapter = 0;
					_timeBase = 0;
					if (_running && volume.Titles.Count > 0)
						StartTitleLocked(1, 0);
					else
						AddEventLocked(DsEvCode.DvdDomChange, (int)DvdDomain.Stop, 0);
				}
			}
			Flush();
			return HR.S_OK;
		}

		public int SetOption(DvdOptionFlag flag, bool value)
		{
			lock (_lock)
			{
				switch (flag)
				{
					case DvdOptionFlag.ResetOnStop: _resetOnStop = value; return HR.S_OK;
					case DvdOptionFlag.HmsfTimeCodeEvt: _hmsfEvents = value; return HR.S_OK;
					case DvdOptionFlag.NotifyParentalLevelChange: _parentalEvents = value; return HR.S_OK;
				}
			}
			return HR.E_INVALIDARG;
		}

		// ---------------------------------------------------------------- IDvdInfo2

		public int GetCurrentDomain(out DvdDomain domain)
		{
			lock (_lock)
			{
				domain = _domain;
				return _volume == null ? HR.VFW_E_DVD_GRAPHNOTREADY : HR.S_OK;
			}
		}

		public int GetTotalTitleTime(out DvdTimeCode totalTime, out int timeCodeFlags)
		{
			totalTime = new DvdTimeCode();
			timeCodeFlags = 0;
			lock (_lock)
			{
				int hr = InTitle();
				if (hr != HR.S_OK)
					return hr;
				long seconds = CurrentTitleLocked().Length / 10000000;
				totalTime.bHours = (byte)Math.Min(255, seconds / 3600);
				totalTime.bMinutes = (byte)(seconds / 60 % 60);
				totalTime.bSeconds = (byte)(seconds % 60);
				timeCodeFlags = TimeCodeFlag30fps;
			}
			return HR.S_OK;
		}

		public int GetCurrentAudio(out int streamsAvailable, out int currentStream)
		{
			streamsAvailable = 0;
			currentStream = 0;
			lock (_lock)
			{
				int hr = InTitle();
				if (hr != HR.S_OK)
					return hr;
				streamsAvailable = CurrentTitleLocked().AudioLanguages.Length;
				currentStream = Math.Min(_audioStream, Math.Max(0, streamsAvailable - 1));
			}
			return HR.S_OK;
		}

		public int GetCurrentSubpicture(out int streamsAvailable, out int currentStream, out bool isDisabled)
		{
			streamsAvailable = 0;
			currentStream = 0;
			isDisabled = true;
			lock (_lock)
			{
				int hr = InTitle();
				if (hr != HR.S_OK)
					return hr;
				streamsAvailable = CurrentTitleLocked().SubpictureLanguages.Length;
				currentStream = Math.Min(_subpictureStream, Math.Max(0, streamsAvailable - 1));
				isDisabled = !_subpictureOn;
			}
			return HR.S_OK;
		}

		/// <summary>LCID of an audio stream of the current title (0 when the disc does not say).</summary>
		public int GetAudioLanguage(int stream, out int language)
		{
			language = 0;
			lock (_lock)
			{
				int hr = InTitle();
				if (hr != HR.S_OK)
					return hr;
				int[] languages = CurrentTitleLocked().AudioLanguages;
				if (stream < 0 || stream >= languages.Length)
					return HR.E_INVALIDARG;
				language = languages[stream];
			}
			return HR.S_OK;
		}

		public int GetSubpictureLanguage(int stream, out int language)
		{
			language = 0;
			lock (_lock)
			{
				int hr = InTitle();
				if (hr != HR.S_OK)
					return hr;
				int[] languages = CurrentTitleLocked().SubpictureLanguages;
				if (stream < 0 || stream >= languages.Length)
					return HR.E_INVALIDARG;
				language = languages[stream];
			}
			return HR.S_OK;
		}

		public int GetNumberOfChapters(int title, out int chapters)
		{
			chapters = 0;
			lock (_lock)
			{
				if (_volume == null)
					return HR.VFW_E_DVD_GRAPHNOTREADY;
				if (title < 1 || title > _volume.Titles.Count)
					return HR.E_INVALIDARG;
				chapters = _volume.Titles[title - 1].Chapters;
			}
			return HR.S_OK;
		}

		/// <summary>Id of the volume at <paramref name="path"/> (null: the current volume, else the default drive).</summary>
		public int GetDiscID(string path, out long discID)
		{
			discID = 0;
			DvdVolume volume;
			if (path == null)
			{
				lock (_lock)
					volume = _volume;
				if (volume == null)
					volume = DvdVolume.Open(null);
			}
			else
			{
				volume = DvdVolume.Open(path);
			}
			if (volume == null)
				return HR.E_FAIL;
			discID = volume.DiscID;
			return HR.S_OK;
		}

		public int GetCmdFromEvent(int param1, out IDvdCmd cmd)
		{
			cmd = null;
			return HR.E_INVALIDARG;
		}
	}

	/// <summary>
	/// Stand-in DVD graph builder: owns a FilterGraph; RenderDvdVideoVolume adds the DVD Navigator, a "Video
	/// Renderer" (IVideoWindow) and an audio renderer, and connects the navigator's video and AC3 outputs.
	/// </summary>
	public class DvdGraphBuilder : IDvdGraphBuilder
	{
		/// <summary>CLSID_VideoMixingRenderer (the DVD graph builder's default renderer).</summary>
		private static readonly Guid VideoRendererClsid = new Guid("b87beb7b-8d29-423f-ae4d-6582c10175ac");
		/// <summary>CLSID_DSoundRender.</summary>
		private static readonly Guid AudioRendererClsid = new Guid("79376820-07d0-11cf-a24d-0020af0ba770");

		private readonly FilterGraph _graph = new FilterGraph();
		private DvdNavigator _navigator;
		private VideoRendererFilter _videoRenderer;

		public FilterGraph Graph { get { return _graph; } }
		public DvdNavigator Navigator { get { return _navigator; } }

		public int GetFiltergraph(out IGraphBuilder graph)
		{
			graph = _graph;
			return HR.S_OK;
		}

		/// <summary>
		/// Builds the DVD graph for the volume at <paramref name="path"/> (the VIDEO_TS folder or the folder /
		/// drive root above it; null = default DVD drive). When no VIDEO_TS is found the graph is still built,
		/// <c>status.volInvalid</c> (a path was given) or <c>status.volUnknown</c> (no path) is set and S_FALSE
		/// returned, as DirectShow does for a partial build. A second call fails (VFW_E_DVD_RENDERFAIL).
		/// </summary>
		public int RenderDvdVideoVolume(string path, DvdGraphFlags flags, out DvdRenderStatus status)
		{
			status = new DvdRenderStatus();
			if (_navigator != null)
				return HR.VFW_E_DVD_RENDERFAIL;

			_navigator = new DvdNavigator();
			_videoRenderer = new VideoRendererFilter(VideoRendererClsid, "Video Renderer");
			AudioRendererFilter audioRenderer = new AudioRendererFilter(AudioRendererClsid, "Default DirectSound Device");
			_graph.AddFilter(_navigator, "DVD Navigator");
			_graph.AddFilter(_videoRenderer, "Video Renderer");
			_graph.AddFilter(audioRenderer, "Default DirectSound Device");
			_graph.Connect(_navigator.Pins[0], _videoRenderer.Pins[0]);
			_graph.Connect(_navigator.Pins[2], audioRenderer.Pins[0]);
			status.numStreams = 3;
			status.noLine21Out = true;   // no Line21 decoder in the stand-in graph
			status.numStreamsFailed = 1;
			status.failedStreams = 0x4;  // AM_DVD_STREAM_SUBPIC: subpicture pin left unrendered

			DvdVolume volume = DvdVolume.Open(path);
			_navigator.SetVolume(volume);
			if (volume == null)
			{
				if (path == null)
					status.volUnknown = true;
				else
					status.volInvalid = true;
				return HR.S_FALSE;
			}
			return HR.S_OK;
		}

		/// <summary>IDvdControl2 / IDvdInfo2: the navigator; IVideoWindow: the video renderer; else E_NOINTERFACE.</summary>
		public int GetDvdInterface(ref Guid riid, out object dvdInterface)
		{
			dvdInterface = null;
			if (_navigator == null)
				return HR.VFW_E_DVD_GRAPHNOTREADY;
			if (riid == typeof(IDvdControl2).GUID || riid == typeof(IDvdInfo2).GUID || riid == typeof(IBaseFilter).GUID)
				dvdInterface = _navigator;
			else if (riid == typeof(IVideoWindow).GUID)
				dvdInterface = _videoRenderer;
			else if (riid == typeof(IBasicVideo2).GUID || riid == typeof(IBasicAudio).GUID)
				dvdInterface = _graph;
			return dvdInterface != null ? HR.S_OK : HR.E_NOINTERFACE;
		}
	}

	/// <summary>An audio renderer filter: one "Audio Input pin (rendered)" input pin.</summary>
	public class AudioRendererFilter : StandInFilter
	{
		public AudioRendererFilter(Guid clsid, string name) : base(clsid, name)
		{
			AddPin("Audio Input pin (rendered)", PinDirection.Input, MediaType.Audio, MediaSubType.PCM, FormatType.WaveEx);
		}
	}
}
