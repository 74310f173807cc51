namespace RalnoVia.MCEEmulation
{
    /// <summary>
    /// Media Center's shared view port, the place of the playing media on the page (WMPViewPort).
    /// </summary>
    public interface ISharedViewPort
    {
    }
}
