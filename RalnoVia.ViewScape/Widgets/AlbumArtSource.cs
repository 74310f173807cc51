// AlbumArtSource.cs

using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace RalnoVia.ViewScape.Widgets {
  /// <summary>
  /// Whatever album art source the user has configured will dictate whether this value
  /// is returned.
  /// </summary>
  public enum AlbumArtSource {
    Auto,              // auto detect (ID3 then folder.jpg)
    Folder_jpg,        // only search for folder.jpg
    WindowsMediaPlayer,  // only search for WMP Album art
    ID3                // only search ID3 tags
  }
}
