// Missing part of the partial class ScrollBar: its two buttons, the track and thumb computed from
// Value/Minimum/Maximum/LargeChange, and a press on the thumb (drag) or on the track (a page up or down).
using System;
using System.Drawing;
using WinFormsInput = System.Windows.Forms;

namespace RalnoVia.ViewScape.Widgets
{
	public partial class ScrollBar
	{
		public ScrollBar()
		{
			_incButton = new Button();
			_decButton = new Button();
			_incButton.Click += new EventHandler(OnIncButtonClick);
			_decButton.Click += new EventHandler(OnDecButtonClick);
			Add(_incButton);
			Add(_decButton);
		}

		private bool IsVertical
		{
			get { return Bounds.Height >= Bounds.Width; }
		}

		/// <summary>The track lies between the two buttons; the thumb's length shows LargeChange against the range.</summary>
		protected void UpdateRegions()
		{
			int dim = Math.Min(Bounds.Width, Bounds.Height);
			int length = Math.Max(Math.Max(Bounds.Width, Bounds.Height) - 2 * dim, 0);
			long range = Math.Max(Maximum - Minimum, 0);
			int thumb = range == 0 ? length : (int)Math.Max(dim / 2, length * LargeChange / (range + LargeChange));
			thumb = Math.Min(thumb, length);
			int offset = range == 0 ? 0 : (int)((length - thumb) * (Math.Min(Math.Max(Value, Minimum), Maximum) - Minimum) / range);
			if (IsVertical)
			{
				_nonVisibleRegion = new Rectangle(0, dim, Bounds.Width, length);
				if (!Capture)
					_visibleRegion = new Rectangle(0, dim + offset, Bounds.Width, thumb);
			}
			else
			{
				_nonVisibleRegion = new Rectangle(dim, 0, length, Bounds.Height);
				if (!Capture)
					_visibleRegion = new Rectangle(dim + offset, 0, thumb, Bounds.Height);
			}
		}

		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			base.SetBoundsCore(x, y, width, height);
			UpdateRegions();
		}

		public override void FrameMove(DateTime currentTime)
		{
			UpdateRegions();
			base.FrameMove(currentTime);
		}

		public override void OnMouseDown(object sender, WinFormsInput.MouseEventArgs e)
		{
			base.OnMouseDown(sender, e);
			Point p = PointToClient(new Point(e.X, e.Y));
			if (!_nonVisibleRegion.Contains(p) || Maximum <= Minimum)
				return;
			UpdateRegions();
			if (_visibleRegion.Contains(p))
			{
				Capture = true;
				_lastMousePosition = new Point(e.X, e.Y);
				_lastVisibleRegion = _visibleRegion;
				return;
			}
			bool before = IsVertical ? p.Y < _visibleRegion.Top : p.X < _visibleRegion.Left;
			if (before)
			{
				Value = Math.Max(Value - LargeChange, Minimum);
				RaiseScrollEvent(new ScrollEventArgs(WinFormsInput.ScrollEventType.LargeDecrement, Value));
			}
			else
			{
				Value = Math.Min(Value + LargeChange, Maximum);
				RaiseScrollEvent(new ScrollEventArgs(WinFormsInput.ScrollEventType.LargeIncrement, Value));
			}
		}

		public override void OnMouseUp(object sender, WinFormsInput.MouseEventArgs e)
		{
			Capture = false;
			base.OnMouseUp(sender, e);
		}
	}
}
