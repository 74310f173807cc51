using System;
using Microsoft.DirectX.Direct3D;
using System.Drawing;
using System.Windows.Forms;
using RalnoVia.ViewScape.Services;
using RalnoVia;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// The GridItem represents a single selectable item, typically for use in a
	/// list of some type.  The GridItem provides some helpers for selection and
	/// animation.  GridItems are wrapped by GridItemRows for insertion and 
	/// removal from the grid.
	/// </summary>
	public class GridItem : AnimationWindow
	{
		private bool _selected		= false;
		private Animator _animator	= null;

		public GridItem()
		{
			_animator = new Animator();
			// 2,500,000 ticks, a quarter second, for moves between bounds.
			_animator.AnimationSpan = new TimeSpan(2500000);

			// Runs only when the exact type is GridItem, not for derived types.
			if(typeof(GridItem) == this.GetType())
				ApplyDefaults();
		}

		/// <summary>
		/// Gets/Sets the selected state of the item.  Selected items will
		/// periodically request update messages for rendering.
		/// </summary>
		public virtual bool Selected
		{
			get
			{
				return _selected;
			}

			set
			{
				//If the selected state was toggled, redraw.
				if(_selected != value)
					this.RaiseDirtyEvent();

				_selected = value;
			}
		}

		public override void FrameMove(DateTime currentTime)
		{
			// Bounds always follow the animator; once inactive this returns End.
			_bounds = _animator.Animate(currentTime);

			if(_animator.Active(currentTime))
				this.RaiseDirtyEvent();

			base.FrameMove (currentTime);
		}

		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			//Inform the animator that it needs to animate to the new bounds.
			if(this.Visible)
			{
				Rectangle newBounds = new Rectangle(x, y, width, height);

				//Restart the animation
				if(newBounds != _animator.End)
					_animator.Reset(DateTime.Now);

				_animator.Start = this.Bounds;
				_animator.End = newBounds;

				this.AdjustChildBounds();
			}
			else
			{
				// Hidden items jump straight to the new bounds; equal start and end mean no
				// animation.
				base.SetBoundsCore (x, y, width, height);
				_animator.Start	= this.Bounds;
				_animator.End	= this.Bounds;
			}
		}
	}
}
