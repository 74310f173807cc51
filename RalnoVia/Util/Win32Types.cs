// Win32Types.cs: the Win32 values and structures (user32/kernel32 constants, SendInput and raw-input
// structures) used with RalnoVia.Util.Helpers.Win32/Key, plus the Firefly process names and Allocator.
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace RalnoVia.Util {
	/// <summary>ShowWindow commands (SW_*), parsed by name from Firefly profiles</summary>
	public enum SW {
		HIDE = 0, SHOWNORMAL = 1, NORMAL = 1, SHOWMINIMIZED = 2, SHOWMAXIMIZED = 3, MAXIMIZE = 3, SHOWNOACTIVATE = 4,
		SHOW = 5, MINIMIZE = 6, SHOWMINNOACTIVE = 7, SHOWNA = 8, RESTORE = 9, SHOWDEFAULT = 10, FORCEMINIMIZE = 11
	}

	public enum ShowWindowCommands {
		Hide = 0, Normal = 1, ShowMinimized = 2, Maximize = 3, ShowNoActivate = 4, Show = 5, Minimize = 6,
		ShowMinNoActive = 7, ShowNA = 8, Restore = 9, ShowDefault = 10, ForceMinimize = 11
	}

	/// <summary>Window messages (WM_*), parsed by name from Firefly profiles</summary>
	public enum WM {
		NULL = 0x0000, CREATE = 0x0001, DESTROY = 0x0002, MOVE = 0x0003, SIZE = 0x0005, ACTIVATE = 0x0006,
		SETFOCUS = 0x0007, KILLFOCUS = 0x0008, ENABLE = 0x000A, SETTEXT = 0x000C, GETTEXT = 0x000D, PAINT = 0x000F,
		CLOSE = 0x0010, QUIT = 0x0012, ERASEBKGND = 0x0014, SHOWWINDOW = 0x0018, ACTIVATEAPP = 0x001C, SETCURSOR = 0x0020,
		COPYDATA = 0x004A, INPUT = 0x00FF, KEYDOWN = 0x0100, KEYUP = 0x0101, CHAR = 0x0102, SYSKEYDOWN = 0x0104,
		SYSKEYUP = 0x0105, SYSCHAR = 0x0106, COMMAND = 0x0111, SYSCOMMAND = 0x0112, TIMER = 0x0113, HSCROLL = 0x0114,
		VSCROLL = 0x0115, MOUSEMOVE = 0x0200, LBUTTONDOWN = 0x0201, LBUTTONUP = 0x0202, LBUTTONDBLCLK = 0x0203,
		RBUTTONDOWN = 0x0204, RBUTTONUP = 0x0205, RBUTTONDBLCLK = 0x0206, MBUTTONDOWN = 0x0207, MBUTTONUP = 0x0208,
		MBUTTONDBLCLK = 0x0209, MOUSEWHEEL = 0x020A, SIZING = 0x0214, MOVING = 0x0216, HOTKEY = 0x0312,
		APPCOMMAND = 0x0319, USER = 0x0400
	}

	[Flags]
	public enum SWP : uint {
		NOSIZE = 0x0001, NOMOVE = 0x0002, NOZORDER = 0x0004, NOREDRAW = 0x0008, NOACTIVATE = 0x0010,
		SHOWWINDOW = 0x0040, HIDEWINDOW = 0x0080, NOCOPYBITS = 0x0100, NOOWNERZORDER = 0x0200,
		NOSENDCHANGING = 0x0400, DEFERERASE = 0x2000
	}

	/// <summary>Special hWndInsertAfter values of SetWindowPos</summary>
	public enum HWND {
		TOP = 0, BOTTOM = 1
	}

	/// <summary>GetDeviceCaps indexes</summary>
	public enum CAPS {
		LOGPIXELSX = 88
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct RECT {
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct WINDOWPLACEMENT {
		public uint length;
		public uint flags;
		public uint showCmd;
		public Point ptMinPosition;
		public Point ptMaxPosition;
		public RECT rcNormalPosition;
	}

	/// <summary>INPUT.type (INPUT_MOUSE 0, INPUT_KEYBOARD 1)</summary>
	public enum INPUTType : uint {
		Mouse = 0, INPUT_KEYBOARD = 1
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct KEYBDINPUT {
		public short wVk;
		public short wScan;
		public uint dwFlags;
		public int time;
		public IntPtr dwExtraInfo;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct MOUSEINPUT {
		public int dx;
		public int dy;
		public int mouseData;
		public int dwFlags;
		public int time;
		public IntPtr dwExtraInfo;
	}

	/// <summary>One SendInput event: ki for INPUT_KEYBOARD, mi for Mouse (Key.SendInput builds the native union)</summary>
	public struct INPUT {
		public INPUTType type;
		public KEYBDINPUT ki;
		public MOUSEINPUT mi;
	}

	public enum KEYEVENTF {
		NONE = 0, EXTENDEDKEY = 1, KEYUP = 2
	}

	public enum MOUSEEVENTF {
		LEFTDOWN = 0x0002, LEFTUP = 0x0004, RIGHTDOWN = 0x0008, RIGHTUP = 0x0010
	}

	/// <summary>SystemParametersInfo actions</summary>
	public enum SPI : uint {
		SPI_GETSCREENSAVEACTIVE = 0x0010, SPI_SETSCREENSAVEACTIVE = 0x0011, SPI_GETLOWPOWERACTIVE = 0x0053,
		SPI_GETPOWEROFFACTIVE = 0x0054, SPI_SETLOWPOWERACTIVE = 0x0055, SPI_SETPOWEROFFACTIVE = 0x0056
	}

	[Flags]
	public enum ExecutionState : uint {
		ES_SYSTEM_REQUIRED = 0x00000001, ES_DISPLAY_REQUIRED = 0x00000002, ES_USER_PRESENT = 0x00000004
	}

	/// <summary>ExitWindowsEx flags</summary>
	public enum EWX : uint {
		EWX_LOGOFF = 0, EWX_SHUTDOWN = 1, EWX_REBOOT = 2
	}

	[Flags]
	public enum RawInputDeviceFlags : uint {
		InputSink = 0x00000100
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct RAWINPUTDEVICE {
		public ushort usUsagePage;
		public ushort usUsage;
		public RawInputDeviceFlags dwFlags;
		public IntPtr hwndTarget;
	}

	/// <summary>Firefly programs; the name is part of their single-instance mutex</summary>
	public enum PROCESSNAME {
		Firefly, FireflySetup, FireflyPhotosMini, FireflyTheater
	}

	/// <summary>Frees memory handed out by the shell (the COM task allocator)</summary>
	public class Allocator {
		public void Free(IntPtr ip) {
			Marshal.FreeCoTaskMem(ip);
		}
	}
}
