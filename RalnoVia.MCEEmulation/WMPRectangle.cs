/*
 * Mutable integer rectangle whose sides are set one at a time. It is either copied from a
 * System.Drawing.Rectangle or starts all zero. WMPViewPort fills it with coordinates scaled to a
 * 1024 by 768 space.
 */
using System.Drawing;

namespace RalnoVia.MCEEmulation
{
	public class WMPRectangle : IRectangle
	{
		private int _top = 0;
		private int _height = 0;
		private int _left = 0;
		private int _width = 0;

		public WMPRectangle(Rectangle rect)
		{
			this._top = rect.Top;
			this._width = rect.Width;
			this._left = rect.Left;
			this._height = rect.Height;
		}

		public WMPRectangle()
		{
		}

		#region IRectangle Members

		/// <summary>
		/// Formats as {Left: x Top: y width: w height: h}.
		/// </summary>
		public override string ToString()
		{
			return "{Left: " + _left + " Top: " + _top + " width: " + _width + " height: " + this._height + "}";
		}
		public int Top
		{
			get
			{
				return this._top;
			}
			set
			{
				this._top = value;
			}
		}

		public int Width
		{
			get
			{
				return this._width;
			}
			set
			{
				this._width = value;
			}
		}

		public int Height
		{
			get
			{
				return this._height;
			}
			set
			{
				this._height = value;
			}
		}

		public int Left
		{
			get
			{
				return this._left;
			}
			set
			{
				this._left = value;
			}
		}
		#endregion
	}
}
