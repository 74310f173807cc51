namespace RalnoVia.MCEEmulation
{
    /// <summary>
    /// The Media Center that hosts the page (WMPMediaCenter).
    /// </summary>
    public interface IMediaCenter
    {
        void GoToFullScreen();
    }
}
