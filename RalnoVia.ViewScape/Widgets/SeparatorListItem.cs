/*
 * A list item that only takes up vertical space: its skinnable height is stored as the Y of a
 * Position.
 */
using System.Drawing;

using RalnoVia.ViewScape.Services;

namespace RalnoVia.ViewScape.Widgets
{
	public class SeparatorListItem : BaseListItem
	{
		private Position _heightPostion;

		[DefaultSkinnable]
		public int SeparatorHeight
		{
			get { return _heightPostion.Y; }
			set { _heightPostion.Y = value; }
		}
		public SeparatorListItem()
		{
			_heightPostion = new Position();

			if(this.GetType() == typeof(SeparatorListItem))
			{
				ApplyDefaults();
			}
		}
		public int GetHeight()
		{
			// Passes an all-zero rectangle through Position.AdjustRectangle with the top-level
			// control's size and this item's base dimensions, and returns the Y it produces.
			int bWidth; 
			int bHeight;
			this.GetBaseDimensions(out bWidth, out bHeight);
			Rectangle r = new Rectangle(0, 0, 0, 0);
			Rectangle r2 = _heightPostion.AdjustRectangle(r, TopLevelControl.Bounds.Width, TopLevelControl.Bounds.Height,bWidth,bHeight);
			int height = r2.Y;
			return height;
		}
	}
}
