/*
 * Wraps user32 calls to bring another process's window to the front and to exchange command-line
 * text with it. ForwardCommandLineArgs sends this process's command line to a window and reports
 * whether focus should follow. GrabFocus then raises that window. ParseCopyDataMessage unpacks a
 * WM_COPYDATA message on the receiving side.
 */
using System;
using System.Web;
using WinDef = System.Windows.Forms;
using System.Runtime.InteropServices;
using RalnoVia.ViewScape.Util;
using RalnoVia.Util;
using RalnoVia.Registration;

namespace RalnoVia.BeyondMedia
{
	public sealed class hWindow
	{
		/// <summary>The window messages Beyond Media handles itself.</summary>
		public enum WindowMessage
		{
			WM_CLOSE = 0x0010,
			WM_COPYDATA = 0x004A
		}

		[DllImport("user32.dll", ExactSpelling=true)]
		public static extern bool ShowWindow (IntPtr hWnd, int iCmdShow);
        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();
        [DllImport("User32.DLL")]
		static extern Int32 GetWindowThreadProcessId (IntPtr hWnd, IntPtr lpdwProcessId);
		[DllImport("User32.DLL")]
		public static extern Int32 GetWindowThreadProcessId (IntPtr hWnd, out Int32 lpdwProcessId);
		[DllImport("user32.dll")]
		public static extern bool AttachThreadInput(Int32 idAttach, Int32 idAttachTo, bool bAttach);
		[DllImport("user32.dll")]
		public static extern int SetForegroundWindow(IntPtr hwnd);
		[DllImport("User32.DLL")]
		public static extern bool IsWindow(IntPtr hWnd);

		public static Int32 GetWindowThreadProcessId (IntPtr hWnd)
		{
			// A zero pointer means the process id is not written out; only the owning thread id
			// comes back.
			return GetWindowThreadProcessId (hWnd, IntPtr.Zero);
		}

		public static void GrabFocus (IntPtr ipIn)
		{
			if (ipIn == IntPtr.Zero)
			{
				throw new NullReferenceException("Handle is null");
			}

			if (!IsWindow(ipIn))
			{
				throw new Exception("Window not found");
			}

			// If no window has the foreground, the target's own thread is used, so the attach step
			// is skipped when that thread is this one.
			IntPtr ipHandle = GetForegroundWindow();
			if (IntPtr.Zero == ipHandle)
			{
				ipHandle = ipIn;
			}

			// The value is a thread id, not a process id, so it can be compared with this thread
			// and used with AttachThreadInput.
			int nProcessID = hWindow.GetWindowThreadProcessId(ipHandle);
			int nThisThreadID = AppDomain.GetCurrentThreadId();
			if (nThisThreadID != nProcessID)
			{
				// Sharing input with the foreground thread lets the focus change be accepted; the
				// attachment is undone straight after.
				hWindow.AttachThreadInput(nProcessID, nThisThreadID, true);
			}

			int result = hWindow.SetForegroundWindow(ipIn);
            if (nThisThreadID != nProcessID)
            {
                hWindow.AttachThreadInput(nProcessID, nThisThreadID, false);
            }

			// Restoring afterwards un-minimizes the window if needed.
			hWindow.ShowWindow(ipIn, SW.RESTORE);
		}

		public static void ForwardCommandLineArgs (IntPtr windowHandle, out bool shouldGrabFocus)
		{
			shouldGrabFocus = true;
			string cmdLine = RalnoVia.Util.CommandLineParser.GetCommandLineArgsAsString();
			// Case-insensitive substring match, so both "-NoFocus" and any argument containing
			// "nofocus" suppress focus.
			if (cmdLine.ToLower().IndexOf("nofocus") != -1)
			{
				shouldGrabFocus = false;
			}
			try
			{
				// Forwarding errors are swallowed, and shouldGrabFocus still reflects the flag.
				RalnoVia.Util.WindowsMessaging.ForwardMessage(windowHandle, cmdLine);
			}
			catch {}
		}

		/// <summary>
		/// CopyDataStruct is for Windows WM_COPYDATA messages that 
		/// ferry chars between windows processes through the SendMessage API.
		/// </summary>
		public struct COPYDATASTRUCT
		{
			/// <summary>
			/// Returned as msgType by ParseCopyDataMessage.
			/// </summary>
			public int dwData;
			public int cbData;
			public IntPtr lpData;
		}

		public static string ParseCopyDataMessage (WinDef.Message msg, out int msgType)
		{
			msgType = 0;
			string retval = String.Empty;
			try
			{
				hWindow.COPYDATASTRUCT s = (hWindow.COPYDATASTRUCT) System.Runtime.InteropServices.Marshal.PtrToStructure(
					msg.LParam, typeof(hWindow.COPYDATASTRUCT));
				msgType = s.dwData;
				// The string is read up to its terminator and cbData is ignored. Any failure
				// leaves an empty string and type 0.
				retval = Marshal.PtrToStringAuto(s.lpData);
			}
			catch {}
			return retval;
		}

		public static bool ShowWindow(IntPtr hWnd, SW swIn)
		{
			return ShowWindow (hWnd, (int)swIn);
		}
	}
}
