using System;
using System.Drawing;
using System.Globalization;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using RalnoVia.Serialization;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;


namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// Represents the RalnoVia progress bar.
	/// </summary>
	/// <remarks>
	/// <para>ProgressBar widget objects provide a progress bar for applications.  The 
	/// progress bar can be fully skinned, and typically consists of two 
	/// <see cref="Window"/> objects - a foreground window, and a background window - 
	/// representing the "unloaded" and "loaded" parts of the progress bar.  Initially, 
	/// the entire progress bar is the size of the background window; as the progress bar
	/// receives an increasing value, the foreground window is resized to suit, at which 
	/// point the background window will appear behind it.  It is generally up to the 
	/// skinner to arrange the foreground and background windows for the desired effect.</para>
	/// <para>The value of the progress bar can also be displayed in text, with a special
	/// text element provided within the progress bar. This will display the value of
	/// the progress bar as a percentage of its maximum possible value.</para>
	/// </remarks>
	public class ProgressBar : AnimationWindow
	{
		/// <summary>
		/// Gets the skinnable window object represting the background, or "unloaded", portion of the 
		/// progress bar.
		/// </summary>
		/// <remarks>
		/// This should not usually be manipulated by application code; all setting of the properties
		/// of this skinnable window should be in the skin files, as skinning is dependent on the 
		/// fact that the progress bar consists of objects that represent the "loaded" and "unloaded"
		/// parts.
		/// </remarks>
		[DefaultSkinnable]
		public Window BackgroundWindow
		{
			get { return _backgroundBar; }
		}
		private Window _backgroundBar;

		/// <summary>
		/// Gets the skinnable window object representing the foreground, or "loaded", portion of the 
		/// progress bar.
		/// </summary>
		/// <remarks>
		/// <para>This should not usually be manipulated by application code; all setting of the 
		/// properties of this skinnable window should be in the skin files, as skinning is dependent on the 
		/// fact that the progress bar consists of objects that represent the "loaded" and "unloaded"
		/// parts.</para>
		/// <para>Note that by default, this window is set to collapse from the top right -- that is,
		/// the window will look like it is draining toward the left.  To correct for this, the SkinFile
		/// developer can manipulate this window's PositionWindow to correct for the effect.</para>
		/// </remarks>
		[DefaultSkinnable]
		public Window ForegroundWindow
		{
			get { return _foregroundBar; }
		}
		private Window _foregroundBar;

		/// <summary>
		/// Gets the skinnable text window that will display the percentage of a progress bar.
		/// </summary>
		/// <remarks>
		/// To display a percentage of a progress bar, simply add a TextWindow to it in the skinfile,
		/// and set PercentTextObject equal to the window's ID.  See the DefaultSkin for an example.
		/// </remarks>
		[DefaultSkinnable]
		public TextWindow PercentTextObject
		{
			get { return _percent; }
		}
		private TextWindow _percent;

		/// <summary>
		/// Gets or sets the maximum value of the progress bar.
		/// </summary>
		/// <remarks>
		/// This determines what the maximum position of the progress bar will be; the background
		/// window will shrink to the minimum size necessary to meet this setting.  Note that the 
		/// entire progress bar will be set to collapse from the maximum point from which it is
		/// loaded to the minimum point - that is, if the window is draining toward the right,
		/// this setting will control its minimum position, and vice-versa.
		/// </remarks>
		public int Maximum
		{
			get { return _max; }
			set { if(_max != value) { _max = value; RaiseDirtyEvent(); } }
		}
		private int _max;

		/// <summary>
		/// Gets or sets the minimum value of the progress bar.
		/// </summary>
		/// <remarks>
		///	This determines what the minimum position of the progress bar will be; the background
		/// window will shrink to the minimum size necessary to meet this setting.  Note that the 
		/// entire progress bar will be set to collapse from the maximum point from which it is
		/// loaded to the minimum point - that is, if the window is draining toward the right,
		/// this setting will control its minimum position, and vice-versa.
		/// </remarks>
		public int Minimum
		{
			get { return _min; }
			set { if(_min != value) { _min = value; RaiseDirtyEvent(); } }
		}
		private int _min;

		/// <summary>
		/// Gets or sets the current value of the progress bar.
		/// </summary>
		/// <remarks>
		///	This determines what the current position of the progress bar will be; the background
		/// window will shrink to the minimum size necessary to meet this setting in the formula:
		/// <c> percentage = (Value - Minimum) / (Maximum - Minimum) </c>.  Note that the entire 
		/// progress bar will be set to collapse from the maximum point from which it is loaded 
		/// to the minimum point - that is, if the window is draining toward the right,
		/// this setting will control its minimum position, and vice-versa.
		/// </remarks>
		public int Value
		{
			get { return _current; }
			set { if(_current != value) { _current = value; RaiseDirtyEvent(); } }
		}
		private int _current;

		/// <summary>
		/// Initializes a new instance of the ProgressBar object.
		/// </summary>
		public ProgressBar()
		{
			//Create child windows
			_backgroundBar = new Window();
			this.Add(_backgroundBar);
			_foregroundBar = new Window();
			this.Add(_foregroundBar);
			_percent = new TextWindow();
			this.Add(_percent);

			//Set defaults
			_min = 0;
			_max = 100;
			_current = 0;

			if(typeof(ProgressBar) == this.GetType())
				this.ApplyDefaults();
		}

		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			_backgroundBar.Bounds = new Rectangle(0, 0, width, height);
			_foregroundBar.Bounds = new Rectangle(0, 0, 0, height);
			_percent.Bounds = new Rectangle(width * 3 / 8, 0, width * 1 / 4, height);
			base.SetBoundsCore (x, y, width, height);
		}

		/// <summary>
		/// Updates the percentage text and the width of the foreground window from the 
		/// current value, and updates all child windows (as per the base method).
		/// </summary>
		public override void FrameMove(DateTime currentTime)
		{
			base.FrameMove (currentTime);
			double percentage = _max == _min ? 0 : (double)(_current - _min) / (double)(_max - _min);
			if(percentage < 0)  percentage = 0;
			if(percentage > 1)  percentage = 1;

			_percent.Text = Convert.ToString(Convert.ToInt32(percentage * 100, NumberFormatInfo.InvariantInfo), NumberFormatInfo.InvariantInfo) + "%";

			Rectangle newForeRect = _foregroundBar.Bounds;
			newForeRect.Width = (int)(_backgroundBar.Bounds.Width * percentage);
			_foregroundBar.Bounds = newForeRect;
		}
	}
}
