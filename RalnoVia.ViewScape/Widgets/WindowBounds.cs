// Missing half of the partial class Window: where the Bounds setter (and every widget overriding it) stores the bounds.
using System.Drawing;

namespace RalnoVia.ViewScape.Widgets
{
    public partial class Window
    {
        /// <summary>Sets the bounds and lays the children out again.</summary>
        protected virtual void SetBoundsCore(int x, int y, int width, int height)
        {
            _bounds = new Rectangle(x, y, width, height);
            AdjustChildBounds();
        }
    }
}
