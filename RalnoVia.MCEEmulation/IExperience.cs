namespace RalnoVia.MCEEmulation
{
    /// <summary>
    /// Media Center's Experience object: the media playing (WMPExperience).
    /// </summary>
    public interface IExperience
    {
    }
}
