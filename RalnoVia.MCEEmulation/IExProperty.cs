namespace RalnoVia.MCEEmulation
{
    /// <summary>
    /// A name/value property of the media playing (WMPExProperty).
    /// </summary>
    public interface IExProperty
    {
        string Name { get; }
        string Value { get; }
    }
}
