// Message.cs: RalnoVia.Firefly.Core.Message, posting a window message for PostMessageAction and SwitchAppAction.
// On Windows user32's PostMessage; where it is absent (Mono on Linux) the message is queued to the window's own
// thread and handled by its WndProc when the window belongs to this program, and dropped otherwise.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace RalnoVia.Firefly.Core
{
	public static class Message
	{
		[DllImport("user32.dll", EntryPoint = "PostMessage")]
		private static extern bool PostMessageNative(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		/// <returns>true if the message was queued</returns>
		public static bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				return PostMessageNative(hWnd, msg, wParam, lParam);
			Control target = hWnd == IntPtr.Zero ? null : Control.FromHandle(hWnd);
			if (target == null || target.IsDisposed || !target.IsHandleCreated)
				return false;
			System.Windows.Forms.Message m = System.Windows.Forms.Message.Create(hWnd, msg, wParam, lParam);
			target.BeginInvoke((MethodInvoker)delegate {
				if (!target.IsDisposed)
					target.WindowTarget.OnMessage(ref m);
			});
			return true;
		}
	}
}
