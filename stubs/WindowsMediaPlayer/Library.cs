// Plain stand-in for the Windows Media Player library (Microsoft.MediaPlayer.Interop IWMPMediaCollection,
// IWMPPlaylistCollection, IWMPCdromCollection), written from its callers. One library per process, kept in
// memory for the run (nothing is saved). Attribute aliases as WMP answers them: Artist = Author,
// Album = WM/AlbumTitle, Genre = WM/Genre. No CD drive: the CD collection is empty.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.MediaPlayer.Interop
{
    internal static class Library
    {
        internal static readonly object Sync = new object();
        private static readonly List<IWMPMedia> _media = new List<IWMPMedia>();
        private static readonly Dictionary<string, IWMPMedia> _byUrl = new Dictionary<string, IWMPMedia>(StringComparer.Ordinal);
        private static readonly List<IWMPPlaylist> _playlists = new List<IWMPPlaylist>();

        internal static readonly MediaCollection MediaCol = new MediaCollection();
        internal static readonly PlaylistCollection PlaylistCol = new PlaylistCollection();
        internal static readonly CdromCollection CdromCol = new CdromCollection();

        /// <summary>The library item for this URL, if there is one.</summary>
        internal static IWMPMedia Find(string url)
        {
            if (url == null) return null;
            lock (Sync)
            {
                IWMPMedia m;
                return _byUrl.TryGetValue(url, out m) ? m : null;
            }
        }

        internal sealed class MediaCollection : IWMPMediaCollection
        {
            public IWMPMedia add(string bstrURL)
            {
                if (string.IsNullOrEmpty(bstrURL)) throw new ArgumentException("empty URL", "bstrURL");
                IWMPMedia existing = Find(bstrURL);
                if (existing != null) return existing;
                IWMPMedia created = new Media(bstrURL); // tags read outside the lock
                lock (Sync)
                {
                    if (_byUrl.TryGetValue(bstrURL, out existing)) return existing;
                    _byUrl[bstrURL] = created;
                    _media.Add(created);
                }
                return created;
            }

            public void remove(IWMPMedia pItem, bool varfDeleteFile)
            {
                if (pItem == null) throw new ArgumentNullException("pItem");
                lock (Sync)
                {
                    int i = _media.IndexOf(pItem);
                    if (i < 0) i = _media.FindIndex(m => Media.IsSame(m, pItem));
                    if (i >= 0)
                    {
                        _byUrl.Remove(_media[i].sourceURL);
                        _media.RemoveAt(i);
                    }
                }
                if (varfDeleteFile && File.Exists(pItem.sourceURL)) File.Delete(pItem.sourceURL);
            }

            public IWMPPlaylist getAll()
            {
                lock (Sync) return new Playlist("All Media", _media.ToArray());
            }

            public IWMPPlaylist getByAttribute(string bstrAttribute, string bstrValue)
            {
                // a source URL is a path (case counts on Linux); other attribute values compare as WMP does, case-blind
                StringComparison cmp = string.Equals(bstrAttribute, "SourceURL", StringComparison.OrdinalIgnoreCase)
                    ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
                string value = bstrValue ?? string.Empty;
                var found = new List<IWMPMedia>();
                lock (Sync)
                {
                    foreach (IWMPMedia m in _media)
                        if (string.Equals(m.getItemInfo(bstrAttribute), value, cmp)) found.Add(m);
                }
                return new Playlist(value, found);
            }

            public IWMPPlaylist getByAuthor(string bstrAuthor) { return getByAttribute("Author", bstrAuthor); }
            public IWMPPlaylist getByAlbum(string bstrAlbum) { return getByAttribute("WM/AlbumTitle", bstrAlbum); }
            public IWMPPlaylist getByGenre(string bstrGenre) { return getByAttribute("WM/Genre", bstrGenre); }

            /// <summary>Distinct values (case-blind, first spelling kept, sorted) of an attribute among the items of one media type.</summary>
            public IWMPStringCollection getAttributeStringCollection(string bstrAttribute, string bstrMediaType)
            {
                var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                var values = new List<string>();
                lock (Sync)
                {
                    foreach (IWMPMedia m in _media)
                    {
                        if (!string.IsNullOrEmpty(bstrMediaType) && !string.Equals(m.getItemInfo("MediaType"), bstrMediaType, StringComparison.OrdinalIgnoreCase)) continue;
                        string v = m.getItemInfo(bstrAttribute);
                        if (seen.Add(v)) values.Add(v);
                    }
                }
                values.Sort(StringComparer.OrdinalIgnoreCase);
                return new StringCollection(values.ToArray());
            }
        }

        internal sealed class PlaylistCollection : IWMPPlaylistCollection
        {
            public IWMPPlaylist newPlaylist(string bstrName)
            {
                var p = new Playlist(bstrName);
                lock (Sync) _playlists.Add(p);
                return p;
            }

            public IWMPPlaylistArray getByName(string bstrName)
            {
                lock (Sync) return new PlaylistArray(_playlists.FindAll(p => string.Equals(p.name, bstrName, StringComparison.OrdinalIgnoreCase)).ToArray());
            }

            public IWMPPlaylistArray getAll()
            {
                lock (Sync) return new PlaylistArray(_playlists.ToArray());
            }
        }

        internal sealed class CdromCollection : IWMPCdromCollection
        {
            public int count { get { return 0; } }
            public IWMPCdrom Item(int lIndex) { throw new ArgumentOutOfRangeException("lIndex", "no CD drive"); }
            public IWMPCdrom getByDriveSpecifier(string bstrDriveSpecifier) { return null; }
        }
    }
}
