using System;
using System.Drawing;	// Bitmap
using System.Text;		// StringBuilder
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Collections;
using System.Windows.Forms;
using RalnoVia.Util.Helpers;

namespace RalnoVia.Apps
{
	/// <summary>
	/// This object represents the top level windows information
	/// </summary>
	public class TopLevelWindowInfo
	{
		private string _text;
		private IntPtr _handle;
		public string WindowText {
			get {
				return _text;
			}
		}
		public IntPtr Handle {
			get {
				return _handle;
			}
		}
		/// <summary>
		/// The title is read once here, so later title changes are not seen. Longer titles are cut
		/// to the 1000-character buffer.
		/// </summary>
		public TopLevelWindowInfo(IntPtr hWnd) {
			StringBuilder sb = new StringBuilder(1000); 
			Win32.GetWindowText(hWnd,sb,sb.Capacity);
			_text = sb.ToString();
			_handle = hWnd;
		}

		public Bitmap GetIcon() {
			return FileAndFolder.GetIcon(_handle);
		}

	}

	public class TopLevelRunningApps
	{
		/// <summary>
		/// Our handle
		/// </summary>
		private IntPtr _myself;
		private ArrayList _runningApps;

		public TopLevelRunningApps()
		{
			_runningApps = new ArrayList();
		}

		/// <summary>
		/// Callback for EnumWindows. It always returns true, so enumeration never stops early.
		/// lparam must be a GCHandle to a TopLevelRunningApps.
		/// </summary>
		private static bool AddRunningApp(IntPtr hWnd, IntPtr lparam) {
			// Filter out all of the windows that aren't visible
			if(!Win32.IsWindowVisible(hWnd)) {
				return true;
			}

			// Filter out tool windows
			int exStyle = Win32.GetWindowLong(hWnd, Win32.GWL_EXSTYLE);
			if( (exStyle & Win32.WS_EX_TOOLWINDOW) != 0) {
				return true;
			}

			// Filter out child windows
			int windowStyle = Win32.GetWindowLong(hWnd, Win32.GWL_HWNDPARENT);
			// This value is the owner handle. Only windows with no owner, or owned by the desktop,
			// are kept.
			if(windowStyle != 0 && (IntPtr)windowStyle != Win32.GetDesktopWindow()) {
				return true;
			}

			// This is the object we passed to Win32.EnumWindows
			TopLevelRunningApps tlWinInfo = (TopLevelRunningApps)GCHandle.FromIntPtr(lparam).Target;
			
			// Filter out our application
			if(hWnd == tlWinInfo._myself) {
				return true;
			}
			
			tlWinInfo.AddTopLevelWindowInfo(hWnd);
			return true;
		}


		public TopLevelWindowInfo[] GetRunningApplications() {
			return (TopLevelWindowInfo[])_runningApps.ToArray(typeof(TopLevelWindowInfo));
		}

		/// <summary>
		/// This function refreshes the list of available windows
		/// </summary>
		public void RefreshList() {
			// Cleared first so that repeated refreshes do not pile up duplicate entries.
			_runningApps.Clear();
			// Add ourselves our HWND
			_myself = Process.GetCurrentProcess().MainWindowHandle;
			
			// Get the handle to the garbage collected object
			System.Runtime.InteropServices.GCHandle gch = 
				System.Runtime.InteropServices.GCHandle.Alloc(this);

			// Call Win32.EnumWindows with the delegate
			Win32.EnumWindows(new Win32.EnumWindowsCB(AddRunningApp), 
				(IntPtr)gch);

			// Deallocate the handle
			gch.Free();
		}

		/// <summary>
		/// This method adds a window handle to the list of running applications
		/// </summary>
		/// <param name="hWnd"> Window handle to add </param>
		public void AddTopLevelWindowInfo(IntPtr hWnd) {
			TopLevelWindowInfo twInfo = new TopLevelWindowInfo(hWnd);
			_runningApps.Add(twInfo);
		}
	}
}
