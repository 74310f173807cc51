using System;
using System.Collections;
using System.Runtime.InteropServices;
using Microsoft.DirectX.Direct3D;
using RalnoVia.ViewScape.Widgets;
using Microsoft.MediaPlayer.Interop;
using RalnoVia.Util;
using System.IO;
using SSID3LibLib;

namespace RalnoVia.ViewScape.Services
{
	/// <summary>
	/// Texture cache for album art: LoadTexture resolves the requested key to an image path through
	/// the album's playlist and the configured art source, then loads that image as a managed
	/// Direct3D texture.
	/// </summary>
	public class SingletonAlbumCache : TextureCache
	{
		public static readonly SingletonAlbumCache Instance = new SingletonAlbumCache();
		const string _ALBUM_DEFAULT_FILE = null;

		/// <summary>
		/// Maps each media source path to the result of its earlier ID3 lookup, either an image
		/// path or an empty string for failure, so later lookups for that file skip reading its
		/// tags.
		/// </summary>
		Hashtable _triedID3;

		public SingletonAlbumCache() : base("Album")
		{
			// The synchronized wrapper serializes individual reads and writes on the shared table.
			_triedID3 = Hashtable.Synchronized(new Hashtable());
		}

		public override void LoadTexture(string requestedFilename, out SSTexture tex)
		{
			Filter mipFilter = Filter.None;
			// A size of 0 makes the loader keep the image's own dimensions, and it also skips the
			// override block at the end of the method.
			int size = 0;

			// The texture object is created before loading, so the caller gets one even when
			// loading fails; Tex then stays null, Filename stays unset, and Width and Height come
			// from the empty srcInfo.
			tex = new SSTexture();
			tex.OriginalAspectRatio = 0.0;

			string albumArtPath = GetAlbumArt(requestedFilename);
			ImageInformation srcInfo = new ImageInformation();

			tex.Tex = null;
			try
			{
				tex.Tex = Microsoft.DirectX.Direct3D.TextureLoader.FromFile(
					D3DDevice, //device
					albumArtPath, //file
					size, //width
					size,	//height
					1, //mipmaps
					0, //usage
					Format.Unknown, //format
					Pool.Managed, //pool
					mipFilter, //filter
					mipFilter, //mipfilter
					0, //color-key
					ref srcInfo //srcInfo
					);
				tex.Filename = albumArtPath;
			}
			catch (Exception)
			{
				//nothing to do, tex is created already.
			}
			tex.Width = srcInfo.Width;
			tex.Height = srcInfo.Height;
			// The ratio was reset to 0 above, so this always runs; a 500x400 image gives 1.25.
			if (tex.OriginalAspectRatio == 0)
			{
				tex.OriginalAspectRatio = (double)srcInfo.Width / (double)srcInfo.Height;
			}

			if (size != 0)
			{
				tex.Width = size;
				tex.Height = size;
			}
		}

		/// <summary>
		/// Reads the preferred source from configuration, with Enum.Parse ignoring case. Auto tries
		/// Windows Media art files, then ID3 tags, then Folder.jpg, and returns the first non-empty
		/// path. A specific preference tries only that source.
		/// </summary>
		public string GetAlbumArtPath(IWMPMedia media)
		{
			string albumArtPath = String.Empty;
			AlbumArtSource sourcePrefrence = AlbumArtSource.Auto;

			string sourceString = String.Empty;
			bool hasString = SingletonConfig.Instance.GetPropertyAsString("AlbumArtSource", out sourceString);
			if(hasString)
			{
				sourcePrefrence = (AlbumArtSource)Enum.Parse(typeof(AlbumArtSource), sourceString, true);
			}

			// get album art from Winows Media Album Art Files
			if (sourcePrefrence == AlbumArtSource.Auto ||
				sourcePrefrence == AlbumArtSource.WindowsMediaPlayer)
			{
				albumArtPath = GetWindowsMediaAlbumArtPath(media);
				if (albumArtPath != String.Empty)
				{
					return albumArtPath;
				}
			}

			// get album art from ID3 tags
			if (sourcePrefrence == AlbumArtSource.Auto ||
				sourcePrefrence == AlbumArtSource.ID3)
			{
				albumArtPath = GetID3AlbumArtPath(media);
				if (albumArtPath != String.Empty)
				{
					return albumArtPath;
				}
			}

			// get album art from album folder's Folder.jpg
			if (sourcePrefrence == AlbumArtSource.Auto ||
				sourcePrefrence == AlbumArtSource.Folder_jpg)
			{
				albumArtPath = GetFolder_jpgAlbumArtPath(media);
				if (albumArtPath != String.Empty)
				{
					return albumArtPath;
				}
			}

			// When no source yields a file, the result is null rather than empty, and
			// LoadTexture's loader call then fails inside its try block.
			albumArtPath = null;

            return albumArtPath;
		}

		/// <summary>
		/// Treats the first item of the album's playlist as the representative track whose art
		/// stands for the whole album.
		/// </summary>
		private string GetAlbumArt(string albumID)
		{
			string albumArtPath = null;
			if (albumID == null)
			{
				return albumArtPath;
			}

			IWMPPlaylist playlist = SingletonWMPlayer.Instance.GetAlbumPlaylist(albumID);
			if (playlist.count < 1)
			{
				return albumArtPath;
			}

			IWMPMedia media = playlist.get_Item(0);
			if (media == null)
			{
				return albumArtPath;
			}

			albumArtPath = GetAlbumArtPath(media);

			// Releases the COM references once the path has been obtained.
			if (Marshal.IsComObject(media)) Marshal.ReleaseComObject(media);
			if (Marshal.IsComObject(playlist)) Marshal.ReleaseComObject(playlist);

			return albumArtPath;
		}

		/// <summary>
		/// Looks for the file Windows Media writes beside the track, named AlbumArt_{collection
		/// ID}_Large.jpg. It needs the track to exist on disk and to carry a collection ID.
		/// </summary>
		private string GetWindowsMediaAlbumArtPath(IWMPMedia media)
		{
			string WMCollectionID = media.getItemInfo("WM/WMCollectionID");

			if (!File.Exists(media.sourceURL))
			{
				return String.Empty;
			}
			if (WMCollectionID == String.Empty)
			{
				return String.Empty;
			}

			FileInfo mediaFile = new FileInfo(media.sourceURL);
			string albumArtLocation = mediaFile.DirectoryName;
			albumArtLocation = Path.Combine(albumArtLocation, "AlbumArt_" + WMCollectionID + "_Large.jpg");
			if (File.Exists(albumArtLocation))
			{
				return albumArtLocation;
			}

			return String.Empty;
		}

		/// <summary>
		/// Builds a target jpg path from the album and artist tags and reuses an existing file
		/// there. Otherwise it extracts the embedded picture, trying the "image/jpeg" MIME type and
		/// then "image/jpg", and caches every outcome, failures included.
		/// </summary>
		private string GetID3AlbumArtPath(IWMPMedia media)
		{
			if (_triedID3.ContainsKey(media.sourceURL))
			{
			    return _triedID3[media.sourceURL] as string;
			}
			
			SSID3LibWrapperClass idc = new SSID3LibWrapperClass();
			string album = String.Empty;
			string artist = String.Empty;
			idc.ExtractAlbumName(media.sourceURL, out album);
			idc.ExtractArtistName(media.sourceURL, out artist);

			string albumArtLocation = CreateID3AlbumArtPath(media.sourceURL, album, artist);
			if (albumArtLocation == null || albumArtLocation == String.Empty)
			{
				_triedID3.Add(media.sourceURL, String.Empty);
                return String.Empty;
			}
			if (File.Exists(albumArtLocation))
			{
				_triedID3.Add(media.sourceURL, albumArtLocation);
				return albumArtLocation;
			}

			idc.ExtractImage(media.sourceURL, albumArtLocation, "image/jpeg");
			if (!File.Exists(albumArtLocation))
			{
				idc.ExtractImage(media.sourceURL, albumArtLocation, "image/jpg");
			}


			if (File.Exists(albumArtLocation))
			{
				// The extracted image is hidden so it does not show as a stray file in the album
				// folder.
				File.SetAttributes(albumArtLocation, FileAttributes.Hidden);
				_triedID3.Add(media.sourceURL, albumArtLocation);
				return albumArtLocation;
			}

			_triedID3.Add(media.sourceURL, String.Empty);
			return String.Empty;
		}

		/// <summary>
		/// Falls back to the Folder.jpg file in the track's own directory.
		/// </summary>
		private string GetFolder_jpgAlbumArtPath(IWMPMedia media)
		{
			//this will get Folder.jpg path from the album path.
			FileInfo mediaFile = new FileInfo(media.sourceURL);
			string albumArtLocation = mediaFile.DirectoryName;
			albumArtLocation = Path.Combine(albumArtLocation, "Folder.jpg");
			if (!File.Exists(albumArtLocation))
			{
				albumArtLocation = String.Empty;
                return albumArtLocation;
			}
            return albumArtLocation;
		}

		//CreateID3AlbumArtPath
		//returns the path of the album art.
		private string CreateID3AlbumArtPath(string sourceURL, string albumName, string artistName)
		{
			if (sourceURL == null)
			{
			    return String.Empty;
			}

			if (albumName == null || albumName == String.Empty)
			{
			    return CreateBasicAlbumArtPath(sourceURL);
			}

			string fileName = albumName;
			if (artistName != null && artistName != String.Empty)
			{
				fileName = fileName + " - " + artistName;
			}

			// replace invlid chars
			char[] invalidFileChars = Path.GetInvalidFileNameChars();
			foreach(char c in invalidFileChars)
			{
				fileName = fileName.Replace(c, '_');
			}

			FileInfo sourceFileInfo = new FileInfo(sourceURL);
			string newURLstr = sourceFileInfo .DirectoryName +  Path.DirectorySeparatorChar + fileName + ".jpg";
			// A path over 256 characters is trimmed from the end of the name: a 300-character path
			// gives length 48, so the result has 252 characters.
			if (newURLstr.Length > 256)
			{
				int length = newURLstr.Length + 4 - 256;
				newURLstr =  sourceFileInfo .DirectoryName +  Path.DirectorySeparatorChar;
				newURLstr += fileName.Substring(0, fileName.Length - length);
				newURLstr += ".jpg";
			}
			return newURLstr;
		}

		private string CreateBasicAlbumArtPath(string sourceURL)
		{
			if (sourceURL == null)
			    return String.Empty;

			// Appends .jpg to the whole media path, so song.mp3 becomes song.mp3.jpg.
			string newURLstr = sourceURL + ".jpg";
			if (newURLstr.Length > 256)
			{
				// This uses the same trimming as the ID3 path, cut from the media file's name.
				int length = newURLstr.Length + 4 - 256;
				FileInfo sourceFileInfo = new FileInfo(sourceURL);
				newURLstr =  sourceFileInfo .DirectoryName +  Path.DirectorySeparatorChar;
				newURLstr += sourceFileInfo.Name.Substring(0, sourceFileInfo.Name.Length - length);
				newURLstr += ".jpg";
			}
			return newURLstr;
		}
	}
}
