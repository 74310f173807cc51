/*
 * Lets the user seek a position from 0 to Duration with a horizontal bar and a pointer window
 * centred on the bar at the Position/Duration fraction. Mouse presses and drags turn an x
 * coordinate into a position and report it through Scroll as ThumbTrack, ThumbPosition or
 * EndScroll; they never assign Position themselves. Assigning Position or Duration, or resizing,
 * moves the pointer. Cut list regions are drawn as textured spans between the bar and the pointer.
 */
using System;
using System.Drawing;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using Microsoft.DirectX.Direct3D;

namespace RalnoVia.ViewScape.Widgets
{
	public class TrackBar : Window
	{
		public TrackBar()
		{
			_bar = new Window();
			this.Add(_bar);

			_pointer = new Window();
			this.Add(_pointer);
			_pointer.BringToFront();

			if(typeof(TrackBar) == this.GetType())
				ApplyDefaults();
		}

		public long Position
		{
			get
			{
				return _position;
			}
			// The value is clamped to 0..Duration; for example, setting 150 with Duration 100
			// stores 100.
			set
			{
				_position = value;
				if(_position > _duration)
					_position = _duration;

				if(_position < 0)
					_position = 0;
					
				PositionPointer();
			}
		}

		public long Duration
		{
			get
			{
				return _duration;
			}
			// A negative duration becomes 0, and a position beyond the new duration is pulled back
			// to it.
			set
			{
				_duration = value;
				if(_duration < 0)
					_duration = 0;

				if(_position > _duration)
					_position = _duration;
					
				PositionPointer();
			}
		}

		[DefaultSkinnable]
		public Window Bar
		{
			get
			{
				return this._bar;
			}
		}

		[DefaultSkinnable]
		public Window Pointer
		{
			get
			{
				return this._pointer;
			}
		}

		public SSCutList CutList
		{
			get
			{
				return _cutList;
			}

			set
			{
				_cutList = value;
			}
		}

		public string CutListImage
		{
			get
			{
				return _cutListImage;
			}

			set
			{
				_cutListImage = value;
			}
		}

		/// <summary>
		/// Keeps half a pointer width of room on each side of the bar, so the centred pointer at 0
		/// or Duration stays inside the track bar. For example, pointer width 10 and bar X 2 move
		/// the bar to X 5.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			// Delegate to base
			base.SetBoundsCore(x, y, width, height);

			int bX = _bar.Bounds.X;
			int bW = _bar.Bounds.Width;

			if(_bar.Bounds.Left < _pointer.Bounds.Width / 2)
			{
				bX = (_pointer.Bounds.Width / 2);
			}

			if(this.Bounds.Width - _bar.Bounds.Right < _pointer.Bounds.Width / 2)
			{
				bW = (this.Bounds.Width - bX - _pointer.Bounds.Width / 2);
			}

			_bar.Bounds = new System.Drawing.Rectangle(bX, _bar.Bounds.Y, bW, _bar.Bounds.Height);
			PositionPointer();
		}

		/// <summary>
		/// This is false while a left-button press that began on the bar or pointer is still down.
		/// </summary>
		public bool CanHide()
		{
			return (_mouseDown == null);
		}

		#region Mouse Events

		public override void OnMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseMove(sender, e);

			if(_mouseDown == _pointer)
			{
				Point p = this.PointToClient(new System.Drawing.Point(e.X, e.Y));
				UpdateScroll(p, false);
			}
		}		

		/// <summary>
		/// Pressing the pointer reports the current position without moving it, while pressing
		/// elsewhere on the bar jumps to that point. Both start a drag with capture, so moves
		/// outside the bounds still arrive.
		/// </summary>
		public override void OnMouseDown(Object sender, System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDown (sender, e);
			if (e.Button != System.Windows.Forms.MouseButtons.Left)
				return;

			Point p = this.PointToClient(new System.Drawing.Point(e.X, e.Y));

			// Check the pointer first, because that should take precendence over the bar
			if (_pointer.Contains(p))
			{
				_mouseDown = _pointer;
				this.Capture = true;
				RaiseScrollEvent(_position, false, false);
			}
			else if(_bar.Contains(p))
			{
				_mouseDown = _pointer;
				this.Capture = true;
				UpdateScroll(p, false);
			}
			else
			{
				_mouseDown = null;
			}
		}		

		public override void OnMouseUp(Object sender, System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseUp (sender, e);
			if (e.Button != System.Windows.Forms.MouseButtons.Left)
				return;

			this.Capture = false;
			if (_mouseDown == null)
				return;

			Point p = this.PointToClient(new System.Drawing.Point(e.X, e.Y));

			if(_bar.Contains(p) == false && _mouseDown == _bar)
			{
				_mouseDown = null;
				RaiseScrollEvent(_position, true, true);
				return;
			}

			// The final update passes finished, so EndScroll is raised even when the position has
			// not changed.
			_mouseDown = null;
			UpdateScroll(p, true);
		}

		#endregion

		/// <summary>
		/// Draws the bar, then the cut list, then the pointer, so the pointer stays on top of the
		/// regions.
		/// </summary>
		public override void Render()
		{
			_bar.Render();
			this.RenderCutList();
			_pointer.Render();
		}

		private void RenderCutList()
		{
			if(_cutList == null)
				return;
			
			if(_cutList.Count < 1)
				return;

			if(this.Duration <= 0)
				return;
			
			SSTexture texture;
			CacheStatus stat = SingletonSkinLayer.Instance.Get(this._cutListImage, this.BaseUri, out texture);
			
			if(stat != CacheStatus.Found)
				return;

			// base gets us the relative x and y of the bar
			int barX = _bar.Bounds.Left;
			int barW = _bar.Bounds.Width;
			int barY = _bar.Bounds.Top;
			int barH = _bar.Bounds.Height;
			
			foreach(SSCutListRegion region in _cutList)
			{
				// Regions scale from Duration to bar pixels. For example, Duration 1000, bar X 10
				// and width 200 place a 250 to 500 region at x 60 with width 50.
				int rectX = barX + (int)((((double)region.Start / (double)this.Duration)) * barW);
				int rectW = (int)(((double)(region.Stop - region.Start) / (double)this.Duration) * barW);
				Rectangle rect = new Rectangle(rectX, barY, rectW, barH);

				this.DrawTexture(texture, rect);
			}
		}

		#region Position & Size Calculations
		
		/// <summary>
		/// For example, bar X 5, width 200 and pointer width 10 with Position 25 of 100 give offset
		/// 50 and pX 50, centring the pointer at 55. A zero Duration centres it on the bar's left
		/// end.
		/// </summary>
		private void PositionPointer()
		{
			int offset = 0;
			if(this.Duration > 0)
				offset = (int)((double)this.Position / (double)this.Duration * _bar.Bounds.Width);

			int pX = _bar.Bounds.X - (_pointer.Bounds.Width / 2) + offset;
			
			_pointer.Bounds = new Rectangle(pX, _bar.Bounds.Y, _pointer.Bounds.Width, _pointer.Bounds.Height);
		}

		/// <summary>
		/// Long integer math truncates toward zero, and the result is kept in 0..Duration-1. For
		/// example, Duration 100 with bar left 5 and width 200 maps x 105 to 50. A repeated
		/// position is not reported unless the drag is finishing.
		/// </summary>
		private void UpdateScroll(Point pt, bool finished)
		{
			// Calculate position
			long pos = this.Duration * (pt.X - _bar.Bounds.Left) / (_bar.Bounds.Width);
			if (pos >= this.Duration)
				pos = this.Duration - 1;
			
			if (pos < 0)
				pos = 0;

			// Raise an event
			if (pos == this.Position && finished == false)
				return;

			RaiseScrollEvent(pos, true, finished);
		}
		#endregion

		#region TrackBar Events

		/// <summary>
		/// Handlers are added and removed under a lock on this instance.
		/// </summary>
		public event ScrollEventHandler Scroll
		{
			add
			{
				lock(this)
				{
					_scrollHandlers += value;
				}
			}
			remove
			{
				lock(this)
				{
					_scrollHandlers -= value;
				}
			}
		}

		/// <summary>
		/// Finished wins over setPosition, and ThumbTrack is used only when neither is set.
		/// </summary>
		private void RaiseScrollEvent(long position, bool setPosition, bool finished)
		{
			if (_scrollHandlers == null)
				return;

			System.Windows.Forms.ScrollEventType type = System.Windows.Forms.ScrollEventType.ThumbTrack;
			if(setPosition)
			{
				type = System.Windows.Forms.ScrollEventType.ThumbPosition;
			}

			if(finished)
			{
				type = System.Windows.Forms.ScrollEventType.EndScroll;
			}

			ScrollEventArgs args = new ScrollEventArgs(type, position);
			
			_scrollHandlers(this, args);
		}

		private ScrollEventHandler _scrollHandlers;
		#endregion

		#region Control Members

		private long _position = 0;
		private long _duration = 0;
		private Window _bar;
		private Window _pointer;
		/// <summary>
		/// This holds the window being dragged, or null when no left-button drag is in progress.
		/// </summary>
		private Window _mouseDown;
		private SSCutList _cutList;
		private string _cutListImage;

		#endregion
	}
}
