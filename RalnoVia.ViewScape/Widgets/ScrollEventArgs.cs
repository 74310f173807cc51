using System;
using System.Windows.Forms;
using Microsoft.DirectX;
using RalnoVia.ViewScape;


namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// Provides data for the Scroll event.
	/// </summary>
	/// <remarks>
	/// This class provides specialized data pertaining to scrollable windows, such as <see cref="List"/>.
	/// A scroll event should occur whenever the user scrolls through a list, either by using
	/// arrow keys, scrollbars, or any other direct means.
	/// </remarks>
	public class ScrollEventArgs : EventArgs
	{
		/// <summary>
		/// The new value of the scrollbar.
		/// </summary>
		/// <remarks>
		/// This value will be valid for the given <see cref="Type"/> specified in this
		/// class.  For instance, if <c>Type == ScrollEventType.First</c>, then this will be
		/// the first element in the list; if <c>Type == ScrollEventType.Last</c>, it will
		/// be the last element in the list.  Available scroll types listed in 
		/// <see cref="ScrollEventType"/>.
		/// </remarks>
		public long NewValue;

		/// <summary>
		/// Specifies the type of scroll event that has occurred to cause this event to be raised.
		/// </summary>
		/// <remarks><para>Certain windows in RalnoVia provide scroll events.  However, you should
		/// refer to the reference for that window to get a breakdown of how the windows exactly
		/// handle scroll events.  This enumeration refers to traditional types of scroll events:
		/// </para></remarks>
		public ScrollEventType Type;

		/// <summary>
		/// Initializes a new instance of the ScrollEventArgs class.
		/// </summary>
		/// <param name="type">The type of scroll event that has occurred.</param>
		/// <param name="val">The new value of the scrollbar.</param>
		public ScrollEventArgs(ScrollEventType type, long val)
		{
			NewValue = val;
			Type = type;
		}
	}
}
