// Missing half of the partial class TextPane.DrawingContext: the state a text pane starts drawing its
// formatted text with (its visible text box on the screen, scrolled, and its font, colour and alpha).
using System.Drawing;

namespace RalnoVia.ViewScape.Widgets
{
	public partial class TextPane
	{
		public partial class DrawingContext
		{
			public DrawingContext(TextPane pane)
			{
				_pane = pane;
				_painter = pane.Painter;
				Rectangle clipped = pane.ClippedTextBounds;
				Point screen = pane.PointToScreen(new Point(clipped.X - pane.Bounds.X, clipped.Y - pane.Bounds.Y));
				_boundingBox = new Rectangle(screen, clipped.Size);
				FontSize = pane.FontSize;
				Color = pane.Color;
				Alpha = pane.WindowAlpha;
				FormatFlags = pane.FormatFlags;
				LineStart = CurrentX = BoundingX;
				CurrentY = BoundingY + pane.CurrentScrollOffset;
				Width = _boundingBox.Width;
				Height = _boundingBox.Height;
			}
		}
	}
}
