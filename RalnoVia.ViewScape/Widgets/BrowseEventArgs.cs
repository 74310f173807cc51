using System;

namespace RalnoVia.ViewScape.Widgets {
	/// <summary>
	/// Event data carrying a FileItem; handlers may set Handled, which starts false.
	/// </summary>
	public class BrowseEventArgs : EventArgs {
		private FileItem _item;
		private bool _handled;

		public FileItem Item {
			get {
				return _item;
			}
		}

		public bool Handled {
			get {
				return _handled;
			}
			set {
				_handled = value;
			}
		}

		/// <summary>
		/// Item is set only here and cannot change afterwards.
		/// </summary>
		public BrowseEventArgs(FileItem theItem) {
			_item = theItem;
		}
	}
}
