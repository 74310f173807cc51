/*
 * Extends the hosted Internet Explorer browser control to scale each loaded page to fit its window
 * and to hide redraw flicker while navigating. When a navigation completes, the visible client
 * area is copied into a stretched picture box that covers the control until the document finishes.
 * Navigation also sets a pending-zoom flag; later browser events retry the zoom until one
 * succeeds, and each size change zooms again. Each successful zoom reports its scale factor to
 * onScaleEvent subscribers.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using AxSHDocVw;
using mshtml;

using RalnoVia.Util.Helpers;

namespace RalnoVia.MCEEmulation
{
	public class CustomAxWebBrowser:AxSHDocVw.AxWebBrowser
	{
		private System.Windows.Forms.PictureBox _background = null;
		private bool _canZoom = false;

		/// <summary>
		/// Handlers are kept in fields so that Dispose can unsubscribe the same delegate instances
		/// it subscribed.
		/// </summary>
		private AxSHDocVw.DWebBrowserEvents2_NavigateComplete2EventHandler _navComplete = null;
		private AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler _docComplete = null;
		private System.EventHandler _downloadBegin = null;
		private System.EventHandler _downloadComplete = null;

		public event onScaleEventHandler onScaleEvent;

		public CustomAxWebBrowser():base()
		{
			SetStyle(ControlStyles.DoubleBuffer , true); // Paint through an off-screen buffer
			SetStyle(ControlStyles.UserPaint , true); // The control paints itself
			SetStyle(ControlStyles.AllPaintingInWmPaint , true); // Set all painting is done in the WM_PAINT message

			_navComplete = new AxSHDocVw.DWebBrowserEvents2_NavigateComplete2EventHandler(CustomAxWebBrowser_NavigateComplete2);
			_docComplete = new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(CustomAxWebBrowser_DocumentComplete);
			_downloadBegin = new System.EventHandler(CustomAxWebBrowser_DownloadBegin);
			_downloadComplete = new System.EventHandler(CustomAxWebBrowser_DownloadComplete);

			NavigateComplete2 += _navComplete;
			DocumentComplete += _docComplete;
			DownloadBegin += _downloadBegin;
			DownloadComplete += _downloadComplete;
			ProgressChange += new AxSHDocVw.DWebBrowserEvents2_ProgressChangeEventHandler(CustomAxWebBrowser_ProgressChange);

			ResizeRedraw = false;

			// Starts hidden; ShowBackground fills it with a snapshot and shows it, and
			// HideBackground hides it again.
			_background= new RalnoVia.Windows.Forms.DoubleBufferPictureBox();
			_background.SizeMode = PictureBoxSizeMode.StretchImage;
			_background.Visible = false;
			_background.Dock = DockStyle.Fill;
			_background.BackColor = Color.Transparent;
			Controls.Add(_background);

			UpdateStyles();
		}

		protected override void WndProc(ref Message m)
		{
			// These two message codes are not passed to the base control; the window area is
			// marked valid instead, so it is not asked to redraw it again.
			if(m.Msg == 0x14 || m.Msg == 0x0F)
			{
				RalnoVia.Util.Helpers.Win32.ValidateRect(Handle, IntPtr.Zero);
			}
			else
			{
				base.WndProc(ref m);
			}
		}

		/// <summary>
		/// Returns false, changing nothing, while there is no document or body.
		/// </summary>
		public bool Zoom()
		{
			bool rc = false;
			mshtml.IHTMLDocument2 doc = (mshtml.IHTMLDocument2) Document;
			if(doc != null)
			{
				if(doc.body != null)
				{
					//desired width of page is 1024: width = scale * DisplayRect.Width
					float toFit = ClientSize.Width/1024f;
					// Fits by width unless the client area is wider than 4:3 by more than 0.01, in
					// which case it fits by height. For 800x600, the ratio is exactly 4:3, so the
					// scale is 800/1024 = 0.78125. For 1280x720, the ratio is 1.778, so the scale
					// is 720/768 = 0.9375.
					if(((double)ClientSize.Width/(double)ClientSize.Height - (double)4/(double)3 > 0.01))
					{
						toFit = ClientSize.Height/768f;
					}
					doc.body.style.setAttribute("zoom", toFit, 1);

					if(onScaleEvent != null)
					{
						// Each subscriber is called on its own, so one that throws is logged and
						// the rest still run.
						foreach(onScaleEventHandler oseh in onScaleEvent.GetInvocationList())
						{
							try
							{
								oseh(toFit);
							}
							catch(Exception ex)
							{
								AppException.PrintException(ex);
							}
						}
					}
					rc = true;
				}
			}

			return rc;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				RalnoVia.Windows.Forms.Helpers.DisposeImage(_background);
				if(_background != null) 
				{
					_background.Dispose();
					_background = null;
				}

				NavigateComplete2 -= _navComplete;
				DocumentComplete -= _docComplete;
				DownloadBegin -= _downloadBegin;
				DownloadComplete -= _downloadComplete;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// A zero width or height is skipped because a Bitmap cannot have a zero dimension.
		/// </summary>
		private void ShowBackground()
		{
			if(ClientSize.Width == 0 || ClientSize.Height == 0) return;

			_background.SendToBack();

			//Calculate the new background					
			System.Drawing.Bitmap bm = null;
			System.Drawing.Graphics src = CreateGraphics();
			bm = new System.Drawing.Bitmap(ClientSize.Width, ClientSize.Height);
			System.Drawing.Graphics dest = System.Drawing.Graphics.FromImage(bm);

			IntPtr srcdc = src.GetHdc();
			IntPtr destdc = dest.GetHdc();

			// Copies the control's current on-screen pixels into the new bitmap.
			RalnoVia.Util.Helpers.Win32.BitBlt(destdc, 0, 0, ClientSize.Width, ClientSize.Height, srcdc, 0, 0, ((uint)(((uint)13369376)))); 

			src.ReleaseHdc(srcdc);
			dest.ReleaseHdc(destdc);

			if(null != src)
			{
				src.Dispose();
				src=null;
			}
			if(null != dest)
			{
				dest.Dispose();
				dest = null;
			}

			// The previous snapshot image is released before it is replaced.
			RalnoVia.Windows.Forms.Helpers.DisposeImage(_background);
			_background.Image=bm;
			_background.Size=ClientSize;
			_background.Visible = true;
		}
		private void HideBackground()
		{
			_background.Visible = false;
			Refresh();
		}

		#region Scale Update
		private void CustomAxWebBrowser_ProgressChange(object sender, DWebBrowserEvents2_ProgressChangeEvent e)
		{
			// Keeps retrying until a zoom succeeds, then clears the flag. A progress value of -1
			// forces one more zoom regardless of the flag.
			if(_canZoom)
			{	
				_canZoom = !Zoom();
			}
			if(e.progress == -1)
			{
				Zoom();
			}
		}

		protected override void OnSizeChanged(System.EventArgs e)
		{
			// The zoom only runs once the underlying ActiveX control exists.
			if(GetOcx() != null)
			{
				Zoom();
			}
			Refresh();

			base.OnSizeChanged (e);
		}
		#endregion

		#region no flicker when navigating
		private void CustomAxWebBrowser_NavigateComplete2(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateComplete2Event e)
		{
			ShowBackground();
			// The new page has not been scaled yet, so a zoom is now pending.
			_canZoom = true;
		}

		private void CustomAxWebBrowser_DocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
		{
			if(_canZoom)
			{	
				_canZoom = !Zoom();
			}
			// The snapshot is removed after a last zoom attempt, revealing the loaded page.
			HideBackground();
		}
		private void CustomAxWebBrowser_DownloadBegin(object sender, System.EventArgs e)
		{
			if(_canZoom)
			{
				_canZoom = !Zoom();
			}
		}
		private void CustomAxWebBrowser_DownloadComplete(object sender, System.EventArgs e)
		{
			if(_canZoom)
			{
				_canZoom = !Zoom();
			}
		}
		#endregion
	}
}
