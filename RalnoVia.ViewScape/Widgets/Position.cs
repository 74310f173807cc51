/*
 * Says how a rectangle should be placed. Each of X, Y, width and height independently keeps the
 * original value, takes a fixed absolute value, or takes a value in base-dimension units that is
 * scaled to the actual size. Setters record which mode each component last used, and
 * AdjustRectangle applies those modes to a given rectangle.
 */
using System.Drawing;

namespace RalnoVia.ViewScape.Widgets
{
	public class Position
	{
		public Position()
		{
			_absoluteBounds = new Rectangle();
			_relativeBounds = new Rectangle();
			_xState = PositionState.None;
			_yState = PositionState.None;
			_widthState = PositionState.None;
			_heightState = PositionState.None;
		}

		/// <summary>
		/// Setting a whole rectangle switches all four components to that mode. The other rectangle
		/// keeps its stored values but is ignored until a component is set back to its mode.
		/// </summary>
		public Rectangle AbsoluteBounds
		{
			get { return _absoluteBounds; }
			set 
			{ 
				_absoluteBounds = value;
				_xState = PositionState.Absolute;
				_yState = PositionState.Absolute;
				_widthState = PositionState.Absolute;
				_heightState = PositionState.Absolute;
			}
		}
		public Rectangle RelativeBounds
		{
			get { return _relativeBounds; }
			set 
			{ 
				_relativeBounds = value;
				_xState = PositionState.Relative;
				_yState = PositionState.Relative;
				_widthState = PositionState.Relative;
				_heightState = PositionState.Relative;
			}
		}

		/// <summary>
		/// Single-component setters switch only that component, so X can be relative while Width
		/// stays absolute.
		/// </summary>
		public int X
		{
			get { return _relativeBounds.X; }
			set 
			{ 
				_relativeBounds.X = value;
				_xState = PositionState.Relative;
			}
		}
		public int Y
		{
			get { return _relativeBounds.Y; }
			set 
			{ 
				_relativeBounds.Y = value;
				_yState = PositionState.Relative;
			}
		}
		public int Width
		{
			get { return _relativeBounds.Width; }
			set 
			{ 
				_relativeBounds.Width = value;
				_widthState = PositionState.Relative;
			}
		}
		public int Height
		{
			get { return _relativeBounds.Height; }
			set 
			{ 
				_relativeBounds.Height = value;
				_heightState = PositionState.Relative;
			}
		}
		public int AbsX
		{
			get { return _absoluteBounds.X; }
			set 
			{ 
				_absoluteBounds.X = value;
				_xState = PositionState.Absolute;
			}
		}
		public int AbsY
		{
			get { return _absoluteBounds.Y; }
			set 
			{ 
				_absoluteBounds.Y = value;
				_yState = PositionState.Absolute;
			}
		}
		public int AbsWidth
		{
			get { return _absoluteBounds.Width; }
			set 
			{ 
				_absoluteBounds.Width = value;
				_widthState = PositionState.Absolute;
			}
		}
		public int AbsHeight
		{
			get { return _absoluteBounds.Height; }
			set 
			{ 
				_absoluteBounds.Height = value;
				_heightState = PositionState.Absolute;
			}
		}

		private Rectangle _relativeBounds, _absoluteBounds;

		/// <summary>
		/// Returns to the constructed state, after which AdjustRectangle passes rectangles through
		/// unchanged.
		/// </summary>
		public void Clear ()
		{
			_absoluteBounds = new Rectangle();
			_relativeBounds = new Rectangle();
			_xState = PositionState.None;
			_yState = PositionState.None;
			_widthState = PositionState.None;
			_heightState = PositionState.None;
		}

		/// <summary>
		/// A relative value scales by actual size over base size. With baseWidth 800, width 1024
		/// and relative X 100, X becomes (int)(100.0 / 800 * 1024) = 128, truncated toward zero.
		/// Components left in None keep originalRect's value. Relative components need a nonzero
		/// base size.
		/// </summary>
		public Rectangle AdjustRectangle ( Rectangle originalRect, int width, int height, int baseWidth, int baseHeight)
		{
			//If nothing has been set, just return the original position
			if(_xState == PositionState.None && _yState == PositionState.None && _widthState == PositionState.None && _heightState == PositionState.None)
				return originalRect;

			// Rectangle is a struct, so newRect is an independent copy, and setting its fields
			// leaves the caller's value alone.
			Rectangle newRect = new System.Drawing.Rectangle(originalRect.X, originalRect.Y, originalRect.Width, originalRect.Height);
			if(_xState == PositionState.Absolute)
				newRect.X = _absoluteBounds.X;
			else if (_xState == PositionState.Relative)
				newRect.X = (int)((double)_relativeBounds.X / (double)baseWidth * width);

			if(_yState == PositionState.Absolute)
				newRect.Y = _absoluteBounds.Y;
			else if (_yState == PositionState.Relative)
				newRect.Y = (int)((double)_relativeBounds.Y / (double)baseHeight * height);

			if(_widthState == PositionState.Absolute)
				newRect.Width = _absoluteBounds.Width;
			else if (_widthState == PositionState.Relative)
				newRect.Width = (int)((double)_relativeBounds.Width / (double)baseWidth * width);

			if(_heightState == PositionState.Absolute)
				newRect.Height = _absoluteBounds.Height;
			else if (_heightState == PositionState.Relative)
				newRect.Height = (int)((double)_relativeBounds.Height / (double)baseHeight * height);

			return newRect;
		}

		private PositionState _xState, _yState, _widthState, _heightState;

		/// <summary>
		/// The constructor and Clear set None explicitly, because an unassigned enum field would be
		/// Absolute (value 0).
		/// </summary>
		private enum PositionState
		{
			Absolute,
			Relative,
			None
		}
	}
}
