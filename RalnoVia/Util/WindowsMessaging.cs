/*
 * Wraps Win32 calls for talking to other processes and their windows. ForwardMessage copies a
 * string into unmanaged memory, sends it to a target window as a WM_COPYDATA message tagged as a
 * command line, and frees the copy once the send returns. FindProcessWindowsData holds an
 * ArrayList behind a GCHandle. NativeMethods and ProcessEntry32W declare window-walking and
 * Toolhelp process-snapshot functions from user32, kernel32 and the C runtime.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections;



namespace RalnoVia.Util
{
    public unsafe class WindowsMessaging
    {
        /// <summary>
        /// Numeric value of the Win32 WM_COPYDATA message.
        /// </summary>
        public const int COPYDATA_MSG = 0x4A;

        public const int MSGTYPE_UNKNOWN = 0;
        public const int MSGTYPE_COMMANDLINE = 1;

        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        private static extern IntPtr SendCopyData(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// Sends text (a command line) to the window of a running instance as WM_COPYDATA with
        /// dwData = MSGTYPE_COMMANDLINE, Unicode, null-terminated. Does nothing where user32 is absent.
        /// </summary>
        public static void ForwardMessage(IntPtr hwnd, string text)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return;
            COPYDATASTRUCT cds = new COPYDATASTRUCT();
            cds.dwData = (IntPtr)MSGTYPE_COMMANDLINE;
            // Byte count of the UTF-16 text plus its null terminator, at two bytes per char; "abc"
            // gives (3 + 1) * 2 = 8.
            cds.cbData = (text.Length + 1) * 2;
            cds.lpData = Marshal.StringToHGlobalUni(text);
            try
            {
                // SendMessage blocks until the receiving window has handled the message, so the
                // buffer stays valid for the whole copy and can be freed right after.
                SendCopyData(hwnd, COPYDATA_MSG, IntPtr.Zero, ref cds);
            }
            finally
            {
                Marshal.FreeHGlobal(cds.lpData);
            }
        }
    }

    public unsafe class FindProcessWindowsData
    {
        /// <summary>
        /// The constructor creates this handle with no target, SetArrayList swaps the target, and
        /// the finalizer releases the handle.
        /// </summary>
        GCHandle arrayListHandle;

        public FindProcessWindowsData()
        {
            arrayListHandle = GCHandle.Alloc(null);
        }
        
        ~FindProcessWindowsData()
        {
            arrayListHandle.Free();
        }

        public void SetArrayList(ArrayList it)
        {
            arrayListHandle.Target = it;
        }
    
        public ArrayList GetArrayList() 
        {
            return (ArrayList)(arrayListHandle.Target);
        }
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal unsafe struct ProcessEntry32W
    {
        /// <summary>
        /// Toolhelp requires dwSize to be set to the struct size before Process32FirstW is called.
        /// </summary>
        public uint dwSize;
        public uint cntUsage;
        public uint th32ProcessID;
        public IntPtr th32DefaultHeapID;
        public uint th32ModuleID;
        public uint cntThreads;
        public uint th32ParentProcessID;
        public int pcPriClassBase;
        public uint dwFlags;
        /// <summary>
        /// Inline 260-char buffer for the executable name, laid out as Unicode to match the W
        /// variants of the Process32 functions.
        /// </summary>
        public fixed char szExeFile[260];
    }

    internal static unsafe class NativeMethods
    {
        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        public static extern int SendMessageA(IntPtr hWnd, uint msg, uint wParam, int lParam);

        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint wcslen(char* str);

        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern char* wcsstr(char* str, char* search);

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindow(IntPtr hWnd, uint cmd);

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, uint* processId);

        [DllImport("kernel32.dll")]
        public static extern void* CreateToolhelp32Snapshot(uint flags, uint processId);

        [DllImport("kernel32.dll")]
        public static extern int Process32FirstW(void* snapshot, ProcessEntry32W* entry);

        [DllImport("kernel32.dll")]
        public static extern int Process32NextW(void* snapshot, ProcessEntry32W* entry);

        [DllImport("kernel32.dll")]
        public static extern int CloseHandle(void* handle);
    }

}
