using System.ComponentModel;
using System.Windows.Forms;
namespace RalnoVia.Windows.Forms {
	[DesignerCategory("Code")]
	public class DoubleBufferLabel : Label {
		/// <summary>
		/// Stops flicker: all painting happens once, in WM_PAINT, through an off-screen buffer.
		/// </summary>
		public DoubleBufferLabel() : base() {
			// Double Buffered
			SetStyle(ControlStyles.DoubleBuffer, true);
			// Paint ourselves
			SetStyle(ControlStyles.UserPaint, true);
			// Paint everything in WM_PAINT
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		}
	}
}
