/*
 * Hosts the shared player's control inside this window. On becoming visible, it fires a command to
 * add that control and sets the player's bounds to this window's form-relative position and size.
 * On becoming hidden, it fires a command to remove the control. Later resizes keep the player
 * aligned while the window is visible, and each FrameMove fires the hide-screen-saver command.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using RalnoVia.ViewScape;
using System.Windows.Forms;
using System.Drawing;

using RalnoVia.ViewScape.Input;
using RalnoVia.Commands;
using RalnoVia.ViewScape.Widgets;


namespace RalnoVia.ViewScape.Widgets
{
	public class PlayerVisuals : Window
	{
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			PlayerControlArgs args = new PlayerControlArgs();
			args.TheControl = SingletonWMPlayer.Instance.PlayerControl;
			if(Visible)
			{
				AppForm.AddControlCommand.Fire(new CommandExecuteArgs(args));
				//Win7 32-bit fix for setting the size after created
				SingletonWMPlayer.Instance.Bounds = new Rectangle(
					this.PointToForm(new Point(0, 0)), this.Bounds.Size);
			}
			else
				AppForm.RemoveControlCommand.Fire(new CommandExecuteArgs(args));
		}

		/// <summary>
		/// The base bounds are applied first, so that HandleSizing reads the new size.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			base.SetBoundsCore(x, y, width, height);
			HandleSizing();
		}

		private DateTime _lastMouseDown;

		public override void OnMouseUp(object sender, MouseEventArgs e)
		{
			base.OnMouseUp (sender, e);
			// Releases any mouse capture when the button comes up.
			this.Capture = false;
		}

		public override void FrameMove(DateTime currentTime)
		{
			base.FrameMove (currentTime);
			StandardCommands.Application.HideScreenSaver.Fire();
		}

		private void HandleSizing()
		{
			// Skipped while hidden, because the control is only added on becoming visible, and
			// OnVisibleChanged sets the bounds at that point.
			if(!Visible) return;

			// PointToForm converts this window's top-left corner to form coordinates, so the
			// player overlays exactly this window's area.
			SingletonWMPlayer.Instance.Bounds = new Rectangle(
				this.PointToForm(new Point(0, 0)), this.Bounds.Size);
		}

		#region ToggleVisualsFullScreen Event

		private EventHandler _toggleVisualsFullScreen;
		public event EventHandler ToggleVisualsFullScreen {
			add {
				lock(this) { _toggleVisualsFullScreen += value; }
			}
			remove {
				lock(this) { _toggleVisualsFullScreen -= value; }
			}
		}

		private void RaiseToggleVisualsFullScreenEvent() {
			if(_toggleVisualsFullScreen == null) return;
			_toggleVisualsFullScreen(this, EventArgs.Empty);
		}

		#endregion
	}
}
