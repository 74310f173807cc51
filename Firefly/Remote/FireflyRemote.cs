// FireflyRemote.cs: RalnoVia.Firefly.Remote.FireflyRemote, a receiver of the Firefly remote control: raises
// ButtonPressed for each key event of the remote on the selected channel (remote ID), tells whether its receiver
// ("dongle") is plugged in and which buttons are launcher (PUSH) or user-defined buttons.
using System;
using RalnoVia.Util;

namespace RalnoVia.Firefly.Remote
{
	public enum FireflyButtonType
	{
		NO_TYPE,
		/// <summary>Launcher buttons the user assigns a program to (Global profile)</summary>
		PUSH,
		/// <summary>Buttons with no function of their own ("No Launcher Mapped" until the user maps them)</summary>
		USER_DEFINED
	}

	public abstract class FireflyRemote
	{
		/// <summary>Highest remote ID a remote can be set to (channel 0 listens to every remote)</summary>
		public const uint MaxRemoteChannel = 16;

		public delegate void ButtonPressedHandler(FireflyButton fbIn, FireflyButtonState fbsIn);
		public delegate void DeviceHandler(bool bPluggedIn);

		public event ButtonPressedHandler ButtonPressed;
		public event DeviceHandler Device;

		private uint m_uiChannel = 0;

		/// <summary>0: buttons of every remote; 1..MaxRemoteChannel: only those of the remote with that ID</summary>
		public uint Channel
		{
			set { m_uiChannel = value; }
		}

		/// <summary>Attaches to the receiver</summary>
		public abstract void Init();

		public abstract bool DonglePresent();

		public abstract FireflyButtonType getButtonType(FireflyButton fbIn);

		public abstract FireflyButton[] getButtons(FireflyButtonType fbtIn);

		/// <summary>Raises ButtonPressed when the remote's ID is on the selected channel</summary>
		protected void OnButton(uint uiRemoteID, FireflyButton fbIn, FireflyButtonState fbsIn)
		{
			ButtonPressedHandler handler = ButtonPressed;
			if (handler != null && (m_uiChannel == 0 || m_uiChannel == uiRemoteID))
				handler(fbIn, fbsIn);
		}

		protected void OnDevice(bool bPluggedIn)
		{
			DeviceHandler handler = Device;
			if (handler != null)
				handler(bPluggedIn);
		}
	}
}
