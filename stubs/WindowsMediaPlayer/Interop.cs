// Plain stand-in for the Windows Media Player interop (Microsoft.MediaPlayer.Interop): the interfaces, the
// play-state enum and the OCX event delegates, written from their callers (RalnoVia.ViewScape PlayerPanel, SingletonWMPlayer,
// AlbumGrid, SingletonAlbumCache; QuataVio music screens, SpotlightPanel; RalnoVia.MCEEmulation WMP* classes). Only the members
// the callers use. The objects behind them are the managed classes of this assembly: no COM.
using System.Runtime.CompilerServices;

namespace Microsoft.MediaPlayer.Interop
{
    /// <summary>WMP play states, with the values of the real type library.</summary>
    public enum WMPPlayState
    {
        wmppsUndefined = 0,
        wmppsStopped = 1,
        wmppsPaused = 2,
        wmppsPlaying = 3,
        wmppsScanForward = 4,
        wmppsScanReverse = 5,
        wmppsBuffering = 6,
        wmppsWaiting = 7,
        wmppsMediaEnded = 8,
        wmppsTransitioning = 9,
        wmppsReady = 10,
        wmppsReconnecting = 11,
    }

    /// <summary>Raised with the new WMPPlayState value (as int).</summary>
    public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(int NewState);

    /// <summary>Raised with the new current media (an IWMPMedia, or null).</summary>
    public delegate void _WMPOCXEvents_CurrentItemChangeEventHandler(object pdispMedia);

    public interface IWMPMedia
    {
        string sourceURL { get; }
        string name { get; }
        /// <summary>Seconds.</summary>
        double duration { get; }
        /// <summary>"MM:SS" ("H:MM:SS" from one hour on).</summary>
        string durationString { get; }
        string getItemInfo(string bstrItemName);
        bool get_isIdentical(IWMPMedia pIWMPMedia);
        int attributeCount { get; }
        string getAttributeName(int lIndex);
        string getItemInfoByAtom(int lAtom);
    }

    public interface IWMPPlaylist
    {
        int count { get; }
        string name { get; }
        IWMPMedia get_Item(int lIndex);
        /// <summary>Same as get_Item (callers use both forms).</summary>
        [IndexerName("MediaAt")]
        IWMPMedia this[int lIndex] { get; }
        void appendItem(IWMPMedia pIWMPMedia);
        void removeItem(IWMPMedia pIWMPMedia);
        void clear();
        bool get_isIdentical(IWMPPlaylist pIWMPPlaylist);
        string getItemInfo(string bstrName);
    }

    public interface IWMPPlaylistArray
    {
        int count { get; }
        IWMPPlaylist Item(int lIndex);
    }

    public interface IWMPStringCollection
    {
        int count { get; }
        string Item(int lIndex);
    }

    public interface IWMPControls
    {
        void play();
        void pause();
        void stop();
        void next();
        void previous();
        void fastForward();
        void fastReverse();
        /// <summary>Seconds.</summary>
        double currentPosition { get; set; }
        /// <summary>"MM:SS"; empty while stopped.</summary>
        string currentPositionString { get; }
        IWMPMedia currentItem { get; set; }
    }

    public interface IWMPSettings
    {
        /// <summary>0-100.</summary>
        int volume { get; set; }
        bool mute { get; set; }
        bool getMode(string bstrMode);
        void setMode(string bstrMode, bool varfMode);
    }

    public interface IWMPSettings2 : IWMPSettings
    {
        string mediaAccessRights { get; }
        bool requestMediaAccessRights(string bstrDesiredAccess);
    }

    public interface IWMPMediaCollection
    {
        IWMPMedia add(string bstrURL);
        void remove(IWMPMedia pItem, bool varfDeleteFile);
        IWMPPlaylist getAll();
        IWMPPlaylist getByAttribute(string bstrAttribute, string bstrValue);
        IWMPPlaylist getByAuthor(string bstrAuthor);
        IWMPPlaylist getByAlbum(string bstrAlbum);
        IWMPPlaylist getByGenre(string bstrGenre);
        IWMPStringCollection getAttributeStringCollection(string bstrAttribute, string bstrMediaType);
    }

    public interface IWMPPlaylistCollection
    {
        IWMPPlaylist newPlaylist(string bstrName);
        IWMPPlaylistArray getByName(string bstrName);
        IWMPPlaylistArray getAll();
    }

    public interface IWMPCdrom
    {
        string driveSpecifier { get; }
        IWMPPlaylist Playlist { get; }
    }

    public interface IWMPCdromCollection
    {
        int count { get; }
        IWMPCdrom Item(int lIndex);
        IWMPCdrom getByDriveSpecifier(string bstrDriveSpecifier);
    }
}
