namespace RalnoVia.ViewScape.Widgets
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using RalnoVia.ViewScape.Services;

	/// <summary>
	/// Summary description for CheckBoxListItem.
	/// </summary>
	public class CheckBoxListItem : TextListItem
	{
		#region Constructors
		public CheckBoxListItem( )
		{
			this.InitializeDefaults( );
		}

		public CheckBoxListItem( string text ) : base( text )
		{
			this.InitializeDefaults( );
		}

		public CheckBoxListItem( string text, object itemValue ) : base( text )
		{
			this.Value = itemValue;
			this.InitializeDefaults( );
		}

		public CheckBoxListItem( string text, object itemValue, double checkBoxPadding ) : base( text, itemValue )
		{
			this._checkBoxPadding = checkBoxPadding;
			this.InitializeDefaults( );
		}

		/// <remarks>
		/// The item is added LAST to the list of children.  This means it will be beneath most other widgets,
		/// who are added in the base constructors.
		/// </remarks>
		private void InitializeDefaults( )
		{
			this._checkBox = new CheckBox( );
			this.Add( this._checkBox );
			this._checkBox.Click += new EventHandler( this.OnCheckBoxClick );
			if ( typeof( CheckBoxListItem ) == this.GetType( ) )
			{
				this.ApplyDefaults( );
			}
		}
		#endregion

		#region Public Properties
		public CheckBox CheckBox
		{
			get
			{
				return this._checkBox;
			}
		}

		public bool Checked
		{
			get
			{
				return this._checkBox.Checked;
			}
			set
			{
				this._checkBox.Checked = value;
			}
		}

		/// <summary>
		/// Fraction of the item's height left as padding above and below the check box.
		/// </summary>
		[DefaultSkinnable]
		public double CheckBoxPadding
		{
			get
			{
				return this._checkBoxPadding;
			}
			set
			{
				if ( this._checkBoxPadding != value )
				{
					this._checkBoxPadding = value;
					this.RaiseDirtyEvent( );
				}
			}
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Sets new bounds for members.
		/// </summary>
		protected override void SetBoundsCore( int x, int y, int width, int height )
		{
			int squareSize = height - ( int ) ( height * this._checkBoxPadding * 2.0 );
			this._checkBox.Bounds = new Rectangle( width - squareSize * 2, ( height - squareSize ) / 2, squareSize, squareSize );
			base.SetBoundsCore( x, y, width, height );
		}
		#endregion

		#region Events
		/// <summary>
		/// Event raised when the user changes the state of the check box.
		/// </summary>
		/// <remarks>
		/// The alternative to listening for this event is to define a CheckBoxList
		/// and listen for the CheckBoxListChanged event.
		/// </remarks>
		public event EventHandler CheckBoxChanged;

		/// <summary>
		/// Raises the CheckBoxChanged event.
		/// </summary>
		private void RaiseCheckBoxChangedEvent( )
		{
			if ( null == this.CheckBoxChanged )
			{
				return;
			}
			this.CheckBoxChanged( this, EventArgs.Empty );
		}

		private void OnCheckBoxClick( object sender, EventArgs e )
		{
			this.RaiseCheckBoxChangedEvent( );
		}
		#endregion

		#region Private Fields
		private CheckBox _checkBox;

		private double _checkBoxPadding = 0.3;	
		#endregion
	}
}
