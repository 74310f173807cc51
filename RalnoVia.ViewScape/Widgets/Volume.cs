/*
 * Moves a knob window along the line from a minimum point to a maximum point to show a volume from
 * 0 to 100. Both points are stored in base coordinates and scaled to the size of the top-level
 * control. Volume-change events from the sound cache reposition the knob; UseSystemVolume chooses
 * between the application and system volume events. Dragging with the mouse turns the pointer
 * position into a volume along the longer axis of the line and writes it back to the sound cache.
 * A timeout fades the control out.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Input;

namespace RalnoVia.ViewScape.Widgets
{
	public class Volume : AnimationWindow
	{
		private Window _volumeKnob = null;

		public Volume()
		{
			_volumeKnob = new Window();
			Add(_volumeKnob);
			// The delegate is kept in a field so the same instance can be unsubscribed when
			// UseSystemVolume switches events.
			_volumeChangedHandler = new SoundCache.VolumeEventHandler(OnVolumeChanged);
			SingletonSoundCache.Instance.VolumeChanged += _volumeChangedHandler;
			if (GetType() == typeof(Volume))
				ApplyDefaults();
		}

		[DefaultSkinnable]
		public Window VolumeKnob
		{
			get { return _volumeKnob; }
		}

		/// <summary>
		/// Endpoints in base coordinates from GetBaseDimensions; the MinVolume and MaxVolume X and
		/// Y properties set them unscaled.
		/// </summary>
		private Point _minVolume;
		private Point _maxVolume;

		public int MinVolumeX
		{
			get { return _minVolume.X; }
			set { _minVolume.X = value; }
		}

		public int MinVolumeY
		{
			get { return _minVolume.Y; }
			set { _minVolume.Y = value; }
		}

		public int MaxVolumeX
		{
			get { return _maxVolume.X; }
			set { _maxVolume.X = value; }
		}

		public int MaxVolumeY
		{
			get { return _maxVolume.Y; }
			set { _maxVolume.Y = value; }
		}

		public Point ScaledMinVolume
		{
			get 
			{ 
				int baseX, baseY;
				GetBaseDimensions(out baseX, out baseY);
				
				// Scales from base to actual size. For example, with a base of 800x600 and a
				// top-level control of 400x300, a stored point of (100, 60) becomes (50, 30).
				int scaledY = (int)((_minVolume.Y * TopLevelControl.Bounds.Height) / (float) baseY);
				int scaledX = (int)((_minVolume.X * TopLevelControl.Bounds.Width) / (float) baseX);

				return new Point(scaledX, scaledY);
			}
			set 
			{ 
				// A top-level control under 1 pixel in either dimension resets the point to the
				// origin rather than dividing by its size.
				if(TopLevelControl.Bounds.Height < 1 || TopLevelControl.Bounds.Width < 1)
				{
					_minVolume.Y = 0;
					_minVolume.X = 0;
				}
				else
				{
					int baseX, baseY;
					GetBaseDimensions(out baseX, out baseY);

					_minVolume.Y = (int)((float) value.Y * baseY / TopLevelControl.Bounds.Height);
					_minVolume.X = (int)((float) value.X * baseX / TopLevelControl.Bounds.Width);
				}
			}
		}

		public Point ScaledMaxVolume
		{
			get 
			{
				int baseX, baseY;
				GetBaseDimensions(out baseX, out baseY);
				
				int scaledY = (int)((_maxVolume.Y * TopLevelControl.Bounds.Height) / (float) baseY);
				int scaledX = (int)((_maxVolume.X * TopLevelControl.Bounds.Width) / (float) baseX);

				return new Point(scaledX, scaledY);
			}
			set 
			{ 
				if(TopLevelControl.Bounds.Height < 1 || TopLevelControl.Bounds.Width < 1)
				{
					_maxVolume.Y = 0;
					_maxVolume.X = 0;
				}
				else
				{
					int baseX, baseY;
					GetBaseDimensions(out baseX, out baseY);

					_maxVolume.Y = (int)((float) value.Y * baseY / TopLevelControl.Bounds.Height);
					_maxVolume.X = (int)((float) value.X * baseX / TopLevelControl.Bounds.Width);
				}
			}
		}

		private bool _useSystemVolume;
		public bool UseSystemVolume
		{
			get { return _useSystemVolume; }
			set 
			{ 
				// Returning early on an unchanged value keeps the handler from being subscribed
				// twice to the same event.
				if(_useSystemVolume == value)
				{
					return;
				}
				
				_useSystemVolume = value;
				if(_useSystemVolume)
				{
					SingletonSoundCache.Instance.VolumeChanged -= _volumeChangedHandler;
					SingletonSoundCache.Instance.SystemVolumeChanged += _volumeChangedHandler;
				}
				else
				{
					SingletonSoundCache.Instance.SystemVolumeChanged -= _volumeChangedHandler;
					SingletonSoundCache.Instance.VolumeChanged += _volumeChangedHandler;
				}
			}
		}

		// This is used by the containing volume selector
		// Don't hide if the volume is captured
		public bool CanHide()
		{
			// Used by the containing selector, which should not hide the control while a drag
			// holds the mouse capture.
			return !Capture;
		}

		public void SetTimeout()
		{
			int volumeTimeout;
			// The timeout length in milliseconds comes from the VolumeTimeoutMs configuration
			// property.
			SingletonConfig.Instance.GetPropertyAsInt("VolumeTimeoutMs", out volumeTimeout);
			SetTimeout(volumeTimeout, false);
		}

		private SoundCache.VolumeEventHandler _volumeChangedHandler;

		/// <summary>
		/// Returns the sound cache's result, and VolumeSelector plays its move sound only when that
		/// result is true.
		/// </summary>
		public bool IncreaseVolume()
		{
			if(UseSystemVolume)
			{
				return SingletonSoundCache.Instance.IncreaseSystemVolume();
			}

			return SingletonSoundCache.Instance.IncreaseVolume();
		}

		public bool DecreaseVolume()
		{
			if(UseSystemVolume)
			{
				return SingletonSoundCache.Instance.DecreaseSystemVolume();
			}

			return SingletonSoundCache.Instance.DecreaseVolume();
		}

		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			base.SetBoundsCore (x, y, width, height);
			
			// After a resize, the knob is placed again from the current volume of the chosen
			// source.
			if(_useSystemVolume)
			{
				SyncVolume(SingletonSoundCache.Instance.SystemVolume);
			}
			else
			{
				SyncVolume(SingletonSoundCache.Instance.Volume);
			}
		}

		public override void OnMouseDown(object sender, MouseEventArgs e)
		{
			base.OnMouseDown (sender, e);
						
			// Capture keeps later moves updating the volume until release. Moves are silent, and
			// only the release plays a sound.
			Capture = true;

			SyncVolume(PointToClient(new Point(e.X, e.Y)), false);
		}

		public override void OnMouseMove(object sender, MouseEventArgs e)
		{
			base.OnMouseMove (sender, e);
			
			if(Capture)
			{
				SyncVolume(PointToClient(new Point(e.X, e.Y)), false);
			}
		}

		public override void OnMouseUp(object sender, MouseEventArgs e)
		{
			base.OnMouseUp (sender, e);
			
			if(Capture)
			{
				Capture = false;
				SyncVolume(PointToClient(new Point(e.X, e.Y)), true);
			}
		}

		protected override void RaiseTimeoutEvent()
		{
			FadeOut();

			base.RaiseTimeoutEvent();
		}

		public void SyncVolume(int volume)
		{
			int xLoc, yLoc;
		
			float percent = volume / 100f;

			// Interpolates linearly and centers the knob on the point. For example, with a minimum
			// X of 10, a maximum X of 110, a volume of 50 and a knob 10 wide, X = 10 + 50 - 5 =
			// 55.
			xLoc = ScaledMinVolume.X + (int)((ScaledMaxVolume.X - ScaledMinVolume.X) * percent) - _volumeKnob.Bounds.Width / 2;
			yLoc = ScaledMinVolume.Y + (int)((ScaledMaxVolume.Y - ScaledMinVolume.Y) * percent) - _volumeKnob.Bounds.Height / 2;

			_volumeKnob.Bounds = new Rectangle(new Point(xLoc, yLoc), _volumeKnob.Bounds.Size);
		}

		// Syncs the volume thumb control to coordinates pos
		private void SyncVolume(Point pos, bool playSound)	// pos is relative to Volume holder
		{
			// We will see how far we moved from the minimum point along the longer axis,
			// convert the distance to a 0-100 range, and we have our volume

			int volume;

			Point minPoint = ScaledMinVolume;
			Point maxPoint = ScaledMaxVolume;
			
			int widthDiff = maxPoint.X - minPoint.X;
			int heightDiff = maxPoint.Y - minPoint.Y;
		
			// The longer axis of the line decides which coordinate sets the volume. For example,
			// with a minimum X of 10 and a maximum X of 110, a pointer at 60 gives 50, and a
			// pointer at 5 is clamped to 0.
			if(Math.Abs(widthDiff) >= Math.Abs(heightDiff))
			{
				volume = (int) ((pos.X - minPoint.X) * 100f / (maxPoint.X - minPoint.X));

				if(widthDiff > 0)
				{
					if(pos.X <= minPoint.X)
					{
						volume = 0;
					}
					else if(pos.X >= maxPoint.X)
					{
						volume = 100;
					}
				}
				else
				{
					// When the line runs right to left, positions past the minimum side give 0 and
					// those past the maximum side give 100.
					if(pos.X >= minPoint.X)
					{
						volume = 0;
					}
					else if(pos.X <= maxPoint.X)
					{
						volume = 100;
					}
				}
			}
			else
			{
				volume = (int) ((pos.Y - minPoint.Y) * 100f / (maxPoint.Y - minPoint.Y));

				if(heightDiff > 0)
				{
					if(pos.Y <= minPoint.Y)
					{
						volume = 0;
					}
					else if(pos.Y >= maxPoint.Y)
					{
						volume = 100;
					}
				}
				else
				{
					if(pos.Y >= minPoint.Y)
					{
						volume = 0;
					}
					else if(pos.Y <= maxPoint.Y)
					{
						volume = 100;
					}
				}
			}

			// Only the system path moves the knob here; on the application path the knob follows
			// OnVolumeChanged.
			if(_useSystemVolume)
			{
				SingletonSoundCache.Instance.SystemVolume = volume;
				SyncVolume(volume);
			}
			else
			{
				SingletonSoundCache.Instance.Volume = volume;
			}

			if(!playSound)
			{
				return;
			}

			SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
		}

		private void OnVolumeChanged(object sender, VolumeEventArgs vea)
		{
			SyncVolume(vea.Volume);
		}
	}
}
