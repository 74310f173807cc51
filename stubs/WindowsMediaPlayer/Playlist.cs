// Plain stand-in for Windows Media Player playlists and result lists (Microsoft.MediaPlayer.Interop
// IWMPPlaylist, IWMPPlaylistArray, IWMPStringCollection), written from their callers. Kept in memory;
// a .wpl file (SMIL, <media src="..."/>) is read by WindowsMediaPlayer.newPlaylist(name, url).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Microsoft.MediaPlayer.Interop
{
    internal enum PlaylistChange { Append, Remove, Clear }

    internal sealed class Playlist : IWMPPlaylist
    {
        private readonly List<IWMPMedia> _items = new List<IWMPMedia>();
        private readonly string _name;

        /// <summary>Told after every change (the players that have this list as current listen).</summary>
        internal event Action<Playlist, PlaylistChange, IWMPMedia, int> Changed;

        internal Playlist(string name) { _name = name ?? string.Empty; }

        internal Playlist(string name, IEnumerable<IWMPMedia> items) : this(name)
        {
            _items.AddRange(items);
        }

        public int count { get { lock (_items) return _items.Count; } }
        public string name { get { return _name; } }

        public IWMPMedia get_Item(int lIndex)
        {
            lock (_items)
            {
                if (lIndex < 0 || lIndex >= _items.Count) throw new ArgumentOutOfRangeException("lIndex");
                return _items[lIndex];
            }
        }

        [System.Runtime.CompilerServices.IndexerName("MediaAt")]
        public IWMPMedia this[int lIndex] { get { return get_Item(lIndex); } }

        public void appendItem(IWMPMedia pIWMPMedia)
        {
            if (pIWMPMedia == null) throw new ArgumentNullException("pIWMPMedia");
            int index;
            lock (_items) { _items.Add(pIWMPMedia); index = _items.Count - 1; }
            Raise(PlaylistChange.Append, pIWMPMedia, index);
        }

        public void removeItem(IWMPMedia pIWMPMedia)
        {
            if (pIWMPMedia == null) throw new ArgumentNullException("pIWMPMedia");
            int index;
            IWMPMedia removed;
            lock (_items)
            {
                index = _items.IndexOf(pIWMPMedia);
                if (index < 0) index = _items.FindIndex(m => Media.IsSame(m, pIWMPMedia));
                if (index < 0) return;
                removed = _items[index];
                _items.RemoveAt(index);
            }
            Raise(PlaylistChange.Remove, removed, index);
        }

        public void clear()
        {
            lock (_items) _items.Clear();
            Raise(PlaylistChange.Clear, null, -1);
        }

        public bool get_isIdentical(IWMPPlaylist pIWMPPlaylist)
        {
            return ReferenceEquals(this, pIWMPPlaylist);
        }

        /// <summary>"PlaylistType" is empty: every list here is a normal (not auto) list.</summary>
        public string getItemInfo(string bstrName)
        {
            if (string.Equals(bstrName, "Name", StringComparison.OrdinalIgnoreCase) || string.Equals(bstrName, "Title", StringComparison.OrdinalIgnoreCase)) return _name;
            return string.Empty;
        }

        internal IWMPMedia[] Snapshot()
        {
            lock (_items) return _items.ToArray();
        }

        /// <summary>Index of this very item object, else of an item with the same source URL, else -1.</summary>
        internal int IndexOf(IWMPMedia media)
        {
            if (media == null) return -1;
            lock (_items)
            {
                int i = _items.IndexOf(media);
                return i >= 0 ? i : _items.FindIndex(m => Media.IsSame(m, media));
            }
        }

        private void Raise(PlaylistChange change, IWMPMedia media, int index)
        {
            var h = Changed;
            if (h != null) h(this, change, media, index);
        }

        /// <summary>The media items of a SMIL .wpl file (src relative to the file's folder; '\' read as a separator).</summary>
        internal static List<string> ReadWpl(string wplPath)
        {
            var result = new List<string>();
            var doc = new XmlDocument { XmlResolver = null };
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (XmlReader r = XmlReader.Create(wplPath, settings)) doc.Load(r);
            string folder = Path.GetDirectoryName(Path.GetFullPath(wplPath)) ?? "";
            foreach (XmlNode n in doc.GetElementsByTagName("media"))
            {
                XmlAttribute srcAttr = n.Attributes == null ? null : n.Attributes["src"];
                string src = srcAttr == null ? null : srcAttr.Value;
                if (string.IsNullOrEmpty(src)) continue;
                if (Path.DirectorySeparatorChar == '/') src = src.Replace('\\', '/');
                string full = src;
                try
                {
                    if (!src.Contains("://")) full = Path.GetFullPath(Path.Combine(folder, src));
                }
                catch (Exception) { full = src; }
                result.Add(full);
            }
            return result;
        }
    }

    internal sealed class PlaylistArray : IWMPPlaylistArray
    {
        private readonly IWMPPlaylist[] _lists;
        internal PlaylistArray(IWMPPlaylist[] lists) { _lists = lists; }
        public int count { get { return _lists.Length; } }
        public IWMPPlaylist Item(int lIndex)
        {
            if (lIndex < 0 || lIndex >= _lists.Length) throw new ArgumentOutOfRangeException("lIndex");
            return _lists[lIndex];
        }
    }

    internal sealed class StringCollection : IWMPStringCollection
    {
        private readonly string[] _values;
        internal StringCollection(string[] values) { _values = values; }
        public int count { get { return _values.Length; } }
        public string Item(int lIndex)
        {
            if (lIndex < 0 || lIndex >= _values.Length) throw new ArgumentOutOfRangeException("lIndex");
            return _values[lIndex];
        }
    }
}
