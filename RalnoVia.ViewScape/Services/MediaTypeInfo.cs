/*
 * Holds the search settings for one media type (its name, folder density, minimum file size,
 * active filter flags, name hints and an item count) and forwards directory and file hits to
 * subscribers tagged with that type. The filter flags start as ConfigMinFileSize plus Density, the
 * density as 0.5 and the item count as int.MaxValue.
 */
using System;

namespace RalnoVia.ViewScape.Services {

    public class MediaTypeInfo
    {
        private string _mediaType       = string.Empty;
        private bool   _addToLibrary    = false;
        private float  _mediaFolderDensity    = (float)0.5;
        private int    _minFileSize    = 0;

        private MediaSearchFilter _tests = MediaSearchFilter.ConfigMinFileSize | MediaSearchFilter.Density;

        private string[] _nameHints = new string[0];
        private int _itemCount = int.MaxValue;

        /// <summary>
        /// True only when every bit of test is set in the active flags, so a combined flag argument
        /// passes only if all of its parts are on.
        /// </summary>
        internal bool ShouldFilterOn(MediaSearchFilter test) {
            return ((_tests & test) == test);
        }

        public string MediaType {
            get { return _mediaType; }
            // Null is stored as an empty string, so the type tag passed to handlers is never null.
            set { _mediaType = ((value != null) ? value : string.Empty); }
        }
        public bool AddToLibrary {
            get { return _addToLibrary; }
            set { _addToLibrary = value; }
        }
        public MediaSearchFilter SearchFilters {
            get { return _tests; }
            set { _tests = value; }
        }
        public float MediaFolderDensity {
            get { return _mediaFolderDensity; }
            set { _mediaFolderDensity = value; }
        }
        public int MinFileSize {
            get { return _minFileSize; }
            set { _minFileSize = value; }
        }
        public string NameHints {
            // Write-only; splits on commas with no trimming, so "a, b" yields "a" and " b".
            set { _nameHints = value.Split(','); }
        }
        public string[] NameHintsArray {
            get { return _nameHints; }
            // Null becomes an empty array, so readers can always iterate the hints.
            set { _nameHints = ((value != null) ? value : new string[0]); }
        }
        /// <summary>
        /// Defaults to int.MaxValue, so no lower count is in effect until one is set.
        /// </summary>
        public int ItemCount {
            get    { 
                return _itemCount; 
            }
            set {
                _itemCount = value;
            }
        }

        public event MediaItemFoundHandler DirectoryFound;
        public event MediaItemFoundHandler FileFound;

        internal bool HasDirectoryHandlers {
            get { return (DirectoryFound != null); }
        }
        internal bool HasFileHandlers {
            get { return (FileFound != null); }
        }

        /// <summary>
        /// Does nothing when no handler is attached; otherwise passes the media type first, then
        /// the path.
        /// </summary>
        internal void RaiseDirectoryFound(string path) {
            if (DirectoryFound != null) {
                DirectoryFound(_mediaType, path);
            }
        }
        internal void RaiseFileFound(string path) {
            if (FileFound != null) {
                FileFound(_mediaType, path);
            }
        }
    }
}
