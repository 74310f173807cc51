using System;
using System.Drawing;
using Direct3D = Microsoft.DirectX.Direct3D;
using System.Collections;			// ArrayList
using System.Drawing.Text;			// FontStyle
using Microsoft.Win32;				// RegistryKey

namespace RalnoVia.ViewScape.Widgets {
	#region FontStyling related enum

	/// <summary>
	/// What portion or TextBox you want the ellipse to appear,
	///									 | the beginning or middle of an Item name
	/// Sample portion of a long name     | /pic/~pic/pics/oct/stuff/picture-1.jpg
	/// Ellipse Result (configured width) | /pic/~ff/picture-1.jpg
	/// </summary>
	public enum EllipsesFormat {
		/// <summary>
		/// None is the default (0), so a format that was never assigned gets no ellipsis.
		/// </summary>
		None,     
		End,
		Path
	};

	/// <summary>
	/// Horizontal orientation
	/// </summary>
	public enum HAlignment {
		Left,
		Right,
		Center
	};

	/// <summary>
	/// Vertical orientation
	/// </summary>
	public enum VAlignment {
		Top,
		Bottom,
		Middle
	};

	/// <summary>
	/// Simple font styling for the tooltip. More detailed font styling should consist 
	/// of using the Text control markup language.  Another approach is to construct
	/// Marquee text which uses the textbuilder2.xsl to transcode into Text markup 
	/// language.
	/// </summary>
	[FlagsAttribute]
	public enum TextFormatFlags {
		/// <summary>
		/// Every member except None is a single bit, so a vertical, a horizontal and an ellipsis
		/// flag can be ORed, e.g. Top | Center = 17.
		/// </summary>
		None		 = 0,
		Top          = 1,
		Middle       = 2,
		Bottom       = 4,
		Left         = 8,
		Center       = 16,
		Right        = 32,
		EndEllipsize = 64,	//DT_END_ELLIPSIS
		/// <summary>
		/// Multiline (0x100 = 256) is the next free bit after PathEllipsize at 128.
		/// </summary>
		PathEllipsize= 128	//DT_PATH_ELLIPSIS
		,Multiline   = 0x00000100             // DT_WORDBREAK  
	};
	#endregion
}
