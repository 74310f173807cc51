using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.DirectX.Direct3D;

namespace RalnoVia.ViewScape.Util {
	#region WMP Audio Properties & DirextX Dolby Interface
	/// <summary>
	/// With an IUnknown-based interface, calls go through the vtable in declaration order. The
	/// methods below must keep their order and signatures, or each call reaches the wrong native
	/// slot.
	/// </summary>
	[ComImport, ComVisible(true), Guid("66AA0EC6-10E5-494c-AE9B-5541264CE597"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]	
	interface ICLAudProp3		// 'AUD' = Audio related || 'PROP' = Property
	{
		/// <summary>
		/// PreserveSig hands back the raw HRESULT as a uint instead of throwing. Callers must check
		/// it: failure codes have the high bit set, so they are at least 0x80000000.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]uint LoadRegSetting();
		[MethodImpl(MethodImplOptions.PreserveSig)]uint SaveRegSetting();
		/// <summary>
		/// AUINFO is passed by ref and filled in by the native side, so its layout must match byte
		/// for byte.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]uint GetAuInfo([In, Out]ref AUINFO pAuInfo);	// AUINFO type is defined here
		[MethodImpl(MethodImplOptions.PreserveSig)]uint GetOutputInterface([In, Out]ref uint pdwInterface);	// Not: Audio Output Port must be Audio Device, Analog Audio(BKSIN)
		[MethodImpl(MethodImplOptions.PreserveSig)]uint SetOutputInterface([In]uint dwInterface);
		[MethodImpl(MethodImplOptions.PreserveSig)]uint GetDnmxModeCaps([In]uint dwAuInterface, out uint pdwDnmxCap);
		[MethodImpl(MethodImplOptions.PreserveSig)]uint GetDnmxMode(out uint pdwDnmx);
		[MethodImpl(MethodImplOptions.PreserveSig)]uint SetDnmxMode([In]uint dwDnmx);
		[MethodImpl(MethodImplOptions.PreserveSig)]uint GetAudioOptionCaps([In]uint dwAuInterface, out uint dwOpt);
		[MethodImpl(MethodImplOptions.PreserveSig)]uint GetAudioOption([In]uint dwOpt, out uint dwVal);
		[MethodImpl(MethodImplOptions.PreserveSig)]uint SetAudioOption([In]uint dwOpt, [In]uint dwVal);
		[MethodImpl(MethodImplOptions.PreserveSig)]uint GetDualMonoCaps(out int ipDual);
		[MethodImpl(MethodImplOptions.PreserveSig)]uint GetDualMonoMode(out int ipDual);
		[MethodImpl(MethodImplOptions.PreserveSig)]uint SetDualMonoMode([In]int iDual);
		[MethodImpl(MethodImplOptions.PreserveSig)]uint GetOutputInterfaceCaps([In, Out]ref uint pdwAuInterfaceCaps);
	}
	/// <summary>
	/// Each output is a single bit so values can be combined, e.g. WAVEOUT | SPDIF = 0x5.
	/// </summary>
	[Flags]
	enum AU_OUTPUT : uint	// For reference only. See CLAUDUTILLib for ClAdudUtil
	{
		AU_OUTPUT_WAVEOUT			=0x00000001, AU_OUTPUT_DIRECTSOUND		=0x00000002, AU_OUTPUT_SPDIF			=0x00000004, 
		AU_OUTPUT_MULTSPK2			=0x00000008, AU_OUTPUT_MULTSPK4			=0x00000010, AU_OUTPUT_MULTSPK6			=0x00000020, 
		AU_OUTPUT_MULTSPK7			=0x00000040, AU_OUTPUT_MULTSPK8			=0x00000080
	}
	/// <summary>
	/// Sequential layout with Pack=1 keeps the fields in this order with no padding. AUINFO is 15
	/// four-byte fields plus the 64-byte LPCMINFO, 124 bytes in all. Adding a field smaller than
	/// four bytes would shift every later offset.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1), ComVisible(false)]
	struct AUINFO
	{
		uint uType;			int fs; /* sampling rate */		int nCh; /* number of channels */	int woFs; /* waveout sampling rate */
		int nQLevel;		/*error status*/						int dwBITRATE;	/* Kbits/sec */			int bLFEON;			/* for 5.1ch signals	 */	
		int bDolbySR;		/* Surround compatible flag(0: non,1: surround compatible) */
		int bKaraFlag;		/* Karaoke flag(0:non karaoke) */		int dwACMOD;	                        int mpgLayer;
		int bmpgLFS;		/*MPEG LFS flag*/						int bmpgExt;							int nFsize; 
		/* compress size of the stream indicated by this header. */	int nBufSize;							LPCMINFO lpcm;
	}
	/// <summary>
	/// Sixteen four-byte fields give 64 bytes. This struct sits inline at the end of AUINFO, so any
	/// change in size also changes AUINFO.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1), ComVisible(false)]
	struct LPCMINFO
	{
		int nNumOfHeaders;		int nFirstAccessPtr;	int bEmphasis;			int bMute;
		int nFrameNum;			int nQLevel;			int nSampleFreq;		int nSamplesPerCh;
		int nSubSamplesPerCh;	int nNumOfChan;			int nDynrngCtrl;		int bDynrng;
		int fsize;				int wofsize;			int nDecFr;				int iDualMode;
	}
	#endregion
}
