/*
 * Exposes the current playback of a Windows Media Player control through an experience interface.
 * Position, play rate, play state and media type are translated on every read between the player's
 * units and enums and the program's PlayRate, PlayState and MediaType values, and nothing is
 * cached. Metadata comes from the player's current media item. MediaProperty maps well-known names
 * onto player attribute names, and MediaProperties combines the raw attribute list with that
 * mapped set. Full-screen requests are forwarded to the media center object.
 */
namespace RalnoVia.MCEEmulation
{
	using System;
	using Microsoft.MediaPlayer.Interop;
	using System.Collections;
	public class WMPExperience : IExperience, IDisposable
	{
		private WindowsMediaPlayer _player = null;
		private CustomAxWebBrowser _browser = null;
		private IMediaCenter _mediaCenter = null;

		public WMPExperience(WindowsMediaPlayer player, CustomAxWebBrowser browser, IMediaCenter mediaCenter)
		{
			_player = player;
			_browser = browser;
			_mediaCenter = mediaCenter;
		}

		/// <summary>
		/// The getter rounds seconds before multiplying, so 12.6 s reads as 13000, never 12600. The
		/// setter divides milliseconds by 1000 and swallows any exception from the player, leaving
		/// the position unchanged.
		/// </summary>
		public int MediaPosition
		{
			get
			{
				return (int)Math.Round(this._player.controls.currentPosition) * 1000;
			}
			set
			{
				try
				{
					this._player.controls.currentPosition = Convert.ToDouble(value, System.Globalization.NumberFormatInfo.InvariantInfo) / 1000.0;
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Built in two passes: first every attribute the media reports under its own name, then
		/// the thirteen fixed names resolved through MediaProperty. A name can therefore appear
		/// twice with different values. The entries are WMPExProperty instances returned in an
		/// object array.
		/// </summary>
		public object[] MediaProperties
		{
			get
			{
				ArrayList props = new ArrayList();
				for (int i = 0; i < this._player.currentMedia.attributeCount; i++)
				{
					string name = this._player.currentMedia.getAttributeName(i);
					string val = this._player.currentMedia.getItemInfo(name);
					props.Add(new WMPExProperty(name, val));
				}
				string[] extraProps = new string[]{
					"ChapterTitle",
					"Duration",
					"MPAARating",
					"Title",
					"AlbumArtist",
					"AlbumTitle",
					"Label",
					"ReleaseDate",
					"TrackArtist",
					"TrackComposer",
					"TrackDuration",
					"TrackNumber",
					"TrackTitle"
				};
				foreach (string prop in extraProps)
				{
					props.Add(new WMPExProperty(prop, this.MediaProperty(prop)));
				}
				return (object[])props.ToArray(typeof(object));
			}
		}

		/// <summary>
		/// Returns null with no current media. Mapped names read their mapped attribute, for
		/// example "TrackArtist" reads "Author". Names that break out of the switch, and any
		/// unlisted name, are read as an attribute of the same name, so "Title" and "TrackTitle"
		/// both read "Title".
		/// </summary>
		public string MediaProperty(string propertyName)
		{
			if (this._player.currentMedia == null)
			{
				return null;
			}
			switch (propertyName)
			{
				case "ChapterTitle":
					break;
				case "Duration":
					// Unrounded seconds as text, whereas TrackDuration rounds to whole seconds
					// first.
					return this._player.currentMedia.duration.ToString();
				case "MPAARating":
				case "Title":
				case "AlbumArtist":
					break;
				case "AlbumTitle":
					return this._player.currentMedia.getItemInfo("WM/AlbumTitle");
				case "Label":
				case "ReleaseDate":
					break;
				case "TrackArtist":
					return this._player.currentMedia.getItemInfo("Author");
				case "TrackComposer":
					break;
				case "TrackDuration":
					return ((int)Math.Round(this._player.currentMedia.duration)).ToString();
				case "TrackNumber":
					return this._player.currentMedia.getItemInfo("WM/TrackNumber");
				case "TrackTitle":
					return this._player.currentMedia.getItemInfo("Title");
			}
			return this._player.currentMedia.getItemInfo(propertyName);
		}

		/// <summary>
		/// Collapses player states onto Stop, Pause and Play plus the fastest scan rates. Any
		/// forward scan reports FF3 and any reverse scan reports Rewind3; unlisted states report
		/// Stop.
		/// </summary>
		public int PlayRate
		{
			get
			{
				switch (this._player.playState)
				{
					case WMPPlayState.wmppsUndefined:
					case WMPPlayState.wmppsMediaEnded:
					case WMPPlayState.wmppsStopped:
					case WMPPlayState.wmppsReady:
						return (int)RalnoVia.MCEEmulation.PlayRate.Stop;
					case WMPPlayState.wmppsPaused:
						return (int)RalnoVia.MCEEmulation.PlayRate.Pause;
					case WMPPlayState.wmppsPlaying:
					case WMPPlayState.wmppsBuffering:
					case WMPPlayState.wmppsWaiting:
					case WMPPlayState.wmppsTransitioning:
					case WMPPlayState.wmppsReconnecting:
						return (int)RalnoVia.MCEEmulation.PlayRate.Play;
					case WMPPlayState.wmppsScanForward:
						return (int)RalnoVia.MCEEmulation.PlayRate.FF3;
					case WMPPlayState.wmppsScanReverse:
						return (int)RalnoVia.MCEEmulation.PlayRate.Rewind3;
					default:
						return (int)RalnoVia.MCEEmulation.PlayRate.Stop;
				}
			}
			// The player has no graded speeds, so all three rewind rates call fastReverse, all
			// three fast-forward rates call fastForward, and slow motion plays at normal speed.
			// Values outside the listed rates do nothing.
			set
			{
				switch ((PlayRate)value)
				{
					case RalnoVia.MCEEmulation.PlayRate.Stop:
						this._player.controls.stop();
						break;
					case RalnoVia.MCEEmulation.PlayRate.Pause:
						this._player.controls.pause();
						break;
					case RalnoVia.MCEEmulation.PlayRate.Rewind1:
					case RalnoVia.MCEEmulation.PlayRate.Rewind2:
					case RalnoVia.MCEEmulation.PlayRate.Rewind3:
						this._player.controls.fastReverse();
						break;
					case RalnoVia.MCEEmulation.PlayRate.SlowMotion1:
					case RalnoVia.MCEEmulation.PlayRate.SlowMotion2:
					case RalnoVia.MCEEmulation.PlayRate.SlowMotion3:
						this._player.controls.play();
						break;
					case RalnoVia.MCEEmulation.PlayRate.Play:
						this._player.controls.play();
						break;
					case RalnoVia.MCEEmulation.PlayRate.FF1:
					case RalnoVia.MCEEmulation.PlayRate.FF2:
					case RalnoVia.MCEEmulation.PlayRate.FF3:
						this._player.controls.fastForward();
						break;
				}
			}
		}

		/// <summary>
		/// Scanning, waiting and reconnecting count as Playing, and transitioning counts as
		/// Media_Changed; only a state outside the listed ones gives Undefined.
		/// </summary>
		public int PlayState
		{
			get
			{
				switch (this._player.playState)
				{
					case WMPPlayState.wmppsBuffering:
						return (int)RalnoVia.MCEEmulation.PlayState.Buffering;
					case WMPPlayState.wmppsStopped:
					case WMPPlayState.wmppsReady:
						return (int)RalnoVia.MCEEmulation.PlayState.Stopped;
					case WMPPlayState.wmppsPaused:
						return (int)RalnoVia.MCEEmulation.PlayState.Paused;
					case WMPPlayState.wmppsPlaying:
					case WMPPlayState.wmppsScanForward:
					case WMPPlayState.wmppsScanReverse:
					case WMPPlayState.wmppsWaiting:
					case WMPPlayState.wmppsReconnecting:
						return (int)RalnoVia.MCEEmulation.PlayState.Playing;
					case WMPPlayState.wmppsMediaEnded:
						return (int)RalnoVia.MCEEmulation.PlayState.Finished;
					case WMPPlayState.wmppsTransitioning:
						return (int)RalnoVia.MCEEmulation.PlayState.Media_Changed;
					case WMPPlayState.wmppsUndefined:
						return (int)RalnoVia.MCEEmulation.PlayState.Stopped;
					default:
						return (int)RalnoVia.MCEEmulation.PlayState.Undefined;
				}
			}
		}

		/// <summary>
		/// Audio goes to the previous item within its first second and otherwise restarts. Other
		/// media goes to the previous item within the first 7 seconds and otherwise steps back 7,
		/// so 20 s becomes 13 s.
		/// </summary>
		public void SkipBack()
		{
			string type = this._player.currentMedia.getItemInfo("MediaType");
			if (type.ToLower() == "audio")
			{
				if (this._player.controls.currentPosition < 1.0)
				{
					this._player.controls.previous();
				}
				else
				{
					this._player.controls.currentPosition = 0.0;
				}
			}
			else
			{
				if (this._player.controls.currentPosition < 7.0)
				{
					this._player.controls.previous();
				}
				else
				{
					this._player.controls.currentPosition -= 7;
				}
			}
		}

		/// <summary>
		/// Audio jumps to its duration, that is its end; other media moves ahead 7 seconds.
		/// </summary>
		public void SkipForward()
		{
			string type = this._player.currentMedia.getItemInfo("MediaType");
			if (type.ToLower() == "audio")
			{
				this._player.controls.currentPosition = this._player.currentMedia.duration;
			}
			else
			{
				this._player.controls.currentPosition += 7;
			}
		}

		/// <summary>
		/// Compares the MediaType attribute case-insensitively; playlist, other and any
		/// unrecognised value all give Unknown.
		/// </summary>
		public int Type
		{
			get
			{
				string mediaType = this._player.currentMedia.getItemInfo("MediaType");
				if (mediaType.ToLower() == "audio")
				{
					return (int)MediaType.Audio;
				}
				else if (mediaType.ToLower() == "video")
				{
					return (int)MediaType.Video;
				}
				else if (mediaType.ToLower() == "playlist")
				{
					return (int)MediaType.Unknown;
				}
				else if (mediaType.ToLower() == "radio")
				{
					return (int)MediaType.Radio;
				}
				else if (mediaType.ToLower() == "other")
				{
					return (int)MediaType.Unknown;
				}

				return (int)MediaType.Unknown;
			}
		}

		public void GoToFullScreen()
		{
			this._mediaCenter.GoToFullScreen();
		}

		public void Dispose()
		{
		}
	}
}
