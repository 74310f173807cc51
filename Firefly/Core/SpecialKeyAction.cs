/*
 * Sends one key press or key release for a single virtual-key code through SendInput. The code is
 * stored as a byte and sent together with its scan code. Navigation and similar keys are flagged
 * as extended keys. The action type decides press or release, and XML loading accepts either a key
 * name or a numeric code.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using RalnoVia.Util;
using RalnoVia.Util.Helpers;

namespace RalnoVia.Firefly.Core 
{
	public class SpecialKeyAction : Action
	{
		private byte				m_bCode				= 0;
		private SpecialKeyActionType m_skat			= SpecialKeyActionType.None;

		public SpecialKeyAction()
		{
		}

		public SpecialKeyAction( Keys key, SpecialKeyActionType skatType)
		{
			// Convert.ToByte throws OverflowException for Keys values above 255, such as a key
			// combined with modifier flags.
			m_bCode = Convert.ToByte( key, System.Globalization.NumberFormatInfo.InvariantInfo);
			m_skat				= skatType;
		}

		public override bool Execute(IntPtr ipIn, FireflyButton fbIn,FireflyButtonState fbsIn)
		{
			if (CheckState(fbsIn))
			{
				INPUT[] inputs		= new INPUT[1];
				inputs[0].type		= INPUTType.INPUT_KEYBOARD;
				inputs[0].ki.wVk    = m_bCode;
				// Map type 0 turns the virtual-key code into its hardware scan code.
				inputs[0].ki.wScan  = (short) Key.MapVirtualKey( m_bCode, 0);
				inputs[0].ki.time	= 0;
				inputs[0].ki.dwExtraInfo = Key.GetMessageExtraInfo();
				Console.Error.WriteLine( "Sending " + m_bCode);
				inputs[0].ki.dwFlags = 0;
				Keys key = (Keys) m_bCode;
				switch (key)
				{
					case Keys.PageUp:
					case Keys.PageDown:
					case Keys.End:
					case Keys.Home:
					case Keys.Left:
					case Keys.Up:
					case Keys.Right:
					case Keys.Down:
					case Keys.PrintScreen:
					case Keys.Insert:
					case Keys.Delete:
					case Keys.LWin:
					case Keys.RWin:
					case Keys.Apps:
					case Keys.Divide:
					case Keys.NumLock:
						// Without the extended flag these keys can be read as their numeric keypad
						// counterparts.
						inputs[0].ki.dwFlags		|= (uint) Key.KEYEVENTF_EXTENDEDKEY;
						break;
				}

				// Down leaves KEYEVENTF_KEYUP unset, so any type other than Up sends a press.
				switch (m_skat)
				{
					case SpecialKeyActionType.Up:
						inputs[0].ki.dwFlags	|= (uint)Key.KEYEVENTF_KEYUP;
						break;
					case SpecialKeyActionType.Down:
						break;
				}

				// SendInput needs the size of one INPUT structure as its last argument.
				Key.SendInput(1, inputs, Marshal.SizeOf(inputs[0]));
				return true;
			}

			return false;
		}

		public override XmlElement GetXmlElement(XmlDocument xdIn)
		{
			XmlElement	xeRet		= base.GetXmlElement(xdIn);

			xeRet.SetAttribute("Type", m_skat.ToString());
			xeRet.SetAttribute("Code", m_bCode.ToString());

			return xeRet;
		}

		public override void SetXmlElement (XmlElement xeIn)
		{
			Keys					k		= 0;

			m_bCode						= 0;
			m_skat						= (SpecialKeyActionType)Enum.Parse(typeof(SpecialKeyActionType), xeIn.GetAttribute("Type"), true);

			if (SpecialKeyActionType.None == m_skat)
			{
				throw new ArgumentException("The incoming xml does not have a valid type attribute");
			}

			// The Key name is tried first. GetXmlElement writes only Code, so saved elements load
			// through the numeric fallback below. A Key value above 255 overflows here and also
			// falls back to Code.
			try
			{
				k						= (Keys)Enum.Parse(typeof(Keys), xeIn.GetAttribute("Key"), true);
				m_bCode					= Convert.ToByte(k, System.Globalization.NumberFormatInfo.InvariantInfo);
			}
			catch(Exception e)
			{
				AppException.PrintException(e);
			}

			if (0 == m_bCode)
			{
				// so we didn't find a simple key attribute -  try to see if the code made it in
				try
				{
					m_bCode			= byte.Parse(xeIn.GetAttribute("Code"), System.Globalization.NumberFormatInfo.InvariantInfo);
				}
				catch(Exception e)
				{
					AppException.PrintException(e);
				}
			}

			// A zero code after both attempts means neither attribute gave a usable key.
			if (0 == m_bCode)
			{
				throw new ArgumentException("The incoming xml does not have a valid code attribute");
			}

			base.SetXmlElement(xeIn);
		}
	}
}
