using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace RalnoVia.ViewScape.Input
{
	public sealed class InputHelpers
	{
        // Virtual key code to (true) keycode
        // user32 through RalnoVia.Util.Helpers.Key, which answers where user32 is absent (Mono on Linux).
        public static short GetKeyState(int nVirtKey) { return RalnoVia.Util.Helpers.Key.GetKeyState(nVirtKey); }

        #region Parsing

        public static ArrayList ParseKeys(string keys)
        {
            return ParseKeys(null, keys);
        }

        public static ArrayList ParseKeys(ArrayList existingKeys, string keys)
        {
            if (existingKeys == null)
            {
                existingKeys = new ArrayList();
            }

            if (keys == null || keys == String.Empty)
            {
                existingKeys.Clear();
                return existingKeys;
            }

            if (keys[0] == '+')
            {
                keys = keys.Substring(1);
                if (keys == String.Empty)
                {
                    return existingKeys;
                }
            }
            else
            {
                existingKeys.Clear();
            }

            string[] keyArray = keys.Split(';');
            foreach (string keyString in keyArray)
            {
                try
                {
                    object key = Enum.Parse(typeof(Keys), keyString, true);
                    if (key != null)
                    {
                        Keys castedKey = (Keys)key;
                        existingKeys.Add(castedKey);
                    }
                }
                catch (Exception)
                {
                    // Invalid cast, ignored.
                }
            }

            return existingKeys;

        }

        // Converts to KEYS using the modifier keys.
		public static Keys GetKeyCodeFromWinMsg(IntPtr wParam, IntPtr lParam)
		{
			Keys keyCode = (Keys)((int)wParam);

            // Determine modifiers
			if ((GetKeyState((int)Keys.Menu) & 0x8000) != 0)
			{
				keyCode = (Keys)((int)keyCode | 0x00040000);
			}
			if ((GetKeyState((int)Keys.ShiftKey) & 0x8000) != 0)
			{
				keyCode = (Keys)((int)keyCode | 0x00010000);
			}
			if ((GetKeyState((int)Keys.ControlKey) & 0x8000) != 0)
			{
				keyCode = (Keys)((int)keyCode | 0x00020000);
			}

			return keyCode;
		}

		#endregion
	}
}
