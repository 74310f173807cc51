namespace RalnoVia.MCEEmulation
{
    /// <summary>
    /// A rectangle of the Media Center page layout (1024x768), as window.external reports it (WMPRectangle).
    /// </summary>
    public interface IRectangle
    {
        int Left { get; set; }
        int Top { get; set; }
        int Width { get; set; }
        int Height { get; set; }
    }
}
