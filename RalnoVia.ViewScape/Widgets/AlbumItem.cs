using System;
using Microsoft.DirectX.Direct3D;
using RalnoVia.ViewScape.Services;
using System.Drawing;
using Microsoft.MediaPlayer.Interop;


namespace RalnoVia.ViewScape.Widgets
{
	public class AlbumItem : GridItem
	{
		#region Constants
		private const string _ALBUM_DEFAULT_FILE				= "SSBM_MusicScreen_DefaultAlbum";
		private const string _HIGHLIGHT_FILE					= "SSBM_PhotoScreen_Highlight";
		/// <summary>
		/// TimeSpan ticks are 100 ns each, so 10,000,000 ticks make the flash period.
		/// </summary>
		private const int _FLASH_TIME							= 10 * 1000 * 1000;	// 1 second
		/// <summary>
		/// Integer arithmetic gives 48 here and 96 for the maximum, so the highlight pulses between
		/// those alphas.
		/// </summary>
		private const int _MIN_FLASH_OPACITY					= 128 * 3 / 8;
		private const int _MAX_FLASH_OPACITY					= 128 * 6 / 8;
		#endregion
		#region Fields
		private string _albumName;
		private string _albumID;
		private int _highlightAlpha;
		private Animator _alphaAnimator;
		private string _queuedStateImage = string.Empty;
		#endregion
			
		#region Public Interface
		
		public AlbumItem(string albumID) : base()
		{
			_albumID = albumID;
			_albumName = SingletonWMPlayer.Instance.GetAlbumNameFromID(_albumID);
			
			//Set the default image for the album.  This will serve as a placeholder
			//until the artwork is officialy loaded.
			this.Background					= _ALBUM_DEFAULT_FILE;

			SingletonAlbumCache.Instance.Precache(_albumID);

			_alphaAnimator = new Animator(_MIN_FLASH_OPACITY, _MAX_FLASH_OPACITY);
			_alphaAnimator.AnimationSpan	= new TimeSpan(_FLASH_TIME);
		}

		public string AlbumArtPath
		{
			get
			{
				return this.Background;
			}
			set
			{
				this.Background = value;
			}
		}
		/// <summary>
		/// Gets/Sets the alpha value of the highlighted image when the item
		/// is in the selected state (Selected == true)
		/// </summary>
		public int HighlightAlpha
		{
			get
			{
				return _highlightAlpha;
			}
			set
			{
				// Out-of-range values are not clamped: 300 or -1 both become 0, a fully
				// transparent highlight.
				if(value < 0 || value > 255)
				{
					_highlightAlpha = 0;
					return;
				}
				_highlightAlpha = value;
			}
		}

		public string AlbumName
		{
			get
			{
				return _albumName;
			}
		}

		public string AlbumID
		{
			get
			{
				return _albumID;
			}
		}

		/// <summary>
		/// The image to render on top of the album for a queued state indicator
		/// </summary>
		public string QueuedStateImage
		{
			get
			{
				return _queuedStateImage;
			}
			set
			{
				// Null is stored as empty so the empty check in Render skips the overlay.
				_queuedStateImage = value != null ? value : string.Empty;
			}
		}

		public override void FrameMove(DateTime currentTime)
		{
			if(this.Selected == true)
			{
				// Oscillate depends only on the clock, not on a reset, so every selected item
				// pulses in step.
				this.HighlightAlpha = _alphaAnimator.Oscillate(currentTime);
				// Redraw every frame while selected, or the flash would freeze between other
				// updates.
				this.RaiseDirtyEvent();
			}

			base.FrameMove (currentTime);
		}

		public override void Render()
		{
			SSTexture tex;

			// first, update the art cache
			bool inCache = SingletonAlbumCache.Instance.Get(_albumID, out tex);
			if(!inCache || tex == null || tex.Tex == null)
			{
				// use standard album graphics as a placeholder while art is loading
				this.Background = _ALBUM_DEFAULT_FILE;
			}
			else
			{
				// Clearing the background keeps base.Render from drawing the placeholder under the
				// loaded art.
				this.Background = string.Empty;
			}

			// draw bg
			base.Render();

			// draw album art if it's available
			Rectangle drawarea = new Rectangle(0, 0, this.Bounds.Width, this.Bounds.Height);
			if(inCache && tex != null && tex.Tex != null)
				DrawTextureToScale(tex, drawarea, Color.FromArgb(WindowAlpha, Color.White), true);

			if(_queuedStateImage != string.Empty)
			{
				Rectangle bounds = this.Bounds;
				Rectangle queueDrawArea = new Rectangle();
				// Queue icon takes the bottom-right third, pulled in by a twentieth: 120x90 bounds
				// give 40x30 at (74,56).
				queueDrawArea.X = bounds.Width - bounds.Width / 3;
				queueDrawArea.Y = bounds.Height - bounds.Height / 3;
				queueDrawArea.Width = bounds.Width / 3;
				queueDrawArea.Height = bounds.Height / 3;
				queueDrawArea.Offset(-bounds.Width / 20, -bounds.Height / 20);
				DrawFileToScale(_queuedStateImage, queueDrawArea, true);
			}

			// if selected, draw highlight
			if(!this.Selected) return;
			// Reuses tex; the highlight is drawn last so it lies over the art and the queue icon.
			CacheStatus status = SingletonSkinLayer.Instance.Get(_HIGHLIGHT_FILE, BaseUri, out tex);
			if(status != CacheStatus.Found || tex == null) return;
			DrawTexture(tex, drawarea, Color.FromArgb(_highlightAlpha,255,255,255), true, true, ImageAngle.None, false, false);
		}

		#endregion
	}
}
