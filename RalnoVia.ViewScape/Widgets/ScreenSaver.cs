/*
 * Fills its bounds with black each frame and moves a child logo window one pixel per axis per
 * frame, reversing direction at its edges. It starts with WindowAlpha 0 and stores 208 as the fade
 * ceiling that BackgroundAlpha exposes.
 */
using System;
using System.Drawing;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Services;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using RalnoVia.Serialization;


namespace RalnoVia.ViewScape.Widgets
{
	public class ScreenSaver : AnimationWindow
	{
		public int BackgroundAlpha
		{
			get 
			{  
				return _fadeInCeiling;
			}
			set
			{
				// In the default unchecked context, the byte cast keeps the low 8 bits, so 300 is
				// stored as 44.
				_fadeInCeiling = (byte)value;
			}
		} 

		public Window Logo
		{
			get { return _logo; }
		}

		private Window _logo;
		private int _velocityX = 1, _velocityY = 1;
		
		public ScreenSaver()
		{
			_fadeInCeiling = 208;
			this.WindowAlpha = 0;
			_logo = new Window();
			this.Add(_logo);
		}

		public override void FrameMove(DateTime currentTime)
		{
			base.FrameMove (currentTime);
			int newX = _logo.Bounds.X + _velocityX;
			int newY = _logo.Bounds.Y + _velocityY;
			
			// On crossing an edge, the velocity flips and the step is retaken from the old
			// position. For example, X 95, width 10 in a 105-wide window gives 96 + 10 > 105, so
			// the velocity becomes -1 and X becomes 94.
			if(newX + _logo.Bounds.Width > this.Bounds.Width || newX < 0)
			{
				_velocityX = -1 * _velocityX;
				newX = _logo.Bounds.X + _velocityX;
			}

			if(newY + _logo.Bounds.Height > this.Bounds.Height || newY < 0)
			{
				_velocityY = -1 * _velocityY;
				newY = _logo.Bounds.Y + _velocityY;
			}
			
			_logo.Bounds = new Rectangle(newX, newY, _logo.Bounds.Width, _logo.Bounds.Height);

		}

		public override void Render()
		{
			// Drawn before base.Render, so whatever the base draws appears over the black fill.
			DrawTexture(SingletonTextureCache.Instance.BlackTexture, Bounds);
			base.Render ();
		}
	}
}
