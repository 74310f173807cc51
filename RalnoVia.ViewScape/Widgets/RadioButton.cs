using System;
using System.Windows.Forms;
using System.Drawing;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Services;
using Microsoft.DirectX;
using RalnoVia.ViewScape.Input;


namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// Represents a RalnoVia radio button.
	/// </summary>
	/// <remarks>
	/// <para>RadioButton objects are used to provide a skinnable interface component that is 
	/// connected to an on/off (<i>true/false</i>) value.  Typically, radio buttons as provided
	/// in RalnoVia are only used internally by the <see cref="RadioButtonGroup"/> window
	/// object, which defines an entire selection based upon a list of items, each of which has
	/// its own <see cref="RadioButton"/>.</para>
	/// <para>The RadioButton window can also be used, however, for selection of singleton,
	/// on/off, or true/false, values. Example:
	/// <example>
	/// <code>&lt;Window Type="RadioButton" 
	///	ID="TrueFalseSelector"
	///	CheckImage="CheckMark.bmp"
	///	DefaultImage="Unchecked.bmp"
	///	HoverImage="Unchecked.bmp"
	///	PressedImage="Unchecked.bmp"
	///	DisabledImage="Unchecked.bmp" /&gt;</code>
	/// <para><c>Your_Window.ShowAllVisuals = (Your_RadioButton.Checked) ? true : false;</c></para>
	/// </example>
	/// </para>
	/// <para>RalnoVia's various radio button properties are documented in the following table:</para>
	/// <list type="table">
	///     <item>
	///         <term><b>CheckImage</b></term>
	///         <description>Image of the checkmark, an image drawn atop the state images to keep
	///			the text on the radio button as readable as possible.</description>
	///     </item>
	///     <item>
	///         <term><b>DefaultImage</b></term>
	///         <description>Image drawn when the pointer is not over the radio button (also drawn
	///			when the pointer is over the button, if no "Hover" image is defined).</description>
	///     </item>
	///     <item>
	///         <term><b>HoverImage</b></term>
	///         <description>Image drawn when the pointer is over the radio button (if this image is
	///			defined.</description>
	///     </item>
	///     <item>
	///         <term><b>PressedImage</b></term>
	///         <description>Image drawn when the mouse is pressed on the radio button.</description>
	///     </item>
	///     <item>
	///         <term><b>DisabledImage</b></term>
	///         <description>Image drawn when the radio button is disabled (non-functional).</description>
	///     </item>
	///     <item>
	///         <term><b>Checked</b></term>
	///         <description>Whether the object is checked (<i>true</i>) or not (<i>false</i>).
	///			This is designed to change normally when the user clicks on the radio button, but
	///			an application can call <see cref="RadioButton.Checked"/> to force a change, or
	///			read the currently checked state).</description>
	///     </item>
	/// </list>
	/// </remarks>
	public class RadioButton : AnimationWindow
	{
		/// <summary>
		/// Gets or sets the image drawn to indicate whether the radio button is checked
		/// (i.e. the "X" on a checkbox" / the dot on a radiobutton).
		/// </summary>
		[DefaultSkinnable]
		public string CheckImage
		{
			get { return _checkImage; }
			set 
			{ 
				_checkImage = value != null ? value : String.Empty; 
				if(_checked) RaiseDirtyEvent();
			}
		}
		private string _checkImage = String.Empty;

		/// <summary>
		/// Gets or sets the image drawn when the pointer is not over the radio button 
		/// (and drawn over the button, if no "Hover" image is defined).
		/// </summary>
		[DefaultSkinnable]
		public string DefaultImage
		{
			get { return _defaultImage; }
			set 
			{ 
				_defaultImage = value != null ? value : String.Empty; 
				if(!_hover && !_down && _enabled) RaiseDirtyEvent();
			}
		}
		private string _defaultImage = String.Empty;

		/// <summary>
		/// Gets or sets the image drawn when the pointer hovers over the control.
		/// </summary>
		[DefaultSkinnable]
		public string HoverImage
		{
			get { return _hoverImage; }
			set 
			{ 
				_hoverImage = value != null ? value : String.Empty; 
				if(_hover) RaiseDirtyEvent();
			}
		}
		private string _hoverImage = String.Empty;

		/// <summary>
		/// Gets or sets the image drawn when the pointer presses down on the control.
		/// </summary>
		/// <remarks>
		/// This image will also be drawn when the spacebar is held on the control.  If a
		/// pressed image is not specified, the control will look as if it has remained up.
		/// </remarks>
		[DefaultSkinnable]
		public string PressedImage
		{
			get { return _pressedImage; }
			set 
			{ 
				_pressedImage = value != null ? value : String.Empty; 
				if(_down) RaiseDirtyEvent();
			}
		}
		private string _pressedImage = String.Empty;

		/// <summary>
		/// Gets or sets the image drawn when the control has been disabled.
		/// </summary>
		[DefaultSkinnable]
		public string DisabledImage
		{
			get { return _disabledImage; }
			set 
			{ 
				_disabledImage = value != null ? value : String.Empty; 
				if(!_enabled) RaiseDirtyEvent();
			}
		}
		private string _disabledImage = String.Empty;

		/// <summary>
		/// Gets or sets whether the radio button is checked (checking it sends a Check event).
		/// </summary>
		public bool Checked
		{
			get { return _checked; }
			set
			{
				if(value == _checked) return;
				_checked = value;
				RaiseDirtyEvent();
				if(_checked) RaiseCheckEvent(EventArgs.Empty);
			}
		}
		private bool _hover = false;
		private bool _down = false;
		private bool _checked = false;

		/// <summary>
		/// Initializes a new instance of the RadioButton object.
		/// </summary>
		public RadioButton()
		{
			if(typeof(RadioButton) == this.GetType())
				this.ApplyDefaults();
		}

		/// <summary>
		/// Gets or sets whether the radio button is enabled.
		/// </summary>
		/// <remarks>
		/// When a radio button is disabled, it will appear to be "ghosted" and will not perform as normal
		/// until it is re-enabled.  A DisabledImage in the skin can determine how the control "ghosts".
		/// </remarks>
		public override bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				if(_enabled != value)
				{
					base.Enabled = value;
					RaiseDirtyEvent();
				}
			}
		}

		/// <summary>
		/// Handles the <see cref="Window.MouseDown"/> event.
		/// </summary>
		/// <remarks>
		/// A left button press captures the mouse and shows the pressed image; other buttons
		/// are passed on to the base method.
		/// </remarks>
		public override void OnMouseDown(object sender, MouseEventArgs e)
		{
			if(!_enabled)
				return;

			if(e.Button != MouseButtons.Left)
			{
				base.OnMouseDown(sender, e);
				return;
			}

			this.Capture = true;
			_down = true;
			RaiseDirtyEvent();
		}

		/// <summary>
		/// Handles the <see cref="Window.MouseUp"/> event.
		/// </summary>
		/// <remarks>This is a virtual (overridden) version of the base Window method 
		/// <see cref="OnMouseUp"/>.  In this method, certain RadioButton states are either set to
		/// respond to the mouse, such as switching between the default, hover, and 
		/// pressed images.</remarks>
		/// <param name="sender">The object requested to process the event.</param>
		/// <param name="e">A <see cref="MouseEventArgs"/> object specifying mouse input
		/// information.</param>
		public override void OnMouseUp(object sender, MouseEventArgs e)
		{
			if(!_enabled)
			{
				if(this.Capture)
					this.Capture = false;
				return;
			}

			if(e.Button != MouseButtons.Left)
			{
				base.OnMouseUp(sender, e);
				return;
			}

			this.Capture = false;
			if(_down && _hover && !_checked)
			{
				//Was clicked
				_down = false;
				_checked = true;
				RaiseCheckEvent(EventArgs.Empty);
				RaiseDirtyEvent();
			}
			else
			{
				_down = false;
				RaiseDirtyEvent();
			}
		}

		/// <summary>
		/// Handles the <see cref="Window.MouseOver"/> event.
		/// </summary>
		/// <remarks>This is a virtual (overridden) version of the base Window method 
		/// <see cref="OnMouseOver"/>.  In this method, certain RadioButton states are either set to
		/// respond to the mouse, such as switching between the default, hover, and 
		/// pressed images.</remarks>
		/// <param name="sender">The object requested to process the event.</param>
		/// <param name="e">A <see cref="MouseEventArgs"/> object specifying mouse input
		/// information.</param>
		public override void OnMouseOver(object sender, MouseEventArgs e)
		{
			if(!_enabled)
				return;

			base.OnMouseOver (sender, e);
			_hover = true;
			RaiseDirtyEvent();
		}

		/// <summary>
		/// Handles the <see cref="Window.MouseOut"/> event.
		/// </summary>
		/// <remarks>This is a virtual (overridden) version of the base Window method 
		/// <see cref="OnMouseOut"/>.  In this method, certain RadioButton states are either set to
		/// respond to the mouse, such as switching between the default, hover, and 
		/// pressed images.</remarks>
		/// <param name="sender">The object requested to process the event.</param>
		/// <param name="e">A <see cref="MouseEventArgs"/> object specifying mouse input
		/// information.</param>
		public override void OnMouseOut(object sender, MouseEventArgs e)
		{
			base.OnMouseOut (sender, e);
			_hover = false;
			RaiseDirtyEvent();
		}

		/// <summary>
		/// Handles the <see cref="Window.KeyDown"/> event.  Processes key input that may
		/// affect the RadioButton.
		/// </summary>
		/// <remarks><para>Virtual (overridden) version of the base Window method 
		/// <see cref="OnKeyDown"/>, which determines whether the key pressed is one to which
		/// objects in the class should respond.  Note that RadioButton objects respond to:</para>
		/// <list type="bullet">
		///		<item><para>Space (as the <see cref="GlobalKeys.Toggle"/> key) -- switches the
		///		control's look to its "pressed" image.</para></item>
		///		<item><para>Enter (as the <see cref="GlobalKeys.Select"/> key) -- checks the 
		///		control.</para></item>
		/// </list></remarks>
		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			base.OnKeyDown (sender, e);
			if(e.Handled) return;

			if(GlobalKeys.Toggle.Contains(e.KeyData))
			{
				_down = true;
				RaiseDirtyEvent();
			}

			if(GlobalKeys.Select.Contains(e.KeyData) && !_checked)
			{
				_checked = true;
				RaiseCheckEvent(EventArgs.Empty);
				RaiseDirtyEvent();
			}
		}

		/// <summary>
		/// Handles the <see cref="Window.KeyUp"/> event.  Processes key input that may
		/// affect the RadioButton.
		/// </summary>
		/// <remarks><para>Virtual (overridden) version of the base Window method 
		/// <see cref="OnKeyUp"/>, which determines whether the key released is one to which
		/// objects in the class should respond.  Note that RadioButton objects respond to:</para>
		/// <list type="bullet">
		///		<item><para>Space (as the <see cref="GlobalKeys.Toggle"/> key) -- if the control
		///		was pressed and is not yet checked, checks the control; in all cases the
		///		control's look returns to its "default" image.</para></item>
		/// </list>
		/// </remarks>
		public override void OnKeyUp(object sender, KeyEventArgs e)
		{
			base.OnKeyUp(sender, e);
			if(e.Handled) return;

			if(GlobalKeys.Toggle.Contains(e.KeyData) && _down && !_checked)
			{
				_down = false;
				_checked = true;
				RaiseCheckEvent(EventArgs.Empty);
				RaiseDirtyEvent();
			}
			else
			{
				_down = false;
				RaiseDirtyEvent();
			}
		}

		public override void Render()
		{
			Rectangle rect = new Rectangle(0, 0, Bounds.Width, Bounds.Height);
			if(!_enabled)
			{
				DrawFile(_disabledImage, rect);
			}
			else if(_down && _pressedImage != String.Empty)
			{
				DrawFile(_pressedImage, rect);
			}
			else if(_hover && _hoverImage != String.Empty)
			{
				DrawFile(_hoverImage, rect);
			}
			else
			{
				DrawFile(_defaultImage, rect);
			}

			if(_checked && _checkImage != String.Empty)
				DrawFile(_checkImage, rect);
		}

		#region Check

		/// <summary>
		/// Represents an event that is invoked when the RadioButton is checked.
		/// </summary>
		public event EventHandler Check;

		///	<summary>
		/// Raises a <see cref="Check"/> event.
		/// </summary>
		/// <param name="e">A <see cref="EventArgs"/> object specifying event-specific
		/// information.</param>
		protected virtual void RaiseCheckEvent(EventArgs e)
		{
			SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);

			if(Check != null)
				Check(this, e);
		}

		#endregion
	}
}
