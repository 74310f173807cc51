using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// Abstract base for any window that needs to show or hide itself over time.
	/// </summary>
	public class AnimationWindow : Window
	{
		public const int DefaultFadeInTicks = 5000000;		// 0.5 second
		public const int DefaultFadeOutTicks = 2500000;		// 0.25 second
		
		/// <summary>
		/// Whether an animation is currently running.
		/// </summary>
		public bool Fading {
			get { return _fader.Active(DateTime.Now); }
		}
		
		/// <summary>
		/// Whether the animation is fading towards a more visible state.
		/// </summary>
		public bool FadingIn {
			get { return Fading && _fader.End == _fadeInCeiling; }
		}
		
		/// <summary>
		/// Whether the animation is fading toward a more invisible state.
		/// </summary>
		public bool FadingOut {
			get { return Fading && _fader.End == _fadeOutFloor; }
		}

		/// <summary>
		/// Used to control the alpha fade out animation of the window, using
		/// a data bindable property.  The value specified here replaces the
		/// default fade out value set in AnimationWindow.DefaultFadeOutTicks.
		/// </summary>
		public int DefaultFadeOut
		{
			get{ return _defaultFadeOut; }
			set{ _defaultFadeOut = value; }
		}
		
		/// <summary>
		/// Used to control the alpha fade in animation of the window, using
		/// a data bindable property.  The value specified here replaces the
		/// default fade in value set in AnimationWindow.DefaultFadeInTicks.
		/// </summary>
		public int DefaultFadeIn
		{
			get{ return _defaultFadeIn; }
			set{ _defaultFadeIn = value; }
		}

		/// <summary>
		/// Raised when the window starts fading out.
		/// </summary>
		public event FadingEventHandler Hiding;

		/// <summary>
		/// Raised when the window starts fading in.
		/// </summary>
		public event FadingEventHandler Showing;

		private int _defaultFadeOut = DefaultFadeOutTicks;
		private int _defaultFadeIn = DefaultFadeInTicks;
		
		private Fader _fader;
		protected byte _fadeOutFloor = 0;
		protected byte _fadeInCeiling = 255;
		
		public AnimationWindow() : base()
		{
			_fader = new Fader();
			if(typeof(AnimationWindow) == GetType())
			{
				ApplyDefaults();
			}
		}

		/// <summary>
		/// Animate!
		/// </summary>
		/// <param name="currentTime"></param>
		public override void FrameMove(DateTime currentTime)
		{			
			int alpha = _fader.Fade(currentTime);			
			if (alpha != _fader.End)
			{
				WindowAlpha = (Parent.WindowAlpha * alpha) / 255;
				RaiseDirtyEvent();
			}
			else
			{
				WindowAlpha = (Parent.WindowAlpha * alpha) / 255;
			}

			if (alpha == _fader.End && alpha == _fadeOutFloor && Visible)
			{
				// This should only happen once after the fade out animation has played.
				Visible = false;
			}
			base.FrameMove(currentTime);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (Visible)
			{ 
				_fader.Start = _fadeInCeiling;
				_fader.End = _fadeInCeiling;
				
				_fader.AnimationSpan = new TimeSpan(0);
				_fader.Reset(DateTime.Now);
			}
			else
			{
				_fader.Start = _fadeOutFloor;
				_fader.End = _fadeOutFloor;

				_fader.AnimationSpan = new TimeSpan(0);
				_fader.Reset(DateTime.Now);
			}
		}
		
		/// <summary>
		/// Fade to the given alpha
		/// </summary>
		/// <param name="end"></param>
		public virtual void FadeTo(int end)
		{
			FadeTo(_defaultFadeIn, end);
		}
		
		/// <summary>
		/// Fade to the given alpha, over a time interval for the animation.
		/// </summary>
		/// <param name="end"></param>
		/// <param name="ticks"></param>
		public virtual void FadeTo(int ticks, int end)
		{
			bool animating = _fader.Active(DateTime.Now);
			if (Visible && _fader.End == end && !animating)
			{
				// No need to animate! Already visible and in the desired alpha.
			}
			else if (animating)
			{
				_fader.Start = (byte) WindowAlpha;
				_fader.End = (byte) end;
				_fader.AnimationSpan = new TimeSpan(ticks);
				RaiseDirtyEvent();
			}
			else
			{
				_fader.Start = (byte) WindowAlpha;
				_fader.End = (byte) end;
				_fader.AnimationSpan = new TimeSpan(ticks);
				_fader.Reset(DateTime.Now);
				RaiseDirtyEvent();
			}
		}
		
		/// <summary>
		/// Fade in this text.
		/// </summary>
		public virtual void FadeIn()
		{
			FadeIn(_defaultFadeIn);
		}
		
		/// <summary>
		/// Fade in with the given animation time interval.
		/// </summary>
		public virtual void FadeIn(int ticks)
		{
			bool animating = _fader.Active(DateTime.Now);
			if (Visible && _fader.End == _fadeInCeiling && !animating)
				return;
			else if (_fader.End == _fadeInCeiling && animating)
			{
				if (_fader.AnimationSpan.Ticks != ticks)
				{
					_fader.AnimationSpan = new TimeSpan(ticks);
					RaiseDirtyEvent();
				}
			}
			else if (_fader.End == _fadeOutFloor && animating)
			{
				// We were in the process of fading out, but we decided to go the other way.
				// So visibility is set, and we reset the fader so that it can start from where
				// the fade out animation left the window.
				Visible = true;
				_fader.Start = (byte) WindowAlpha;
				_fader.End = _fadeInCeiling;
				_fader.AnimationSpan = new TimeSpan(ticks);
				_fader.Reset(DateTime.Now);
				RaiseDirtyEvent();
				RaiseShowingEvent(ticks);
			}
			else
			{
				Visible = true;
				_fader.Start = (byte) WindowAlpha;
				_fader.End = _fadeInCeiling;
				_fader.AnimationSpan = new TimeSpan(ticks);
				_fader.Reset(DateTime.Now);
				RaiseDirtyEvent();
				RaiseShowingEvent(ticks);
			}
		}

		/// <summary>
		/// Fade out this text.
		/// </summary>
		public virtual void FadeOut()
		{
			FadeOut(_defaultFadeOut);
		}
		
		/// <summary>
		/// Fade out with the given animation time interval, at the end (when animation is complete)
		/// we will set Visible to false internally.
		/// </summary>
		public virtual void FadeOut(int ticks)
		{
			bool animating = _fader.Active(DateTime.Now);
			if (!Visible && _fader.End == _fadeOutFloor && !animating)
			{
				// Already not visible. Just return.
				return;
			}
			else if (ticks <= 0)
			{
				Visible = false;
				return;
			}
			else if (_fader.End == _fadeOutFloor && animating)
			{
				if (_fader.AnimationSpan.Ticks != ticks)
				{
					_fader.AnimationSpan = new TimeSpan(ticks);
					RaiseDirtyEvent();
				}
			}
			else if (_fader.End == _fadeInCeiling && animating)
			{
				// We were in the process of fading in, but we decided to go the other way.
				// So visibility set to false and we reset the fader so that it can start from where
				// the fade in animation left the window.
				_fader.Start = (byte) WindowAlpha;
				_fader.End = _fadeOutFloor;
				_fader.AnimationSpan = new TimeSpan(ticks);
				_fader.Reset(DateTime.Now);
				RaiseDirtyEvent();
				RaiseHidingEvent(ticks);
			}
			else
			{
				_fader.Start = (byte) WindowAlpha;
				_fader.End = _fadeOutFloor;
				_fader.AnimationSpan = new TimeSpan(ticks);
				_fader.Reset(DateTime.Now);
				RaiseDirtyEvent();
				RaiseHidingEvent(ticks);
			}
		}

		/// <summary>
		/// Notifies listeners that the window has started fading out.
		/// </summary>
		/// <param name="ticks"></param>
		private void RaiseHidingEvent(int ticks)
		{
			if (Hiding == null)
				return;
			Hiding(this, new FadingEventArgs(ticks));
		}

		/// <summary>
		/// Notifies listeners that the window has started fading in.
		/// </summary>
		/// <param name="ticks"></param>
		private void RaiseShowingEvent(int ticks)
		{
			if (Showing == null)
				return;
			Showing(this, new FadingEventArgs(ticks));
		}
	}
}
