using System;
using System.Drawing;
using Microsoft.DirectX.Direct3D;
using RalnoVia.ViewScape.Widgets;

namespace RalnoVia.ViewScape.Services
{
	#region FontManager Class
	public class FontManager
	{
		// Like Direct3D fonts there is a set font, and a font size is set
		// at rendering time. A custom bitmap font is created for each font size.
		// This allows you to draw your fonts at any size you want - at the cost
		// of memory.

		private System.Drawing.Font _font;
		private Widgets.Font _drawingFont;

		private bool _initialized;

		private DateTime _lastAccess;
		
		internal FontManager(int iFontSize)
		{
			_font = new System.Drawing.Font(SingletonSkinLayer.Instance.DefaultFont, (float)iFontSize, SingletonSkinLayer.Instance.DefaultFontStyle);
			_drawingFont = new RalnoVia.ViewScape.Widgets.Font(_font);
			_initialized = false;
		}

		/// <summary>
		/// The cast truncates the point size, so a 10.5pt font reports 10.
		/// </summary>
		public int FontPointSize
		{ get { return (int)_font.SizeInPoints; } }

		public int FontPixelSize
		{ get { return _drawingFont.PixelHeight; } }

		/// <summary>
		/// Nothing here updates this on draw or measure; it changes only through this setter.
		/// </summary>
		internal DateTime LastAccess
		{
			get { return _lastAccess; }
			set	{ _lastAccess = value;	}
		}

		/// <summary>
		/// Accepts either of the Direct3D objects, creates the fonts using the same size and style
		/// grabbed in the constructor
		/// </summary>
		/// <param name="dev"></param>
		public void InitializeDeviceObjects(Device dev)
		{
			// Only the first call after construction or after DeleteDeviceObjects builds device
			// resources; repeated calls do nothing.
			if (!_initialized)
			{
				_drawingFont.InitializeDeviceObjects(dev);
				_initialized = true;
			}
		}

		public void DeleteDeviceObjects(object sender, EventArgs e)
		{
			_drawingFont.DeleteDeviceObjects(sender, e);
			// Clearing the flag lets the next InitializeDeviceObjects rebuild the resources that
			// were just deleted.
			_initialized=false;
		}
		
		public void RestoreDeviceObjects(object sender, EventArgs e)
		{
			_drawingFont.RestoreDeviceObjects(sender, e);
		}

		/// <summary>
		/// Invalidate and restore leave the flag untouched, so they never force a full
		/// re-initialization.
		/// </summary>
		public void InvalidateDeviceObjects(object sender, EventArgs e)
		{
			_drawingFont.InvalidateDeviceObjects(sender, e);
		}
		
		/// <summary>
		/// In release at least, it is possible to throw an exception drawing into a sprite that isn't inside Scene or
		/// something.  Still trying to figure this one out.
		/// </summary>
		/// <param name="target"></param>
		/// <param name="color"></param>
		/// <param name="flags"></param>
		/// <param name="sprite"></param>
		/// <param name="text"></param>
		/// <returns></returns>
		public System.Drawing.Rectangle DrawText(System.Drawing.Rectangle target, System.Drawing.Color color, TextFormatFlags flags, Sprite sprite, string text)
		{
			return _drawingFont.DrawText(target, color, flags, sprite, text);
		}

		public System.Drawing.Rectangle MeasureText(System.Drawing.Rectangle target, TextFormatFlags flags, string text)
		{
			return _drawingFont.MeasureText(target, flags, text);
		}
    }
	#endregion
}
