namespace RalnoVia.MCEEmulation
{
    /// <summary>
    /// Media types of the Experience object.
    /// </summary>
    public enum MediaType
    {
        Unknown = 0,
        Audio = 1,
        Video = 2,
        Radio = 3
    }
}
