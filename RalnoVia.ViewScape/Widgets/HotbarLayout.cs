// Missing half of the partial class Hotbar: its constructor, activation from every direction, and the placing
// of the computed hotbar size at the saved position according to PositionAlignment.
using System.Drawing;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>The edges the hot bar may be called from.</summary>
	public enum HotbarDirections
	{
		All
	}

	public partial class Hotbar
	{
		public Hotbar()
		{
			InitializeChildren();
		}

		public void Activate(HotbarDirections directions)
		{
			Activate(_FADE_TIME);
		}

		/// <summary>Places a hot bar of the given size so that its aligned point is at (x, y).</summary>
		private void PositionHotbar(int x, int y, int width, int height)
		{
			switch (_positionAlignment)
			{
				case ContentAlignment.TopCenter:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.BottomCenter:
					x -= width / 2;
					break;
				case ContentAlignment.TopRight:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.BottomRight:
					x -= width;
					break;
			}
			switch (_positionAlignment)
			{
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.MiddleRight:
					y -= height / 2;
					break;
				case ContentAlignment.BottomLeft:
				case ContentAlignment.BottomCenter:
				case ContentAlignment.BottomRight:
					y -= height;
					break;
			}
			// Not Bounds: that would rebuild the hot bar again.
			base.SetBoundsCore(x, y, width, height);
		}
	}
}
