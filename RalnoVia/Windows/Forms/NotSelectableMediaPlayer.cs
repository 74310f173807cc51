/*
 * Wraps the Windows Media Player ActiveX control so it can be kept out of input and can have its
 * painting suppressed. Selectable is applied through window enabling, and WndProc reasserts the
 * stored flag on every message that is not a blocked paint. That also covers a flag set before the
 * window handle existed. BlockRender makes WndProc swallow the erase and paint messages.
 */
using System;
using System.Windows.Forms;
using AxMicrosoft.MediaPlayer.Interop;
using RalnoVia.Util.Helpers;

namespace RalnoVia.Windows.Forms
{
	public class NotSelectableMediaPlayer : AxMicrosoft.MediaPlayer.Interop.AxWindowsMediaPlayer
	{
		private bool _canSelect = false;
		public bool Selectable
		{
			get{return _canSelect;}
			set
			{
				_canSelect = value;
				// Before the handle exists the flag is only stored; WndProc applies it once
				// messages arrive.
				if (this.IsHandleCreated)
				{
					Win32.EnableWindow(this.Handle, value);
				}
			}
		}

		private bool _blockRender = false;
		public bool BlockRender
		{
			get{return _blockRender;}
			set
			{
				if (!this.IsHandleCreated)
				{
					_blockRender = value;
					return;
				}

				//if old value was block, then update
				if (value == false && value != _blockRender)
				{
					// Leaving blocked mode invalidates the whole client area, so the painting
					// skipped while blocked is redone.
					Win32.InvalidateRect(this.Handle, IntPtr.Zero, false);
				}
				
				_blockRender = value; 
			}
		}
		
		public NotSelectableMediaPlayer()
		{
			this.SetStyle(ControlStyles.Selectable, false);
		}

		protected override void WndProc(ref Message m)
		{
			//0x14 = WM_ERASEBKGND, 0xf = WM_PAINT
			if (m.Msg == 0x14 || m.Msg == 0xf)
			{
				if (this.BlockRender)
				{
					//this must be called, or infinite repaint
					Win32.ValidateRect(this.Handle, IntPtr.Zero);
					return;
				}
			}

			//fix enabled/disabled state
			if (this.IsHandleCreated && Win32.IsWindowEnabled(this.Handle) != _canSelect)
			{
				Win32.EnableWindow(this.Handle, _canSelect);
			}

			base.WndProc (ref m);
		}
	}
}
