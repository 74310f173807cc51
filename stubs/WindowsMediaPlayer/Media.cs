// Plain stand-in for a Windows Media Player media item (Microsoft.MediaPlayer.Interop.IWMPMedia), written from
// its callers. The attributes come from the file's tags, read once with TagLibSharp; an untagged or unreadable
// file gets empty tag values and duration 0. Nothing is decoded.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Microsoft.MediaPlayer.Interop
{
    internal sealed class Media : IWMPMedia
    {
        private static readonly string[] AudioExt = { ".mp3", ".wma", ".wav", ".m4a", ".aac", ".ogg", ".oga", ".flac", ".mp2", ".mpa", ".mid", ".midi", ".rmi", ".aif", ".aiff", ".aifc", ".au", ".snd", ".opus" };
        private static readonly string[] VideoExt = { ".wmv", ".avi", ".mpg", ".mpeg", ".mpe", ".m1v", ".m2v", ".mp4", ".m4v", ".mov", ".asf", ".mkv", ".vob", ".dvr-ms", ".wtv", ".ts", ".m2ts", ".3gp", ".webm", ".ogv" };
        private static readonly string[] PhotoExt = { ".jpg", ".jpeg", ".jpe", ".png", ".gif", ".bmp", ".tif", ".tiff", ".wdp" };
        private static readonly string[] PlaylistExt = { ".wpl", ".m3u", ".asx", ".wax", ".wvx", ".pls", ".zpl" };

        // attribute names in a fixed order (attributeCount / getAttributeName / getItemInfoByAtom)
        private static readonly string[] AttributeNames = {
            "SourceURL", "Name", "Title", "MediaType", "FileType", "Duration",
            "Author", "Artist", "WM/AlbumArtist", "WM/AlbumTitle", "Album", "AlbumID",
            "Genre", "WM/Genre", "WM/TrackNumber", "WM/WMCollectionID",
        };

        private readonly Dictionary<string, string> _info = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly string _url;
        private readonly string _name;
        private readonly double _duration;

        internal Media(string url)
        {
            _url = url ?? string.Empty;
            string ext = SafeExtension(_url);
            string mediaType = MediaTypeOf(ext);

            string title = "", artist = "", albumArtist = "", album = "", genre = "", track = "";
            double duration = 0;
            if ((mediaType == "audio" || mediaType == "video") && File.Exists(_url))
            {
                try
                {
                    using (TagLib.File f = TagLib.File.Create(_url))
                    {
                        TagLib.Tag t = f.Tag;
                        if (t != null)
                        {
                            title = t.Title ?? "";
                            artist = Join(t.Performers);
                            albumArtist = Join(t.AlbumArtists);
                            album = t.Album ?? "";
                            genre = Join(t.Genres);
                            track = t.Track > 0 ? t.Track.ToString(CultureInfo.InvariantCulture) : "";
                        }
                        if (f.Properties != null) duration = Math.Max(0, f.Properties.Duration.TotalSeconds);
                    }
                }
                catch (Exception)
                {
                    title = artist = albumArtist = album = genre = track = "";
                    duration = 0;
                }
            }

            _duration = duration;
            _name = title.Length > 0 ? title : FileTitle(_url);
            string albumKeyArtist = albumArtist.Length > 0 ? albumArtist : artist;

            _info["SourceURL"] = _url;
            _info["Name"] = _name;
            _info["Title"] = title;
            _info["MediaType"] = mediaType;
            _info["FileType"] = ext.TrimStart('.').ToLowerInvariant();
            _info["Duration"] = duration.ToString(CultureInfo.InvariantCulture);
            _info["Author"] = artist;
            _info["Artist"] = artist;
            _info["WM/AlbumArtist"] = albumArtist;
            _info["WM/AlbumTitle"] = album;
            _info["Album"] = album;
            // WMP style: the album title followed by the album artist; empty when there is no album title
            _info["AlbumID"] = album.Length > 0 ? album + albumKeyArtist : "";
            _info["Genre"] = genre;
            _info["WM/Genre"] = genre;
            _info["WM/TrackNumber"] = track;
            _info["WM/WMCollectionID"] = album.Length > 0 ? CollectionId(album, albumKeyArtist) : "";
        }

        public string sourceURL { get { return _url; } }
        public string name { get { return _name; } }
        public double duration { get { return _duration; } }
        public string durationString { get { return FormatTime(Math.Round(_duration, MidpointRounding.AwayFromZero)); } }
        public int attributeCount { get { return AttributeNames.Length; } }

        public string getItemInfo(string bstrItemName)
        {
            string v;
            if (bstrItemName != null && _info.TryGetValue(bstrItemName, out v)) return v;
            return string.Empty;
        }

        public string getAttributeName(int lIndex)
        {
            if (lIndex < 0 || lIndex >= AttributeNames.Length) throw new ArgumentOutOfRangeException("lIndex");
            return AttributeNames[lIndex];
        }

        public string getItemInfoByAtom(int lAtom)
        {
            return getItemInfo(getAttributeName(lAtom));
        }

        public bool get_isIdentical(IWMPMedia pIWMPMedia)
        {
            return IsSame(this, pIWMPMedia);
        }

        /// <summary>The same object, or the same source URL (the library keeps one item per URL).</summary>
        internal static bool IsSame(IWMPMedia a, IWMPMedia b)
        {
            if (a == null || b == null) return false;
            if (ReferenceEquals(a, b)) return true;
            return string.Equals(a.sourceURL, b.sourceURL, StringComparison.Ordinal);
        }

        internal static string FormatTime(double seconds)
        {
            if (double.IsNaN(seconds) || seconds < 0) seconds = 0;
            long s = (long)Math.Floor(seconds);
            if (s >= 3600)
                return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}", s / 3600, (s / 60) % 60, s % 60);
            return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}", s / 60, s % 60);
        }

        internal static string MediaTypeOf(string ext)
        {
            ext = (ext ?? "").ToLowerInvariant();
            if (Array.IndexOf(AudioExt, ext) >= 0) return "audio";
            if (Array.IndexOf(VideoExt, ext) >= 0) return "video";
            if (Array.IndexOf(PhotoExt, ext) >= 0) return "photo";
            if (Array.IndexOf(PlaylistExt, ext) >= 0) return "playlist";
            return "other";
        }

        private static string SafeExtension(string path)
        {
            try { return Path.GetExtension(path) ?? ""; } catch (ArgumentException) { return ""; }
        }

        private static string FileTitle(string path)
        {
            try { return Path.GetFileNameWithoutExtension(path) ?? path; } catch (ArgumentException) { return path; }
        }

        private static string Join(string[] values)
        {
            if (values == null) return "";
            var parts = new List<string>();
            foreach (string v in values) if (!string.IsNullOrEmpty(v)) parts.Add(v);
            return string.Join("; ", parts.ToArray());
        }

        /// <summary>A GUID in braces derived from album title and album artist: stable across runs.</summary>
        private static string CollectionId(string album, string artist)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(album.ToLowerInvariant() + "\n" + artist.ToLowerInvariant()));
                return new Guid(hash).ToString("B").ToUpperInvariant();
            }
        }
    }
}
