using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

using RalnoVia.Util;
using RalnoVia.Util.Helpers;
using RalnoVia.Serialization;
using RalnoVia.Apps;

namespace RalnoVia.ViewScape.Input
{
	/// <summary>
	/// Main evaluation class for Input messages... Searches the
	/// correct context for the key or other message and then executes
	/// the action or command.
	/// </summary>
	public class InputManager
	{
		#region Firefly Mini buttons

		private const int FIREFLYFMINIBUTTON_CLOSE = 0;
		private const int FIREFLYFMINIBUTTON_VOLUMEUP = 1;
		private const int FIREFLYFMINIBUTTON_VOLUMEDOWN = 2;
		private const int FIREFLYFMINIBUTTON_VOLUMEMUTE = 3;
		private const int FIREFLYFMINIBUTTON_CHANNELUP = 4;
		private const int FIREFLYFMINIBUTTON_CHANNELDOWN = 5;
		private const int FIREFLYFMINIBUTTON_CHANNELRECALL = 6;
		private const int FIREFLYFMINIBUTTON_EXIT = 7;
		private const int FIREFLYFMINIBUTTON_OPTION = 8;
		private const int FIREFLYFMINIBUTTON_MENU = 9;
		private const int FIREFLYFMINIBUTTON_FIREFLY = 10;
		private const int FIREFLYFMINIBUTTON_GUIDE = 11;
		private const int FIREFLYFMINIBUTTON_PREVIOUS = 12;
		private const int FIREFLYFMINIBUTTON_NEXT = 13;
		private const int FIREFLYFMINIBUTTON_PLAY = 14;
		private const int FIREFLYFMINIBUTTON_PAUSE = 15;
		private const int FIREFLYFMINIBUTTON_STOP = 16;
		private const int FIREFLYFMINIBUTTON_RECORD = 17;
		private const int FIREFLYFMINIBUTTON_REWIND = 18;
		private const int FIREFLYFMINIBUTTON_FASTFORWARD = 19;

		#endregion

        string _currentContext;
        InputBindings _inputBindings;
        Stack _contextStack;

        // Virtual key code to (true) keycode
        // user32 through RalnoVia.Util.Helpers.Key, which answers where user32 is absent (Mono on Linux).
		public static short GetKeyState(int nVirtKey) { return RalnoVia.Util.Helpers.Key.GetKeyState(nVirtKey); }

		public static ushort VkKeyScan(char ch) { return (ushort)RalnoVia.Util.Helpers.Key.VkKeyScan(ch); }

        #region IsKeyPressed

		public static bool IsKeyPressed(Keys key)
		{
			// If it is below zero then it is pressed.
            if (GetKeyState((int) key) >= 0)
            {
                return false;
            }
			return true;
		}

        #endregion

        #region InputManager

		public InputManager()
        {
            this._inputBindings = new InputBindings();
			_currentContext = string.Empty;
		}

		#endregion

        #region Firefly Input Methods

		private bool _usingFirefly = false;

		public bool IsUsingFirefly
		{
			get { return _usingFirefly; }
		}

		// WM_KEYDOWN
		public bool TranslateKeyDown(KeyEventArgs args)
		{
			Message message = new Message();
			message.HWnd = IntPtr.Zero;
			message.WParam = new IntPtr((int)args.KeyCode);
			message.LParam = IntPtr.Zero;
			message.Msg = InputMessage.KeyDown;
			message.Result = IntPtr.Zero;
			if (this.TranslateMessage(ref message))
			{
				args.Handled = true;
				return true;
			}
			return false;
		}

		// WM_KEYUP
		public bool TranslateKeyUp(KeyEventArgs args)
		{
			Message message = new Message();
			message.HWnd = IntPtr.Zero;
			message.WParam = new IntPtr((int)args.KeyCode);
			message.LParam = IntPtr.Zero;
			message.Msg = InputMessage.KeyUp;
			message.Result = IntPtr.Zero;
			if (this.TranslateMessage(ref message))
			{
				args.Handled = true;
				return true;
			}
			return false;
		}

		//
		// WM_CHAR
		// 
		public bool TranslateKeyPress(KeyPressEventArgs args)
		{
			Message message = new Message();
			message.HWnd = IntPtr.Zero;
			message.WParam = new IntPtr((int)args.KeyChar);
			message.LParam = IntPtr.Zero;
			message.Msg = InputMessage.Char;
			message.Result = IntPtr.Zero;
			if (this.TranslateMessage(ref message))
			{
				args.Handled = true;
				return true;
			}
			return false;
		}

		// WM_APPCOMMAND, including media buttons.
		public bool TranslateCommandMessage(ref Message message)
		{
			int command = Win32.GET_APPCOMMAND_LPARAM(message.LParam);

			switch (command)
			{
				case 0x001:	// APPCOMMAND_BROWSER_BACKWARD
                    return PressButton(message.HWnd, FireflyButton.Back);
				case 0x008:	// APPCOMMAND_VOLUME_MUTE
                    return PressButton(message.HWnd, FireflyButton.Mute);
				case 0x009:	// APPCOMMAND_VOLUME_DOWN
                    return PressButton(message.HWnd, FireflyButton.VolumeDown);
				case 0x00A:	// APPCOMMAND_VOLUME_UP
                    return PressButton(message.HWnd, FireflyButton.VolumeUp);
				case 0x00B:	// APPCOMMAND_MEDIA_NEXTTRACK
                    return PressButton(message.HWnd, FireflyButton.Next);
				case 0x00C:	// APPCOMMAND_MEDIA_PREVIOUSTRACK
                    return PressButton(message.HWnd, FireflyButton.Previous);
				case 0x00D:	// APPCOMMAND_MEDIA_STOP
                    return PressButton(message.HWnd, FireflyButton.Stop);
				case 0x00E:	// APPCOMMAND_MEDIA_PLAY_PAUSE
                    return PressButton(message.HWnd, FireflyButton.Play);

				case 0x02E:	// APPCOMMAND_MEDIA_PLAY
                    return PressButton(message.HWnd, FireflyButton.Play);
				case 0x02F:	// APPCOMMAND_MEDIA_PAUSE
                    return PressButton(message.HWnd, FireflyButton.Pause);
				case 0x030:	// APPCOMMAND_MEDIA_RECORD
                    return PressButton(message.HWnd, FireflyButton.Record);
				case 0x031:	// APPCOMMAND_MEDIA_FAST_FORWARD
                    return PressButton(message.HWnd, FireflyButton.FastForward);
				case 0x032:	// APPCOMMAND_MEDIA_REWIND
                    return PressButton(message.HWnd, FireflyButton.Rewind);
				case 0x033:	// APPCOMMAND_MEDIA_CHANNEL_UP
                    return PressButton(message.HWnd, FireflyButton.ChannelUp);
				case 0x034:	// APPCOMMAND_MEDIA_CHANNEL_DOWN
                    return PressButton(message.HWnd, FireflyButton.ChannelDown);

				default:
					return false;
			}
		}

		private bool ProcessHidCommand(IntPtr hwnd, int inputCode, int command)
		{
			switch (command)
			{
				case 0x24:
                    return PressButton(hwnd, FireflyButton.Menu);

				case 0x25:
                    return PressButton(hwnd, FireflyButton.Recall);

				case 0x4b:
                    return PressButton(hwnd, FireflyButton.Option);

				case 0x4c:
                    return PressButton(hwnd, FireflyButton.Option);

                case 0x4d:
                    return PressButton(hwnd, FireflyButton.Option);

                case 0x46:
                    return PressButton(hwnd, FireflyButton.Yellow);

                case 0x47:
                    return PressButton(hwnd, FireflyButton.Red);

                case 0x49:
                    return PressButton(hwnd, FireflyButton.Green);

                case 0x4a:
                    return PressButton(hwnd, FireflyButton.Blue);

                case 0x209:
                    return PressButton(hwnd, FireflyButton.Exit);

                case 0x8D:
                    return PressButton(hwnd, FireflyButton.Menu);

					// Ignored
				case 0x80:	// Power
					break;
				case 0x81:
					return false;
				case 0x82:
					return false;
				default:
					return false;
			}

			return false;
		}

        private bool PressButton(IntPtr hwnd, FireflyButton button)
        {
            Message msg = new Message();
            msg.HWnd = hwnd;
            msg.Msg = InputMessage.Firefly;
            msg.LParam = (IntPtr)(int) button;
            msg.WParam = (IntPtr) 1;
            return TranslateMessage(ref msg);			
        }

		/// <summary>
		/// Translate a happy windows message into an action.
		/// Return HANDLED if the message was translated.
		/// We need to do this because we need to trap keyboard messages.
		/// </summary>
		public bool TranslateMessage(ref Message message)
		{
			if (message.Msg >= InputMessage.KeyFirst &&
				message.Msg <= InputMessage.KeyLast)
			{
				Keys modifiers = 0;
				if (IsKeyPressed(Keys.ShiftKey))
				{
					modifiers |= Keys.Shift;
				}
				if (IsKeyPressed(Keys.ControlKey))
				{
					modifiers |= Keys.Control;
				}
				if (IsKeyPressed(Keys.Menu))
				{
					modifiers |= Keys.Alt;
				}

				if (_inputBindings != null)
				{
					// Only execute for KeyDown (not KeyUp or Char).
					if (message.Msg == InputMessage.KeyDown)
					{
						if (ExecuteBinding(new KeyBinding(
							(Keys) ((int) message.WParam | (int) modifiers))))
						{
							return true;
						}
					}
				}

				return false;
			}
			else if (message.Msg >= InputMessage.MouseFirst &&
					 message.Msg <= InputMessage.MouseLast)
			{				
				return false;
			}
			else if (message.Msg == InputMessage.Firefly)
			{
				_usingFirefly = true;

				if (_inputBindings != null)
				{
					FireflyButtonState state = (FireflyButtonState) (int) message.WParam;
					FireflyButton button = (FireflyButton) (int) message.LParam;

					if (ExecuteBinding(new FireflyBinding(button, state)))
					{
						return true;
					}
				}

				return false;
			}
			else if (message.Msg == InputMessage.FireflyMini)
			{
				_usingFirefly = true;
				return ProcessFireflyMiniMessage(message.HWnd, message.LParam.ToInt32());
			}

			return false;
		}

        private bool ProcessFireflyMiniMessage(IntPtr hwnd, int button)
        {
            switch (button)
            {
                case FIREFLYFMINIBUTTON_CHANNELRECALL:
                    return PressButton(hwnd, FireflyButton.Recall);
                case FIREFLYFMINIBUTTON_MENU:
                    return PressButton(hwnd, FireflyButton.Menu);
                case FIREFLYFMINIBUTTON_OPTION:
                    return PressButton(hwnd, FireflyButton.Option);
                default:
                    return false;
            }
        }

		#endregion

		#region Context Management

		public void PushContext(string context)
		{
			if (_contextStack == null)
			{
				_contextStack = new Stack();
			}

			if (context == _currentContext)
			{
				return;
			}

			_contextStack.Push(_currentContext);
			_currentContext = context == null ? string.Empty : context;
		}

		public void PopContext()
		{
			if (_contextStack == null)
			{
				throw new InvalidOperationException();
			}

			if (_contextStack.Count == 0)
			{
				throw new InvalidOperationException();
			}

            _currentContext = _contextStack.Pop() as string;
            if (_currentContext == null)
            {
                _currentContext = string.Empty;
            }
		}

		public string CurrentContext
		{
			get { return _currentContext; }
			set 
			{ 
                if (value == null)
                {
                    _currentContext = string.Empty;
                }
                else
                {
					_currentContext = value;
				}

                if (_contextStack != null)
				{
					_contextStack.Clear();
				}
			}
		}

		#endregion
        #region Input Bindings
        
        public InputBindings InputBindings
		{
			get { return _inputBindings; }
			set { _inputBindings = value; }
		}

		/// <summary>
		/// Open and parse the input bindings file,
		/// loading the bindings into Input manager.
		/// </summary>
		public void Initialize(string config)
		{
		    // Parse will load up this._inputBindings and InputBindingContext
            // and InputBinding objects will be created.
			try
			{
				Parser.LoadFile(config, _inputBindings);
			}
			catch (Exception)
			{
			}
		}

        #endregion
        #region RegisterToRecieve

		/// <remarks>Use this method to register your specific application to receive HID messages from the Firefly.</remarks>
		public unsafe void RegisterToReceiveHIDInputs(IntPtr hwnd)
		{
			Version windowsVersion = Environment.OSVersion.Version;

			// Check for windows version 5.1, if proper windows version is not found, then return.
			if (windowsVersion < new Version(5, 1))
			{
				return;
			}

			if (!Win32.IsWindow(hwnd))
			{
				return;
			}

			// Setup the interface structure
			RAWINPUTDEVICE[] deviceEntries = new RAWINPUTDEVICE[3];

			// Vendor-defined usage page
			deviceEntries[0].usUsagePage = 0xFFBC;
			deviceEntries[0].usUsage = 0x0088;
			deviceEntries[0].dwFlags = RawInputDeviceFlags.InputSink;
			deviceEntries[0].hwndTarget = hwnd;

			// Consumer Controls [media keys]
			deviceEntries[1].usUsagePage = 0x000C;
			deviceEntries[1].usUsage = 0x0001;
			deviceEntries[1].dwFlags = RawInputDeviceFlags.InputSink;
			deviceEntries[1].hwndTarget = hwnd;

			// Generic desktop system controls
			deviceEntries[2].usUsagePage = 1;
			deviceEntries[2].usUsage = 0x0080;
			deviceEntries[2].dwFlags = RawInputDeviceFlags.InputSink;
			deviceEntries[2].hwndTarget = hwnd;

			// Register to receive inputs from the Firefly devices!
			Win32.RegisterRawInputDevices(deviceEntries, deviceEntries.Length, sizeof(RAWINPUTDEVICE));
        }

		/// <summary>
		/// Firefly devices, especially SDs, can flip profiles. On start up
		/// of ViewScape we want to check to make sure the Firefly is using
		/// the proper profile.
		/// </summary>
		public void EnsureFireflyProfile(string pathToProfile, string[] profilesToDelete)
		{
			// First check to see if Firefly installed.
			RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\RalnoVia Media\\Firefly");
			if (key == null)
			{
				return;
			}
			key.Close();
			if (!File.Exists(pathToProfile))
			{
				return;
			}
			
			if (profilesToDelete != null)
			{
				foreach (string profile in profilesToDelete)
				{
					try
					{
						string fileToDelete = Path.Combine(RalnoVia.Apps.Firefly.FireflyProfilesDirectory, profile);
						if (File.Exists(fileToDelete))
						{
							FileAndFolder.EnsureReadWrite(fileToDelete);
							File.Delete(fileToDelete);
						}
					}
					catch
					{
					}
				}
			}

			string profileName = Path.GetFileName(pathToProfile);
			string profilePath = Path.Combine(RalnoVia.Apps.Firefly.FireflyProfilesDirectory, profileName);
			if (File.Exists(profilePath))
			{
				return;
			}
			File.Copy(pathToProfile, profilePath);
		}

		public void EnsureFireflyProfile(string pathToProfile)
		{
			EnsureFireflyProfile(pathToProfile, null);
		}

        #endregion

        #region Key to binding resolution

        /// <summary>
        /// Return the binding that is keyed from the InputBinding
        /// object in either the current context or the default
        /// context, or null if none was found.
        /// </summary>
		public InputBinding FindCurrentBinding(InputBinding key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			if (_inputBindings == null)
			{
				return null;
			}

			InputBindingContext context = (InputBindingContext) _inputBindings[_currentContext];
			if (context != null)
			{
				InputBinding binding = context[key] as InputBinding;
				if (binding != null)
				{
					return binding;
				}
			}

			// If the current context isn't the default ("") default context then check
			// the default context for the key.
			if (_currentContext != String.Empty)
			{
				context = (InputBindingContext) _inputBindings[String.Empty];
				if (context != null)
				{
					InputBinding binding = context[key] as InputBinding;
					if (binding != null)
					{
						return binding;
					}
				}
			}

            return null;
		}

        /// <summary>
        /// Given a key, execute the command in the current context or
        /// the default context if none in the current context exists.
        /// </summary>
		public bool ExecuteBinding(InputBinding key)
		{
			InputBinding binding = FindCurrentBinding(key);
            if (binding != null && binding.Action != null)
            {
                binding.Action.Execute();
                return true;
            }

			return false;
		}

		#endregion
	}

	#region SingletonInputManager

	/// <summary>
	/// Singleton Input manager.
	/// Executes "single" commands defined in the bindings files.
	/// Single commands are simple and just deal with KEYS currently.
	/// Complex actions should be done using multiple commands or
	/// IScript.
	/// </summary>
	public sealed class SingletonInputManager
	{
		public static readonly InputManager Instance = new InputManager();
	}

	#endregion
}
