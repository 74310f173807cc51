// Plain stand-in for the Windows Media Player object (Microsoft.MediaPlayer.Interop.WindowsMediaPlayer, its
// IWMPControls and IWMPSettings), written from its callers (RalnoVia.MCEEmulation WMP* classes, QuataVio SpotlightPanel, and through
// AxWindowsMediaPlayer the RalnoVia.ViewScape PlayerPanel). No decoding and no sound: it keeps the play state, the current
// playlist and item, and a position in seconds that advances with wall-clock time while playing. At the end
// of an item it moves to the next item of the current playlist (a random unplayed one in "shuffle" mode),
// and at the end of the list it stops on the first item unless "loop" mode is on. Events are raised as WMP
// raises them: PlayStateChange (MediaEnded, Transitioning, Playing, Paused, Stopped, ScanForward/Reverse),
// CurrentItemChange, and (for the control) CurrentPlaylistChange, also when the current playlist's items change.
// Time is checked whenever a member is used, and by the control's timer when a message loop runs. Setting
// currentPlaylist does not start playback.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Microsoft.MediaPlayer.Interop
{
    public class WindowsMediaPlayer
    {
        private const double ScanRate = 5.0;

        private readonly object _sync = new object();
        private readonly PlayerControls _controls;
        private readonly PlayerSettings _settings = new PlayerSettings();
        private readonly Random _random = new Random();
        private readonly HashSet<IWMPMedia> _shufflePlayed = new HashSet<IWMPMedia>();

        private Playlist _playlist;
        private IWMPMedia _current;
        private int _index = -1;
        private WMPPlayState _state = WMPPlayState.wmppsUndefined;
        private double _pos;      // seconds at _anchor
        private long _anchor;     // Stopwatch timestamp
        private double _rate = 1.0;

        public WindowsMediaPlayer()
        {
            _controls = new PlayerControls(this);
        }

        public IWMPControls controls { get { return _controls; } }
        public IWMPSettings settings { get { return _settings; } }
        public WMPPlayState playState { get { Pump(); lock (_sync) return _state; } }

        public IWMPMedia currentMedia
        {
            get { Pump(); lock (_sync) return _current; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                Pump();
                var ev = new List<Ev>();
                lock (_sync)
                {
                    int idx = _playlist == null ? -1 : _playlist.IndexOf(value);
                    if (idx >= 0) Go(idx, ev);
                    else SetPlaylist(new Playlist(value.name, new[] { value }), ev); // like setting URL: a list of one
                }
                Fire(ev);
            }
        }

        public IWMPPlaylist currentPlaylist
        {
            get { lock (_sync) return _playlist; }
            set
            {
                Pump();
                Playlist p = value as Playlist;
                if (value != null && p == null)
                {
                    var items = new List<IWMPMedia>();
                    for (int i = 0; i < value.count; i++) items.Add(value.get_Item(i));
                    p = new Playlist(value.name, items);
                }
                var ev = new List<Ev>();
                lock (_sync) SetPlaylist(p, ev);
                Fire(ev);
            }
        }

        /// <summary>The library item for this path if it is in the library, else a new item read from the file.</summary>
        public IWMPMedia newMedia(string bstrURL)
        {
            return Library.Find(bstrURL) ?? new Media(bstrURL);
        }

        public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;
        public event _WMPOCXEvents_CurrentItemChangeEventHandler CurrentItemChange;
        internal event Action CurrentPlaylistChange;

        // ---- used by AxWindowsMediaPlayer ----

        /// <summary>A playlist outside the library; with a .wpl url it holds that file's media items.</summary>
        internal IWMPPlaylist newPlaylist(string bstrName, string bstrURL)
        {
            var items = new List<IWMPMedia>();
            if (!string.IsNullOrEmpty(bstrURL))
            {
                if (!System.IO.File.Exists(bstrURL)) throw new System.IO.FileNotFoundException("playlist not found", bstrURL);
                foreach (string path in Playlist.ReadWpl(bstrURL)) items.Add(newMedia(path));
            }
            return new Playlist(bstrName, items);
        }

        internal IWMPMediaCollection mediaCollection { get { return Library.MediaCol; } }
        internal IWMPPlaylistCollection playlistCollection { get { return Library.PlaylistCol; } }
        internal IWMPCdromCollection cdromCollection { get { return Library.CdromCol; } }

        /// <summary>Drops the current playlist without events (the control is going away).</summary>
        internal void Detach()
        {
            lock (_sync)
            {
                if (_playlist != null) _playlist.Changed -= OnPlaylistChanged;
                _playlist = null;
                _current = null;
                _index = -1;
                _state = WMPPlayState.wmppsStopped;
            }
        }

        /// <summary>Applies the time that passed: ends items, moves on, stops at the end of the list.</summary>
        internal void Pump()
        {
            List<Ev> ev = null;
            lock (_sync)
            {
                int zeroRun = 0;
                while (Running && _current != null)
                {
                    double pos = NowPos();
                    if (_rate < 0 && pos <= 0)
                    {
                        _pos = 0; _rate = 1; _anchor = Stopwatch.GetTimestamp();
                        SetState(WMPPlayState.wmppsPlaying, ev ?? (ev = new List<Ev>()));
                        break;
                    }
                    double dur = _current.duration;
                    if (pos < dur) break;
                    if (ev == null) ev = new List<Ev>();
                    double leftover = _rate > 0 ? (pos - dur) / _rate : 0; // wall seconds past the end
                    SetState(WMPPlayState.wmppsMediaEnded, ev);
                    int count = _playlist == null ? 0 : _playlist.count;
                    if (dur <= 0 && ++zeroRun > count) { StopAtEnd(ev); break; } // nothing playable
                    int next = NextIndex();
                    if (next < 0) { StopAtEnd(ev); break; }
                    SetState(WMPPlayState.wmppsTransitioning, ev);
                    Select(next, ev);
                    _pos = leftover; _rate = 1; _anchor = Stopwatch.GetTimestamp();
                    SetState(WMPPlayState.wmppsPlaying, ev);
                }
            }
            if (ev != null) Fire(ev);
        }

        // ---- controls ----

        private void Play()
        {
            Pump();
            var ev = new List<Ev>();
            lock (_sync)
            {
                if (_current == null)
                {
                    if (_playlist == null || _playlist.count == 0) return;
                    Select(0, ev);
                    _pos = 0;
                }
                if (_state == WMPPlayState.wmppsPlaying) { }
                else if (Running) { _pos = NowPos(); _anchor = Stopwatch.GetTimestamp(); _rate = 1; SetState(WMPPlayState.wmppsPlaying, ev); }
                else if (_state == WMPPlayState.wmppsPaused) { _anchor = Stopwatch.GetTimestamp(); _rate = 1; SetState(WMPPlayState.wmppsPlaying, ev); }
                else
                {
                    _rate = 1;
                    SetState(WMPPlayState.wmppsTransitioning, ev);
                    _anchor = Stopwatch.GetTimestamp();
                    SetState(WMPPlayState.wmppsPlaying, ev);
                }
            }
            Fire(ev);
        }

        private void Pause()
        {
            Pump();
            var ev = new List<Ev>();
            lock (_sync)
            {
                if (!Running) return;
                _pos = Math.Max(0, NowPos()); _rate = 1;
                SetState(WMPPlayState.wmppsPaused, ev);
            }
            Fire(ev);
        }

        private void Stop()
        {
            Pump();
            var ev = new List<Ev>();
            lock (_sync)
            {
                _pos = 0; _rate = 1;
                _shufflePlayed.Clear();
                SetState(WMPPlayState.wmppsStopped, ev);
            }
            Fire(ev);
        }

        private void Next()
        {
            Pump();
            var ev = new List<Ev>();
            lock (_sync)
            {
                if (_playlist == null || _playlist.count == 0) return;
                int next = NextIndex();
                if (next < 0) StopAtEnd(ev); else Go(next, ev);
            }
            Fire(ev);
        }

        private void Previous()
        {
            Pump();
            var ev = new List<Ev>();
            lock (_sync)
            {
                int n = _playlist == null ? 0 : _playlist.count;
                if (n == 0) return;
                int cur = CurIndex();
                int prev = cur - 1;
                if (cur < 0) prev = 0;
                else if (prev < 0) prev = _settings.getMode("loop") ? n - 1 : 0;
                Go(prev, ev);
            }
            Fire(ev);
        }

        private void Scan(double rate)
        {
            Pump();
            var ev = new List<Ev>();
            lock (_sync)
            {
                if (_current == null)
                {
                    if (_playlist == null || _playlist.count == 0) return;
                    Select(0, ev);
                    _pos = 0;
                }
                if (Running) _pos = NowPos();
                _anchor = Stopwatch.GetTimestamp();
                _rate = rate;
                SetState(rate > 0 ? WMPPlayState.wmppsScanForward : WMPPlayState.wmppsScanReverse, ev);
            }
            Fire(ev);
        }

        private double Position
        {
            get
            {
                Pump();
                lock (_sync) return _current == null ? 0 : Math.Max(0, NowPos());
            }
            set
            {
                Pump();
                lock (_sync)
                {
                    _pos = double.IsNaN(value) || value < 0 ? 0 : value;
                    _anchor = Stopwatch.GetTimestamp();
                }
                Pump(); // a position at or past the end ends the item now
            }
        }

        private string PositionString
        {
            get
            {
                Pump();
                lock (_sync)
                {
                    if (_current == null) return string.Empty;
                    switch (_state)
                    {
                        case WMPPlayState.wmppsUndefined:
                        case WMPPlayState.wmppsStopped:
                        case WMPPlayState.wmppsReady:
                        case WMPPlayState.wmppsMediaEnded:
                            return string.Empty;
                    }
                    return Media.FormatTime(NowPos());
                }
            }
        }

        private void SetCurrentItem(IWMPMedia value)
        {
            if (value == null) throw new ArgumentNullException("value");
            Pump();
            var ev = new List<Ev>();
            lock (_sync)
            {
                int idx = _playlist == null ? -1 : _playlist.IndexOf(value);
                if (idx < 0) throw new ArgumentException("The item is not in the current playlist.", "value");
                Go(idx, ev);
            }
            Fire(ev);
        }

        // ---- state helpers (called with _sync held) ----

        private bool Running
        {
            get
            {
                return _state == WMPPlayState.wmppsPlaying || _state == WMPPlayState.wmppsScanForward || _state == WMPPlayState.wmppsScanReverse;
            }
        }

        private double NowPos()
        {
            if (!Running) return _pos;
            double elapsed = (Stopwatch.GetTimestamp() - _anchor) / (double)Stopwatch.Frequency;
            return _pos + elapsed * _rate;
        }

        private void SetState(WMPPlayState s, List<Ev> ev)
        {
            if (_state == s) return;
            _state = s;
            ev.Add(new Ev(EvKind.PlayState, s));
        }

        private void Select(int index, List<Ev> ev)
        {
            IWMPMedia m = null;
            if (_playlist != null && index >= 0 && index < _playlist.count) m = _playlist.get_Item(index);
            else index = -1;
            _index = index;
            _current = m;
            ev.Add(new Ev(EvKind.CurrentItem, m));
        }

        /// <summary>Makes item <paramref name="index"/> current at position 0, going on playing if it was.</summary>
        private void Go(int index, List<Ev> ev)
        {
            if (Running)
            {
                SetState(WMPPlayState.wmppsTransitioning, ev);
                Select(index, ev);
                _pos = 0; _rate = 1; _anchor = Stopwatch.GetTimestamp();
                SetState(WMPPlayState.wmppsPlaying, ev);
            }
            else
            {
                Select(index, ev);
                _pos = 0; _rate = 1;
                if (_state == WMPPlayState.wmppsPaused) SetState(WMPPlayState.wmppsStopped, ev);
            }
        }

        /// <summary>End of the list: stopped, on the first item.</summary>
        private void StopAtEnd(List<Ev> ev)
        {
            _pos = 0; _rate = 1;
            _shufflePlayed.Clear();
            int first = _playlist != null && _playlist.count > 0 ? 0 : -1;
            if (first < 0 ? _current != null : CurIndex() != first) Select(first, ev);
            SetState(WMPPlayState.wmppsStopped, ev);
        }

        private int CurIndex()
        {
            if (_playlist == null || _current == null) return -1;
            if (_index >= 0 && _index < _playlist.count && ReferenceEquals(_playlist.get_Item(_index), _current)) return _index;
            _index = _playlist.IndexOf(_current);
            return _index;
        }

        /// <summary>The item after the current one, or -1 at the end of the list when "loop" is off.</summary>
        private int NextIndex()
        {
            int n = _playlist == null ? 0 : _playlist.count;
            if (n == 0) return -1;
            int cur = CurIndex();
            bool loop = _settings.getMode("loop");
            if (_settings.getMode("shuffle"))
            {
                if (_current != null) _shufflePlayed.Add(_current);
                IWMPMedia[] items = _playlist.Snapshot();
                var candidates = new List<int>();
                for (int i = 0; i < items.Length; i++) if (!_shufflePlayed.Contains(items[i])) candidates.Add(i);
                if (candidates.Count == 0)
                {
                    if (!loop) return -1;
                    _shufflePlayed.Clear();
                    for (int i = 0; i < items.Length; i++) if (i != cur || items.Length == 1) candidates.Add(i);
                }
                return candidates[_random.Next(candidates.Count)];
            }
            int next = cur + 1;
            if (next >= n) return loop ? 0 : -1;
            return next;
        }

        private void SetPlaylist(Playlist p, List<Ev> ev)
        {
            if (_playlist != null) _playlist.Changed -= OnPlaylistChanged;
            _playlist = p;
            if (p != null) p.Changed += OnPlaylistChanged;
            _pos = 0; _rate = 1;
            _shufflePlayed.Clear();
            if (Running || _state == WMPPlayState.wmppsPaused) SetState(WMPPlayState.wmppsStopped, ev);
            ev.Add(new Ev(EvKind.CurrentPlaylist, null));
            Select(p != null && p.count > 0 ? 0 : -1, ev);
        }

        private void OnPlaylistChanged(Playlist p, PlaylistChange change, IWMPMedia item, int index)
        {
            var ev = new List<Ev>();
            lock (_sync)
            {
                if (!ReferenceEquals(p, _playlist)) return;
                switch (change)
                {
                    case PlaylistChange.Clear:
                        _shufflePlayed.Clear();
                        if (Running || _state == WMPPlayState.wmppsPaused) SetState(WMPPlayState.wmppsStopped, ev);
                        _pos = 0; _rate = 1;
                        if (_current != null) Select(-1, ev);
                        break;
                    case PlaylistChange.Append:
                        if (_current == null) { _pos = 0; Select(0, ev); }
                        break;
                    case PlaylistChange.Remove:
                        if (!ReferenceEquals(item, _current) || p.IndexOf(_current) >= 0) break;
                        int n = p.count;
                        if (Running)
                        {
                            if (index < n) Go(index, ev);
                            else if (n > 0 && _settings.getMode("loop")) Go(0, ev);
                            else StopAtEnd(ev);
                        }
                        else
                        {
                            _pos = 0;
                            Select(n == 0 ? -1 : Math.Min(index, n - 1), ev);
                        }
                        break;
                }
                ev.Add(new Ev(EvKind.CurrentPlaylist, null));	// WMP tells of every change of the current playlist's items
            }
            Fire(ev);
        }

        // ---- events ----

        private enum EvKind { PlayState, CurrentItem, CurrentPlaylist }

        private struct Ev
        {
            public readonly EvKind Kind;
            public readonly object Arg;
            public Ev(EvKind kind, object arg) { Kind = kind; Arg = arg; }
        }

        private void Fire(List<Ev> ev)
        {
            foreach (Ev e in ev)
            {
                switch (e.Kind)
                {
                    case EvKind.PlayState:
                        var ps = PlayStateChange;
                        if (ps != null) ps((int)(WMPPlayState)e.Arg);
                        break;
                    case EvKind.CurrentItem:
                        var ci = CurrentItemChange;
                        if (ci != null) ci(e.Arg);
                        break;
                    case EvKind.CurrentPlaylist:
                        var cp = CurrentPlaylistChange;
                        if (cp != null) cp();
                        break;
                }
            }
        }

        // ---- IWMPControls / IWMPSettings2 ----

        private sealed class PlayerControls : IWMPControls
        {
            private readonly WindowsMediaPlayer _p;
            internal PlayerControls(WindowsMediaPlayer p) { _p = p; }
            public void play() { _p.Play(); }
            public void pause() { _p.Pause(); }
            public void stop() { _p.Stop(); }
            public void next() { _p.Next(); }
            public void previous() { _p.Previous(); }
            public void fastForward() { _p.Scan(ScanRate); }
            public void fastReverse() { _p.Scan(-ScanRate); }
            public double currentPosition { get { return _p.Position; } set { _p.Position = value; } }
            public string currentPositionString { get { return _p.PositionString; } }
            public IWMPMedia currentItem { get { return _p.currentMedia; } set { _p.SetCurrentItem(value); } }
        }

        private sealed class PlayerSettings : IWMPSettings2
        {
            private readonly Dictionary<string, bool> _modes = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase)
            {
                { "autoRewind", true }, { "loop", false }, { "shuffle", false }, { "showFrame", false },
            };
            private int _volume = 50;

            public int volume
            {
                get { return _volume; }
                set { _volume = value < 0 ? 0 : value > 100 ? 100 : value; }
            }

            public bool mute { get; set; }

            public bool getMode(string bstrMode)
            {
                bool v;
                lock (_modes) return bstrMode != null && _modes.TryGetValue(bstrMode, out v) && v;
            }

            public void setMode(string bstrMode, bool varfMode)
            {
                if (bstrMode == null) throw new ArgumentNullException("bstrMode");
                lock (_modes) _modes[bstrMode] = varfMode;
            }

            /// <summary>Always "full": the library here has no access levels.</summary>
            public string mediaAccessRights { get { return "full"; } }
            public bool requestMediaAccessRights(string bstrDesiredAccess) { return true; }
        }
    }
}
