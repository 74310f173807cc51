// Helpers.cs: the small static helpers of namespace RalnoVia.Util.Helpers: Key (keyboard/mouse input),
// Xml (typed profile elements, waiting for files other programs write), Delegates, AppException (report a
// caught exception), FileAndFolder and Sound (system mute/volume). Windows DLLs are called only on Windows
// (Win32.Native); elsewhere each member does the nearest managed thing or nothing.
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using RalnoVia.Util;

namespace RalnoVia.Util.Helpers {
	/// <summary>Synthesized keyboard and mouse input</summary>
	public static class Key {
		public const uint KEYEVENTF_EXTENDEDKEY = 0x0001;
		public const uint KEYEVENTF_KEYUP = 0x0002;

		private const string _PLAIN = "`-=[]\\;',./", _SHIFTED = "~_+{}|:\"<>?", _SHIFTED_DIGITS = ")!@#$%^&*(";
		private static readonly byte[] _oemKeys = { 0xC0, 0xBD, 0xBB, 0xDB, 0xDD, 0xDC, 0xBA, 0xDE, 0xBC, 0xBE, 0xBF };

		[StructLayout(LayoutKind.Explicit)]
		private struct NativeUnion {
			[FieldOffset(0)] public MOUSEINPUT mi;
			[FieldOffset(0)] public KEYBDINPUT ki;
		}

		private struct NativeInput {
			public uint type;
			public NativeUnion u;
		}

		[DllImport("user32.dll")] private static extern uint SendInput(uint nInputs, NativeInput[] pInputs, int cbSize);
		[DllImport("user32.dll", EntryPoint = "GetMessageExtraInfo")] private static extern IntPtr GetMessageExtraInfoNative();
		[DllImport("user32.dll", EntryPoint = "MapVirtualKey", CharSet = CharSet.Auto)] private static extern uint MapVirtualKeyNative(uint uCode, uint uMapType);
		[DllImport("user32.dll", EntryPoint = "VkKeyScan", CharSet = CharSet.Auto)] private static extern short VkKeyScanNative(char ch);
		[DllImport("user32.dll", EntryPoint = "GetKeyState")] private static extern short GetKeyStateNative(int nVirtKey);

		/// <summary>
		/// Sends the events. Where user32 is absent the keyboard events go, as WM_KEYDOWN/WM_CHAR/WM_KEYUP
		/// queued on its thread, to the focused control of this program (mouse events are dropped)
		/// </summary>
		/// <returns>number of events sent</returns>
		public static uint SendInput(uint nInputs, INPUT[] pInputs, int cbSize) {
			int n = (int)Math.Min(nInputs, (uint)pInputs.Length);
			if (Win32.Native) {
				NativeInput[] native = new NativeInput[n];
				for (int i = 0; i < n; i++) {
					native[i].type = (uint)pInputs[i].type;
					if (pInputs[i].type == INPUTType.INPUT_KEYBOARD)
						native[i].u.ki = pInputs[i].ki;
					else
						native[i].u.mi = pInputs[i].mi;
				}
				return SendInput((uint)n, native, Marshal.SizeOf(typeof(NativeInput)));
			}
			Control target = FocusedControl();
			if (target == null)
				return 0;
			ArrayList messages = new ArrayList();
			bool shift = false, ctrlOrAlt = false;
			for (int i = 0; i < n; i++) {
				if (pInputs[i].type != INPUTType.INPUT_KEYBOARD)
					continue;
				Keys k = (Keys)(ushort)pInputs[i].ki.wVk;
				bool down = (pInputs[i].ki.dwFlags & KEYEVENTF_KEYUP) == 0;
				int lParam = 1 | ((pInputs[i].ki.dwFlags & KEYEVENTF_EXTENDEDKEY) != 0 ? 0x01000000 : 0) | (down ? 0 : unchecked((int)0xC0000000));
				if (k == Keys.ShiftKey || k == Keys.LShiftKey || k == Keys.RShiftKey)
					shift = down;
				else if (k == Keys.ControlKey || k == Keys.LControlKey || k == Keys.RControlKey || k == Keys.Menu || k == Keys.LMenu || k == Keys.RMenu)
					ctrlOrAlt = down;
				messages.Add(Message.Create(target.Handle, down ? (int)WM.KEYDOWN : (int)WM.KEYUP, (IntPtr)(int)k, (IntPtr)lParam));
				char c = down && !ctrlOrAlt ? KeyChar(k, shift) : '\0';
				if (c != '\0')
					messages.Add(Message.Create(target.Handle, (int)WM.CHAR, (IntPtr)(int)c, (IntPtr)lParam));
			}
			target.BeginInvoke((MethodInvoker)delegate {
				foreach (Message queued in messages) {
					Message m = queued;
					if (!target.IsDisposed)
						target.WindowTarget.OnMessage(ref m);
				}
			});
			return (uint)n;
		}

		// The focused control of this program (else its active or first form), null when it shows none
		private static Control FocusedControl() {
			Control c = null;
			try {
				foreach (Form f in Application.OpenForms)
					if (f.IsHandleCreated && (c == null || f.ContainsFocus))
						c = f;
			} catch (InvalidOperationException) {
				// the list changed meanwhile
			}
			if (c == null || !c.ContainsFocus)
				c = Form.ActiveForm != null ? Form.ActiveForm : c;
			while (c is ContainerControl && ((ContainerControl)c).ActiveControl != null)
				c = ((ContainerControl)c).ActiveControl;
			return c;
		}

		// The character a virtual key types (US layout), '\0' when it types none
		private static char KeyChar(Keys k, bool shift) {
			if (k >= Keys.A && k <= Keys.Z)
				return (char)((shift ? 'A' : 'a') + (k - Keys.A));
			if (k >= Keys.D0 && k <= Keys.D9)
				return shift ? _SHIFTED_DIGITS[k - Keys.D0] : (char)('0' + (k - Keys.D0));
			if (k >= Keys.NumPad0 && k <= Keys.NumPad9)
				return (char)('0' + (k - Keys.NumPad0));
			switch (k) {
				case Keys.Space: return ' ';
				case Keys.Return: return '\r';
				case Keys.Back: return '\b';
				case Keys.Tab: return '\t';
				case Keys.Escape: return (char)27;
				case Keys.Add: return '+';
				case Keys.Subtract: return '-';
				case Keys.Multiply: return '*';
				case Keys.Divide: return '/';
				case Keys.Decimal: return '.';
			}
			int i = (int)k > 0xFF ? -1 : Array.IndexOf(_oemKeys, (byte)k);
			return i < 0 ? '\0' : (shift ? _SHIFTED[i] : _PLAIN[i]);
		}

		public static IntPtr GetMessageExtraInfo() {
			return Win32.Native ? GetMessageExtraInfoNative() : IntPtr.Zero;
		}

		/// <summary>Virtual key to scan code (mapType 0); 0 (no translation) where user32 is absent</summary>
		public static uint MapVirtualKey(uint uCode, uint uMapType) {
			return Win32.Native ? MapVirtualKeyNative(uCode, uMapType) : 0;
		}

		/// <summary>Virtual key in the low byte, 0x100 when Shift is needed; US layout where user32 is absent</summary>
		public static short VkKeyScan(char ch) {
			if (Win32.Native)
				return VkKeyScanNative(ch);
			if (ch >= 'a' && ch <= 'z')
				return (short)(ch - 'a' + 'A');
			if (ch >= 'A' && ch <= 'Z')
				return (short)(ch | 0x100);
			if (ch >= '0' && ch <= '9')
				return (short)ch;
			if (_SHIFTED_DIGITS.IndexOf(ch) >= 0)
				return (short)(('0' + _SHIFTED_DIGITS.IndexOf(ch)) | 0x100);
			if (_PLAIN.IndexOf(ch) >= 0)
				return _oemKeys[_PLAIN.IndexOf(ch)];
			if (_SHIFTED.IndexOf(ch) >= 0)
				return (short)(_oemKeys[_SHIFTED.IndexOf(ch)] | 0x100);
			switch (ch) {
				case ' ': return 0x20;
				case '\t': return 0x09;
				case '\r': case '\n': return 0x0D;
				case '\b': return 0x08;
				case (char)27: return 0x1B;
			}
			return -1;
		}

		/// <summary>High bit set while the key is down, low bit for toggled locks</summary>
		public static short GetKeyState(int nVirtKey) {
			if (Win32.Native)
				return GetKeyStateNative(nVirtKey);
			Keys k = (Keys)nVirtKey, held = Keys.None;
			if (k == Keys.ShiftKey || k == Keys.LShiftKey || k == Keys.RShiftKey)
				held = Keys.Shift;
			else if (k == Keys.ControlKey || k == Keys.LControlKey || k == Keys.RControlKey)
				held = Keys.Control;
			else if (k == Keys.Menu || k == Keys.LMenu || k == Keys.RMenu)
				held = Keys.Alt;
			if (held != Keys.None)
				return (Control.ModifierKeys & held) != 0 ? unchecked((short)0x8000) : (short)0;
			if (k == Keys.CapsLock || k == Keys.NumLock || k == Keys.Scroll) {
				try {
					return (short)(Control.IsKeyLocked(k) ? 1 : 0);
				} catch (Exception) {
					return 0;
				}
			}
			return 0;
		}
	}

	/// <summary>Typed XML elements of Firefly profiles and files shared with other programs</summary>
	public static class Xml {
		private const string _TYPE_ATTRIBUTE = "type";
		private const int _RETRIES = 50;
		private const int _RETRY_WAIT_MS = 100;

		/// <summary>A new element named after the type (as actions appear in profiles)</summary>
		public static XmlElement GetElement(Type t, XmlDocument xdIn) {
			return xdIn.CreateElement(t.Name);
		}

		/// <summary>Marks the element with its type</summary>
		public static void PutType(XmlElement xeIn, Type t) {
			xeIn.SetAttribute(_TYPE_ATTRIBUTE, t.FullName);
		}

		/// <summary>Throws unless the element (its type mark, else its name) names the type or one of its bases</summary>
		public static void CheckType(XmlElement xeIn, Type t) {
			string name = xeIn.GetAttribute(_TYPE_ATTRIBUTE);
			if (name.Length == 0)
				name = xeIn.LocalName;
			for (Type b = t; b != null; b = b.BaseType)
				if (name == b.Name || name == b.FullName)
					return;
			throw new XmlException("Element <" + xeIn.Name + "> of type \"" + name + "\" is not a " + t.FullName);
		}

		/// <summary>Full type name of an element (type mark, else element name) for Type.GetType</summary>
		public static string GetType(XmlElement xeIn, string defaultNamespace) {
			string name = xeIn.GetAttribute(_TYPE_ATTRIBUTE);
			if (name.Length == 0)
				name = xeIn.LocalName;
			return name.IndexOf('.') >= 0 ? name : defaultNamespace + "." + name;
		}

		/// <summary>Loads the file, waiting while another program holds or is still writing it; null when there is no
		/// such file (callers check for null, or wait before writing the file: Config.SaveDataToXML)</summary>
		public static XmlDocument WaitForFile(string path) {
			for (int i = 0; ; i++) {
				try {
					XmlDocument xd = new XmlDocument();
					xd.XmlResolver = null;
					xd.Load(path);
					return xd;
				} catch (FileNotFoundException) {
					return null;
				} catch (DirectoryNotFoundException) {
					throw;
				} catch (Exception e) {
					if (i >= _RETRIES || !(e is IOException || e is XmlException))
						throw;
					Thread.Sleep(_RETRY_WAIT_MS);
				}
			}
		}

		/// <summary>Waits until the changed file can be read (returns at once if it is gone)</summary>
		public static void WaitForFile(FileSystemEventArgs fsea) {
			if (fsea.ChangeType == WatcherChangeTypes.Deleted)
				return;
			for (int i = 0; i < _RETRIES; i++) {
				try {
					using (new FileStream(fsea.FullPath, FileMode.Open, FileAccess.Read, FileShare.Read))
						return;
				} catch (FileNotFoundException) {
					return;
				} catch (DirectoryNotFoundException) {
					return;
				} catch (UnauthorizedAccessException) {
					return;
				} catch (IOException) {
					Thread.Sleep(_RETRY_WAIT_MS);
				}
			}
		}

		/// <summary>Saves the document, retrying while another program holds the file</summary>
		public static void WaitForFileSave(XmlDocument xdIn, string path) {
			for (int i = 0; ; i++) {
				try {
					xdIn.Save(path);
					return;
				} catch (DirectoryNotFoundException) {
					throw;
				} catch (IOException) {
					if (i >= _RETRIES)
						throw;
					Thread.Sleep(_RETRY_WAIT_MS);
				}
			}
		}
	}

	public static class Delegates {
		public delegate void EmptyHandler();
		public delegate int KeyboardHookHandler(int nCode, Keys wParam, int lParam);

		/// <summary>Calls every handler; an exception of one is reported and does not stop the others</summary>
		public static void ProcessInvocationList(Delegate[] list, params object[] args) {
			foreach (Delegate d in list) {
				try {
					d.DynamicInvoke(args);
				} catch (TargetInvocationException e) {
					AppException.PrintException(e.InnerException != null ? e.InnerException : e);
				} catch (Exception e) {
					AppException.PrintException(e);
				}
			}
		}
	}

	/// <summary>Reports a caught exception to the trace and the log</summary>
	public static class AppException {
		public static void PrintException(Exception e) {
			PrintException(e, null);
		}

		public static void PrintException(Exception e, string context) {
			string text = (context == null || context.Length == 0 ? "" : context + ": ")
				+ (e == null ? "(no exception)" : e.ToString());
			Trace.WriteLine(text);
			RalnoVia.Logging.WriteLog("Exception: " + text);
		}
	}

	public static class FileAndFolder {
		[DllImport("user32.dll")]
		private static extern IntPtr SendMessageTimeout(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, int flags, int timeout, out IntPtr result);

		/// <summary>Clears the read-only attribute so the file can be replaced or deleted</summary>
		public static void EnsureReadWrite(string path) {
			FileAttributes a = File.GetAttributes(path);
			if ((a & FileAttributes.ReadOnly) != 0)
				File.SetAttributes(path, a & ~FileAttributes.ReadOnly);
		}

		/// <summary>The icon of a file (or of a shortcut's target); null when there is none</summary>
		public static Bitmap GetIcon(string file) {
			try {
				using (Icon icon = Icon.ExtractAssociatedIcon(file))
					return icon == null ? null : icon.ToBitmap();
			} catch (Exception) {
				return null;
			}
		}

		/// <summary>The icon of a window; null when there is none</summary>
		public static Bitmap GetIcon(IntPtr hWnd) {
			Form f = Control.FromHandle(hWnd) as Form;
			if (f != null)
				return f.Icon == null ? null : f.Icon.ToBitmap();
			if (!Win32.Native)
				return null;
			const int WM_GETICON = 0x7F, SMTO_ABORTIFHUNG = 2;
			IntPtr icon = IntPtr.Zero;
			for (int size = 1; size >= 0 && icon == IntPtr.Zero; size--)		// ICON_BIG, then ICON_SMALL
				SendMessageTimeout(hWnd, WM_GETICON, (IntPtr)size, IntPtr.Zero, SMTO_ABORTIFHUNG, 100, out icon);
			return icon == IntPtr.Zero ? null : Icon.FromHandle(icon).ToBitmap();
		}

		/// <summary>Path in dir of the first name format ({0} = 1, 2, ...) that no file has yet</summary>
		public static string CreateUniqueFileName(string dir, string format) {
			for (int i = 1; ; i++) {
				string path = Path.Combine(dir, string.Format(CultureInfo.InvariantCulture, format, i));
				if (!File.Exists(path))
					return path;
			}
		}
	}

	/// <summary>
	/// System (wave out) volume and mute. On Windows the level goes to winmm; elsewhere there is no mixer
	/// and the state is kept here.
	/// </summary>
	public static class Sound {
		private static readonly object _lock = new object();
		private static double _volume = 1.0;
		private static bool _mute;
		private static bool _read;

		[DllImport("winmm.dll")] private static extern int waveOutGetVolume(IntPtr hwo, out uint dwVolume);
		[DllImport("winmm.dll")] private static extern int waveOutSetVolume(IntPtr hwo, uint dwVolume);

		public static bool GetMute() {
			lock (_lock)
				return _mute;
		}

		public static void SetMute(bool mute) {
			lock (_lock) {
				Read();
				_mute = mute;
				Apply();
			}
		}

		public static void ChangeMute() {
			lock (_lock) {
				Read();
				_mute = !_mute;
				Apply();
			}
		}

		/// <summary>Adds delta (fraction of full scale, may be negative) to the volume, kept within 0..1</summary>
		public static void ChangeVolume(double delta) {
			lock (_lock) {
				Read();
				_volume = Math.Max(0.0, Math.Min(1.0, _volume + delta));
				Apply();
			}
		}

		private static void Read() {
			if (_read)
				return;
			_read = true;
			uint v;
			if (Win32.Native && waveOutGetVolume(IntPtr.Zero, out v) == 0)
				_volume = (v & 0xFFFF) / 65535.0;
		}

		private static void Apply() {
			if (!Win32.Native)
				return;
			uint level = (uint)Math.Round((_mute ? 0.0 : _volume) * 0xFFFF);
			waveOutSetVolume(IntPtr.Zero, level | (level << 16));
		}
	}
}
