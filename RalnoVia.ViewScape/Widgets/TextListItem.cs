namespace RalnoVia.ViewScape.Widgets
{
	using System.Drawing;
	using System.Windows.Forms;
	using RalnoVia.ViewScape.Input;
	using RalnoVia.ViewScape.Services;

	/// <summary>
	/// TextListItem
	/// </summary>
	public class TextListItem : BaseListItem
	{
		#region Constructors
		/// <summary>
		/// Create a new TextListItem instance.
		/// </summary>
		public TextListItem( )
		{
			this.InitializeMembers( );
		}

		/// <summary>
		/// Create a new TextListItem instance.
		/// </summary>
		/// <param name="textToSet">The Text property will be set to this value.</param>
		public TextListItem( string textToSet )
		{
			this.InitializeMembers( );
			// Text is set only after InitializeMembers, because _text does not exist before that
			// call.
			this._text.Text = textToSet;
		}

		/// <summary>
		/// Create a new TextListItem instance.
		/// </summary>
		/// <param name="textToSet">The Text property will be set to this value.</param>
		/// <param name="valueToSet">The Value property will be set to this value.</param>
		public TextListItem( string textToSet, object valueToSet )
		{
			this.InitializeMembers( );
			this._text.Text = textToSet;
			this._value = valueToSet;
		}

		/// <summary>
		/// Initializes internal resources.
		/// </summary>
		private void InitializeMembers( )
		{
			this._text = new TextWindow( );
			// _text must exist before ApplyDefaults. Skinnable properties such as HorizontalAlign
			// and Ellipses dereference it. Defaults run only for this exact type.
			if ( typeof( TextListItem ) == this.GetType( ) )
			{
				this.ApplyDefaults( );
			}
			this.Add( this._text );
		}
		#endregion

		#region Public Properties
		#region Text Alignment Members
		/// <summary>
		/// Gets or sets the horizontal alignment flags of the item.
		/// </summary>
		[DefaultSkinnable]
		public HAlignment HorizontalAlign
		{
			get
			{
				return this._text.HorizontalAlign;
			}
			set
			{
				this._text.HorizontalAlign = value;
			}
		}

		/// <summary>
		/// Gets or sets the vertical alignment flags of the item.
		/// </summary>
		/// <remarks>
		/// This value is ignored if multiline is false.
		/// </remarks>
		[DefaultSkinnable]
		public VAlignment VerticalAlign
		{
			get
			{
				return this._text.VerticalAlign;
			}
			set
			{
				this._text.VerticalAlign = value;
			}
		}

		/// <summary>
		/// Gets or sets how the text string will be truncated.
		/// </summary>
		[DefaultSkinnable]
		public EllipsesFormat Ellipses
		{
			get
			{
				return this._text.Ellipses;
			}
			set
			{
				this._text.Ellipses = value;
			}
		}
		#endregion
	
		#region Text Members
		/// <summary>
		/// Gets or sets the string of text contained within this item.
		/// </summary>
		public string Text
		{
			get
			{
				return this._text.Text;
			}
			set
			{
				this._text.Text = value;
			}
		}

		/// <summary>
		/// Gets or sets the default text color of this item.
		/// </summary>
		/// <remarks>
		/// This property is ignored when Selected is true.
		/// </remarks>
		[DefaultSkinnable]
		public virtual Color DefaultTextColor
		{
			get
			{
				return this._defaultTextColor;
			}
			set
			{
				this._defaultTextColor = value;
				// While selected, the stored color is not shown. The Selected setter applies it
				// when selection is cleared.
				if ( !this.Selected )
				{
					this._text.Color = this._defaultTextColor;
				}
			}
		}

		/// <summary>
		/// Gets or sets the text color of this item when it is highlighted.
		/// </summary>
		/// <remarks>
		/// This property is ignored when Selected is false.
		/// </remarks>
		[DefaultSkinnable]
		public virtual Color HighlightTextColor
		{
			get
			{
				return this._highlightTextColor;
			}
			set
			{
				this._highlightTextColor = value;
				// While not selected, the stored color is not shown. The Selected setter applies
				// it when the item becomes selected.
				if ( this.Selected )
				{
					this._text.Color = this._highlightTextColor;
				}
			}
		}

		/// <summary>
		/// Gets or sets the percent of the roundest absolute value offset on left and right.
		/// </summary>
		[DefaultSkinnable]
		public double TextOffsetPercent
		{
			get
			{
				return this._textOffsetPercent;
			}
			set
			{
				this._textOffsetPercent = value;
				Rectangle realBounds = this._text.Bounds;
				// The offset is on a 0-100 scale and is applied on both sides. For example, width
				// 200 and 10 percent give X = 20 and Width = 160. The text's Y and Height are
				// kept.
				realBounds.X = ( int ) ( ( this._textOffsetPercent / 100.0 ) * this.Bounds.Width ); 
				realBounds.Width = this.Bounds.Width - 2 * realBounds.X;
				this._text.Bounds = realBounds;
			}
		}

		/// <summary>
		/// The percentage of the height of this item the text window should take.
		/// </summary>
		[DefaultSkinnable]
		public double TextHeightPercent
		{
			get
			{
				return this._textHeightPercent;
			}
			set
			{
				// The new value has no effect until the next SetBoundsCore reruns
				// SetBoundsInternal.
				this._textHeightPercent = value;
			}
		}
		#endregion

		/// <summary>
		/// Changes the color of text based on the selected state.
		/// </summary>
		public override bool Selected
		{
			get
			{
				return base.Selected;
			}
			set
			{
				// The text color is re-derived from the stored colors on every change, so both
				// color setters stay consistent with the selection state.
				if ( value )
				{
					this._text.Color = this._highlightTextColor;
				}
				else
				{
					this._text.Color = this._defaultTextColor;
				}

				base.Selected = value;
			}
		}
		#endregion

		#region Child Control Accessor Properties
		/// <summary>
		/// Gets the TextWindow used to display text.
		/// </summary>
		/// <remarks>
		/// This can be used to configure the font size and position.
		/// </remarks>
		public TextWindow TextWindow
		{
			get
			{
				return this._text;
			}
		}
		#endregion
	
		#region Implementation of IItem
		/// <summary>
		/// The object value linked to this list item.
		/// </summary>
		public object Value
		{
			get
			{
				return this._value;
			}
			set
			{
				this._value = value;
			}
		}
		#endregion
	
		#region Inherited Members
		/// <summary>
		/// Overrides the MenuItem setter in the base class.
		/// </summary>
		public override RalnoVia.Menus.MenuItem MenuItem
		{
			set
			{
				base.MenuItem = value;
				// The value must not be null. Its Label replaces the text and its Id becomes
				// Value.
				this._text.Text = value.Label;
				this._value = value.Id;
			}
		}
		
		/// <summary>
		/// Sets new bounds for members.
		/// </summary>
		protected override void SetBoundsCore( int x, int y, int width, int height )
		{
			// The text layout is computed from the incoming arguments, because this.Bounds does
			// not yet hold the new size.
			this.SetBoundsInternal( x, y, width, height );
			base.SetBoundsCore( x, y, width, height );
		}
		#endregion
	
		#region Protected Methods
		/// <summary>
		/// Changes the size of the text window.
		/// </summary>
		/// <remarks>
		/// This method is protected so inherited classes can make use of the size-calculations
		/// without calling the derived versions of AnimationWindow.SetBounds*().
		/// </remarks>
		protected virtual void SetBoundsInternal( int x, int y, int width, int height )
		{
			double percentage = this._textOffsetPercent / 100.0;
			// Unlike the offset, the height percent is a 0-1 fraction. For example, height 40 at
			// 0.5 gives textHeight 20, centred at Y = 10.
			int textHeight = ( int ) ( height * this._textHeightPercent );
			this._text.Bounds = new Rectangle( ( int ) ( percentage * width ), ( height - textHeight ) / 2, ( int ) ( width - 2.0 * percentage * width ), textHeight );
		}
	
		protected override void AddTextCore( string text )
		{
			// Text is appended to the existing text, not replaced.
			this._text.Text += text;
		}
		#endregion
	
		#region Private Fields
		/// <summary>
		/// The object value linked to this list item.
		/// </summary>
		private object _value;
		#endregion
	
		#region Private Fields Dealing With Text
		/// <summary>
		/// The TextWindow this item is wrapping.
		/// </summary>
		private TextWindow _text;

		/// <summary>
		/// The default text color.
		/// </summary>
		private Color _defaultTextColor;

		private Color _highlightTextColor;

		private double _textOffsetPercent;

		private double _textHeightPercent = 0.5;
		#endregion
	}
}
