using System;
using System.Drawing;
using RalnoVia.ViewScape;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// Interpolates a rectangle or an int from start to end over AnimationSpan, measured from the
	/// last Reset.
	/// </summary>
	public class Animator
	{
		/// <summary>
		/// 4,000,000 ticks is 0.4 seconds.
		/// </summary>
		protected static readonly TimeSpan _DEFAULT_SPAN	= new TimeSpan(4000000);
		
		private Rectangle _startRect;
		private Rectangle _endRect;
		private TimeSpan _animationSpan;
		private int _minValue;
		private int _maxValue;
		/// <summary>
		/// Until Reset is called this is DateTime.MinValue, so the fraction is 1, Animate returns
		/// End and Active is false.
		/// </summary>
		private DateTime _lastAction;
		
		Position _startPosition;
		Position _endPosition;

		/// <summary>
		/// Constructor REQUIRES that a start rect, end rect and animation span
		/// are set.
		/// </summary>
		public Animator()
		{
			_startPosition = new Position();
			_endPosition = new Position();

			this.AnimationSpan = _DEFAULT_SPAN;
			this.Start = new Rectangle(0,0,0,0);
			this.End = new Rectangle(0,0,0,0);
		}

		/// <summary>
		/// Constructor with start and end rectangles.
		/// </summary>
		/// <param name="start"></param>
		/// <param name="end"></param>
		public Animator(Rectangle start, Rectangle end)
		{
			_startPosition = new Position();
			_endPosition = new Position();

			this.AnimationSpan = _DEFAULT_SPAN;
			this.Start = start;
			this.End = end;
		}

		/// <summary>
		/// Constructor for value animation instead of rectangle animation
		/// </summary>
		/// <param name="minValue"></param>
		/// <param name="maxValue"></param>
		public Animator(int minValue, int maxValue)
		{
			_startPosition = new Position();
			_endPosition = new Position();

			this.AnimationSpan = _DEFAULT_SPAN;
			// Start and End stay empty here, so Animate returns End at once; use AnimateValue or
			// Oscillate.
			this.MinimumValue = minValue;
			this.MaximumValue = maxValue;
		}

		public Rectangle Start
		{
			get
			{
				return _startRect;
			}
			set
			{
				_startRect = value;
			}
		}
	
		public Rectangle End
		{
			get
			{
				return _endRect;
			}
			set
			{
				_endRect = value;
			}
		}

		public TimeSpan AnimationSpan
		{
			get
			{
				return _animationSpan;
			}
			set
			{
				_animationSpan = value;
			}
		}

		public int MinimumValue
		{
			get
			{
				return _minValue;
			}
			set
			{
				_minValue = value;
			}
		}

		public int MaximumValue
		{
			get
			{
				return _maxValue;
			}
			set
			{
				_maxValue = value;
			}
		}

		protected DateTime LastAction
		{
			get
			{
				return _lastAction;
			}
			set
			{
				_lastAction = value;
			}
		}

		public Rectangle RelativeStartBounds
		{
			get
			{
				return _startPosition.RelativeBounds;
			}
			set
			{
				_startPosition.RelativeBounds = value;
			}
		}

		public int StartX
		{
			get
			{
				return _startPosition.X;
			}
			set
			{
				_startPosition.X = value;
			}
		}

		public int StartY
		{
			get
			{
				return _startPosition.Y;
			}
			set
			{
				_startPosition.Y = value;
			}
		}

		public int StartWidth
		{
			get
			{
				return _startPosition.Width;
			}
			set
			{
				_startPosition.Width = value;
			}
		}

		public int StartHeight
		{
			get
			{
				return _startPosition.Height;
			}
			set
			{
				_startPosition.Height = value;
			}
		}

		public Rectangle AbsoluteStartBounds
		{
			get
			{
				return _startPosition.AbsoluteBounds;
			}
			set
			{
				_startPosition.AbsoluteBounds = value;
			}
		}

		public int AbsStartX
		{
			get
			{
				return _startPosition.AbsX;
			}
			set
			{
				_startPosition.AbsX = value;
			}
		}

		public int AbsStartY
		{
			get
			{
				return _startPosition.AbsY;
			}
			set
			{
				_startPosition.AbsY = value;
			}
		}

		public int AbsStartWidth
		{
			get
			{
				return _startPosition.AbsWidth;
			}
			set
			{
				_startPosition.AbsWidth = value;
			}
		}

		public int AbsStartHeight
		{
			get
			{
				return _startPosition.AbsHeight;
			}
			set
			{
				_startPosition.AbsHeight = value;
			}
		}

		public Rectangle RelativeEndBounds
		{
			get
			{
				return _endPosition.RelativeBounds;
			}
			set
			{
				_endPosition.RelativeBounds = value;
			}
		}

		public int EndX
		{
			get
			{
				return _endPosition.X;
			}
			set
			{
				_endPosition.X = value;
			}
		}

		public int EndY
		{
			get
			{
				return _endPosition.Y;
			}
			set
			{
				_endPosition.Y = value;
			}
		}

		public int EndWidth
		{
			get
			{
				return _endPosition.Width;
			}
			set
			{
				_endPosition.Width = value;
			}
		}

		public int EndHeight
		{
			get
			{
				return _endPosition.Height;
			}
			set
			{
				_endPosition.Height = value;
			}
		}

		public Rectangle AbsoluteEndBounds
		{
			get
			{
				return _endPosition.AbsoluteBounds;
			}
			set
			{
				_endPosition.AbsoluteBounds = value;
			}
		}

		public int AbsEndX
		{
			get
			{
				return _endPosition.AbsX;
			}
			set
			{
				_endPosition.AbsX = value;
			}
		}

		public int AbsEndY
		{
			get
			{
				return _endPosition.AbsY;
			}
			set
			{
				_endPosition.AbsY = value;
			}
		}
		
		public int AbsEndWidth
		{
			get
			{
				return _endPosition.AbsWidth;
			}
			set
			{
				_endPosition.AbsWidth = value;
			}
		}

		public int AbsEndHeight
		{
			get
			{
				return _endPosition.AbsHeight;
			}
			set
			{
				_endPosition.AbsHeight = value;
			}
		}

		/// <summary>
		/// Resets the animation counter to the specified time.
		/// </summary>
		/// <param name="Now">The time to use as the new start time.</param>
		public void Reset(DateTime Now)
		{
			_lastAction = Now;
		}

		/// <summary>
		/// Computes the next intermediate rectangle in the animation.
		/// </summary>
		/// <param name="now">The time to determine which intermediate rectangle to return.</param>
		public Rectangle Animate(DateTime now)
		{
			if(_startRect == _endRect) 
				return _endRect;
			
			double part = GetAnimationFraction(now);
			// Linear interpolation truncated by the int cast: X from 0 to 100 at a fraction of
			// 0.25 gives 25.
			Rectangle result = new Rectangle(
				(int) (_startRect.X + ((_endRect.X - _startRect.X) * part)),
				(int) (_startRect.Y + ((_endRect.Y - _startRect.Y) * part)),
				(int) (_startRect.Width + ((_endRect.Width - _startRect.Width) * part)),
				(int) (_startRect.Height + ((_endRect.Height - _startRect.Height) * part)));
			return result;
		}

		/// <summary>
		/// Computes the next intermediate value in the animation
		/// </summary>
		public int AnimateValue(DateTime now)
		{
			if(_minValue == _maxValue) 
				return _maxValue;
			
			double part = GetAnimationFraction(now);
			// With 48 to 96 and a fraction of 0.5 this gives 72.
			int result = (int) (_minValue + (part * (_maxValue - _minValue)));
			return result;
		}

		public int Oscillate(DateTime now)
		{
			if(_minValue == _maxValue) 
				return _maxValue;

			// note: explicit conversions are necessary because
			// Math.Abs() returns the same type as the argument
			int result;

			// AnimationSpan must be nonzero or this modulo throws; mod runs from 0 up to just
			// under the span.
			long mod = now.Ticks % _animationSpan.Ticks;
			// Distance from mid-period falls from half the span to 0 and back, so the value starts
			// at max, dips to min halfway, then returns.
			long dist = Math.Abs(this._animationSpan.Ticks / 2 - mod);
			// Worked case, 1 s span, 48 to 96: at 0.25 s dist is 2,500,000, part 0.5, result 72.
			double part = (double) dist / (_animationSpan.Ticks / 2);
			result = (int) (_minValue + ((_maxValue - _minValue) * part));

			return result;
		}

		/// <summary>
		/// Determines if the animation is still animating at the specified time.
		/// </summary>
		/// <param name="now"></param>
		/// <returns></returns>
		public bool Active(DateTime now)
		{
			// Inclusive, so the frame landing exactly on the span end still counts as active.
			return (now.Ticks - LastAction.Ticks <= AnimationSpan.Ticks);
		}

		/// <summary>
		/// Prepares the animator for the next frame action.  Performs necessary
		/// scaling on Start and End.  This should be called once per frame move.
		/// </summary>
		/// <param name="topLevelBounds">the top level control bounds (probably
		/// the clip controls)</param>
		/// <param name="baseWidth">the width of the control being animated</param>
		/// <param name="baseHeight">the height of the control being animated</param>
		public void AdjustBounds(Rectangle topLevelBounds, int baseWidth, int baseHeight)
		{
			// Start and End are overwritten with the adjusted rectangles, so this is applied to
			// the stored values each call.
			this.Start = _startPosition.AdjustRectangle(this.Start, topLevelBounds.Width, topLevelBounds.Height, baseWidth, baseHeight);
			this.End = _endPosition.AdjustRectangle(this.End, topLevelBounds.Width, topLevelBounds.Height, baseWidth, baseHeight);
		}

		/// <summary>
		/// Animation fraction is a value between zero and one indicating the 
		/// percentage of the total animation time that has already elapsed.
		/// </summary>
		/// <param name="now"></param>
		/// <returns></returns>
		protected double GetAnimationFraction(DateTime now)
		{
			TimeSpan elapsed;
			
			double result = 1.0;
			
			elapsed = now - _lastAction;
			
			// Elapsed time at or past the span pins the fraction to 1.0; a time before the last
			// Reset gives a negative fraction.
			if(elapsed < _animationSpan)
				result = ((double)elapsed.Ticks)/((double)_animationSpan.Ticks);

			return result;
		}
	
	}
}
