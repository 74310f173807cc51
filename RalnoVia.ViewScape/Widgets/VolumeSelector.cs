/*
 * Lays out a volume control as a decrement button, a slider track, a highlight, a Volume and an
 * increment button in a row, all sized from the control's height. Keys and both buttons change the
 * volume through Volume and play the move sound only when it reports a change. Selected maps
 * directly to whether the highlight is visible.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Input;

namespace RalnoVia.ViewScape.Widgets
{
	public class VolumeSelector : AnimationWindow
	{
		#region Fields
		/// <summary>
		/// The selected state is stored only as the highlight's visibility.
		/// </summary>
		public bool Selected
		{
			get { return _highlight.Visible; }
			set { _highlight.Visible = value; }
		}

		Button _incButton = new Button();
		[DefaultSkinnable]
		public Button IncButton { get { return _incButton; } }

		private Button _decButton = new Button();
		[DefaultSkinnable]
		public Button DecButton { get { return _decButton; } }
	
		private Volume _volume = new Volume();
		[DefaultSkinnable]
		public Volume Volume { get { return _volume; } }

		private Window _slider = new Window();
		[DefaultSkinnable]
		public Window Slider { get {return _slider;} }
		
		private Window _highlight = new Window();
		[DefaultSkinnable]
		public Window Highlight { get { return _highlight; } }

		[DefaultSkinnable]
		public string KnobImage{get { return _volume.VolumeKnob.Background; } set { _volume.VolumeKnob.Background = value; } }

		private int _volumeMinPercent = 0;
		[DefaultSkinnable]
		public int VolumeMinPercent { get { return _volumeMinPercent;} set {_volumeMinPercent = value;} }

		private int _volumeMaxPercent = 0;
		[DefaultSkinnable]
		public int VolumeMaxPercent { get { return _volumeMaxPercent;} set {_volumeMaxPercent = value;} }

		private int _knobHeightPercent = 100;
		[DefaultSkinnable]
		public int KnobHeightPercent { get { return _knobHeightPercent;} set { _knobHeightPercent = value; } }
		#endregion

		#region Input
		/// <summary>
		/// The defaults are GlobalKeys.Right for increase and Left for decrease; the setters pass
		/// them to InputHelpers.ParseKeys.
		/// </summary>
		private ArrayList _incKeys = new ArrayList();
		public string IncKeys { set { _incKeys = InputHelpers.ParseKeys(_incKeys, value); } }

		private ArrayList _decKeys = new ArrayList();
		public string DecKeys { set { _decKeys = InputHelpers.ParseKeys(_decKeys, value); } }
		#endregion

		#region Constructors
		public VolumeSelector()
		{
			Add (_highlight);
			_highlight.Visible = false;

			Add(_slider);

			_incButton.Click += new EventHandler(incButton_Clicked);
			Add (_incButton);

			_decButton.Click += new EventHandler(decButton_Clicked);
			Add (_decButton);

			_incKeys.AddRange(GlobalKeys.Right);
			_decKeys.AddRange(GlobalKeys.Left);

			Add (_volume);

			// We use this check so that derived classes don't try to apply skin settings
			if(typeof(VolumeSelector) == GetType())
			{
				ApplyDefaults();
			}
		}
		#endregion

		#region Functions
		/// <summary>
		/// The base handler goes first, and only unhandled increase or decrease keys are consumed
		/// here.
		/// </summary>
		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			base.OnKeyDown(sender, e);
			if(e.Handled)
			{
				return;
			}

			if(_incKeys.Contains(e.KeyData))
			{
				IncVolume();
                e.Handled = true;
				return;
			}

			if(_decKeys.Contains(e.KeyData))
			{
				DecVolume();
                e.Handled = true;
			}
		}

		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			base.SetBoundsCore (x, y, width, height);

			// For example, width 300 and height 60 give segments of 20: the decrement button at
			// (0,20,20,20), the increment button at (280,20,20,20), and the Volume at
			// (30,6,240,48).
			int segmentWidth = height / 3;

			_decButton.Bounds = new Rectangle(0, height / 3, segmentWidth, segmentWidth);
			_incButton.Bounds = new Rectangle(width - segmentWidth, height / 3, segmentWidth, segmentWidth);
			_volume.Bounds = new Rectangle(_decButton.Bounds.Right + segmentWidth / 2, height / 10, width - 3 * segmentWidth, height * 4 / 5);

			_highlight.Bounds = _volume.Bounds;

			// The percentages inset each endpoint from its own side at half height. For example,
			// 10% of 240 puts the minimum at X 24 and the maximum at X 216, both at Y 24.
			_volume.ScaledMinVolume = new Point((int)(_volume.Bounds.Width * _volumeMinPercent / 100.0f), _volume.Bounds.Height / 2);
			_volume.ScaledMaxVolume = new Point((int)((1f - _volumeMaxPercent / 100.0f) * _volume.Bounds.Width), _volume.Bounds.Height / 2);

			// A knob percentage of 100 makes a square knob as tall as the Volume, 48x48 in the
			// example above.
			int knobDim = (int)(_volume.Bounds.Height * _knobHeightPercent / 100.0f);
			Size knobSize = new Size(knobDim, knobDim);

			_volume.VolumeKnob.Bounds = new Rectangle(_volume.VolumeKnob.Bounds.Location, knobSize);
			// The knob is placed from the system volume of the sound cache.
			_volume.SyncVolume(SingletonSoundCache.Instance.SystemVolume);

			// The track spans from the minimum to the maximum point and is centered vertically
			// within the Volume, keeping its own height.
			_slider.Bounds = new Rectangle
				(_volume.Bounds.X + _volume.ScaledMinVolume.X, 
				_volume.Bounds.Y + (int)((_volume.Bounds.Height - _slider.Bounds.Height) / 2.0f), 
				(_volume.ScaledMaxVolume.X - _volume.ScaledMinVolume.X), 
				_slider.Bounds.Height);
		}

		/// <summary>
		/// The move sound plays only when Volume reports that the level changed.
		/// </summary>
		private void IncVolume()
		{
			if(_volume.IncreaseVolume())
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
			}
		}

		private void DecVolume()
		{
			if(_volume.DecreaseVolume())
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
			}
		}

		private void incButton_Clicked(object sender, EventArgs e)
		{
			IncVolume();
		}

		private void decButton_Clicked(object sender, EventArgs e)
		{
			DecVolume();
		}
		#endregion
	}
}
