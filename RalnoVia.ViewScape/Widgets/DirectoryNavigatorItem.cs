/*
 * A list item that shows a directory, or a plain text-and-image entry, with an icon, and records
 * whether that directory has any subdirectories. Constructors that take a DirectoryInfo set the
 * label to its Name or FullName and check for child folders once, and the DirectoryInfo setter
 * repeats both steps. Render clears the inherited DefaultImage, lets the base class draw, then
 * draws into IconBounds either the cached thumbnail for the directory path or the Image file. The
 * exact-type check in each constructor leaves ApplyDefaults to subclasses, so they can apply
 * defaults after adding their own child controls.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;

using RalnoVia.ViewScape.Services;

namespace RalnoVia.ViewScape.Widgets
{
    public class DirectoryNavigatorItem : TextListItem
    {
        #region Win32 File Search/Find functions (WIN32_FIND_DATA)

        private const int FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        /// <summary>
        /// Returns true as soon as enumeration yields a first subdirectory, so large folders are
        /// not listed in full; null input, and any exception such as a missing folder or denied
        /// access, give false.
        /// </summary>
        private static bool DirectoryHasChildren(DirectoryInfo di)
        {
            if (di == null)
            {
                return false;
            }
            // kernel32's FindFirstFile loop, done with System.IO where kernel32 is absent (Mono on Linux).
            try
            {
                foreach (DirectoryInfo child in di.EnumerateDirectories())
                    return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Sequential layout of the Win32 find-data record: attributes, three file times split into
        /// low and high halves, size, two reserved words, then fixed 260- and 14-character name
        /// buffers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct WIN32_FIND_DATA
        {
            public uint dwFileAttributes;
            public uint ftCreationTimeLow;
            public uint ftCreationTimeHigh;
            public uint ftLastAccessTimeLow;
            public uint ftLastAccessTimeHigh;
            public uint ftLastWriteTimeLow;
            public uint ftLastWriteTimeHigh;
            public uint nFileSizeHigh;
            public uint nFileSizeLow;
            public uint dwReserved0;
            public uint dwReserved1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string cFileName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
            public string cAlternateFileName;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr FindFirstFile(string lpFileName, out WIN32_FIND_DATA wfd);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool FindNextFile(IntPtr handle, out WIN32_FIND_DATA wfd);

        [DllImport("kernel32.dll")]
        private static extern bool FindClose(IntPtr handle);

        #endregion

        #region Fields

        private DirectoryInfo _directoryInfo;
        /// <summary>
        /// Cached result of DirectoryHasChildren, set only in the constructors and the
        /// DirectoryInfo setter, so it is not refreshed when folders change on disk afterwards.
        /// </summary>
        private bool _containsDirectories;
        private System.Drawing.Rectangle _iconBounds;
        private bool _displayArrow = true;
        private double _imagePadding = 0.1;
        private string _image = string.Empty;
        private bool _useFullPath = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of DirectoryNavigatorItem
        /// </summary>
        public DirectoryNavigatorItem() : base()
        {
            // True only for an exact DirectoryNavigatorItem; derived items skip this so they can
            // apply defaults once their own setup is done.
            if (typeof(DirectoryNavigatorItem) == GetType()) 
            {
                ApplyDefaults();
            }
        }

        /// <summary>
        /// Passes an empty label, so only the image identifies the item.
        /// </summary>
        public DirectoryNavigatorItem(string image) : this(string.Empty, image)
        {
        }

        /// <summary>
        /// Non-directory item: DirectoryInfo stays null, so Render draws the Image file instead of
        /// a thumbnail.
        /// </summary>
        public DirectoryNavigatorItem(string text, string image) : base(text)
        {
            _image = image;
            _containsDirectories = false;
            if (typeof(DirectoryNavigatorItem) == GetType())
            {
                ApplyDefaults();
            }
        }

        public DirectoryNavigatorItem(DirectoryInfo di) : this(di, false)
        {
        }

        /// <summary>
        /// The label is chosen in the base call before the body runs, so di must not be null. For a
        /// folder whose full path is C:\Music\Jazz the text is "Jazz", or the whole path when
        /// useFullPath is true.
        /// </summary>
        public DirectoryNavigatorItem(DirectoryInfo di, bool useFullPath) : base(useFullPath ? di.FullName : di.Name)
        {
            _useFullPath = useFullPath;
            _directoryInfo = di;
            _containsDirectories = DirectoryHasChildren(di);
            if (typeof(DirectoryNavigatorItem) == GetType())
            {
                ApplyDefaults();
            }
        }

        #endregion

        #region Properties

        public DirectoryInfo DirectoryInfo
        {
            get
            {
                return _directoryInfo;
            }
            // Null clears ContainsDirectories but leaves Text as it was; a non-null value checks
            // for children again and relabels using the useFullPath choice made at construction.
            set
            {
                _directoryInfo = value;
                if (_directoryInfo == null)
                {
                    _containsDirectories = false;
                    return;
                }
                _containsDirectories = DirectoryHasChildren(_directoryInfo);

                if (_useFullPath)
                {
                    Text = _directoryInfo.FullName;
                }
                else
                {
                    Text = _directoryInfo.Name;
                }
            }
        }

        public bool ContainsDirectories
        {
            get
            {
                return _containsDirectories;
            }
        }

        public bool DisplayArrow
        {
            get
            {
                return _displayArrow;
            }
            set
            {
                _displayArrow = value;
            }
        }

        /// <summary>
        /// The padding to add to images in this window
        /// </summary>
        [DefaultSkinnable]
        public double ImagePadding
        {
            set
            {
                _imagePadding = value;
            }
            get
            {
                return this._imagePadding;
            }
        }

        /// <summary>
        /// The file name of the image to display.
        /// </summary>
        public string Image
        {
            set
            {
                // Null is stored as empty, which Render treats as no image.
                _image = value == null ? string.Empty : value;
            }
            get
            {
                return _image;
            }
        }

        public System.Drawing.Rectangle IconBounds
        {
            get
            {
                return _iconBounds;
            }
        }

        #endregion

        #region Overrides

        public override void Render()
        {
            if (DefaultImage != string.Empty)
                DefaultImage = string.Empty;  // Don't draw image from ListItem, because we draw it in here.

            base.Render ();
            // A directory takes precedence: its thumbnail is drawn even when Image is also set.
            if (DirectoryInfo != null)
            {
                SSTexture previewImage;
                // Thumbnails are looked up by full path and drawn scaled into IconBounds, tinted
                // white at the window's current alpha.
                SingletonThumbnailCache.Instance.Get(DirectoryInfo.FullName, out previewImage);
                DrawTextureToScale(previewImage, _iconBounds, 
                    Color.FromArgb(WindowAlpha, Color.White), true);
            }
            else if (_image != string.Empty)
            {
                DrawFile(_image, _iconBounds);
            }
        }

        #endregion
    }
}
