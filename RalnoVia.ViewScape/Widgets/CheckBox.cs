/*
 * Draws a skinnable check box: one of four background images chosen by the enabled, pressed and
 * hover flags, with a check overlay drawn on top while checked. Each image setter requests a
 * redraw only when the image it changes is the one currently on screen. A mouse toggle needs a
 * left press and release while the pointer is over the control. Toggle keys press on key down and
 * flip on key up, while Select keys flip at once. Every user toggle flips the state before raising
 * Click with the select sound. Messages about the mouse becoming active or inactive decide whether
 * the background is drawn when HideBackgroundWithMouse is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RalnoVia.Action;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Util;

namespace RalnoVia.ViewScape.Widgets
{
	public class CheckBox : AnimationWindow
	{
			#region Private Members
			private string _defaultImage = String.Empty;
			private string _hoverImage = String.Empty;
			private string _pressedImage = String.Empty;
			private string _disabledImage = String.Empty;
			
			private string _checkImage = String.Empty;
			
			private bool _hover = false;
			private bool _down = false;
			private bool _checked = false;
			/// <summary>
			/// When true, the background image is drawn only while _mouseActive is set; the check
			/// overlay is unaffected.
			/// </summary>
			private bool _hideBackgroundWithMouse = false;
			
			/// <summary>
			/// Set and cleared by OnSSMsg from MouseActive and MouseInactive messages.
			/// </summary>
			private bool _mouseActive = false;

			private IAction _clickAction = null;
			#endregion
			#region Constructors
			public CheckBox()
			{
				if( typeof( CheckBox ) == this.GetType() )
				{
					ApplyDefaults();
				}
			}
			#endregion
			#region Public Members
			[DefaultSkinnable]
			public string CheckImage
			{
				get { return _checkImage; }
				set
				{
					// A null image is stored as an empty string, so the getters and Render never
					// see null. The redraw happens only while the box is checked, because only
					// then is the overlay shown.
					_checkImage = value != null ? value : String.Empty;
					if( _checked ) RaiseDirtyEvent();
				}
			}
			[DefaultSkinnable]
			public string DefaultImage
			{
				get { return _defaultImage; }
				set
				{
					_defaultImage = value != null ? value : String.Empty;
					// The default image is visible only when the box is enabled and neither
					// hovered nor pressed, which matches the last branch in Render.
					if( !_hover && !_down && _enabled ) RaiseDirtyEvent();
				}
			}
			
			[DefaultSkinnable]
			public string HoverImage
			{
				get { return _hoverImage; }
				set
				{
					_hoverImage = value != null ? value : String.Empty;
					if( _hover ) RaiseDirtyEvent();
				}
			}
			
			[DefaultSkinnable]
			public string PressedImage
			{
				get { return _pressedImage; }
				set
				{
					_pressedImage = value != null ? value : String.Empty;
					if( _down ) RaiseDirtyEvent();
				}
			}
			
			[DefaultSkinnable]
			public string DisabledImage 
			{ 
				get { return _disabledImage; } 
				set
				{
					_disabledImage = value != null ? value : String.Empty;
					// The disabled image takes priority in Render whenever the control is
					// disabled.
					if( !_enabled ) RaiseDirtyEvent();
				}
			}
			
			[DefaultSkinnable]
			public bool HideBackgroundWithMouse
			{
				get { return _hideBackgroundWithMouse; }
				set{ _hideBackgroundWithMouse = value; }
			}
			
			public bool Checked
			{
				get { return _checked; }
				set
				{
					// Setting the same value does nothing, and a programmatic change redraws
					// without raising Click or playing a sound.
					if( value == _checked ) return;
					_checked = value;
					RaiseDirtyEvent();
				}
			}
			
			public override bool Enabled
			{
				get
				{
					return base.Enabled;
				}
				set 
				{
					// Compares against the _enabled field, so the redraw happens only on an actual
					// change after base.Enabled is set.
					if( _enabled != value ) 
					{
						base.Enabled = value;
						RaiseDirtyEvent();
					}
				}
			}

			public IAction ClickAction { get{ return _clickAction; } set{ _clickAction = value; } }
			#endregion
			#region Event Handlers
			public override void OnMouseDown(object sender, MouseEventArgs e)
			{
				if( !_enabled ) return;
				
				if( e.Button != System.Windows.Forms.MouseButtons.Left )
				{
					base.OnMouseDown (sender, e);
					return;
				}
				
				// Capturing the mouse makes the release arrive here even if the pointer has left
				// the control.
				Capture = true;
				_down = true;
				RaiseDirtyEvent();
			}
			
			public override void OnMouseUp(object sender, MouseEventArgs e)
			{
				if( !_enabled ) 
				{
					// A disabled box still gives up any capture it held, so a press made before it
					// was disabled does not keep the mouse.
					if( Capture )
						Capture = false;
					return;
				}
				if( e.Button != System.Windows.Forms.MouseButtons.Left )
				{
					base.OnMouseUp (sender, e);
					return;
				}
				
				Capture = false;
				
				// The flip happens only when the press started here and the pointer is still over
				// the control. Click handlers already see the new Checked value.
				if( _down == true && _hover == true )
				{
					_down = false;
					_checked = !_checked;
					RaiseClickedEvent( EventArgs.Empty );
				}
				RaiseDirtyEvent();
			}
			
			public override void OnMouseOver(object sender, MouseEventArgs e)
			{
				// A disabled box never enters the hover state, although OnMouseOut below still
				// clears it.
				if( !_enabled ) return;
				
				base.OnMouseOver (sender, e);
				_hover = true;
				RaiseDirtyEvent();
			}
			
			public override void OnMouseOut(object sender, MouseEventArgs e)
			{
				base.OnMouseOut (sender, e);
				_hover = false;
				RaiseDirtyEvent();
			}
			
			public override void OnKeyDown(object sender, KeyEventArgs e)
			{
				base.OnKeyDown (sender, e);
				if( e.Handled ) return;
				
				// Toggle keys only show the pressed image here; OnKeyUp does the flip, and only if
				// _down is still set.
				if( GlobalKeys.Toggle.Contains(e.KeyData) )
				{
					_down = true;
					RaiseDirtyEvent();
				}
				
				// Select keys flip the state immediately, without a pressed phase.
				if( GlobalKeys.Select.Contains(e.KeyData) )
				{
					_checked = !_checked;
					RaiseClickedEvent( EventArgs.Empty );
					RaiseDirtyEvent();
				}
			}
			
			public override void OnKeyUp(object sender, KeyEventArgs e)
			{
				base.OnKeyUp (sender, e);
				if( e.Handled ) return;
				
				if( GlobalKeys.Toggle.Contains(e.KeyData) && _down) 
				{
					_down = false;
					_checked = !_checked;
					RaiseClickedEvent( EventArgs.Empty );
					RaiseDirtyEvent();
				}
			}

			public override void OnSSMsg(SSMsgEvent msg)
			{
				base.OnSSMsg (msg);
				// Only messages that base handlers left unhandled update _mouseActive.
				if( msg.Handled ) return;
				
				switch( msg.Message )
				{
					case SSMsg.MouseActive:
						_mouseActive = true;
						break;
					
					case SSMsg.MouseInactive:
						_mouseActive = false;
						break;
					
					default:
						break;
				}
			}
			#endregion
			
			#region EventSink
			public override void Render()
			{
				Rectangle destRect = new Rectangle(0,0,Bounds.Width,Bounds.Height );
				if( _mouseActive || !_hideBackgroundWithMouse )
				{
					// Background priority is disabled, then pressed, then hover, then default.
					if( !_enabled )
						DrawFile( _disabledImage, destRect );
					else if( _down )
						DrawFile( _pressedImage, destRect );
					else if( _hover )
						DrawFile( _hoverImage, destRect );
					else
						DrawFile( _defaultImage, destRect );
				}
				// The overlay is skipped when no check image is set, and it is drawn even when the
				// background is hidden.
				if( _checked && _checkImage != String.Empty )
				{
					DrawFile( _checkImage, destRect );
				}
			}
			
			public event EventHandler Click;
			
			protected virtual void RaiseClickedEvent( EventArgs e )
			{
				// The sound plays even when no handler is attached to Click.
				SingletonSoundCache.Instance.PlaySound( DefaultSoundList.Select );
				if( this.Click != null )
					this.Click( this, e );
			}
			#endregion
	}
}
