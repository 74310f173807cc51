using System;
using RalnoVia.Util.Helpers;

namespace RalnoVia.ViewScape.Input
{
	public sealed class InputMessage
	{
		public const int KeyFirst = 0x0100;
		public const int KeyDown = 0x0100;
		public const int KeyUp = 0x0101;
		public const int Char = 0x0102;
		public const int KeyLast = 0x0108;

		public const int MouseFirst = 0x0200;
		public const int MouseMove = 0x0200;
		public const int LeftButtonDown = 0x0201;
		public const int LeftButtonUp = 0x0202;
		public const int LeftButtonDblClick = 0x0203;
		public const int RightButtonDown = 0x0204;
		public const int RightButtonUp = 0x0205;
		public const int RightButtonDblClick = 0x0206;
		public const int MiddleButtonDown = 0x0207;
		public const int MiddleButtonUp = 0x0208;
		public const int MiddleButtonDblClick = 0x0209;
		public const int MouseWheel = 0x020A;
		public const int ButtonDown = 0x020B;
		public const int ButtonUp = 0x020C;
		public const int ButtonDblClick = 0x020D;
		public const int MouseLast = 0x020D;

		public static readonly int FireflyMini = (int) Win32.RegisterWindowMessage("FireflyMini");
		public const int Firefly = 0x8FFB;

		public static bool IsInputMessage(int msg)
		{
			if (msg >= MouseFirst && msg <= MouseLast)
			{
				return true;
			}
			if (msg >= KeyFirst && msg <= KeyLast)
			{
				return true;
			}
			if (msg == Firefly)
			{
				return true;
			}
			if (msg == FireflyMini)
			{
				return true;
			}
			return false;
		}
	}
}
