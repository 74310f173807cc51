// Enums.cs: the missing enums of RalnoVia.Firefly.Core: when an action fires within a press (ActivationState of
// every action in a profile), the direction of a MasterVolumeAction and FireflyMain's mode.
namespace RalnoVia.Firefly.Core
{
	/// <summary>The button states an action fires on (Action.CheckState)</summary>
	public enum FireflyButtonActivation
	{
		Down,
		Up,
		RepeatRegion,
		DownOnce,
		UpOnce,
		Any,
		DownRepeat
	}

	public enum VolumeDirection
	{
		Up,
		Down,
		Mute
	}

	/// <summary>NORMAL: buttons go to the profiles; MOUSE: to the Mouse profile</summary>
	public enum Mode
	{
		NORMAL,
		MOUSE
	}
}
