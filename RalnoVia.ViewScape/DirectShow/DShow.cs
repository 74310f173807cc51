using System;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.Win32;

namespace RalnoVia.ViewScape.DirectShow
{
	/// <summary>
	/// COM CLSCTX flags.
	/// </summary>
	[Flags]
	internal enum CLSCTX
	{
		/// <summary>
		/// Inproc server
		/// </summary>
		Inproc = 3,
		/// <summary>
		/// All is 23, the OR of Inproc (3) with 4 and 16; Server is 21, the same bits without 2, so
		/// it leaves out the in-process handler.
		/// </summary>
		All = 23,
		Server = 21,
	}

	/// <summary>
	/// Aspect Modes - indicates how the decoder can stretch the video image
	/// </summary>
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public enum AMAspectRatioMode
	{
		/// <summary>
		/// Members take the implicit values 0 to 3 and cross to DirectShow as plain integers, so
		/// reordering or inserting here changes what the decoder receives.
		/// </summary>
		AM_ARMODE_STRETCHED,
		AM_ARMODE_LETTER_BOX,
		AM_ARMODE_CROP,
		AM_ARMODE_STRETCHED_AS_PRIMARY
	}

	/// <summary>
	/// Closed caption conformance levels. This enum specifies the conformance
	/// level with which the closed caption service is provided.
	/// </summary>
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public enum AMLine21CCLevel
	{ 
		/// <summary>
		/// As the only member, TC2 takes the value 0.
		/// </summary>
		TC2
	}

	/// <summary>
	/// Closed caption service types
	/// </summary>
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public enum AMLine21CCService
	{
		/// <summary>
		/// None to XDS take 0 to 5 from their order, so keep the order as it is.
		/// </summary>
		None,			// Closed caption not supported in current media sample
		Caption1,		// Primary synchronous caption service
		Caption2,		// Secondary synchronous caption service
		Text1,			// Primary asynchronous caption service
		Text2,			// Secondary asynchronous caption service
		XDS,			// eXtended Date Services
		/// <summary>
		/// Values 6 to 9 have no member; DefChannel and Invalid are pinned so they stay 10 and 11
		/// whatever is added above.
		/// </summary>
		DefChannel = 10,	// Default channel
		Invalid = 11		// invalid value
	}

	/// <summary>
	/// Indicates current state
	/// </summary>
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public enum AMLine21CCState
	{
		/// <summary>
		/// Off is 0 and On is 1 from their order.
		/// </summary>
		Off,			// Closed caption is off
		On				// Closed caption is on
	}

	/// <summary>
	/// Indicates how the background of the closed-captioned region should be drawn.
	/// </summary>
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public enum AMLine21DrawBGMode
	{
		Opaque,			// Overlay should be drawn behind the closed captioned text
		Transparent		// Overlay should not be drawn behind the closed captioned text
	}

	/// <summary>
	/// Used on the event notify callback: Only event EC_NOTIFY_CHANGE to now.
	/// </summary>
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public enum AMTunerEventType
	{
		Changed = 0x0001
	}

	/// <summary>
	/// List of scanning modes (or'ed) supported by a tuning space.
	/// </summary>
	[Flags]
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public enum AMTunerModeType
	{
		/// <summary>
		/// Default is 0 and holds no bit, so a flag test for it is always true; combine the other
		/// members with OR and test them with a mask.
		/// </summary>
		Default = 0x0000,	// Default
		TV = 0x0001,		// TV, IF-PLL
		FMRadio = 0x0002,	// FM quality radio
		AMRadio = 0x0004,	// AM quality radio
		Dss = 0x0008		// DSS Svcs
	}

	/// <summary>
	/// Sub-channel that must be tuned after the tuner hardware is programmed.
	/// </summary>
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public enum AMTunerSubChannel
	{
		/// <summary>
		/// Both values are negative sentinels: NoTune asks for no sub-channel tuning, while Default
		/// selects the default pin for the stream type.
		/// </summary>
		NoTune = -2,				// No tuning to a sub-channel
		Default = -1				// Default pin for this stream type
	}

	/// <summary>
	/// Signal strength measurements. N/A denotes that a tuner type doesn't support actual measurements.
	/// </summary>
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public enum AMTunerSignalStrength
	{
		/// <summary>
		/// NA (-1) is distinct from NoSignal (0), so a check of "&lt;= 0" for no signal would also
		/// count tuners that cannot measure.
		/// </summary>
		NA = -1,			// Signal strength measurement not supported
		NoSignal = 0,		// No signal is present
		SignalPresent = 1	// Signal is present (but not necessarily locked to it)
	}
	/// <summary>
	/// Analog video signal types.  These are bit-wise so everything that produces or
	/// consumes one of these (crossbars, tuners, TVAudio, I2S, TVTuners, etc.) can
	/// report exactly which standard they support.
	/// </summary>
	[Flags]
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public enum AnalogVideoStandard {
		/// <summary>None.</summary> 
		None = 0x0, 
		/// <summary>NTSC_M</summary> 
		NTSC_M = 0x1, 
		/// <summary>NTSC_M_J</summary> 
		NTSC_M_J = 0x2, 
		/// <summary>NTSC_433</summary> 
		NTSC_433 = 0x4, 
	
		/// <summary>PAL_B</summary> 
		PAL_B = 0x10, 
		/// <summary>PAL_D</summary> 
		PAL_D = 0x20, 
		/// <summary>PAL_G</summary> 
		PAL_G = 0x40, 
		/// <summary>PAL_H</summary> 
		PAL_H = 0x80, 
		/// <summary>PAL_I</summary> 
		PAL_I = 0x100, 
		/// <summary>PAL_M</summary> 
		PAL_M = 0x200,
		/// <summary>PAL_N</summary> 
		PAL_N = 0x400, 
		/// <summary>PAL_60</summary> 
		PAL_60 = 0x800, 
	
		/// <summary>SECAM_B</summary> 
		SECAM_B = 0x1000, 
		/// <summary>SECAM_D</summary> 
		SECAM_D = 0x2000, 
		/// <summary>SECAM_G</summary> 
		SECAM_G = 0x4000, 
		/// <summary>SECAM_H</summary>
		SECAM_H = 0x8000, 
		/// <summary>SECAM_K</summary> 
		SECAM_K = 0x10000, 
		/// <summary>SECAM_K1</summary> 
		SECAM_K1 = 0x20000, 
		/// <summary>SECAM_L</summary> 
		SECAM_L = 0x40000, 
		/// <summary>SECAM_L1</summary> 
		SECAM_L1 = 0x80000, 
		/// <summary>PAL_N_COMBO</summary> 
		PAL_N_COMBO = 0x100000		// Argentina	
	} 

	/// <summary>
	/// Managed Code version of the CA_UUID structure
	/// </summary>
	[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential)]
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public struct DsCAUUID
	{
		/// <summary>Number of elements.</summary>
		public int	cElems;
		/// <summary>Pointer to the elements.</summary>
		public IntPtr pElems;
	};

	/// <summary>
	/// Managed Code version of the BITMAPINFOHEADER structure
	/// </summary>
	[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=2)]
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public struct DsBITMAPINFOHEADER
	{
		// Do not modify this structure.

		/// <summary>Bitmap size.</summary>
		public int Size;
		/// <summary>Width in pixels.</summary>
		public int Width;
		/// <summary>Height in pixels.</summary>
		public int Height;
		/// <summary>Number of planes for the target device.</summary>
		public short Planes;
		/// <summary>Number of bits per pixel.</summary>
		public short BitCount;
		/// <summary>Type of compression.</summary>
		public int Compression;
		/// <summary>Image size (in bytes).</summary>
		public int ImageSize;
		/// <summary>Horizontal resolution in pixels per meter.</summary>
		public int XPelsPerMeter;
		/// <summary>Vertical resolution in pixels per meter.</summary>
		public int YPelsPerMeter;
		/// <summary>Number of color indexes used.</summary>
		public int ClrUsed;
		/// <summary>Number of important color indexes.</summary>
		public int ClrImportant;
	}
}
