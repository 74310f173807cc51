/*
 * Implements a clickable image button that shows one of three images for its normal, hover or
 * focus, and pressed states. The _hover and _down flags decide when a click fires: on a left mouse
 * release over the button after a press, on releasing a Toggle key after pressing it, or at once
 * on a Select key. Each click notifies the Click subscribers first and then runs ClickAction.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using RalnoVia.Action;

using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;

namespace RalnoVia.ViewScape.Widgets
{
  // a simple clickable button widget
  public class Button : AnimationWindow
  {
		#region Private fields
		/// <summary>
		/// Defaults are empty strings, and each setter maps null to String.Empty.
		/// </summary>
		private string _defaultImage = String.Empty;
		private string _focusImage   = String.Empty;
		private string _selectImage  = String.Empty;

		private bool   _hover        = false;
		private bool   _down         = false;

    private IAction _clickAction = null;
		#endregion

    public Button()
    {
      _doubleBuffered = true;

      if (typeof(Button) == GetType())
      {
        ApplyDefaults();
      }
    }

		#region Properties
    [ DefaultSkinnable() ]
		public string Image
		{
			get
			{
				return _defaultImage;
			}
			set
			{
				// Only Image updates Background right away; the focus and select images appear on
				// the next state change. A null Image leaves Background unchanged.
				if( value != null )
				{
					_defaultImage = value;
					Background = value;
				}
				else
				{
					_defaultImage = String.Empty;
				}
			}
		}
    [ DefaultSkinnable() ]
		public string FocusImage
		{
			get
			{
				return _focusImage;
			}
			set
			{
				if( value != null )
				{
					_focusImage = value;
				}
				else
				{
					_focusImage = String.Empty;
				}
			}
		}

    [ DefaultSkinnable() ]
		public string SelectImage
		{
			get
			{
				return _selectImage;
			}
			set
			{
				if( value != null )
				{
					_selectImage = value;
				}
				else
				{
					_selectImage = String.Empty;
				}
			}
		}

    public IAction ClickAction
    {
      get
      {
        return _clickAction;
      }

      set
      {
        _clickAction = value;
      }
    }

    protected bool Hover
    {
      get
      {
        return _hover;
      }

      set
      {
        _hover = value;
      }
    }

    protected bool Down
    {
      get
      {
        return _down;
      }

      set
      {
        _down = value;
      }
    }
		#endregion

		#region Overrides
    public override void OnKeyDown(object sender, KeyEventArgs e)
    {
      base.OnKeyDown(sender, e);

      if (e.Handled)
      {
        return;
      }

      // Pressing a Toggle key shows the pressed image, and the click comes on key up in OnKeyUp.
      if (GlobalKeys.Toggle.Contains(e.KeyData))
      {
        _down = true;
        SetSelectBackground();
        e.Handled = true;
      }

      if (GlobalKeys.Select.Contains(e.KeyData))
      {
        RaiseClickedEvent(EventArgs.Empty);
        e.Handled = true;
      }

      // Cancel while pressed undoes the press without a click, so the following Toggle key up
      // finds _down false and does nothing.
      if (GlobalKeys.Cancel.Contains(e.KeyData) && _down)
      {
        _down = false;
        SetDefaultBackground();
        e.Handled = true;
      }
    }

    public override void OnKeyUp(object sender, KeyEventArgs e)
    {
      base.OnKeyUp(sender, e);

      if (e.Handled)
      {
        return;
      }

      // Requires _down, so a key up without an earlier Toggle press, or after a Cancel, fires no
      // click.
      if (GlobalKeys.Toggle.Contains(e.KeyData) && _down)
      {
        // revert back, we're no longer down
        _down = false;
        RaiseClickedEvent(EventArgs.Empty);
        SetDefaultBackground();
      }
    }

		public override void OnMouseDown(object sender, MouseEventArgs e)
		{
      // Buttons other than the left go to the base class; a left press is not passed on.
      if (e.Button != MouseButtons.Left)
      {
        base.OnMouseDown(sender, e);
        return;
      }

      // set the mouse to capture all inupt until the button is let go
			SetSelectBackground();
			// Capture keeps the release coming to this button even if the pointer leaves it.
			Capture = true;
			_down = true;
		}

		public override void OnMouseUp(object sender, MouseEventArgs e)
		{
      if (e.Button != MouseButtons.Left)
      {
        base.OnMouseUp(sender, e);
        return;
      }

			if (_hover)
			{
				SetFocusBackground();
			}
			else
			{
				SetDefaultBackground();
			}
			
			// release mouse capture
			Capture = false;

			// A release after dragging off the button finds _hover false, so it fires no click.
			if (_down && _hover)
			{
				// if mouse is still over button AND button was down, then this is a click
				_down = false;
				RaiseClickedEvent(EventArgs.Empty);
			}
			base.OnMouseUp(sender, e);
		}

		public override void OnMouseOver(object sender, MouseEventArgs e)
		{
			SetFocusBackground();
			_hover = true;
			base.OnMouseOver(sender, e);
		}

		public override void OnMouseOut(object sender, MouseEventArgs e)
		{
			SetDefaultBackground();
			_hover = false;
			base.OnMouseOut(sender, e);
		}

		protected override void OnLostFocus()
		{
			base.OnLostFocus();
			SetDefaultBackground();
		}
	
		protected override void OnFocus()
		{
			base.OnFocus();
			SetFocusBackground();
		}
		#endregion

		#region Methods

		private void SetDefaultBackground()
		{
			Background = _defaultImage;
		}

		private void SetFocusBackground()
		{
			Background = _focusImage;
		}

		private void SetSelectBackground()
		{
			Background = _selectImage;
		}

		/// <summary>
		/// Raises a click without any press state, as for a click from code.
		/// </summary>
		public void FireClick()
		{
			RaiseClickedEvent(EventArgs.Empty);
		}

    public event EventHandler Click;

		protected virtual void RaiseClickedEvent(EventArgs e)
    {
      if (Click != null)
      {
        Click(this, e);
      }

      if (_clickAction != null)
      {
        _clickAction.Execute();
      }
    }
		#endregion
	}
}
