/*
 * Static WinForms helpers for keeping a form at a fixed client aspect ratio, loading embedded
 * images and scaling fonts. Others move, size, show, hide and restack controls through
 * SetWindowPos with redraw suppressed, so callers can make several changes and repaint once. Every
 * NoUpdate method ends in SetWindowPosNoUpdate or SetWindowZOrderNoUpdate, which do nothing unless
 * CheckControl accepts the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using RalnoVia.Util;
using RalnoVia.Util.Helpers;

namespace RalnoVia.Windows.Forms {
	[System.ComponentModel.DesignerCategory("Code")]
	public sealed class Helpers {
		/// <summary>
		/// Width follows client height: with base 4:3, client height 300 and 16 px of border, the
		/// width becomes 16 + 300*4/3 = 416; minimized and maximized forms are left alone.
		/// </summary>
		public static void FixAspectRatio(Form resizeMe, int baseWidth, int baseHeight) {
			if ((resizeMe == null) || (resizeMe.WindowState != FormWindowState.Normal))
				return;

			int borderWidth = resizeMe.Size.Width - resizeMe.ClientSize.Width;
			resizeMe.Width = borderWidth + ((resizeMe.ClientSize.Height * baseWidth) / baseHeight);
		}

		/// <summary>
		/// Handles a WM_SIZING message: LParam points at the proposed window rectangle, which is
		/// rewritten in place so the window takes the corrected size.
		/// </summary>
		public static void FixAspectRatio(ref Message msg, Form resizeMe, int baseWidth, int baseHeight) {
			if ((resizeMe == null) || (msg.HWnd != resizeMe.Handle) || (msg.Msg != (int)WM.SIZING) || (resizeMe.WindowState != FormWindowState.Normal))
				return;

			RECT rectResize = (RECT)System.Runtime.InteropServices.Marshal.PtrToStructure(msg.LParam, typeof(RECT));
			int borderHeight = resizeMe.Size.Height - resizeMe.ClientSize.Height;
			int borderWidth = resizeMe.Size.Width - resizeMe.ClientSize.Width;

			int iHeightNew;
			int iWidthNew;
			int iWidthResize;
			int iHeightResize;

			// Codes 6 and 3 let the height set the width by moving the right edge; 1, 2, 7 and 8
			// let the width set the height by moving the bottom; 4 and 5 move the top instead; any
			// other code writes the rectangle back unchanged.
			if (((int)msg.WParam == 6) || ((int)msg.WParam == 3)) {
				iHeightNew = rectResize.Bottom - rectResize.Top - borderHeight;
				iWidthNew = ((baseWidth * iHeightNew) / baseHeight) + borderWidth;
				rectResize.Right = rectResize.Left + iWidthNew;
			}
			else if (((int)msg.WParam == 1) || ((int)msg.WParam == 2) || ((int)msg.WParam == 7) || ((int)msg.WParam == 8)) {
				iWidthResize = rectResize.Right - rectResize.Left - borderWidth;
				iHeightResize = ((baseHeight * iWidthResize) / baseWidth) + borderHeight;
				rectResize.Bottom = rectResize.Top + iHeightResize;
			}
			else if (((int)msg.WParam == 4) || ((int)msg.WParam == 5)) {
				iWidthResize = rectResize.Right - rectResize.Left - borderWidth;
				iHeightResize = ((baseHeight * iWidthResize) / baseWidth) + borderHeight;
				rectResize.Top = rectResize.Bottom - iHeightResize;
			}

			System.Runtime.InteropServices.Marshal.StructureToPtr(rectResize, msg.LParam, true);
		}



		/// <summary>
		/// The resource name is the namespace of o's type followed directly by s, looked up in the
		/// calling assembly, so s supplies the separating dot, as in ".Images.up.png".
		/// </summary>
		public static Image GetResourceImage(string s, object o) {
			return Image.FromStream(Assembly.GetCallingAssembly().GetManifestResourceStream(o.GetType().Namespace + s));
		}

		/// <summary>
		/// Disposes the image but leaves it assigned to the picture box.
		/// </summary>
		public static void DisposeImage(PictureBox pbIn) {
			if (pbIn != null && pbIn.Image != null)
				pbIn.Image.Dispose();
		}

		static bool CheckControl(Control c) {
			return ((c != null) && c.Handle != IntPtr.Zero && c.IsHandleCreated && !c.Disposing && !c.IsDisposed);
		}

		// Funcitons which don't update the screen immediately
		public static void SetWindowPosNoUpdate(Control c, int iX, int iY, int iCX, int iCY, SWP swpFlags) {
			// Adds flags that suppress activation, z-order changes, WM_WINDOWPOSCHANGING, erasing
			// and redraw, so the caller must invalidate or repaint afterwards; swpFlags adds show,
			// hide, no-move or no-size.
			if (!CheckControl(c))
				return;

			Win32.SetWindowPos(c.Handle, IntPtr.Zero, iX, iY, iCX, iCY,
				swpFlags | SWP.NOACTIVATE | SWP.NOCOPYBITS | SWP.NOOWNERZORDER | SWP.NOSENDCHANGING
				| SWP.NOZORDER | SWP.DEFERERASE | SWP.NOREDRAW);
		}

		public static void SetWindowZOrderNoUpdate(Control c, IntPtr ip) {
			if (!CheckControl(c))
				return;

			// ip is the window to insert after; position and size are kept.
			Win32.SetWindowPos(c.Handle, ip, 0, 0, 0, 0, SWP.DEFERERASE | SWP.NOACTIVATE | SWP.NOCOPYBITS
				| SWP.NOMOVE | SWP.NOSENDCHANGING | SWP.NOSIZE | SWP.NOREDRAW);
		}

		public static void SetWindowZOrderNoUpdate(Control c, HWND h) {
			SetWindowZOrderNoUpdate(c, (IntPtr)(int)h);
		}

		public static void BringToFrontNoUpdate(Control c) {
			SetWindowZOrderNoUpdate(c, HWND.TOP);
		}

		public static void SendToBackNoUpdate(Control c) {
			SetWindowZOrderNoUpdate(c, HWND.BOTTOM);
		}

		public static void HideNoUpdate(Control c) {
			SetWindowPosNoUpdate(c, 0, 0, 0, 0, SWP.HIDEWINDOW | SWP.NOSIZE | SWP.NOMOVE);
		}

		public static void ShowNoUpdate(Control c) {
			SetWindowPosNoUpdate(c, 0, 0, 0, 0, SWP.SHOWWINDOW | SWP.NOSIZE | SWP.NOMOVE);
		}

		public static void MoveNoUpdate(Control c, int iLeft, int iTop) {
			SetWindowPosNoUpdate(c, iLeft, iTop, 0, 0, SWP.NOSIZE);
		}

		public static void SizeNoUpdate(Control c, int iWidth, int iHeight) {
			SetWindowPosNoUpdate(c, 0, 0, iWidth, iHeight, SWP.NOMOVE);
		}

		public static void MoveAndSizeNoUpdate(Control c, int iLeft, int iTop, int iWidth, int iHeight) {
			SetWindowPosNoUpdate(c, iLeft, iTop, iWidth, iHeight, 0);
		}

		public static void SetText(Label lIn, string sIn) {
			SetText(lIn, sIn, false);
		}

		// Sets the text without moving or resizing the label, updating only when asked
		public static void SetText(Label lIn, string sIn, bool bUpdate) {
			Rectangle rOrg = lIn.Bounds;
			lIn.Text = sIn;
			// Reapplies the old bounds without redraw, so the label repaints later unless bUpdate
			// forces it now.
			MoveAndSizeNoUpdate(lIn, rOrg.Left, rOrg.Top, rOrg.Width, rOrg.Height);
			if (bUpdate) lIn.Update();
		}

		// Helper function
		public static Font ScaleFont(Font fBase, int iNew, int iBase) {
			// Scales the size by iNew/iBase in floating point: 12 pt with 150/100 gives 18 pt. If
			// construction throws, the same fBase instance is returned.
			float fScaleSize = (float)fBase.Size * iNew / iBase;
			try {
				return new Font(fBase.FontFamily, fScaleSize, fBase.Style);
			}
			catch (Exception e) {
				AppException.PrintException(e);
			}

			return fBase;
		}

		// Helper function
		public static Font ScaleFont(Font fBase, int iNewHeight) {
			try {
				// Multiplies the size by iNewHeight and by 96 over the screen's horizontal DPI: 10
				// pt with iNewHeight 2 gives 20 pt at 96 DPI and 16 pt at 120.
				IntPtr hdc = Win32.GetDC(IntPtr.Zero);
				int iDotsPerInch = Win32.GetDeviceCaps(hdc, CAPS.LOGPIXELSX);
				Win32.ReleaseDC(IntPtr.Zero, hdc);
				return new Font(fBase.FontFamily, 96.0F * fBase.Size * iNewHeight / iDotsPerInch, fBase.Style);
			}
			catch (Exception e) {
				AppException.PrintException(e);
			}

			return fBase;
		}
	}
}
