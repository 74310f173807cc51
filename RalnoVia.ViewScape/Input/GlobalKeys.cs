// Missing key lists that every widget starts its own key lists from (keyboard and Media Center remote keys).
using System.Collections;
using System.Windows.Forms;

namespace RalnoVia.ViewScape.Input
{
	public sealed class GlobalKeys
	{
		private GlobalKeys() {}

		public static readonly ArrayList Exit = new ArrayList(new Keys[] { Keys.Escape, Keys.Back, Keys.BrowserBack });
		public static readonly ArrayList Cancel = new ArrayList(new Keys[] { Keys.Escape, Keys.Back, Keys.BrowserBack });
		public static readonly ArrayList Select = new ArrayList(new Keys[] { Keys.Return });
		public static readonly ArrayList Toggle = new ArrayList(new Keys[] { Keys.Space });
		public static readonly ArrayList Up = new ArrayList(new Keys[] { Keys.Up });
		public static readonly ArrayList Down = new ArrayList(new Keys[] { Keys.Down });
		public static readonly ArrayList Left = new ArrayList(new Keys[] { Keys.Left });
		public static readonly ArrayList Right = new ArrayList(new Keys[] { Keys.Right });
	}
}
