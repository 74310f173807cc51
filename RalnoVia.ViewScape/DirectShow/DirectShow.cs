////////////////////
// Direct Show definitions
////////////////////
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace RalnoVia.ViewScape.DirectShow
{
		/// <summary>
		/// Input is 0 and Output is 1, set implicitly by declaration order, so reordering the
		/// members changes the values passed to or compared with native code.
		/// </summary>
		[ComVisible(false)]
		public enum PinDirection { Input, Output }
			
		/// <summary>
		/// Because the interface is declared dual, its methods follow the IDispatch slots in the
		/// COM vtable, and every call is dispatched by slot position, not by name. The members
		/// below must therefore stay in exactly this order, including the get/put swap for
		/// BorderColor and FullScreenMode.
		/// </summary>
		[ComImport]
		[ComVisible(true)]
		[InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("56a868b4-0ad4-11ce-b03a-0020af0ba770")]
		public interface IVideoWindow
		{
			/// <summary>
			/// With PreserveSig, each method returns the raw HRESULT as an int instead of throwing,
			/// so callers must check for negative (failure) codes themselves. The string is
			/// marshalled as a BSTR, the default for strings on a ComImport interface.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)] int put_Caption(string caption);
			[MethodImpl(MethodImplOptions.PreserveSig)] int get_Caption([Out, MarshalAs(UnmanagedType.BStr)] out string caption);
			[MethodImpl(MethodImplOptions.PreserveSig)] int put_WindowStyle(int windowStyle);
			[MethodImpl(MethodImplOptions.PreserveSig)] int get_WindowStyle(out int windowStyle);
			[MethodImpl(MethodImplOptions.PreserveSig)] int put_WindowStyleEx(int windowStyleEx);
			[MethodImpl(MethodImplOptions.PreserveSig)] int get_WindowStyleEx(out int windowStyleEx);
			/// <summary>
			/// AutoShow, Visible, FullScreenMode and similar flags are OLE Automation booleans
			/// carried in an int, where true is -1, not 1.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)] int put_AutoShow(int autoShow);
			[MethodImpl(MethodImplOptions.PreserveSig)] int get_AutoShow(out int autoShow);
			[MethodImpl(MethodImplOptions.PreserveSig)] int put_WindowState(int windowState);
			[MethodImpl(MethodImplOptions.PreserveSig)] int get_WindowState(out int windowState);
			[MethodImpl(MethodImplOptions.PreserveSig)] int put_BackgroundPalette(int backgroundPalette);
			[MethodImpl(MethodImplOptions.PreserveSig)] int get_BackgroundPalette(out int backgroundPalette);
			[MethodImpl(MethodImplOptions.PreserveSig)] int put_Visible(int visible);
			[MethodImpl(MethodImplOptions.PreserveSig)] int get_Visible(out int visible);
			[MethodImpl(MethodImplOptions.PreserveSig)] int put_Left(int left);
			[MethodImpl(MethodImplOptions.PreserveSig)] int get_Left(out int left);
			[MethodImpl(MethodImplOptions.PreserveSig)] int put_Width(int width);
			[MethodImpl(MethodImplOptions.PreserveSig)] int get_Width(out int width);
			[MethodImpl(MethodImplOptions.PreserveSig)] int put_Top(int top);
			[MethodImpl(MethodImplOptions.PreserveSig)] int get_Top(out int top);
			[MethodImpl(MethodImplOptions.PreserveSig)] int put_Height(int height);
			[MethodImpl(MethodImplOptions.PreserveSig)] int get_Height(out int height);
			/// <summary>
			/// The owner is a window handle; once it is set, the video window becomes a child of
			/// that window.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)] int put_Owner(IntPtr owner);
			[MethodImpl(MethodImplOptions.PreserveSig)] int get_Owner(out IntPtr owner);
			/// <summary>
			/// The drain is a window handle that receives the video window's mouse and keyboard
			/// messages.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)] int put_MessageDrain(IntPtr drain);
			[MethodImpl(MethodImplOptions.PreserveSig)] int get_MessageDrain(out IntPtr drain);
			[MethodImpl(MethodImplOptions.PreserveSig)] int get_BorderColor(out int color);
			[MethodImpl(MethodImplOptions.PreserveSig)] int put_BorderColor(int color);
			[MethodImpl(MethodImplOptions.PreserveSig)] int get_FullScreenMode(out int fullScreenMode);
			[MethodImpl(MethodImplOptions.PreserveSig)] int put_FullScreenMode(int fullScreenMode);
			[MethodImpl(MethodImplOptions.PreserveSig)] int SetWindowForeground(int focus);
			/// <summary>
			/// Forwards a message received by the owner window to the video window, passing the
			/// same handle, message id and parameters.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)] int NotifyOwnerMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);
			/// <summary>
			/// Left, top, width and height are in pixels and are relative to the owner window once
			/// an owner is set.
			/// </summary>
			[MethodImpl(MethodImplOptions.PreserveSig)] int SetWindowPosition(int left, int top, int width, int height);
			[MethodImpl(MethodImplOptions.PreserveSig)] int GetWindowPosition(out int left, out int top, out int width, out int height);
			[MethodImpl(MethodImplOptions.PreserveSig)] int GetMinIdealImageSize(out int width, out int height);
			[MethodImpl(MethodImplOptions.PreserveSig)] int GetMaxIdealImageSize(out int width, out int height);
			[MethodImpl(MethodImplOptions.PreserveSig)] int GetRestorePosition(out int left, out int top, out int width, out int height);
			[MethodImpl(MethodImplOptions.PreserveSig)] int HideCursor(int hideCursor);	
			[MethodImpl(MethodImplOptions.PreserveSig)] int IsCursorHidden(out int hideCursor);
		}
		/// <summary>
		/// Members combine bitwise into a capability set, for example CanSeekAbsolute |
		/// CanGetCurrentPos gives 0x1 | 0x8 = 9; test a bit with a non-zero AND.
		/// </summary>
		[ComVisible(false), Flags]
		public enum SeekingCapabilities
		{
			/// <summary>seek to an arbitrary position specified as absolute value </summary>
			CanSeekAbsolute = 0x0000001,
			/// <summary>seek forward by specified amound </summary>
			CanSeekForwards = 0x00000002,
			/// <summary>seek backwards by specified amount</summary>
			CanSeekBackwards = 0x00000004,
			/// <summary>can seek - get current position value</summary>
			CanGetCurrentPos = 0x00000008,
			/// <summary>can jump to end - get stop value</summary>
			CanGetStopPos = 0x00000010,
			/// <summary>support GetDuration</summary>
			CanGetDuration = 0x00000020,
			/// <summary>support backward playback</summary>
			CanPlayBackwards = 0x00000040,
			/// <summary>can do looping</summary>
			CanDoSegments = 0x00000080,
			/// <summary>positioning not over source, but on data - video or data</summary>
			Source = 0x00000100
		}
		/// <summary>
		/// IncrementalPositioning is 1 + 2 = 3, the same as PositioningBitsMask, so the positioning
		/// part is read with flags &amp; PositioningBitsMask. For example, AbsolutePositioning |
		/// SeekToKeyFrame is 5, and 5 &amp; 3 = 1 selects absolute positioning; the other bits are
		/// modifiers.
		/// </summary>
		[ComVisible(false), Flags]
		public enum SeekingFlags
		{
			/// <summary>no flags</summary>
			NoPositioning = 0x00000000,
			/// <summary>absolute positioning </summary>
			AbsolutePositioning = 0x00000001,
			/// <summary>relative positioning, plus or minus</summary>
			RelativePositioning = 0x00000002,
			/// <summary>incremental positioning, plus only</summary>
			IncrementalPositioning = (RelativePositioning + AbsolutePositioning),
			/// <summary>bits used for positioning</summary>
			PositioningBitsMask = 0x00000003,
			/// <summary>seek to a key frame</summary>
			SeekToKeyFrame = 0x00000004,
			/// <summary>return actual time</summary>
			ReturnTime = 0x00000008,
			/// <summary>Loop within start/stop region</summary>
			Segment = 0x00000010,
			/// <summary>Don't flush after seek</summary>
			NoFlush = 0x00000020
		}

		
		/// <summary>
		/// The values 0 and 1 are explicit and must stay fixed.
		/// </summary>
		[ComVisible(false)]
		public enum TunerInputType
		{
			/// <summary> Cable input </summary>
			Cable = 0,
			/// <summary> Antenna input </summary>
			Antenna = 1
		}
}
