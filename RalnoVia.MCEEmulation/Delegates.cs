namespace RalnoVia.MCEEmulation
{
    /// <summary>
    /// Callback delegate that is called when a remote event happens (like the number pad being pressed).
    /// Thrown when user presses a number key. Key codes are the remote MCE codes.
    /// </summary>
    public delegate void onRemoteEventHandler(int keyCode);

    /// <summary>
    /// Callback delegate that is called when a playback state change event occurs.
    /// The playback states represent the state of the extender as related to the playback as selected in the media browser.
    /// </summary>
    public delegate void onPlayStateChangeHandler(int currentState);

    /// <summary>
    /// Callback called when the background is currently scalling due to an aspect ratio change.
    /// </summary>
    public delegate void onScaleEventHandler(float ScaleAmount);

    /// <summary>
    /// Callback occuring when someone has switched to another application.
    /// </summary>
    public delegate void ReEnterDirectXExclusiveModeHandler();
}
