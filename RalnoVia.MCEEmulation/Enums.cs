namespace RalnoVia.MCEEmulation
{
    /// <summary>
    /// Possible playstate values for onPlayStateEvent callback.
    /// </summary>
    public enum PlayState
    {
        /// <summary>
        /// Unknown playback state.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// Media is stopped.
        /// </summary>
        Stopped = 0,

        /// <summary>
        /// Media is paused.
        /// </summary>
        Paused = 1,

        /// <summary>
        /// media is playing.
        /// </summary>
        Playing = 2,

        /// <summary>
        /// Media is buffering.
        /// </summary>
        Buffering = 3,

        /// <summary>
        /// Media is finished and at end of media.
        /// </summary>
        Finished = 4,

        /// <summary>
        /// Status is undefined.
        /// </summary>
        Undefined = 5,

        /// <summary>
        /// Media currently changing from one to next.
        /// </summary>
        Media_Changed = 100
    }

    /// <summary>
    /// Possible play rates (FFx and RewindX) as described in Windows Media Center Extender documentation.
    /// </summary>
    public enum PlayRate
    {
        /// <summary>
        /// Stop play.
        /// </summary>
        Stop = 0,

        /// <summary>
        /// Pausing play.
        /// </summary>
        Pause = 1,

        /// <summary>
        /// Play normal rate.
        /// </summary>
        Play = 2,

        /// <summary>
        /// Fast forward.
        /// </summary>
        FF1 = 3,

        /// <summary>
        /// 1.5x fast forward.
        /// </summary>
        FF2 = 4,

        /// <summary>
        /// 1.8x fast forward.
        /// </summary>
        FF3 = 5,

        /// <summary>
        /// Rewinding.
        /// </summary>
        Rewind1 = 6,

        /// <summary>
        /// 1.5x rewind.
        /// </summary>
        Rewind2 = 7,

        /// <summary>
        /// 1.8x rewind.
        /// </summary>
        Rewind3 = 8,

        /// <summary>
        /// .9 speed slow motion.
        /// </summary>
        SlowMotion1 = 9,

        /// <summary>
        /// .7 speed slow motion.
        /// </summary>
        SlowMotion2 = 10,

        /// <summary>
        /// .5 speed slow motion
        /// </summary>
        SlowMotion3 = 11
    }

    /// <summary>
    /// Specifies the type of selection that was made in the HTML Document
    /// </summary>
    public enum SELECTION_TYPE
    {
        /// <summary>
        /// Nothing is selected.
        /// </summary>
        SELECTION_TYPE_None = 0,

        /// <summary>
        /// Text caret (no text range); the selection is empty.
        /// </summary>
        SELECTION_TYPE_Caret = 1,

        /// <summary>
        /// Text range that has width.
        /// </summary>
        SELECTION_TYPE_Text = 2,

        /// <summary>
        /// Body text or control selection.
        /// </summary>
        SELECTION_TYPE_Control = 3,

        /// <summary>
        /// This equals int.MaxValue (2^31 - 1), the largest value the enum's int range can hold. It
        /// is a range bound, not a kind of selection, so code that handles selections by value
        /// should not treat it as a fourth selection type. Only 0 through 3 name real selections. A
        /// received value of 4 up to int.MaxValue - 1 still casts to this enum without error, but
        /// it matches no named member and falls to the default branch of a switch.
        /// </summary>
        SELECTION_TYPE_Max = 2147483647
    }
}
