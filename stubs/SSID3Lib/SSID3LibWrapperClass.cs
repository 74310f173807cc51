// Plain stand-in for the SSID3Lib ID3 COM library (SSID3LibLib.SSID3LibWrapperClass), written from its caller
// (RalnoVia.ViewScape/Services/SingletonAlbumCache.cs). Tags are read with TagLibSharp. Like the COM methods (HRESULT,
// no return value read by the caller), these return nothing; an untagged or unreadable file gives "" and
// no picture, never an exception.
using System;
using System.IO;

namespace SSID3LibLib
{
    public class SSID3LibWrapperClass
    {
        /// <summary>The album title of the file's tag, or "".</summary>
        public void ExtractAlbumName(string src, out string album)
        {
            album = string.Empty;
            TagLib.Tag tag = ReadTag(src);
            if (tag != null && tag.Album != null) album = tag.Album;
        }

        /// <summary>The first artist (performer, else album artist) of the file's tag, or "".</summary>
        public void ExtractArtistName(string src, out string artist)
        {
            artist = string.Empty;
            TagLib.Tag tag = ReadTag(src);
            if (tag == null) return;
            artist = tag.FirstPerformer ?? tag.FirstAlbumArtist ?? string.Empty;
        }

        /// <summary>
        /// Writes the file's embedded picture of MIME type <paramref name="mime"/> ("image/jpg" and "image/jpeg"
        /// count as one), the front cover first, as is to <paramref name="destJpg"/>. Nothing is written when
        /// the file has no such picture.
        /// </summary>
        public void ExtractImage(string src, string destJpg, string mime)
        {
            if (string.IsNullOrEmpty(destJpg)) return;
            TagLib.Tag tag = ReadTag(src);
            if (tag == null || tag.Pictures == null) return;
            TagLib.IPicture best = null;
            foreach (TagLib.IPicture p in tag.Pictures)
            {
                if (p == null || p.Data == null || p.Data.Count == 0 || !SameMime(p.MimeType, mime)) continue;
                if (best == null || (p.Type == TagLib.PictureType.FrontCover && best.Type != TagLib.PictureType.FrontCover)) best = p;
            }
            if (best == null) return;
            try
            {
                File.WriteAllBytes(destJpg, best.Data.Data);
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }

        private static TagLib.Tag ReadTag(string src)
        {
            if (string.IsNullOrEmpty(src) || !File.Exists(src)) return null;
            try
            {
                using (TagLib.File f = TagLib.File.Create(src)) return f.Tag;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static bool SameMime(string a, string b)
        {
            return string.Equals(Norm(a), Norm(b), StringComparison.OrdinalIgnoreCase);
        }

        private static string Norm(string mime)
        {
            mime = (mime ?? string.Empty).Trim();
            return string.Equals(mime, "image/jpg", StringComparison.OrdinalIgnoreCase) ? "image/jpeg" : mime;
        }
    }
}
