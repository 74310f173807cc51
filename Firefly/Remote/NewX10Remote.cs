// NewX10Remote.cs: RalnoVia.Firefly.Remote.NewX10Remote, the Firefly remote received through the X10 receiver
// library (X10Lib.X10WrapperClass). Its X10Command events carry the X10 library's command code (tagEX10Command)
// and key state (tagEX10Key: 1 on, 2 off, 3 repeat), mapped here to FireflyButton and FireflyButtonState.
using System;
using System.Collections;
using RalnoVia.Util;
using X10Lib;

namespace RalnoVia.Firefly.Remote
{
	public class NewX10Remote : FireflyRemote
	{
		// tagEX10Key
		private const int X10KEY_ON = 1, X10KEY_OFF = 2, X10KEY_REPEAT = 3;
		// any adapter type
		private const int ADAPTER_ANY = 0;

		// tagEX10Command code -> button. The launcher and colour buttons have no X10CMD name of their own and
		// come as the AUX/TV and A-D button codes.
		private static readonly Hashtable _buttons = new Hashtable();
		private static readonly FireflyButton[] _push = { FireflyButton.Video, FireflyButton.DVD, FireflyButton.Photos, FireflyButton.Music, FireflyButton.Firefly };
		private static readonly FireflyButton[] _userDefined = { FireflyButton.Red, FireflyButton.Green, FireflyButton.Yellow, FireflyButton.Blue };

		static NewX10Remote()
		{
			object[] map = {
				0, FireflyButton.Pause,			// X10CMD_PAUSE
				1, FireflyButton.Record,		// X10CMD_RECORD
				2, FireflyButton.Rewind,		// X10CMD_REWIND
				3, FireflyButton.Next,			// X10CMD_SKIP_UP
				4, FireflyButton.FastForward,	// X10CMD_FF
				5, FireflyButton.Stop,			// X10CMD_STOP
				6, FireflyButton.Play,			// X10CMD_PLAY
				9, FireflyButton.Menu,			// X10CMD_MENU
				10, FireflyButton.Previous,		// X10CMD_SKIP_DN
				14, FireflyButton.Back,			// X10CMD_RETURN
				24, FireflyButton.Exit,			// X10CMD_EXIT
				28, FireflyButton.Video,		// X10CMD_VCR_AUX_A
				29, FireflyButton.Firefly,		// X10CMD_TV
				30, FireflyButton.Standby,		// X10CMD_POWER
				32, FireflyButton.DVD,			// X10CMD_DVD_AUX_D
				33, FireflyButton.Photos,		// X10CMD_SAT_AUX_C
				35, FireflyButton.VolumeUp,		// X10CMD_VOL_UP
				36, FireflyButton.Music,		// X10CMD_AUD_AUX_E
				37, FireflyButton.VolumeDown,	// X10CMD_VOL_DN
				40, FireflyButton.Mute,			// X10CMD_MUTE
				41, FireflyButton.ChannelUp,	// X10CMD_CH_UP
				43, FireflyButton.Option,		// X10CMD_SETUP
				46, FireflyButton.Recall,		// X10CMD_RECALL
				48, FireflyButton.ChannelDown,	// X10CMD_CH_DN
				74, FireflyButton.Red,			// X10CMD_BUTTON_A
				75, FireflyButton.Green,		// X10CMD_BUTTON_B
				76, FireflyButton.Yellow,		// X10CMD_BUTTON_C
				77, FireflyButton.Blue,			// X10CMD_BUTTON_D
			};
			for (int i = 0; i < map.Length; i += 2)
				_buttons[map[i]] = map[i + 1];
		}

		private X10WrapperClass m_x10 = null;

		/// <summary>Touches no receiver until Init</summary>
		public NewX10Remote()
		{
		}

		public override void Init()
		{
			m_x10 = new X10WrapperClass();
			m_x10.X10Command += new _IX10WrapperEvents_X10CommandEventHandler(OnX10Command);
		}

		public override bool DonglePresent()
		{
			if (m_x10 == null)
				return false;
			int iNumber;
			m_x10.GetAdaptersPresent(ADAPTER_ANY, out iNumber);
			return iNumber > 0;
		}

		public override FireflyButtonType getButtonType(FireflyButton fbIn)
		{
			if (Array.IndexOf(_push, fbIn) >= 0)
				return FireflyButtonType.PUSH;
			if (Array.IndexOf(_userDefined, fbIn) >= 0)
				return FireflyButtonType.USER_DEFINED;
			return FireflyButtonType.NO_TYPE;
		}

		public override FireflyButton[] getButtons(FireflyButtonType fbtIn)
		{
			ArrayList al = new ArrayList();
			foreach (FireflyButton fb in _buttons.Values)
				if (getButtonType(fb) == fbtIn && !al.Contains(fb))
					al.Add(fb);
			al.Sort();
			return (FireflyButton[])al.ToArray(typeof(FireflyButton));
		}

		private void OnX10Command(string bszCommand, int eCommand, int lAddress, int eKeyState, int lSequence, int eCommandType, long qwTimeStamp)
		{
			object button = _buttons[eCommand];
			if (button == null)
				return;
			switch (eKeyState)
			{
				case X10KEY_ON: OnButton((uint)lAddress, (FireflyButton)button, FireflyButtonState.Down); break;
				case X10KEY_OFF: OnButton((uint)lAddress, (FireflyButton)button, FireflyButtonState.ButtonUp); break;
				case X10KEY_REPEAT: OnButton((uint)lAddress, (FireflyButton)button, FireflyButtonState.Repeat); break;
			}
		}
	}
}
