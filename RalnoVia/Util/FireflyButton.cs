// Missing remote-control types shared by the Firefly program and ViewScape's input manager: the buttons of the
// Firefly remote (sent as the lParam of the Firefly window message) and the state of a press (wParam, flags).
using System;

namespace RalnoVia.Util
{
	public enum FireflyButton
	{
		None,
		Standby,
		Back,
		Mute,
		VolumeDown,
		VolumeUp,
		Next,
		Previous,
		Stop,
		Play,
		Pause,
		Record,
		FastForward,
		Rewind,
		ChannelUp,
		ChannelDown,
		Menu,
		Recall,
		Option,
		Yellow,
		Red,
		Green,
		Blue,
		Exit,
		Video,
		DVD,
		Photos,
		Music,
		Firefly
	}

	[Flags]
	public enum FireflyButtonState
	{
		ButtonUp = 1,
		Down = 2,
		Repeat = 4
	}
}
