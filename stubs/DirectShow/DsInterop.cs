// Stands in for the DirectShow COM interop (quartz.dll, qdvd.dll) in the old DShowNET naming that the
// project's callers use: the interfaces, enums, structures and GUIDs of the filter graph and of the DVD
// navigator. Only the members that VideoPlayer.cs and DVDPlayer.cs call are declared. The graph objects behind
// them are the plain stand-ins in FilterGraph.cs and DvdGraph.cs (no COM: nothing here is [ComImport]).
// Methods return an HRESULT as int (0 = S_OK, < 0 = failure). Interface GUIDs are the real IIDs, so
// `typeof(IDvdInfo2).GUID` and friends name the interface asked for in IDvdGraphBuilder.GetDvdInterface.
// Already declared by the first-commit files compiled alongside: PinDirection, IVideoWindow, SeekingFlags,
// SeekingCapabilities (DirectShow.cs), AMAspectRatioMode, AMLine21CCService (DShow/DShow/DShow.cs), DsHlp.
using System;
using System.Runtime.InteropServices;

namespace RalnoVia.ViewScape.DirectShow
{
	// ------------------------------------------------------------------ filter graph

	/// <summary>Filter graph manager: builds graphs (IGraphBuilder, which extends IFilterGraph).</summary>
	[ComVisible(true), Guid("56a868a9-0ad4-11ce-b03a-0020af0ba770")]
	public interface IGraphBuilder
	{
		int AddFilter(IBaseFilter filter, string name);
		int RemoveFilter(IBaseFilter filter);
		int EnumFilters(out IEnumFilters enumFilters);
		int Connect(IPin pinOut, IPin pinIn);
		int Render(IPin pinOut);
		int RenderFile(string file, string playList);
	}

	/// <summary>Run / pause / stop of the graph.</summary>
	[ComVisible(true), Guid("56a868b1-0ad4-11ce-b03a-0020af0ba770")]
	public interface IMediaControl
	{
		int Run();
		int Pause();
		int Stop();
	}

	/// <summary>Positions in 100 ns units (REFERENCE_TIME).</summary>
	[ComVisible(true), Guid("36b73880-c2c8-11cf-8b46-00805f6cef60")]
	public interface IMediaSeeking
	{
		int GetDuration(out long duration);
		int GetCurrentPosition(out long current);
		int SetPositions(DsOptInt64 current, SeekingFlags currentFlags, DsOptInt64 stop, SeekingFlags stopFlags);
		int GetPositions(out long current, out long stop);
	}

	/// <summary>Graph events, delivered by a window message to the notify window.</summary>
	[ComVisible(true), Guid("56a868c0-0ad4-11ce-b03a-0020af0ba770")]
	public interface IMediaEventEx
	{
		int GetEvent(out DsEvCode eventCode, out int param1, out int param2, int msTimeout);
		int FreeEventParams(DsEvCode eventCode, int param1, int param2);
		int SetNotifyWindow(IntPtr hwnd, int msg, IntPtr instanceData);
	}

	/// <summary>Audio renderer volume, in 1/100 dB: -10000 (silence) .. 0 (full).</summary>
	[ComVisible(true), Guid("56a868b3-0ad4-11ce-b03a-0020af0ba770")]
	public interface IBasicAudio
	{
		int put_Volume(int volume);
	}

	/// <summary>Video renderer source/destination rectangles and aspect ratio.</summary>
	[ComVisible(true), Guid("329bb360-f6ea-11d1-9038-00a0c9697298")]
	public interface IBasicVideo2
	{
		int SetSourcePosition(int left, int top, int width, int height);
		int GetSourcePosition(out int left, out int top, out int width, out int height);
		int SetDefaultSourcePosition();
		int SetDefaultDestinationPosition();
		int GetPreferredAspectRatio(out int aspectX, out int aspectY);
	}

	/// <summary>A filter in a graph.</summary>
	[ComVisible(true), Guid("56a86895-0ad4-11ce-b03a-0020af0ba770")]
	public interface IBaseFilter
	{
		int GetClassID(out Guid classID);
		int EnumPins(out IEnumPins enumPins);
		int QueryFilterInfo([Out] FilterInfo info);
	}

	/// <summary>Enumerates the filters of a graph.</summary>
	[ComVisible(true), Guid("56a86893-0ad4-11ce-b03a-0020af0ba770")]
	public interface IEnumFilters
	{
		int Next(int cFilters, [Out] IBaseFilter[] filters, out int fetched);
		int Reset();
	}

	/// <summary>Enumerates the pins of a filter.</summary>
	[ComVisible(true), Guid("56a86892-0ad4-11ce-b03a-0020af0ba770")]
	public interface IEnumPins
	{
		int Next(int cPins, [Out] IPin[] pins, out int fetched);
		int Reset();
	}

	/// <summary>A pin of a filter.</summary>
	[ComVisible(true), Guid("56a86891-0ad4-11ce-b03a-0020af0ba770")]
	public interface IPin
	{
		int ConnectedTo(out IPin pin);
		int ConnectionMediaType([Out] AMMediaType mediaType);
		int QueryPinInfo([Out] PinInfo info);
		int QueryDirection(out PinDirection direction);
	}

	/// <summary>Overlay Mixer input pin configuration.</summary>
	[ComVisible(true), Guid("593cdde1-0759-11d1-9e69-00c04fd7c15b")]
	public interface IMixerPinConfig
	{
		int SetAspectRatioMode(AMAspectRatioMode mode);
	}

	/// <summary>Line 21 (closed caption) decoder.</summary>
	[ComVisible(true), Guid("6e8d4a21-310c-11d0-b79a-00aa003767a7")]
	public interface IAMLine21Decoder
	{
		int SetCurrentService(AMLine21CCService service);
	}

	/// <summary>Filter graph states (OAFilterState).</summary>
	[ComVisible(false)]
	public enum FilterState
	{
		StateStopped = 0,
		StatePaused = 1,
		StateRunning = 2
	}

	/// <summary>Optional 64-bit in/out argument of IMediaSeeking.SetPositions (REFERENCE_TIME).</summary>
	[ComVisible(false)]
	public class DsOptInt64
	{
		public long Value;
		public DsOptInt64(long value) { Value = value; }
	}

	/// <summary>FILTER_INFO.</summary>
	[ComVisible(false), StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public class FilterInfo
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string achName;
		/// <summary>The graph the filter belongs to (IFilterGraph), or null.</summary>
		[MarshalAs(UnmanagedType.IUnknown)] public object pUnk;
	}

	/// <summary>PIN_INFO.</summary>
	[ComVisible(false), StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public class PinInfo
	{
		public IBaseFilter filter;
		public PinDirection dir;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string achName;
	}

	/// <summary>AM_MEDIA_TYPE.</summary>
	[ComVisible(false), StructLayout(LayoutKind.Sequential)]
	public class AMMediaType
	{
		public Guid majorType;
		public Guid subType;
		[MarshalAs(UnmanagedType.Bool)] public bool fixedSizeSamples;
		[MarshalAs(UnmanagedType.Bool)] public bool temporalCompression;
		public int sampleSize;
		public Guid formatType;
		public IntPtr unkPtr;
		public int formatSize;
		public IntPtr formatPtr;
	}

	/// <summary>Event codes of evcode.h (EC_*), DShowNET names.</summary>
	[ComVisible(false)]
	public enum DsEvCode
	{
		None = 0,
		Complete = 0x01,
		UserAbort = 0x02,
		ErrorAbort = 0x03,
		DvdDomChange = 0x101,
		DvdTitleChange = 0x102,
		DvdChaptStart = 0x103,
		DvdAudioStChange = 0x104,
		DvdSubPicStChange = 0x105,
		DvdAngleChange = 0x106,
		DvdButtonChange = 0x107,
		DvdValidUopsChange = 0x108,
		DvdStillOn = 0x109,
		DvdStillOff = 0x10a,
		DvdCurrentTime = 0x10b,
		DvdError = 0x10c,
		DvdWarning = 0x10d,
		DvdChaptAutoStop = 0x10e,
		DvdNoFpPgc = 0x10f,
		DvdPlaybRateChange = 0x110,
		DvdParentalLChange = 0x111,
		DvdPlaybStopped = 0x112,
		DvdAnglesAvail = 0x113,
		DvdPeriodAStop = 0x114,
		DvdButtonAActivated = 0x115,
		DvdCmdStart = 0x116,
		DvdCmdEnd = 0x117,
		DvdDiscEjected = 0x118,
		DvdDiscInserted = 0x119,
		DvdCurrentHmsfTime = 0x11a,
		DvdKaraokeMode = 0x11b
	}

	/// <summary>CLSIDs of the COM objects the project creates.</summary>
	[ComVisible(false)]
	public class Clsid
	{
		/// <summary>CLSID_FilterGraph.</summary>
		public static readonly Guid FilterGraph = new Guid("e436ebb3-524f-11ce-9f53-0020af0ba770");
		/// <summary>CLSID_DvdGraphBuilder.</summary>
		public static readonly Guid DvdGraphBuilder = new Guid("fcc152b7-f372-11d0-8e00-00c04fd7c08b");
	}

	/// <summary>Major types (MEDIATYPE_*).</summary>
	[ComVisible(false)]
	public class MediaType
	{
		public static readonly Guid Video = new Guid("73646976-0000-0010-8000-00aa00389b71");
		public static readonly Guid Audio = new Guid("73647561-0000-0010-8000-00aa00389b71");
		public static readonly Guid AUXLine21Data = new Guid("670aea80-3a82-11d0-b79b-00aa003767a7");
		public static readonly Guid DvdEncryptedPack = new Guid("ed0b916a-044d-11d1-aa78-00c04fc31d60");
	}

	/// <summary>Subtypes (MEDIASUBTYPE_*).</summary>
	[ComVisible(false)]
	public class MediaSubType
	{
		public static readonly Guid PCM = new Guid("00000001-0000-0010-8000-00aa00389b71");
		public static readonly Guid YUY2 = new Guid("32595559-0000-0010-8000-00aa00389b71");
		public static readonly Guid Mpeg2Video = new Guid("e06d8026-db46-11cf-b4d1-00805f6cbbea");
		public static readonly Guid AC3Audio = new Guid("e06d802c-db46-11cf-b4d1-00805f6cbbea");
		public static readonly Guid SubPicture = new Guid("e06d802d-db46-11cf-b4d1-00805f6cbbea");
		public static readonly Guid Line21GOPPacket = new Guid("6e8d4a23-310c-11d0-b79a-00aa003767a7");
	}

	/// <summary>Format types (FORMAT_*).</summary>
	[ComVisible(false)]
	public class FormatType
	{
		public static readonly Guid None = new Guid("0f6417d6-c318-11d0-a43f-00a0c9223196");
		public static readonly Guid WaveEx = new Guid("05589f81-c356-11ce-bf01-00aa0055595a");
		public static readonly Guid VideoInfo2 = new Guid("f72a76a0-eb0a-11d0-ace4-0000c0cc16ba");
		public static readonly Guid Mpeg2Video = new Guid("e06d80e3-db46-11cf-b4d1-00805f6cbbea");
	}

	// ------------------------------------------------------------------ DVD

	/// <summary>DVD graph builder (CLSID_DvdGraphBuilder).</summary>
	[ComVisible(true), Guid("fcc152b6-f372-11d0-8e00-00c04fd7c08b")]
	public interface IDvdGraphBuilder
	{
		int GetFiltergraph(out IGraphBuilder graph);
		/// <summary>riid: typeof(IDvdControl2/IDvdInfo2/IVideoWindow).GUID.</summary>
		int GetDvdInterface([In] ref Guid riid, out object dvdInterface);
		int RenderDvdVideoVolume(string path, DvdGraphFlags flags, out DvdRenderStatus status);
	}

	/// <summary>DVD navigator commands.</summary>
	[ComVisible(true), Guid("33bc7430-eec0-11d2-8201-00a0c9d74842")]
	public interface IDvdControl2
	{
		int PlayTitle(int title, DvdCmdFlags flags, [Out] OptIDvdCmd cmd);
		int PlayAtTime([In] ref DvdTimeCode time, DvdCmdFlags flags, [Out] OptIDvdCmd cmd);
		int PlayPrevChapter(DvdCmdFlags flags, [Out] OptIDvdCmd cmd);
		int PlayNextChapter(DvdCmdFlags flags, [Out] OptIDvdCmd cmd);
		int ShowMenu(DvdMenuID menu, DvdCmdFlags flags, [Out] OptIDvdCmd cmd);
		int SelectRelativeButton(DvdRelButton button);
		int ActivateButton();
		int SelectAtPosition(DsPOINT point);
		int ActivateAtPosition(DsPOINT point);
		int SelectAudioStream(int stream, DvdCmdFlags flags, [Out] OptIDvdCmd cmd);
		int SelectSubpictureStream(int stream, DvdCmdFlags flags, [Out] OptIDvdCmd cmd);
		int SetSubpictureState(bool enable, DvdCmdFlags flags, [Out] OptIDvdCmd cmd);
		int SetDVDDirectory(string path);
		int SetOption(DvdOptionFlag flag, bool value);
	}

	/// <summary>DVD navigator state.</summary>
	[ComVisible(true), Guid("34151510-eec0-11d2-8201-00a0c9d74842")]
	public interface IDvdInfo2
	{
		int GetCurrentDomain(out DvdDomain domain);
		int GetTotalTitleTime(out DvdTimeCode totalTime, out int timeCodeFlags);
		int GetCurrentAudio(out int streamsAvailable, out int currentStream);
		int GetCurrentSubpicture(out int streamsAvailable, out int currentStream, out bool isDisabled);
		int GetAudioLanguage(int stream, out int language);
		int GetSubpictureLanguage(int stream, out int language);
		int GetNumberOfChapters(int title, out int chapters);
		int GetDiscID(string path, out long discID);
		int GetCmdFromEvent(int param1, out IDvdCmd cmd);
	}

	/// <summary>A pending DVD command (only released by the callers).</summary>
	[ComVisible(true), Guid("5a4a97e4-94ee-4a55-9751-74b5643aa27d")]
	public interface IDvdCmd
	{
	}

	/// <summary>Optional out argument of the IDvdControl2 commands (callers pass null).</summary>
	[ComVisible(false)]
	public class OptIDvdCmd
	{
		public IDvdCmd dvdCmd;
	}

	/// <summary>DVD_CMD_FLAGS.</summary>
	[Flags, ComVisible(false)]
	public enum DvdCmdFlags
	{
		None = 0x00,
		Flush = 0x01,
		SendEvt = 0x02,
		Block = 0x04,
		StartWhenRendered = 0x08,
		EndAfterRendered = 0x10
	}

	/// <summary>DVD_OPTION_FLAG.</summary>
	[ComVisible(false)]
	public enum DvdOptionFlag
	{
		ResetOnStop = 1,
		NotifyParentalLevelChange = 2,
		HmsfTimeCodeEvt = 3
	}

	/// <summary>DVD_RELATIVE_BUTTON.</summary>
	[ComVisible(false)]
	public enum DvdRelButton
	{
		Upper = 1,
		Lower = 2,
		Left = 3,
		Right = 4
	}

	/// <summary>DVD_MENU_ID.</summary>
	[ComVisible(false)]
	public enum DvdMenuID
	{
		Title = 2,
		Root = 3,
		Subpicture = 4,
		Audio = 5,
		Angle = 6,
		Chapter = 7
	}

	/// <summary>DVD_DOMAIN.</summary>
	[ComVisible(false)]
	public enum DvdDomain
	{
		FirstPlay = 1,
		VideoManagerMenu = 2,
		VideoTitleSetMenu = 3,
		Title = 4,
		Stop = 5
	}

	/// <summary>AM_DVD_GRAPH_FLAGS.</summary>
	[Flags, ComVisible(false)]
	public enum DvdGraphFlags
	{
		Default = 0x00,
		HwDecPrefer = 0x01,
		HwDecOnly = 0x02,
		SwDecPrefer = 0x03,
		SwDecOnly = 0x04,
		NoVPE = 0x100
	}

	/// <summary>DVD_HMSF_TIMECODE.</summary>
	[ComVisible(false), StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct DvdTimeCode
	{
		public byte bHours;
		public byte bMinutes;
		public byte bSeconds;
		public byte bFrames;
	}

	/// <summary>AM_DVD_RENDERSTATUS.</summary>
	[ComVisible(false), StructLayout(LayoutKind.Sequential)]
	public struct DvdRenderStatus
	{
		public int hrVPEStatus;
		[MarshalAs(UnmanagedType.Bool)] public bool volInvalid;
		[MarshalAs(UnmanagedType.Bool)] public bool volUnknown;
		[MarshalAs(UnmanagedType.Bool)] public bool noLine21In;
		[MarshalAs(UnmanagedType.Bool)] public bool noLine21Out;
		public int numStreams;
		public int numStreamsFailed;
		public int failedStreams;
	}

	/// <summary>POINT.</summary>
	[ComVisible(false), StructLayout(LayoutKind.Sequential)]
	public struct DsPOINT
	{
		public int X;
		public int Y;
	}
}
