// Missing argument of ViewScape.cs's SetCursorEventHandler: the cursor a frame asks the form to show.
using System;
using System.Windows.Forms;

namespace RalnoVia.ViewScape
{
	public class SetCursorEventArgs : EventArgs
	{
		private Cursor _cursor;

		public SetCursorEventArgs(Cursor cursor)
		{
			_cursor = cursor;
		}

		public Cursor Cursor { get { return _cursor; } }
	}
}
