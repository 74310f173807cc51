using System;
using System.Collections;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using RalnoVia.Util.Helpers;
using RalnoVia.Util;

namespace RalnoVia.Firefly.Core
{
	/// <summary>
	/// A KeyAction defines a string of key events that should be executed.
	/// </summary>
	public class KeyAction : Action
	{
		#region Variables

        private string m_sKeys = null;
        public string Keys
        {
            get
            {
                return m_sKeys;
            }
            set
            {
                // Deal with parsing at this early point
                m_iEvents = ParseKeys(value);
                m_sKeys = value;
            }
        }

        private INPUT[] m_iEvents = new INPUT[] {};
		/// <summary>
		/// The ms to sleep between individual keyboard element executions
		/// </summary>
		private uint m_uiSleep = 0x00;

		private enum SendKeys : int {
			BS = 0x08,
			BKSP = 0x08,
			BACKSPACE =0x08,
			BREAK = 0x13,
			CAPSLOCK = 0x14,
			DEL = 0x2E,
			DELETE = 0x2E,
			DOWN = 0x28,
			END = 0x23,
			ENTER = 0x0D,
			ESC = 0x1B,
			HELP = 0x2F,
			HOME = 0x24,
			INS = 0x2D,
			INSERT = 0x2D,
			LEFT = 0x25,
			NUMLOCK = 0x90,
			PGDN = 0x22,
			PGUP = 0x21,
			PRTSC = 0x2C,
			RIGHT = 0x27,
			SCROLLLOCK = 0x91,
			TAB = 0x09,
			UP = 0x26,
			F1 = 0x70,
			F2 = 0x71,
			F3 = 0x72,
			F4 = 0x73,
			F5 = 0x74,
			F6 = 0x75,
			F7 = 0x76,
			F8 = 0x77,
			F9 = 0x78,
			F10 = 0x79,
			F11 = 0x7A,
			F12 = 0x7B,
			F13 = 0x7C,
			F14 = 0x7D,
			F15 = 0x7E,
			F16 = 0x7F,
			ADD = 0x6B,
			SUBTRACT = 0x6D,
			MULTIPLY = 0x6A,
			DIVIDE = 0x6F,
		};

		private class State
		{
			public bool bShift = false;
			public bool bAlt = false;
			public bool bControl = false;

			public State() {}
		};
		#endregion
		
		#region Accessors

		public KeyAction() {}
		
		public KeyAction(string sIn)
		{
			Keys = sIn;
		}

		#endregion

		#region Private Methods

		private static void FixAndAdd(ArrayList alEvents, INPUT iEvent)
		{
			const int KEYEVENTF_EXTENDEDKEY = 0x01;

			// This is dumb but for some reason we need to add a flag for these particular VKeys.
			// I assume that in DirectX some dll under the covers translates the key code depending
			// on whether you use DirectX.  Even more stupid
			// is the fact that this actually works.
			switch ((System.Windows.Forms.Keys)iEvent.ki.wVk) {
				// Cursor Block
				case System.Windows.Forms.Keys.Insert:
				case System.Windows.Forms.Keys.Delete:
				case System.Windows.Forms.Keys.Home:
				case System.Windows.Forms.Keys.End:
				case System.Windows.Forms.Keys.PageUp:
				case System.Windows.Forms.Keys.PageDown:
				case System.Windows.Forms.Keys.Left:
				case System.Windows.Forms.Keys.Up:
				case System.Windows.Forms.Keys.Right:
				case System.Windows.Forms.Keys.Down:
				case System.Windows.Forms.Keys.Snapshot:
				// Windows keys
				case System.Windows.Forms.Keys.LWin:
				case System.Windows.Forms.Keys.RWin:
				case System.Windows.Forms.Keys.Apps:
				// Numpad keys
				case System.Windows.Forms.Keys.NumLock:
				case System.Windows.Forms.Keys.Divide:
					iEvent.ki.dwFlags |= KEYEVENTF_EXTENDEDKEY;
					break;
			}

			alEvents.Add(iEvent);
		}

		private static void ClearKeyStates(ArrayList alEvents, State sCurrent)
		{
			if (sCurrent == null) {
				return;
			}

			// Clear anything we need to clear
			if (sCurrent.bShift) {
				INPUT iTemp = GetInput((int)KEYEVENTF.KEYUP);
				SetVKeyAndScanCode(ref iTemp, System.Windows.Forms.Keys.ShiftKey);
				FixAndAdd(alEvents, iTemp);
			}
			
			if (sCurrent.bControl) {
				INPUT iTemp = GetInput((int)KEYEVENTF.KEYUP);
				SetVKeyAndScanCode(ref iTemp, System.Windows.Forms.Keys.ControlKey);
				FixAndAdd(alEvents,iTemp);
			}
			
			if (sCurrent.bAlt) {
				INPUT iTemp = GetInput((int)KEYEVENTF.KEYUP);
				SetVKeyAndScanCode(ref iTemp, System.Windows.Forms.Keys.Menu);
				FixAndAdd(alEvents, iTemp);
			}
		}

		private static void TranslateCharacter(ref INPUT iEvent, ref bool bSpecialShift, char c) {
			short sTemp = Key.VkKeyScan(c);
			bSpecialShift = ((sTemp & 0x100) != 0);
			SetVKeyAndScanCode(ref iEvent, (short)(sTemp & 0xFF));
		}

		private static void TranslateSpecialCharacters(ref INPUT iEvent, ref bool bSpecialShift, string sValue) {
			// If we detect that the length of sValue is simply 1, we don't need to deal with special characters -
			// we can just jump straight to the extended set.  This set of code is responsible for detecting
			// characters that have been escaped to cause specific key codes to be sent instead of just their
			// character values.
			if (sValue.Length == 1) {
				TranslateCharacter(ref iEvent, ref bSpecialShift, sValue[0]);
			} else {
				// attempt to parse specials first - this way, we can always send VKeys if we so desire
				// based on the Keys enum.
				try {
					SetVKeyAndScanCode(ref iEvent, (short)Convert.ToByte((int)Enum.Parse(typeof(SendKeys),sValue,true), NumberFormatInfo.InvariantInfo));
				} catch {
					try {
						// Else we'll try to parse the system keys - we know that isn't a normal VKey now
						SetVKeyAndScanCode(ref iEvent, (System.Windows.Forms.Keys)Enum.Parse(typeof(System.Windows.Forms.Keys),sValue,true));
					} catch (Exception e) {
						AppException.PrintException(e);
					}
				}
			}
		}

		private static INPUT GetInput() {
			return GetInput((int)KEYEVENTF.NONE);
		}

		private static void SetVKeyAndScanCode(ref INPUT iEvent, System.Windows.Forms.Keys kKey) {
			SetVKeyAndScanCode(ref iEvent, (short)Convert.ToByte((int)kKey,NumberFormatInfo.InvariantInfo));
		}

		private static void SetVKeyAndScanCode(ref INPUT iEvent, short sVKey) {
			iEvent.ki.wVk = sVKey;
			iEvent.ki.wScan = (short)Key.MapVirtualKey((uint)iEvent.ki.wVk,0);
		}

		private static INPUT GetInput(int iFlags) {
			INPUT iTemp = new INPUT();
			iTemp.type = INPUTType.INPUT_KEYBOARD;
			iTemp.ki.wVk = 0;
			iTemp.ki.dwFlags = (uint)iFlags;
			iTemp.ki.wScan = 0;
			iTemp.ki.time = 0;
			iTemp.ki.dwExtraInfo = Key.GetMessageExtraInfo();
			return iTemp;
		}
		#endregion

		#region Public Methods
		public static bool Execute(string sKeys) {
			return Execute(ParseKeys(sKeys));
		}

		private static bool Execute(INPUT[] iEvents)
		{
			if (iEvents.Length > 0) {
				Key.SendInput((uint)iEvents.Length, iEvents, Marshal.SizeOf(iEvents[0]));
				return true;
			}

			return false;
		}

		private static INPUT[] ParseKeys(string sKeys) {
			ArrayList alStates = new ArrayList();

			ArrayList alEvents = new ArrayList();

			State sCurrent = new State();

			for (int i=0; i<sKeys.Length; ++i) {
				INPUT iEvent = GetInput();
				
				char cCur = sKeys[i];
				
				// Modifiers
				if (cCur == '+' || cCur == '^' || cCur == '%') {
					if (cCur == '+' && !sCurrent.bShift) {
						sCurrent.bShift = true;
						SetVKeyAndScanCode(ref iEvent, System.Windows.Forms.Keys.ShiftKey);
					} else if (cCur == '^' && !sCurrent.bControl) {
						sCurrent.bControl = true;
						SetVKeyAndScanCode(ref iEvent, System.Windows.Forms.Keys.ControlKey);
					} else if (cCur == '%' && !sCurrent.bAlt) {
						sCurrent.bAlt = true;
						SetVKeyAndScanCode(ref iEvent, System.Windows.Forms.Keys.Menu);
					}

					FixAndAdd(alEvents, iEvent);
					continue;
				}

				bool bSpecialShift = false;
				
				int iCount = 1;
 
				// Escapes
				if (cCur == '{') {
					int iClosingBracket = sKeys.IndexOf('}',i);

					if (iClosingBracket > 0 && iClosingBracket != (i+1)) {
						string sValue = sKeys.Substring(i+1,iClosingBracket - i - 1);
						string[] sValues = sValue.Split(' ');
						if (sValues.Length == 2) {
							sValue = sValues[0];
							try {
								iCount = Int32.Parse(sValues[1],NumberFormatInfo.InvariantInfo);
							} catch (Exception e) {
								AppException.PrintException(e);
							}
						}
						TranslateSpecialCharacters(ref iEvent, ref bSpecialShift, sValue);
						i = iClosingBracket;
					}
				}
				// Groupings
				else if (cCur == '(') {
					alStates.Add(sCurrent);
					sCurrent = null;
				} else if (cCur == ')') {
					if (alStates.Count > 0) {
						sCurrent = (State)alStates[alStates.Count-1];
						alStates.RemoveAt(alStates.Count-1);
					}
				}
				// Regular Characters
				else {
					TranslateCharacter(ref iEvent, ref bSpecialShift, cCur);
				}

				// Do the regular old events
				if (iCount != 0 && iEvent.ki.wVk != 0) {
					if (bSpecialShift && !sCurrent.bShift) {
						INPUT iTemp = GetInput();
						iTemp.ki.dwFlags = (int)KEYEVENTF.NONE;
						SetVKeyAndScanCode(ref iTemp, System.Windows.Forms.Keys.ShiftKey);
						FixAndAdd(alEvents, iTemp);
					}

					for (int j=0; j<iCount; ++j) {
						iEvent.ki.dwFlags = (int)KEYEVENTF.NONE;
						FixAndAdd(alEvents, iEvent);
						INPUT iTemp = GetInput((int)KEYEVENTF.KEYUP);
						SetVKeyAndScanCode(ref iTemp, iEvent.ki.wVk);
						FixAndAdd(alEvents, iTemp);
					}

					if (bSpecialShift && !sCurrent.bShift) {
						INPUT iTemp = GetInput();
						iTemp.ki.dwFlags = (int)KEYEVENTF.KEYUP;
						SetVKeyAndScanCode(ref iTemp, System.Windows.Forms.Keys.ShiftKey);
						FixAndAdd(alEvents,iTemp);
					}
				}
				// end regular events

				ClearKeyStates(alEvents, sCurrent);

				sCurrent = new State();
			}

			foreach (State sState in alStates) {
				ClearKeyStates(alEvents, sState);
			}

			return (INPUT[])alEvents.ToArray(typeof(INPUT));
		}

		public override bool Execute(IntPtr ipIn, FireflyButton fbIn, FireflyButtonState fbsIn) {
			if (!CheckState(fbsIn)) {
				return false;
			}
			
			Console.Error.WriteLine("Sending " + m_sKeys);

			if (m_uiSleep == 0x00) {
				return Execute(m_iEvents);
			}
			
			bool bAllSent = true;
			for (int i=0; i < m_iEvents.Length; i++) {
				// Get the next INPUT event and send it to us
				INPUT i_Param = m_iEvents[i];
				bAllSent &= Execute(new INPUT[]{i_Param});

				// If we aren't the last event, execute the sleep if we are not zero
				if (i != (m_iEvents.Length - 1))  {
					System.Threading.Thread.Sleep((int)m_uiSleep);
				}
			}
			return bAllSent;
		}

		public override XmlElement GetXmlElement(XmlDocument xdIn) {
			XmlElement xeTemp = base.GetXmlElement(xdIn);
			xeTemp.SetAttribute("Keys", m_sKeys);
			xeTemp.SetAttribute("Sleep", m_uiSleep.ToString());
			return xeTemp;
		}

		public override void SetXmlElement(XmlElement xeIn) {
			Keys = xeIn.GetAttribute("Keys");
			if ("" == Keys) {
				throw new ArgumentException("XmlElement does not contain a valid KeyAction.  It is missing the Keys attribute.");
			}

			string sTemp = xeIn.GetAttribute("Sleep");

			try {
				m_uiSleep = UInt32.Parse(sTemp,NumberFormatInfo.InvariantInfo);
			} catch {
				// If we failed to parse, then its OK - it just won't get set
			}
			
			base.SetXmlElement(xeIn);
		}
		#endregion
	}
}
