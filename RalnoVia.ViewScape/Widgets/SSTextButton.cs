using System.Drawing;

using RalnoVia.Util;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// Summary description for TextButton.
	/// </summary>
	public class TextButton : Button
	{
		/// <summary>
		/// Basic text window that this button encapsulates
		/// </summary>
		private TextWindow _buttonText;

		/// <summary>
		/// Basic text window that this button encapsulates
		/// </summary>
		[ DefaultSkinnable() ]
		public TextWindow TextObject { get { return _buttonText; } }

		/// <summary>
		/// The text displayed in the button
		/// </summary>
		public string Text { get { return _buttonText.Text; } set { _buttonText.Text = value; } }

		/// <summary>
		/// The default color of the text window, before, after and whenever the mouse isn't over this button's focus point
		/// </summary>
		private System.Drawing.Color _defaultTextColor;

		/// <summary>
		/// The default color of the text window, before, after and whenever the mouse isn't over this button's focus point
		/// </summary>
		[ DefaultSkinnable() ]
		public System.Drawing.Color DefaultTextColor { get { return _defaultTextColor; } set { _defaultTextColor = value; if( Hover == false && Down == false ) SetDefaultColor(); } }

		/// <summary>
		/// The font size of the buttons text
		/// </summary>
		public int FontSize { get { return _buttonText.FontSize; } set { _buttonText.FontSize = value; } }

		/// <summary>
		/// The color of the text window, when the mouse is over this button's focus point but not clicked down
		/// </summary>
		private System.Drawing.Color _focusTextColor;

		/// <summary>
		/// The color of the text window, when the mouse is over this button's focus point but not clicked down
		/// </summary>
		[ DefaultSkinnable() ]
		public System.Drawing.Color FocusTextColor { get { return _focusTextColor; } set { _focusTextColor = value; if( Hover && !Down ) SetFocusColor(); } }

		/// <summary>
		/// The color of the text window, when the mouse is over this button's focus point and it is clicked down
		/// </summary>
		private System.Drawing.Color _selectTextColor;

		/// <summary>
		/// The color of the text window, when the mouse is over this button's focus point and it is clicked down
		/// </summary>
		[ DefaultSkinnable() ]
		public System.Drawing.Color SelectTextColor { get { return _selectTextColor; } set { _selectTextColor = value; if( Down ) SetSelectColor(); } }

		/// <summary>
		/// This starts at 0.0, so until it is set the text object has zero height after layout.
		/// </summary>
		private double _textObjectHeightPercent;

		/// <summary>
		/// The height of the internal TextObject as a percentage of the height of this button's window.
		/// </summary>
		/// <returns>The height of the contained TextWindow from 0.0 (percent) to 1.0 (percent inclusive)</returns>
		[DefaultSkinnable()]
		public double TextObjectHeightPercent 
		{ 
			get { return _textObjectHeightPercent; } 
			set 
			{ 
				// The value is clamped to the range 0.0 to 1.0, so the text object never exceeds
				// the button.
				if( value > 1.0 ) value = 1.0;
				if( value < 0.0 ) value = 0.0;
				_textObjectHeightPercent = value; 
			} 
		}

		private double _textObjectWidthPercent;

		/// <summary>
		/// The width of the internal TextObject as a percentage of the width of this button's window.
		/// </summary>
		/// <returns>The width of the contained TextWindow from 0.0 (percent) to 1.0 (percent inclusive)</returns>
		[DefaultSkinnable()]
		public double TextObjectWidthPercent 
		{ 
			get { return _textObjectWidthPercent; } 
			set 
			{ 
				// The value is clamped to the range 0.0 to 1.0, so the text object never exceeds
				// the button.
				if( value > 1.0 ) value = 1.0;
				if( value < 0.0 ) value = 0.0;
				_textObjectWidthPercent = value; 
			} 
		}

		/// <summary>
		/// Empty text button.  Fill using attributes after creation
		/// </summary>
		public TextButton()
		{
			this._buttonText = new TextWindow();
			Add(_buttonText);

			// Just initialize defaults now
			if( typeof(TextButton) == this.GetType() )
			{
				ApplyDefaults();
			}
		}

		/// <summary>
		/// Centers the TextObject in the button window.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			// The percentages are applied only here. Changing them afterwards takes effect on the
			// next bounds change.
			int textObjWidth = (int)(width * TextObjectWidthPercent);
			int textObjHeight = (int)(height * TextObjectHeightPercent);

			// Center the internal text object
			_buttonText.Bounds = new Rectangle( (width - textObjWidth) / 2, (height-textObjHeight) / 2, textObjWidth, textObjHeight );

			base.SetBoundsCore (x, y, width, height);
		}

		/// <summary>
		/// When the mouse goes up, figure out which state the text should be in
		/// </summary>
		/// <param name="sender">The thrower of this event</param>
		/// <param name="e">The basic event objects specific to this event</param>
		public override void OnMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseUp (sender, e);
			// The base call updates Hover first, so the color chosen here reflects the state after
			// the release.
			if( Hover == false )
				SetDefaultColor();
			else
				SetFocusColor();
		}

		/// <summary>
		/// When the mouse is over the button, set the focus state
		/// </summary>
		/// <param name="sender">The thrower of this event</param>
		/// <param name="e">The basic event objects specific to this event</param>
		public override void OnMouseOver(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseOver (sender, e);
			SetFocusColor();
		}

		/// <summary>
		/// When the mouse is no longer over the button, set the default state
		/// </summary>
		/// <param name="sender">The thrower of this event</param>
		/// <param name="e">The basic event objects specific to this event</param>
		public override void OnMouseOut(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseOut (sender, e);
			SetDefaultColor();
		}

		/// <summary>
		/// When the button is clicked down, use that color
		/// </summary>
		/// <param name="sender">The thrower of this event</param>
		/// <param name="e">The basic event objects specific to this event</param>
		public override void OnMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDown (sender, e);
			// The select color is applied only if the base handler actually set Down.
			if( Down ) SetSelectColor();
			
		}

		/// <summary>
		/// Set the text color to its default color, if the specified color isn't empty
		/// </summary>
		private void SetDefaultColor()
		{
			// Color.Empty means no color is configured, so the text keeps its current color.
			if( this._defaultTextColor != Color.Empty )
				_buttonText.Color = this._defaultTextColor;
		}

		/// <summary>
		/// Set the text color to its focus color, if the specified color isn't empty
		/// </summary>
		private void SetFocusColor()
		{
			if( this._focusTextColor != Color.Empty )
				_buttonText.Color = this._focusTextColor;
		}

		/// <summary>
		/// Set the text color to its select color, if the specified color isn't empty
		/// </summary>
		private void SetSelectColor()
		{
			if( this._selectTextColor != Color.Empty )
				_buttonText.Color = this._selectTextColor;
		}
	}
}
