/*
 * ScrollBar keeps a Minimum..Maximum range and a Value. It draws a background image over
 * _nonVisibleRegion and a thumb image over _visibleRegion, and its increment and decrement
 * handlers step Value by SmallChange within the range, raising Scroll. HScrollBar adds horizontal
 * dragging of the thumb, maps the thumb's position back to Value, and lays out the decrement and
 * increment buttons as squares at the left and right ends. None of the property setters clamp or
 * validate their values.
 */
using System;
using System.Drawing;
using RalnoVia.ViewScape.Services;
using WinFormsInput = System.Windows.Forms;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// Summary description for ScrollBar.
	/// </summary>
	public partial class ScrollBar : Window
	{
		protected Button _incButton;
		protected Button _decButton;
		protected Rectangle _nonVisibleRegion;
		protected Rectangle _visibleRegion;
		protected Rectangle _lastVisibleRegion;
		/// <summary>
		/// OnMouseMove treats _lastMousePosition and _lastVisibleRegion as the pointer and thumb
		/// positions a drag is measured from.
		/// </summary>
		protected Point _lastMousePosition;
        protected string _nonVisibleImage = null;
		protected string _visibleImage = null;
		protected long _minimum = 0;
		protected long _maximum = 0;
		protected long _smallChange = 1;
		protected long _largeChange = 1;
		protected long _value = 0;

		#region Public Properties

        [DefaultSkinnable]
		public string VisibleImage
		{
			get {return _visibleImage;}
			set {_visibleImage = value;}
		}

        [DefaultSkinnable]
		public string NonVisibleImage
		{
			get {return _nonVisibleImage;}
			set	{_nonVisibleImage = value;}
		}

        [DefaultSkinnable]
		public string IncrementImage
		{
			get {return _incButton.Image;}
			set {_incButton.Image = value;}
		}

        [DefaultSkinnable]
		public string IncrementFocusImage
		{
			get {return _incButton.FocusImage;}
			set {_incButton.FocusImage = value;}
		}

        [DefaultSkinnable]
		public string IncrementSelectImage
		{
			get {return _incButton.SelectImage;}
			set	{_incButton.SelectImage = value;}
		}

        [DefaultSkinnable]
		public string DecrementImage
		{
			get {return _decButton.Image;}
			set	{_decButton.Image = value;}
		}

        [DefaultSkinnable]
		public string DecrementFocusImage
		{
			get {return _decButton.FocusImage;}
			set {_decButton.FocusImage = value;}
		}

        [DefaultSkinnable]
		public string DecrementSelectImage
		{
			get {return _decButton.SelectImage;}
			set {_decButton.SelectImage = value;}
		}

		public long Minimum
		{
			get {return _minimum;}
			set {_minimum = value;}
		}

		public long Maximum
		{
			get {return _maximum;}
			set {_maximum = value;}
		}

        [DefaultSkinnable]
		public long SmallChange
		{
			get {return _smallChange;}
			set	{_smallChange = value;}
		}

        [DefaultSkinnable]
		public long LargeChange
		{
			get {return _largeChange;}
			set {_largeChange = value;}
		}

		/// <summary>
		/// The setter does not clamp. An out-of-range Value only hides the thumb in Render.
		/// </summary>
		public long Value
		{
			get {return _value;}
			set {_value = value;}
		}
		#endregion

		#region Public Methods

		public override void Render()
		{
			base.Render ();
			// The background is always drawn. The thumb is skipped when the range is empty
			// (Maximum <= Minimum) or Value lies outside it.
			DrawFile(_nonVisibleImage, _nonVisibleRegion);

			if(this.Maximum <= this.Minimum)
				return;
			if((this.Value < this.Minimum) || (this.Value > this.Maximum))
				return;

			DrawFile(_visibleImage, _visibleRegion);
		}
		#endregion

		#region Protected Methods

		protected virtual void OnIncButtonClick(object sender, EventArgs e)
		{
			if (Value < Maximum)
			{
				// Steps up, then clamps to Maximum. For example, Value 95 with SmallChange 10 and
				// Maximum 100 becomes 105, then 100, and the event carries 100. At Maximum, the
				// NoMove sound plays and no event is raised.
				Value += SmallChange;
				Value = Math.Min (Value, Maximum);
				ScrollEventArgs args = new ScrollEventArgs( WinFormsInput.ScrollEventType.SmallIncrement, Value );
				RaiseScrollEvent( args );
			}
	        else 
	            SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
		}


		protected virtual void OnDecButtonClick(object sender, EventArgs e)
		{
			if (Value > Minimum)
			{
				// Steps down, then clamps to Minimum. For example, 3 minus 10 becomes -7, then 0
				// when Minimum is 0. At Minimum, the NoMove sound plays instead.
				Value -= SmallChange;
				Value = Math.Max(Value, Minimum);
				ScrollEventArgs args = new ScrollEventArgs( WinFormsInput.ScrollEventType.SmallDecrement, Value );
				RaiseScrollEvent( args );
			}
            else 
			    SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);	
        }
		#endregion

		#region Event Declarations

		public event ScrollEventHandler Scroll;

		/// <summary>
		/// Does nothing when there are no subscribers.
		/// </summary>
		protected void RaiseScrollEvent (ScrollEventArgs e)
		{
			if (Scroll == null)
				return;

			Scroll (this, e);
		}
		#endregion
	}

	public class HScrollBar : ScrollBar
	{
		private const int _MIN_WIDTH = 10;
		private float _indicatorPad = 0.0f;

		[DefaultSkinnable]
		public float IndicatorPad
		{
			get {return _indicatorPad;}
			set {_indicatorPad = value;}
		}

		private Rectangle EffectiveNonVisibleRegion
		{
			get
			{
				int x = _nonVisibleRegion.X;
				int y = _nonVisibleRegion.Y;
				int width = _nonVisibleRegion.Width;
				int height = _nonVisibleRegion.Height;

				// The pad is a fraction of the height, applied on all four sides. For example,
				// height 20, width 200 and IndicatorPad 0.1 give a pad of 2 and a 196x16 rectangle
				// inset by 2. If twice the pad exceeds either side, the unpadded region is
				// returned.
				int pad = (int)((float)IndicatorPad * (float) height);
				// check for bounds validity
				if((2 * pad > height) || (2 * pad > width))
					return _nonVisibleRegion;

				// adjust x & y border
				y += pad;
				height -= 2 * pad;

				x += pad;
				width -= 2 * pad;

				return new Rectangle(x,y,width,height);
			}
		}

		#region HScrollBar constructors

		public HScrollBar()
		{
			// default attributes should only be applied to widgets which
			// do not have sub widgets
			if( this.GetType() == typeof(HScrollBar) )
				this.ApplyDefaults();
		}
		#endregion

		#region Overrides and non-public methods

		public override void OnMouseMove(object sender, WinFormsInput.MouseEventArgs e)
		{
			// Dragging is tracked only while the mouse is captured.
			if (!Capture)
				return;

			// Compute the thumb's x position
			int mx = e.X - _lastMousePosition.X;
			this._visibleRegion.X = _lastVisibleRegion.Left + mx;

			// Get the scroller window's client rectangle and constrain the thumb to it.
			Rectangle rcEff = EffectiveNonVisibleRegion;
			int minX = rcEff.Left;
			int maxX = rcEff.Right - _visibleRegion.Width;

			// Clamps the thumb's left edge to [minX, maxX], so the whole thumb stays inside the
			// padded track.
			_visibleRegion.X = Math.Max( _visibleRegion.Left, minX );
			_visibleRegion.X = Math.Min( _visibleRegion.Left, maxX );

			// Compute the scroller's new position as a percentage of its width
			float flNewPosition = ((float)(_visibleRegion.X - minX) / (float)(maxX - minX)) * (Maximum-Minimum);
			Value = Minimum + (long) Math.Round(flNewPosition);
			
			// Each drag step raises ThumbTrack with the new Value.
			RaiseScrollEvent( new ScrollEventArgs( WinFormsInput.ScrollEventType.ThumbTrack, Value ) );
		}

		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			// Both buttons are squares the size of the shorter side and span the full height. For
			// example, a 200x16 bar gets the decrement button at (0,0,16,16) and the increment
			// button at (184,0,16,16).
			int dim = Math.Min(width,height);

			_incButton.Bounds = new Rectangle(width - dim,0,dim,height);
			_decButton.Bounds = new Rectangle(0,0,dim,height);

			base.SetBoundsCore(x,y,width,height);
		}
		#endregion
	}
}
