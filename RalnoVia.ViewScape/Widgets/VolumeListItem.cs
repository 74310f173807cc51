/*
 * Shows a text list row with a volume selector in its right half. Selecting the row also
 * highlights the selector, and each resize splits the width between the text and the selector.
 */
using System.Drawing;

using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Input;

namespace RalnoVia.ViewScape.Widgets
{
	public class VolumeListItem : TextListItem
	{
		#region Fields
		private VolumeSelector _volume = new VolumeSelector();
		[DefaultSkinnable]
		public VolumeSelector Volume {get { return _volume;}}
		#endregion

		#region Constructors
		public VolumeListItem()
		{
			Add (_volume);
			_volume.Focus();

			// We use this check so that derived classes don't try to apply skin settings
			if(typeof(VolumeListItem) == GetType())
			{
				ApplyDefaults();
			}
		}
		#endregion

		#region Functions
		public override bool Selected
		{
			get { return base.Selected; }
			set 
			{ 
				base.Selected = value;

				// The background is reset to DefaultImage on every selection change, selected or
				// not.
				Background = DefaultImage;
				_volume.Selected = value;
			}
		}

		protected override void SetBoundsInternal(int x, int y, int width, int height)
		{
			base.SetBoundsInternal(x, y, width, height);
		
			// TextOffsetPercent is a percentage of width. For example, width 200 and offset 10
			// give text from 20 with width 80, and the selector starts at 100 with width 80.
			double textOffset = TextOffsetPercent / 100 * width;
			double volumeStart = width / 2;
			int textHeight = (int)(height * TextHeightPercent);

			TextWindow.Bounds = new Rectangle((int)textOffset, (height - textHeight) / 2, (int)(volumeStart - textOffset), textHeight);
			_volume.Bounds = new Rectangle((int)volumeStart, 0, (int)(volumeStart - textOffset), height);
		}
		#endregion
	}
}
