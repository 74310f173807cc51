/*
 * Wraps a text window as a menu item whose name, alpha and bounds are passed through to it.
 */
using System.Windows.Forms ;
using Microsoft.DirectX.Direct3D ;
using Microsoft.DirectX ;
using Microsoft.DirectX.DirectSound;

namespace RalnoVia.ViewScape.Widgets
{
  public class MenuItemWindow : Window
  {
    public string Name
    {
      get { return _text.Text; }
      set { if (value == null) _text.Text = string.Empty; else _text.Text = value; }
    }

    public int Alpha
    {
      get { return _text.WindowAlpha; }
			// Clamps to 0–255: 300 becomes 255, -5 becomes 0.
			set { if (value < 0) _text.WindowAlpha = 0; else if (value > 255) _text.WindowAlpha = 255; else _text.WindowAlpha = value; }
    }

    public MenuItemWindow()
    {
      _text = new TextWindow();
    }

		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			base.SetBoundsCore(x, y, width, height);
			// Runs after the base so the inner text gets the updated bounds.
			_text.Bounds = Bounds;
		}

    TextWindow _text = null;
  }
}
