// Missing root window of a ViewScape program: the frame that an AppForm renders and feeds with input.
// Programs derive their own frame from it (BMMainFrame, SetupMainFrame).
using System;
using System.Windows.Forms;
using RalnoVia.Commands;

namespace RalnoVia.ViewScape.Widgets
{
	public class MainFrame : Window
	{
		private AppForm _parentForm;

		public event EventHandler Exit;
		public event SetCursorEventHandler SetCursor;
		public event EventHandler ShowCursor;

		protected MainFrame(AppForm parentForm)
		{
			_parentForm = parentForm;
			StandardCommands.Application.Exit.Execute += new CommandExecuteHandler(OnApplicationExit);
		}

		public override object MainForm
		{
			get { return _parentForm; }
		}

		/// <summary>Application.Exit was fired: the frame asks its form to close.</summary>
		protected virtual void OnApplicationExit(object sender, CommandExecuteArgs args)
		{
			RaiseExitEvent();
		}

		protected void RaiseExitEvent()
		{
			if (Exit != null)
				Exit(this, EventArgs.Empty);
		}

		protected void RaiseSetCursorEvent(Cursor cursor)
		{
			if (SetCursor != null)
				SetCursor(this, new SetCursorEventArgs(cursor));
		}

		protected void RaiseShowCursorEvent()
		{
			if (ShowCursor != null)
				ShowCursor(this, EventArgs.Empty);
		}

		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			StandardCommands.Application.HideScreenSaver.Fire();		// input wakes the screen and restarts its idle time
			base.OnKeyDown(sender, e);
			if (!(e is SmartKeyEventArgs) || ((SmartKeyEventArgs)e).ContinueProcessing)	// not a key a text entry took
				OnKeyDownInternal(sender, e);
		}

		/// <summary>Frame-wide keys, after the focused or modal window had the key.</summary>
		protected virtual void OnKeyDownInternal(object sender, KeyEventArgs e)
		{
		}

		public override void OnMouseUp(object sender, MouseEventArgs e)
		{
			base.OnMouseUp(sender, e);
			OnMouseUpInternal(sender, e);
		}

		/// <summary>Frame-wide mouse buttons, after the window under the cursor had the click.</summary>
		protected virtual void OnMouseUpInternal(object sender, MouseEventArgs e)
		{
		}

		/// <summary>A CD or DVD was inserted.</summary>
		public virtual void OnMediaInserted()
		{
		}

		/// <summary>A CD or DVD was removed.</summary>
		public virtual void OnMediaRemoved()
		{
		}

		protected override void DisposeCore()
		{
			StandardCommands.Application.Exit.Execute -= new CommandExecuteHandler(OnApplicationExit);
			base.DisposeCore();
		}
	}
}
