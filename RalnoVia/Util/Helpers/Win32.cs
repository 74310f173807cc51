// Win32.cs: RalnoVia.Util.Helpers.Win32, the user32/kernel32/gdi32/powrprof calls of the project.
// On Windows each member calls the DLL; where it is absent (Mono on Linux) the member does the nearest
// managed thing on this program's own windows (Windows Forms), or nothing (false/0/IntPtr.Zero).
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using RalnoVia.Util;

namespace RalnoVia.Util.Helpers {
	public static class Win32 {
		public const int GWL_EXSTYLE = -20;
		public const int GWL_HWNDPARENT = -8;
		public const int WS_EX_TOOLWINDOW = 0x80;

		public delegate bool EnumWindowsCB(IntPtr hWnd, IntPtr lParam);

		/// <summary>True where user32/kernel32 exist</summary>
		internal static readonly bool Native = Environment.OSVersion.Platform == PlatformID.Win32NT;
		private static readonly Hashtable _messages = new Hashtable(StringComparer.OrdinalIgnoreCase);

		#region Managed helpers
		// The live control of this process behind a handle, or null
		private static Control C(IntPtr hWnd) {
			Control c = hWnd == IntPtr.Zero ? null : Control.FromHandle(hWnd);
			return (c == null || c.IsDisposed) ? null : c;
		}

		// Runs m on the control's thread (queued when called from another thread)
		private static void UI(Control c, MethodInvoker m) {
			if (c.InvokeRequired)
				c.BeginInvoke(m);
			else
				m();
		}

		private static void ShowManaged(Control c, int cmd) {
			Form f = c as Form;
			if (cmd == (int)SW.HIDE) {
				c.Hide();
				return;
			}
			if (f != null) {
				if (cmd == 2 || cmd == 6 || cmd == 7 || cmd == 11)
					f.WindowState = FormWindowState.Minimized;
				else if (cmd == 3)
					f.WindowState = FormWindowState.Maximized;
				else if (cmd == 1 || cmd == 4 || cmd == 9)
					f.WindowState = FormWindowState.Normal;
			}
			c.Show();
			if (f != null && (cmd == 1 || cmd == 3 || cmd == 5 || cmd == 9 || cmd == 10))
				f.Activate();
		}

		private static bool EnumChildren(Control parent, EnumWindowsCB cb, IntPtr lParam) {
			foreach (Control child in parent.Controls) {
				if (!child.IsHandleCreated)
					continue;
				if (!cb(child.Handle, lParam) || !EnumChildren(child, cb, lParam))
					return false;
			}
			return true;
		}
		#endregion

		#region Windows
		// The top-level forms of this program with a window
		private static ArrayList OpenForms() {
			ArrayList forms = new ArrayList();
			try {
				foreach (Form f in Application.OpenForms)
					if (f.TopLevel && f.IsHandleCreated)
						forms.Add(f);
			} catch (InvalidOperationException) {
				// the list changed while we copied it; take what we have
			}
			return forms;
		}

		public static bool EnumWindows(EnumWindowsCB cb, IntPtr lParam) {
			if (Native)
				return N.EnumWindows(cb, lParam);
			ArrayList handles = new ArrayList();
			foreach (Form f in OpenForms())
				handles.Add(f.Handle);
			foreach (IntPtr h in handles)
				if (!cb(h, lParam))
					return false;
			return true;
		}

		public static bool EnumChildWindows(IntPtr hWndParent, EnumWindowsCB cb, IntPtr lParam) {
			if (Native)
				return N.EnumChildWindows(hWndParent, cb, lParam);
			Control c = C(hWndParent);
			return c != null && EnumChildren(c, cb, lParam);
		}

		public static IntPtr GetForegroundWindow() {
			if (Native)
				return N.GetForegroundWindow();
			Form f = Form.ActiveForm;
			if (f == null)		// no window manager tells which is active: the form of this program holding the focus
				foreach (Form open in OpenForms())
					if (open.ContainsFocus)
						f = open;
			return (f != null && f.Visible && f.IsHandleCreated) ? f.Handle : IntPtr.Zero;		// a hidden form is not in front
		}

		public static IntPtr GetDesktopWindow() {
			return Native ? N.GetDesktopWindow() : IntPtr.Zero;
		}

		public static bool IsWindow(IntPtr hWnd) {
			return Native ? N.IsWindow(hWnd) : C(hWnd) != null;
		}

		public static bool IsWindowVisible(IntPtr hWnd) {
			if (Native)
				return N.IsWindowVisible(hWnd);
			Control c = C(hWnd);
			return c != null && c.Visible;
		}

		public static bool IsWindowEnabled(IntPtr hWnd) {
			if (Native)
				return N.IsWindowEnabled(hWnd);
			Control c = C(hWnd);
			return c != null && c.Enabled;
		}

		/// <returns>true if the window was disabled before</returns>
		public static bool EnableWindow(IntPtr hWnd, bool bEnable) {
			if (Native)
				return N.EnableWindow(hWnd, bEnable);
			Control c = C(hWnd);
			if (c == null)
				return false;
			bool wasDisabled = !c.Enabled;
			UI(c, delegate { c.Enabled = bEnable; });
			return wasDisabled;
		}

		public static int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount) {
			if (Native)
				return N.GetWindowText(hWnd, lpString, nMaxCount);
			Control c = C(hWnd);
			string text = c == null ? string.Empty : c.Text;
			if (text.Length > nMaxCount - 1)
				text = text.Substring(0, Math.Max(0, nMaxCount - 1));
			lpString.Length = 0;
			lpString.Append(text);
			return text.Length;
		}

		public static int GetWindowLong(IntPtr hWnd, int nIndex) {
			if (Native)
				return N.GetWindowLong(hWnd, nIndex);
			Form f = C(hWnd) as Form;
			if (f == null)
				return 0;
			if (nIndex == GWL_EXSTYLE)
				return (f.FormBorderStyle == FormBorderStyle.FixedToolWindow || f.FormBorderStyle == FormBorderStyle.SizableToolWindow) ? WS_EX_TOOLWINDOW : 0;
			if (nIndex == GWL_HWNDPARENT && f.Owner != null && f.Owner.IsHandleCreated)
				return unchecked((int)f.Owner.Handle.ToInt64());
			return 0;
		}

		public static void GetWindowInfo(IntPtr hWnd, out string windowText, out string className) {
			string moduleFileName;
			GetWindowInfo(hWnd, out windowText, out className, out moduleFileName);
		}

		/// <summary>Caption, window class and executable of the window's process</summary>
		public static void GetWindowInfo(IntPtr hWnd, out string windowText, out string className, out string moduleFileName) {
			windowText = className = moduleFileName = string.Empty;
			if (Native) {
				StringBuilder sb = new StringBuilder(1024);
				N.GetWindowText(hWnd, sb, sb.Capacity);
				windowText = sb.ToString();
				sb.Length = 0;
				N.GetClassName(hWnd, sb, sb.Capacity);
				className = sb.ToString();
				try {
					uint pid;
					N.GetWindowThreadProcessId(hWnd, out pid);
					moduleFileName = Process.GetProcessById((int)pid).MainModule.FileName;
				} catch (Exception) {
					// process gone or not accessible
				}
				return;
			}
			Control c = C(hWnd);
			if (c == null)
				return;
			windowText = c.Text;
			className = "WindowsForms10.Window.8.app.0";
			moduleFileName = Application.ExecutablePath;
		}

		public static bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl) {
			lpwndpl.length = (uint)Marshal.SizeOf(typeof(WINDOWPLACEMENT));
			if (Native)
				return N.GetWindowPlacement(hWnd, ref lpwndpl);
			Control c = C(hWnd);
			if (c == null)
				return false;
			Form f = c as Form;
			if (!c.Visible)
				lpwndpl.showCmd = (uint)SW.HIDE;
			else if (f != null && f.WindowState == FormWindowState.Minimized)
				lpwndpl.showCmd = (uint)SW.SHOWMINIMIZED;
			else if (f != null && f.WindowState == FormWindowState.Maximized)
				lpwndpl.showCmd = (uint)SW.SHOWMAXIMIZED;
			else
				lpwndpl.showCmd = (uint)SW.SHOWNORMAL;
			Rectangle r = f != null ? f.RestoreBounds : c.Bounds;
			lpwndpl.rcNormalPosition.Left = r.Left;
			lpwndpl.rcNormalPosition.Top = r.Top;
			lpwndpl.rcNormalPosition.Right = r.Right;
			lpwndpl.rcNormalPosition.Bottom = r.Bottom;
			return true;
		}
		#endregion

		#region Show and paint
		/// <summary>Brings the window to the foreground and gives it the focus</summary>
		public static void GrabFocus(IntPtr hWnd) {
			if (Native) {
				uint foregroundThread = N.GetWindowThreadProcessId(N.GetForegroundWindow(), IntPtr.Zero);
				uint thisThread = N.GetCurrentThreadId();
				bool attach = foregroundThread != thisThread;
				if (attach)
					N.AttachThreadInput(thisThread, foregroundThread, true);
				N.BringWindowToTop(hWnd);
				N.SetForegroundWindow(hWnd);
				if (attach)
					N.AttachThreadInput(thisThread, foregroundThread, false);
				return;
			}
			Control c = C(hWnd);
			if (c == null)
				return;
			UI(c, delegate {
				Form f = c as Form;
				if (f == null)
					f = c.FindForm();
				if (f != null)
					f.Activate();
				if (c != f)
					c.Focus();
			});
		}

		public static bool ShowWindow(IntPtr hWnd, SW nCmdShow) {
			return ShowWindow(hWnd, (int)nCmdShow);
		}

		/// <returns>true if the window was visible before</returns>
		public static bool ShowWindow(IntPtr hWnd, int nCmdShow) {
			if (Native)
				return N.ShowWindow(hWnd, nCmdShow);
			Control c = C(hWnd);
			if (c == null)
				return false;
			bool wasVisible = c.Visible;
			UI(c, delegate { ShowManaged(c, nCmdShow); });
			return wasVisible;
		}

		public static bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, SWP uFlags) {
			if (Native)
				return N.SetWindowPos(hWnd, hWndInsertAfter, x, y, cx, cy, uFlags);
			Control c = C(hWnd);
			if (c == null)
				return false;
			UI(c, delegate {
				bool move = (uFlags & SWP.NOMOVE) == 0, size = (uFlags & SWP.NOSIZE) == 0;
				if (move && size)
					c.SetBounds(x, y, cx, cy);
				else if (move)
					c.Location = new Point(x, y);
				else if (size)
					c.Size = new Size(cx, cy);
				if ((uFlags & SWP.NOZORDER) == 0) {
					if (hWndInsertAfter == (IntPtr)(int)HWND.TOP)
						c.BringToFront();
					else if (hWndInsertAfter == (IntPtr)(int)HWND.BOTTOM)
						c.SendToBack();
				}
				if ((uFlags & SWP.SHOWWINDOW) != 0)
					c.Visible = true;
				if ((uFlags & SWP.HIDEWINDOW) != 0)
					c.Visible = false;
			});
			return true;
		}

		public static bool InvalidateRect(IntPtr hWnd, IntPtr lpRect, bool bErase) {
			if (Native)
				return N.InvalidateRect(hWnd, lpRect, bErase);
			Control c = C(hWnd);
			if (c == null)
				return false;
			c.Invalidate();
			return true;
		}

		public static bool ValidateRect(IntPtr hWnd, IntPtr lpRect) {
			if (Native)
				return N.ValidateRect(hWnd, lpRect);
			// Mono keeps the window in its paint queue until its invalid area is cleared (lpRect: the whole window)
			Type hwnd = typeof(Control).Assembly.GetType("System.Windows.Forms.Hwnd");
			object window = C(hWnd) == null || hwnd == null ? null : hwnd.GetMethod("ObjectFromHandle").Invoke(null, new object[] { hWnd });
			if (window != null)
				hwnd.GetMethod("ClearInvalidArea").Invoke(window, null);
			return window != null;
		}

		public static IntPtr GetDC(IntPtr hWnd) {
			return Native ? N.GetDC(hWnd) : IntPtr.Zero;
		}

		public static int ReleaseDC(IntPtr hWnd, IntPtr hDC) {
			return Native ? N.ReleaseDC(hWnd, hDC) : 0;
		}

		public static int GetDeviceCaps(IntPtr hdc, CAPS nIndex) {
			if (Native)
				return N.GetDeviceCaps(hdc, (int)nIndex);
			try {
				using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
					return (int)g.DpiX;
			} catch (Exception) {
				return 96;
			}
		}

		public static bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, uint dwRop) {
			return Native && N.BitBlt(hdcDest, nXDest, nYDest, nWidth, nHeight, hdcSrc, nXSrc, nYSrc, dwRop);
		}
		#endregion

		#region Messages and input
		/// <summary>Same name, same message id (0xC000-0xFFFF) for the life of the process</summary>
		public static uint RegisterWindowMessage(string lpString) {
			if (Native)
				return N.RegisterWindowMessage(lpString);
			if (lpString == null || lpString.Length == 0)
				return 0;
			lock (_messages) {
				object id = _messages[lpString];
				if (id == null) {
					id = (uint)(0xC000 + _messages.Count);
					_messages[lpString] = id;
				}
				return (uint)id;
			}
		}

		/// <summary>The APPCOMMAND_* of a WM_APPCOMMAND lParam</summary>
		public static int GET_APPCOMMAND_LPARAM(IntPtr lParam) {
			return (int)((lParam.ToInt64() >> 16) & 0x0FFF);
		}

		public static bool RegisterRawInputDevices(RAWINPUTDEVICE[] pRawInputDevices, int uiNumDevices, int cbSize) {
			return Native && N.RegisterRawInputDevices(pRawInputDevices, uiNumDevices, cbSize);
		}

		public static int CallNextHookEx(IntPtr hhk, int nCode, Keys wParam, int lParam) {
			return Native ? N.CallNextHookEx(hhk, nCode, (IntPtr)(int)wParam, (IntPtr)lParam) : 0;
		}

		public static bool UnhookWindowsHookEx(IntPtr hhk) {
			return Native && N.UnhookWindowsHookEx(hhk);
		}
		#endregion

		#region System
		/// <summary>Starts a program, document or URL; failures are logged</summary>
		public static void LaunchHelper(string program, string args) {
			try {
				ProcessStartInfo psi = new ProcessStartInfo(program, args == null ? string.Empty : args);
				psi.UseShellExecute = true;
				if (File.Exists(program))
					psi.WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(program));
				Process.Start(psi);
			} catch (Exception e) {
				AppException.PrintException(e, "LaunchHelper could not start " + program);
			}
		}

		public static ExecutionState SetThreadExecutionState(ExecutionState esFlags) {
			return Native ? N.SetThreadExecutionState(esFlags) : 0;
		}

		public static bool SystemParametersInfo(SPI uiAction, uint uiParam, ref uint pvParam, uint fWinIni) {
			return Native && N.SystemParametersInfo(uiAction, uiParam, ref pvParam, fWinIni);
		}

		public static bool SystemParametersInfo(SPI uiAction, uint uiParam, string pvParam, uint fWinIni) {
			return Native && N.SystemParametersInfo(uiAction, uiParam, pvParam, fWinIni);
		}

		/// <returns>non-zero on success</returns>
		public static int GetDiskFreeSpaceEx(string lpDirectoryName, out ulong lpFreeBytesAvailable, out ulong lpTotalNumberOfBytes, out ulong lpTotalNumberOfFreeBytes) {
			lpFreeBytesAvailable = lpTotalNumberOfBytes = lpTotalNumberOfFreeBytes = 0;
			if (Native)
				return N.GetDiskFreeSpaceEx(lpDirectoryName, out lpFreeBytesAvailable, out lpTotalNumberOfBytes, out lpTotalNumberOfFreeBytes) ? 1 : 0;
			try {
				// the drive (mount point) with the longest root containing the directory
				string full = Path.GetFullPath(lpDirectoryName);
				DriveInfo best = null;
				foreach (DriveInfo d in DriveInfo.GetDrives()) {
					string root = d.RootDirectory.FullName;
					bool contains = full.StartsWith(root, StringComparison.OrdinalIgnoreCase) && (full.Length == root.Length
						|| root.EndsWith(Path.DirectorySeparatorChar.ToString()) || full[root.Length] == Path.DirectorySeparatorChar);
					if (contains && (best == null || root.Length > best.RootDirectory.FullName.Length) && d.IsReady)
						best = d;
				}
				if (best == null)
					return 0;
				lpFreeBytesAvailable = (ulong)best.AvailableFreeSpace;
				lpTotalNumberOfBytes = (ulong)best.TotalSize;
				lpTotalNumberOfFreeBytes = (ulong)best.TotalFreeSpace;
				return 1;
			} catch (Exception) {
				return 0;
			}
		}

		/// <summary>Long form of an 8.3 path; paths are already long where there is no kernel32</summary>
		public static uint GetLongPathName(string lpszShortPath, StringBuilder lpszLongPath, uint cchBuffer) {
			if (Native)
				return N.GetLongPathName(lpszShortPath, lpszLongPath, cchBuffer);
			lpszLongPath.Length = 0;
			lpszLongPath.Append(lpszShortPath);
			return (uint)lpszShortPath.Length;
		}
		#endregion

		#region Power (not allowed where the Windows DLLs are absent)
		public static bool IsPwrShutdownAllowed() {
			return Native && N.IsPwrShutdownAllowed();
		}

		public static bool IsPwrSuspendAllowed() {
			return Native && N.IsPwrSuspendAllowed();
		}

		public static bool IsPwrHibernateAllowed() {
			return Native && N.IsPwrHibernateAllowed();
		}

		/// <summary>Enables SeShutdownPrivilege for this process</summary>
		public static void SetShutdownPrivilege() {
			if (!Native)
				return;
			IntPtr token;
			if (!N.OpenProcessToken(Process.GetCurrentProcess().Handle, N.TOKEN_ADJUST_PRIVILEGES | N.TOKEN_QUERY, out token))
				return;
			N.TokPriv1Luid tp = new N.TokPriv1Luid();
			tp.Count = 1;
			tp.Attr = N.SE_PRIVILEGE_ENABLED;
			if (N.LookupPrivilegeValue(null, "SeShutdownPrivilege", ref tp.Luid))
				N.AdjustTokenPrivileges(token, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero);
			N.CloseHandle(token);
		}

		public static bool SetSystemPowerState(bool fSuspend, bool fForce) {
			return Native && N.SetSystemPowerState(fSuspend, fForce);
		}

		public static bool ExitWindowsEx(uint uFlags, uint dwReason) {
			return Native && N.ExitWindowsEx(uFlags, dwReason);
		}
		#endregion

		/// <summary>The Windows DLL entry points (called only when Native)</summary>
		private static class N {
			public const int TOKEN_QUERY = 0x0008, TOKEN_ADJUST_PRIVILEGES = 0x0020, SE_PRIVILEGE_ENABLED = 0x0002;

			[StructLayout(LayoutKind.Sequential, Pack = 1)]
			public struct TokPriv1Luid {
				public int Count;
				public long Luid;
				public int Attr;
			}

			[DllImport("user32.dll")] public static extern bool EnumWindows(EnumWindowsCB cb, IntPtr lParam);
			[DllImport("user32.dll")] public static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsCB cb, IntPtr lParam);
			[DllImport("user32.dll")] public static extern IntPtr GetForegroundWindow();
			[DllImport("user32.dll")] public static extern IntPtr GetDesktopWindow();
			[DllImport("user32.dll")] public static extern bool IsWindow(IntPtr hWnd);
			[DllImport("user32.dll")] public static extern bool IsWindowVisible(IntPtr hWnd);
			[DllImport("user32.dll")] public static extern bool IsWindowEnabled(IntPtr hWnd);
			[DllImport("user32.dll")] public static extern bool EnableWindow(IntPtr hWnd, bool bEnable);
			[DllImport("user32.dll", CharSet = CharSet.Auto)] public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);
			[DllImport("user32.dll", CharSet = CharSet.Auto)] public static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);
			[DllImport("user32.dll")] public static extern int GetWindowLong(IntPtr hWnd, int nIndex);
			[DllImport("user32.dll")] public static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);
			[DllImport("user32.dll")] public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);
			[DllImport("user32.dll")] public static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr processId);
			[DllImport("user32.dll")] public static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);
			[DllImport("user32.dll")] public static extern bool BringWindowToTop(IntPtr hWnd);
			[DllImport("user32.dll")] public static extern bool SetForegroundWindow(IntPtr hWnd);
			[DllImport("user32.dll")] public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
			[DllImport("user32.dll")] public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, SWP uFlags);
			[DllImport("user32.dll")] public static extern bool InvalidateRect(IntPtr hWnd, IntPtr lpRect, bool bErase);
			[DllImport("user32.dll")] public static extern bool ValidateRect(IntPtr hWnd, IntPtr lpRect);
			[DllImport("user32.dll")] public static extern IntPtr GetDC(IntPtr hWnd);
			[DllImport("user32.dll")] public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
			[DllImport("user32.dll", CharSet = CharSet.Auto)] public static extern uint RegisterWindowMessage(string lpString);
			[DllImport("user32.dll")] public static extern bool RegisterRawInputDevices(RAWINPUTDEVICE[] pRawInputDevices, int uiNumDevices, int cbSize);
			[DllImport("user32.dll")] public static extern int CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);
			[DllImport("user32.dll")] public static extern bool UnhookWindowsHookEx(IntPtr hhk);
			[DllImport("user32.dll")] public static extern bool SystemParametersInfo(SPI uiAction, uint uiParam, ref uint pvParam, uint fWinIni);
			[DllImport("user32.dll", CharSet = CharSet.Auto)] public static extern bool SystemParametersInfo(SPI uiAction, uint uiParam, string pvParam, uint fWinIni);
			[DllImport("user32.dll")] public static extern bool ExitWindowsEx(uint uFlags, uint dwReason);
			[DllImport("gdi32.dll")] public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
			[DllImport("gdi32.dll")] public static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, uint dwRop);
			[DllImport("kernel32.dll")] public static extern uint GetCurrentThreadId();
			[DllImport("kernel32.dll")] public static extern ExecutionState SetThreadExecutionState(ExecutionState esFlags);
			[DllImport("kernel32.dll", CharSet = CharSet.Auto)] public static extern bool GetDiskFreeSpaceEx(string lpDirectoryName, out ulong lpFreeBytesAvailable, out ulong lpTotalNumberOfBytes, out ulong lpTotalNumberOfFreeBytes);
			[DllImport("kernel32.dll", CharSet = CharSet.Auto)] public static extern uint GetLongPathName(string lpszShortPath, StringBuilder lpszLongPath, uint cchBuffer);
			[DllImport("kernel32.dll")] public static extern bool SetSystemPowerState(bool fSuspend, bool fForce);
			[DllImport("kernel32.dll")] public static extern bool CloseHandle(IntPtr hObject);
			[DllImport("powrprof.dll")] public static extern bool IsPwrShutdownAllowed();
			[DllImport("powrprof.dll")] public static extern bool IsPwrSuspendAllowed();
			[DllImport("powrprof.dll")] public static extern bool IsPwrHibernateAllowed();
			[DllImport("advapi32.dll", SetLastError = true)] public static extern bool OpenProcessToken(IntPtr processHandle, int desiredAccess, out IntPtr tokenHandle);
			[DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)] public static extern bool LookupPrivilegeValue(string lpSystemName, string lpName, ref long lpLuid);
			[DllImport("advapi32.dll", SetLastError = true)] public static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref TokPriv1Luid newState, int bufferLength, IntPtr previousState, IntPtr returnLength);
		}
	}
}
