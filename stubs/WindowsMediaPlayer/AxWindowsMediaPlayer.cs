// Plain stand-in for the Windows Media Player ActiveX control wrapper (AxMicrosoft.MediaPlayer.Interop:
// AxWindowsMediaPlayer and its _WMPOCXEvents_* event classes and delegates), written from its callers
// (RalnoVia.ViewScape PlayerPanel / SingletonWMPlayer / AlbumGrid, RalnoVia NotSelectableMediaPlayer, QuataVio MusicScreen).
// A plain System.Windows.Forms.Control (not an AxHost) that draws nothing and forwards to a
// Microsoft.MediaPlayer.Interop.WindowsMediaPlayer; a Windows Forms timer applies elapsed play time
// (end of item, next item) while a message loop runs. Events are raised with this control as sender.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.MediaPlayer.Interop;

namespace AxMicrosoft.MediaPlayer.Interop
{
    public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);
    public delegate void _WMPOCXEvents_CurrentItemChangeEventHandler(object sender, _WMPOCXEvents_CurrentItemChangeEvent e);
    public delegate void _WMPOCXEvents_CurrentPlaylistChangeEventHandler(object sender, _WMPOCXEvents_CurrentPlaylistChangeEvent e);
    public delegate void _WMPOCXEvents_CdromMediaChangeEventHandler(object sender, _WMPOCXEvents_CdromMediaChangeEvent e);

    public class _WMPOCXEvents_PlayStateChangeEvent
    {
        /// <summary>The new WMPPlayState value.</summary>
        public int newState;
        public _WMPOCXEvents_PlayStateChangeEvent(int newState) { this.newState = newState; }
    }

    public class _WMPOCXEvents_CurrentItemChangeEvent
    {
        /// <summary>The new current media (IWMPMedia) or null.</summary>
        public object pdispMedia;
        public _WMPOCXEvents_CurrentItemChangeEvent(object pdispMedia) { this.pdispMedia = pdispMedia; }
    }

    public class _WMPOCXEvents_CurrentPlaylistChangeEvent
    {
    }

    public class _WMPOCXEvents_CdromMediaChangeEvent
    {
        public int cdromNum;
        public _WMPOCXEvents_CdromMediaChangeEvent(int cdromNum) { this.cdromNum = cdromNum; }
    }

    public class AxWindowsMediaPlayer : Control, ISupportInitialize
    {
        private readonly WindowsMediaPlayer _ocx = new WindowsMediaPlayer();
        private readonly Timer _clock = new Timer();

        public AxWindowsMediaPlayer()
        {
            _ocx.PlayStateChange += s => { var h = PlayStateChange; if (h != null) h(this, new _WMPOCXEvents_PlayStateChangeEvent(s)); };
            _ocx.CurrentItemChange += m => { var h = CurrentItemChange; if (h != null) h(this, new _WMPOCXEvents_CurrentItemChangeEvent(m)); };
            _ocx.CurrentPlaylistChange += () => { var h = CurrentPlaylistChange; if (h != null) h(this, new _WMPOCXEvents_CurrentPlaylistChangeEvent()); };
            _clock.Interval = 250;
            _clock.Tick += (s, e) => _ocx.Pump();
            _clock.Start();
        }

        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>"full", "mini", "none" or "invisible"; kept, nothing is drawn.</summary>
        public string uiMode { get; set; } = "full";
        public bool enableContextMenu { get; set; } = true;
        public bool stretchToFit { get; set; }

        public IWMPSettings settings { get { return _ocx.settings; } }
        public IWMPControls Ctlcontrols { get { return _ocx.controls; } }
        public IWMPMedia currentMedia { get { return _ocx.currentMedia; } set { _ocx.currentMedia = value; } }
        public IWMPPlaylist currentPlaylist { get { return _ocx.currentPlaylist; } set { _ocx.currentPlaylist = value; } }
        public WMPPlayState playState { get { return _ocx.playState; } }
        public IWMPMediaCollection mediaCollection { get { return _ocx.mediaCollection; } }
        public IWMPPlaylistCollection playlistCollection { get { return _ocx.playlistCollection; } }
        public IWMPCdromCollection cdromCollection { get { return _ocx.cdromCollection; } }

        public IWMPMedia newMedia(string bstrURL) { return _ocx.newMedia(bstrURL); }
        public IWMPPlaylist newPlaylist(string bstrName, string bstrURL) { return _ocx.newPlaylist(bstrName, bstrURL); }

        /// <summary>The player object behind the control.</summary>
        public object GetOcx() { return _ocx; }

        public event _WMPOCXEvents_CurrentItemChangeEventHandler CurrentItemChange;
        public event _WMPOCXEvents_CurrentPlaylistChangeEventHandler CurrentPlaylistChange;
        public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;
        /// <summary>Never raised: there is no CD drive.</summary>
        public event _WMPOCXEvents_CdromMediaChangeEventHandler CdromMediaChange;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _clock.Stop();
                _clock.Dispose();
                _ocx.Detach();
            }
            base.Dispose(disposing);
        }
    }
}
