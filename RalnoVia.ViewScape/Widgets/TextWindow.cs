namespace RalnoVia.ViewScape.Widgets
{
	using System.Drawing;
	using System.Windows.Forms;
	using RalnoVia.ViewScape;
	using RalnoVia.ViewScape.Services;

	/// <summary>
	/// This window will display text.
	/// </summary>
	public class TextWindow : AnimationWindow
	{
		#region Constructors
		public TextWindow( )
		{
			this._fontPosition = new Position( );
			// _fontPosition is created first because defaults applied here may set FontSize
			// through it. Defaults run only for this exact type.
			if ( typeof( TextWindow ) == this.GetType( ) )
			{
				this.ApplyDefaults( );
			}
		}
		#endregion

		#region Members: Text styling
		/// <summary>
		/// Native format flags as defined by Win32.
		/// </summary>
		/// <remarks>
		/// Setting this property will override values supply elsewhere.
		/// Setting this property to zero (0) will result in undefined behavior.
		/// Be sure to supply some placement information.
		/// </remarks>
		public TextFormatFlags Format
		{
			get
			{
				return this._format;
			}
			set
			{
				this._format = value;
			}
		}

		/// <summary>
		/// How to horizontally align the text string.
		/// </summary>
		[DefaultSkinnable]
		public HAlignment HorizontalAlign
		{
			get
			{
				// Center is tested before Right, so Center wins if both bits are set.
				// TextFormatFlags.Left is zero, so left alignment means neither bit is set.
				if ( ( this._format & TextFormatFlags.Center ) != 0 )
				{
					return HAlignment.Center;
				}
				if ( ( this._format & TextFormatFlags.Right ) != 0 )
				{
					return HAlignment.Right;
				}
				return HAlignment.Left;
			}
			set
			{
				// Left is zero, so clearing Center and Right is what actually selects left. Any
				// other value also ends up left-aligned.
				this._format &= ~( TextFormatFlags.Left | TextFormatFlags.Center | TextFormatFlags.Right );
				if ( HAlignment.Left == value )
				{
					this._format |= TextFormatFlags.Left;
				}
				if ( HAlignment.Center == value )
				{
					this._format |= TextFormatFlags.Center;
				}
				else if ( HAlignment.Right == value )
				{
					this._format |= TextFormatFlags.Right;
				}
			}
		}

		/// <summary>
		/// How to vertically align the multiline string.
		/// </summary>
		[DefaultSkinnable]
		public VAlignment VerticalAlign
		{
			get
			{
				if ( ( this._format & TextFormatFlags.Middle ) != 0 )
				{
					return VAlignment.Middle;
				}
				if ( ( this._format & TextFormatFlags.Bottom ) != 0 )
				{
					return VAlignment.Bottom;
				}
				return VAlignment.Top;
			}
			set
			{
				// Top is zero, so clearing Middle and Bottom is what selects top alignment.
				this._format &= ~( TextFormatFlags.Middle | TextFormatFlags.Top | TextFormatFlags.Bottom );
				if ( VAlignment.Top == value )
				{
					this._format |= TextFormatFlags.Top;
				}
				if ( VAlignment.Middle == value )
				{
					this._format |= TextFormatFlags.Middle;
				}
				else if ( VAlignment.Bottom == value )
				{
					this._format |= TextFormatFlags.Bottom;
				}
			}
		}

		/// <summary>
		/// Where ellipses will be displayed if the string cannot fit withing bounds.
		/// </summary>
		[DefaultSkinnable]
		public EllipsesFormat Ellipses
		{
			get
			{
				// End is tested before Path, so End wins if both bits are set.
				if ( ( this._format & TextFormatFlags.EndEllipsize ) != 0 )
				{
					return EllipsesFormat.End;
				}
				if ( ( this._format & TextFormatFlags.PathEllipsize ) != 0 )
				{
					return EllipsesFormat.Path;
				}
				return EllipsesFormat.None;
			}
			set
			{
				// Both ellipsis bits are cleared first, so None leaves no ellipsis bit set.
				this._format &= ~( TextFormatFlags.EndEllipsize | TextFormatFlags.PathEllipsize );
				if ( EllipsesFormat.None == value )
				{
					return;
				}
				if ( EllipsesFormat.End == value )
				{
					this._format |= TextFormatFlags.EndEllipsize;
				}
				else if ( EllipsesFormat.Path == value )
				{
					this._format |= TextFormatFlags.PathEllipsize;
				}
			}
		}
		#endregion

		#region Members: Text
		/// <summary>
		/// The text string to be displayed.
		/// </summary>
		public virtual string Text
		{
			get
			{
				return this._text;
			}
			set
			{
				this._text = value;
			}
		}

		/// <summary>
		/// Color of the text.
		/// </summary>
		/// <remarks>
		/// The color's alpha value is taken into account
		/// when multiplied with the Alpha property.  Be 
		/// sure not to supply a fully opaque (alpha = 255)
		/// color to get a correct fade-in/out effect.
		/// </remarks>
		[DefaultSkinnable]
		public Color Color
		{
			get
			{
				return this._textColor;
			}
			set
			{
				this._textColor = value;
			}
		}

		/// <summary>
		/// Font size of the text, in pixels.
		/// </summary>
		public int FontPixelSize
		{
			// The value goes into _fontPosition. The getter returns the computed _fontSize, which
			// changes only in SetBoundsCore or AdjustBounds.
			set
			{
				this._fontPosition.AbsY = value;
			}
			get
			{
				return this._fontSize;
			}
		}

		/// <summary>
		/// Font size as a percentage of the height of the screen.
		/// </summary>
		public int FontSize
		{
			get
			{
				return this._fontPosition.Y;
			}
			set
			{
				this._fontPosition.Y = value;
			}
		}

		/// <summary>
		/// Should the text string span multiple lines?
		/// </summary>
		/// <remarks>
		/// Set this value BEFORE setting Text.
		/// </remarks>
		[DefaultSkinnable]
		public bool Multiline
		{
			get
			{
				return ( this._format & TextFormatFlags.Multiline ) != 0;
			}
			set
			{
				this._format &= ~TextFormatFlags.Multiline;
				if ( value )
				{
					this._format |= TextFormatFlags.Multiline;
				}
			}
		}
		#endregion

		/// <summary>
		/// Estimates dimensions this string would consume.
		/// </summary>
		public Rectangle CalculateExtents( )
		{
			// A zero font size yields an empty rectangle without measuring.
			if ( 0 == this._fontSize )
			{
				return Rectangle.Empty;
			}
			Point offset = new Point( this.ClippedBounds.Left, this.ClippedBounds.Top );
			// _parent must be set here. Measuring happens in screen coordinates.
			offset = this._parent.PointToScreen( offset );
			Rectangle bounds;
			if ( null == this._text || string.Empty == this._text )
			{
				// Empty or null text is measured as a single space to get the line height. The
				// width is then forced to 0.
				bounds = SingletonFontManager.Instance.StaticMeasure( new Rectangle( offset, this.ClippedBounds.Size ), this._fontSize, this._format, " " );
				bounds.Width = 0;
			}
			else
			{
				bounds = SingletonFontManager.Instance.StaticMeasure( new Rectangle( offset, this.ClippedBounds.Size ), this._fontSize, this._format, this._text );
			}
			return bounds;
		}
		
		protected override void SetBoundsCore( int x, int y, int width, int height )
		{
			// The font size follows the height on every bounds change, until AdjustBounds
			// recomputes it from _fontPosition.
			this._fontSize = height;
			base.SetBoundsCore( x, y, width, height );
		}

		public override void AdjustBounds( )
		{
			base.AdjustBounds( );
			int width, height;
			this.GetBaseDimensions( out width, out height );
			// The pixel size travels in the Y of a zero-size rectangle, so _fontPosition resolves
			// it like a vertical coordinate. Only the resulting Y is kept.
			Rectangle bounds = new Rectangle( 0, _fontSize, 0, 0 );
			Rectangle newBounds = this._fontPosition.AdjustRectangle( bounds, this.TopLevelControl.Bounds.Width, this.TopLevelControl.Bounds.Height, width, height );
			this._fontSize = newBounds.Y;
		}

		/// <summary>
		/// Draws the text specified in the Text property.
		/// </summary>
		public override void Render( )
		{
			base.Render( );
			// base.Render still runs even when a zero font size skips drawing the text.
			if ( 0 == this._fontSize )
			{
				return;
			}
			Point offset = new Point( this.ClippedBounds.Left, this.ClippedBounds.Top );
			offset = this._parent.PointToScreen( offset );
			// The text alpha is scaled by _alpha with integer division. For example, A 200 with
			// _alpha 128 gives 200*128/255 = 100.
			SingletonFontManager.Instance.StaticDraw( new Rectangle( offset, this.ClippedBounds.Size ), this._fontSize, Color.FromArgb( this._textColor.A * this._alpha / 255, this._textColor ), this._format, this.Painter, this._text );
		}
		
		protected override void AddTextCore( string text )
		{
			// Concatenation treats a null _text as empty, so appending still works after Text was
			// set to null.
			this._text += text;
		}
		
		#region Fields
		/// <summary>
		/// Color of the text.
		/// </summary>
		private Color _textColor;

		/// <summary>
		/// Font size in pixels.
		/// </summary>
		private int _fontSize;

		/// <summary>
		/// Font size as a percentage.
		/// </summary>
		private Position _fontPosition;

		/// <summary>
		/// The string to display.
		/// </summary>
		private string _text = string.Empty;

		/// <summary>
		/// System specific format flags.
		/// </summary>
		private TextFormatFlags _format = TextFormatFlags.Top | TextFormatFlags.Left | TextFormatFlags.EndEllipsize;
		#endregion
	}
}
