/*
 * Places a Windows Media Player control inside a panel over a web browser and keeps its layout in
 * step with the browser. Positions are given in a virtual 1024 by 768 space and scaled to the
 * largest 4:3 area of the browser's client size. With no explicit rectangle, a default box in the
 * lower-left area is sized by media type. Full screen fills the browser client area and disables
 * the document host's keyboard handling. Size, play-state and visibility changes all re-run the
 * Rectangle setter, and a keyboard hook callback toggles full screen with Enter.
 */
namespace RalnoVia.MCEEmulation
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using AxSHDocVw;
	using Microsoft.MediaPlayer.Interop;
	using Microsoft.Win32;
	using RalnoVia.Util.Helpers;

	public class WMPViewPort : ISharedViewPort, ICustomViewPort, IDisposable
	{
		private WindowsMediaPlayer _playerOcx;
		private NotSelectableRemoteMediaPlayer _playerControl;
		private Panel _playerHolder;
		private CustomAxWebBrowser _browser;
		private IRectangle _rect;

		private bool _visible = false;
		private bool _inFullScreen = false;

		private Delegates.KeyboardHookHandler _keyboardHookHandler;
		private IntPtr _keyboardHook = IntPtr.Zero;
		private bool _canGoWindowedWithEnter = false;

		private DocHostUIHandlerImpl _handler;
		/// <summary>
		/// The panel counts as focused exactly when its BackColor equals _focusColor, which
		/// KeyboardHook tests.
		/// </summary>
		public static Color _focusColor = Color.White;
		public static Color _blurColor = Color.FromArgb(11, 57, 110);
		public event RalnoVia.Util.Helpers.Delegates.EmptyHandler VisibleChanged;

		/// <summary>
		/// Starts from full width with height at 3/4 of it, and switches to full height when the
		/// browser is wider than 4:3 by more than 0.01. For example, 1600x900 (ratio 1.78) gives
		/// 1200x900, while 800x800 gives 800x600.
		/// </summary>
		private void GetWidthAndHeight(out int height, out int width)
		{
			height = 3 * this._browser.ClientSize.Width / 4;
			width = this._browser.ClientSize.Width;
			if ((double)this._browser.ClientSize.Width / (double)this._browser.ClientSize.Height - (double)4 / 3 > 0.01)
			{
				height = this._browser.ClientSize.Height;
				width = (4 * height) / 3;
			}
		}

		public bool InFullScreen
		{
			get
			{
				return this._inFullScreen;
			}
			// Entering full screen also shows the view port and focuses the browser; calling the
			// size handler afterwards applies the new layout in either direction.
			set
			{
				this._inFullScreen = value;
				this._handler.EnableKeyboard = !value;
				if (value)
				{
					this.Visible = true;
					this._browser.Focus();
				}
				this._browser_SizeChanged(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Focus and Blur change only the panel colour, which is the focus state the keyboard hook
		/// reads.
		/// </summary>
		public void Focus()
		{
			this._playerHolder.BackColor = WMPViewPort._focusColor;
		}

		public void Blur()
		{
			this._playerHolder.BackColor = WMPViewPort._blurColor;
		}

		public IRectangle Rectangle
		{
			// With no stored rectangle, the panel's pixel bounds are scaled back into 1024x768; a
			// panel at left 300 in a 1200-wide area gives 256. A stored rectangle is returned as
			// it was set.
			get
			{
				int height, width;
				if (this._rect == null)
				{
					this.GetWidthAndHeight(out height, out width);
					return new WMPRectangle()
					{
						Left = this._playerHolder.Left * 1024 / width,
						Top = this._playerHolder.Top * 768 / height,
						Width = this._playerHolder.Width * 1024 / width,
						Height = this._playerHolder.Height * 768 / height
					};
				}
				return this._rect;
			}
			set
			{
				// The rectangle is stored before the full-screen check, so leaving full screen
				// lays out from it again.
				this._rect = value;
				if (this._inFullScreen)
				{
					this._playerHolder.Region = null;
					this._playerHolder.Bounds = this._browser.ClientRectangle;
					this._playerControl.Bounds = this._browser.ClientRectangle;
					return;
				}
				this._canGoWindowedWithEnter = false;
				// Uses the default lower-quarter box: 1/8 by 1/6 of the 4:3 area for audio, 2/9 by
				// 3/13 otherwise. If the media type can't be read, it falls back to video.
				if (this._rect == null || this._selfManaged)
				{
					if (this._visible)
					{
						int height, width;
						string mediaType = "video";
						try
						{
							mediaType = this._playerOcx.currentMedia.getItemInfo("MediaType");
						}
						catch
						{
						}
						this.GetWidthAndHeight(out height, out width);
						if (mediaType.ToLower() == "audio")
						{
							this._playerHolder.Bounds = new Rectangle(this._browser.ClientRectangle.Left + width / 16, this._browser.ClientRectangle.Top + 3 * height / 4, width / 8, height / 6);
						}
						else
						{
							this._playerHolder.Bounds = new Rectangle(this._browser.ClientRectangle.Left + width / 25, this._browser.ClientRectangle.Top + 3 * height / 4, 2 * width / 9, 3 * height / 13);
						}
						this.PositionPlayer();
						return;
					}
				}
				else
				{
					// A negative width or height is replaced with 512 or 384 virtual units,
					// written into the caller's rectangle object itself.
					if (this._rect.Width < 0)
					{
						this._rect.Width = 512;
					}
					if (this._rect.Height < 0)
					{
						this._rect.Height = 384;
					}
					if (this._rect.Width < 0)
					{
						this._rect.Width = 1024;
					}
					if (this._rect.Height < 0)
					{
						this._rect.Height = 768;
					}
					if (this._visible)
					{
						int height, width;
						this.GetWidthAndHeight(out height, out width);
						// Scales virtual units into pixels; Left 512 in a 1200-wide area gives
						// 600.
						this._playerHolder.Bounds = new Rectangle(value.Left * width / 1024, value.Top * height / 768, value.Width * width / 1024, value.Height * height / 768);
						this.PositionPlayer();
					}
				}
			}
		}

		/// <summary>
		/// Insets the player by 4 virtual units per side, capped at half the panel, so 1200 px wide
		/// gives a 4 px border. The loop unions four rectangles that step from tall-narrow to
		/// wide-short, clipping 3 px bevelled corners so the panel colour shows as a frame.
		/// </summary>
		private void PositionPlayer()
		{
			int height, width;
			this.GetWidthAndHeight(out height, out width);
			int xborder = width * 4 / 1024;
			int yborder = height * 4 / 768;
			if (2 * xborder > this._playerHolder.Width)
			{
				xborder = this._playerHolder.Width / 2;
			}
			if (2 * yborder > this._playerHolder.Height)
			{
				yborder = this._playerHolder.Height / 2;
			}
			this._playerControl.Bounds = new Rectangle(xborder, yborder, this._playerHolder.Width - 2 * xborder, this._playerHolder.Height - 2 * yborder);
			// With a border under 3 px, the bevel would reach into the player, so no region is
			// applied.
			if (yborder < 3 || xborder < 3)
			{
				this._playerHolder.Region = null;
				return;
			}
			Region region = new Region();
			region.MakeEmpty();
			int borderWidth = 3;
			for (int i = 0; i < borderWidth + 1; i++)
			{
				region.Union(new Rectangle(i, borderWidth - i, this._playerHolder.Width - 2 * i, this._playerHolder.Height - 2 * (borderWidth - i)));
			}
			this._playerHolder.Region = region;
		}

		public bool Visible
		{
			get
			{
				return this._visible;
			}
			// Setting the current value returns early, so VisibleChanged fires only on real
			// changes and before the layout update. Hiding also leaves full screen. Exceptions are
			// logged, not thrown.
			set
			{
				try
				{
					if (this._visible == value)
					{
						return;
					}
					this._visible = value;
					if (this.VisibleChanged != null)
					{
						Delegates.ProcessInvocationList(this.VisibleChanged.GetInvocationList());
					}
					if (!value && this._inFullScreen)
					{
						this.InFullScreen = false;
					}
					this._browser_SizeChanged(null, EventArgs.Empty);
					this._playerHolder.Visible = this._playerControl.Visible = value;
				}
				catch (Exception ex)
				{
					Logging.LogUnhandledException("WMPViewPort::Visible", ex);
				}
			}
		}

		public void GoToFullScreen()
		{
			this.InFullScreen = true;
		}

		/// <summary>
		/// While the view port is visible, the player control follows the browser's visibility.
		/// </summary>
		private void _browser_VisibleChanged(object sender, EventArgs e)
		{
			if (this.Visible)
			{
				this._playerControl.Visible = this._browser.Visible;
			}
		}

		/// <summary>
		/// Acts only when nCode is 0, on key-down (bit 31 clear) without Alt (bit 29 clear), and
		/// while the browser has focus. Enter from windowed mode enters full screen and arms
		/// _canGoWindowedWithEnter; in full screen, Enter leaves only when armed, and the Rectangle
		/// setter disarms it. Arrow keys blur a focused panel. Every key is passed to the next
		/// hook.
		/// </summary>
		private int KeyboardHook(int nCode, Keys wParam, int lParam)
		{
			if (this._playerHolder.BackColor == WMPViewPort._focusColor || this._inFullScreen)
			{
				if (this.Visible && nCode == 0 && ((lParam & 0x20000000) == 0 && (lParam & 0x80000000) == 0))
				{
					if (this._browser.Focused || this._browser.ContainsFocus)
					{
						if (wParam == Keys.Enter || wParam == Keys.Return)
						{
							if (!this.InFullScreen)
							{
								this._canGoWindowedWithEnter = true;
							}
							if (this.InFullScreen && this._canGoWindowedWithEnter || !this.InFullScreen)
							{
								this.InFullScreen = !this.InFullScreen;
							}
						}
					}
				}
			}
			if (this._playerHolder.BackColor == WMPViewPort._focusColor && this.Visible && nCode == 0 && ((lParam & 0x20000000) == 0 && (lParam & 0x80000000) == 0))
			{
				if (this._browser.Focused || this._browser.ContainsFocus)
				{
					if (wParam == Keys.Up || wParam == Keys.Down || wParam == Keys.Left || wParam == Keys.Right)
					{
						this.Blur();
						this._browser.Focus();
					}
				}
			}
			return Win32.CallNextHookEx(this._keyboardHook, nCode, wParam, lParam);
		}

		/// <summary>
		/// Blurs the panel when a page load reports completion, with progress at -1 or at its
		/// maximum.
		/// </summary>
		private void _browser_ProgressChange(object sender, DWebBrowserEvents2_ProgressChangeEvent e)
		{
			if (e.progress == -1 || e.progress == e.progressMax)
			{
				this.Blur();
			}
		}

		private void _browser_SizeChanged(object sender, EventArgs ea)
		{
			if (!this._visible)
			{
				return;
			}
			this.Rectangle = this._rect;
		}

		/// <summary>
		/// Re-lays out on every state change because the default box depends on media type, then
		/// leaves full screen once playback is ready, stopped or ended.
		/// </summary>
		private void _player_PlayStateChange(int NewState)
		{
			this.Rectangle = this._rect;
			if (!this._inFullScreen)
			{
				return;
			}
			if (this._playerOcx.playState == WMPPlayState.wmppsReady || this._playerOcx.playState == WMPPlayState.wmppsStopped || this._playerOcx.playState == WMPPlayState.wmppsMediaEnded)
			{
				this.InFullScreen = false;
			}
		}

		private bool _selfManaged;
		private _WMPOCXEvents_PlayStateChangeEventHandler _playStateChangeEventHandler;
		/// <summary>
		/// Detaches the play-state handler and removes the keyboard hook, zeroing the handle so a
		/// repeated call skips the unhook.
		/// </summary>
		public void Dispose()
		{
			this._playerOcx.PlayStateChange -= this._playStateChangeEventHandler;
			if (this._keyboardHook != IntPtr.Zero)
			{
				Win32.UnhookWindowsHookEx(this._keyboardHook);
				this._keyboardHook = IntPtr.Zero;
			}
		}
	}
}
