// Missing instance constructor of TextEntry: creates the text box, the cursor blink interval and the
// starting state of the key grid (nothing selected), then applies the skin's defaults.
using System;
using System.Drawing;

namespace RalnoVia.ViewScape.Widgets
{
	public partial class TextEntry
	{
		public TextEntry()
		{
			_CURSOR_BLINK_INTERVAL = TimeSpan.FromMilliseconds(500);
			_textBox = new TextWindow();
			Add(_textBox);
			_focusBackground = string.Empty;
			_nonFocusBackground = string.Empty;
			_focusTextColor = Color.White;
			_nonFocusTextColor = Color.White;
			_paddingPercent = 0.02f;
			_textBoxHeightPercent = 0.12f;
			_currentKeyItemRow = -1;
			_currentKeyItemColumn = -1;
			if (GetType() == typeof(TextEntry))
				ApplyDefaults();
		}
	}
}
