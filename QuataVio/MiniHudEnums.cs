// Missing enums of the mini music HUD: when it shows (set by the screens, also parsed from the config
// setting SlideShowMiniHudMode) and the player action whose name it shows.
namespace RalnoVia.BeyondMedia
{
	public enum MiniHudMode
	{
		Inactive,
		Active,
		ActiveOnTransition,
		ActiveNotVisible
	}

	public enum MiniDisplayActions
	{
		PLAY,
		STOP,
		PAUSE,
		FFWD,
		RWND,
		SHUFFLE
	}
}
