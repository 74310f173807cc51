/*
 * Builds a modal menu popup that stacks a message text window above a selectable list and reports
 * the user's choice through Executed (with the activated list index) or Canceled (with -1). Most
 * skin-settable properties forward straight to the message window or the list. The pad fractions
 * and MessageBoxHeightPercent drive the layout that SetBoundsCore recomputes whenever the bounds
 * change. Key presses go first to the base window; only unhandled keys found in the cancel set
 * raise Canceled and start a fade-out.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using RalnoVia.Menus;
using RalnoVia.ViewScape.Util;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// Carries the list index of the activated entry, or -1 when the menu was canceled.
	/// </summary>
	public class MenuBoxEventArgs : EventArgs
	{
		private int _id;
		public int ID
		{
			get { return _id; }
		}

		public MenuBoxEventArgs( int id )
		{
			_id = id;
		}
	}

	public class MenuBox : AnimationWindow
	{
		protected TextWindow _message;
		protected GenericList _list;
		/// <summary>
		/// Fraction of the padded inner height given to the message window; the list starts at its
		/// bottom edge.
		/// </summary>
		protected double _messageBoxHeightPercent;
		/// <summary>
		/// Holds Keys values compared against KeyData, so a modified press matches only an entry
		/// that includes the same modifiers.
		/// </summary>
		protected ArrayList _cancelKeys;
		/// <summary>
		/// Pads are fractions of the box size; 0.1 means ten percent of the width or height.
		/// </summary>
		protected double _leftPad = 0.0;
		protected double _rightPad = 0.0;
		protected double _topPad = 0.0;
		protected double _bottomPad = 0.0;
		/// <summary>
		/// When true, SetBoundsCore leaves the child bounds alone, so the children keep whatever
		/// bounds were set elsewhere.
		/// </summary>
		protected bool _doNotPosition = false;

		[DefaultSkinnable]
		public TextWindow MessageBox
		{
			get { return _message; }
		}

		[DefaultSkinnable]
		public GenericList List
		{
			get { return _list; }
		}

		public string Message
		{
			get { return _message.Text; }
			set { _message.Text = value; }
		}

		public int FontSize
		{
			get { return _message.FontSize; }
			set { _message.FontSize = value; }
		}

		[DefaultSkinnable]
		public HAlignment HorizontalAlign
		{
			get { return _message.HorizontalAlign; }
			set { _message.HorizontalAlign = value; }
		}

		[DefaultSkinnable]
		public VAlignment VerticalAlign
		{
			get { return _message.VerticalAlign; }
			set { _message.VerticalAlign = value; }
		}

		[DefaultSkinnable]
		public Color Color
		{
			get { return _message.Color; }
			set { _message.Color = value; }
		}

		[DefaultSkinnable]
		public EllipsesFormat Ellipses
		{
			get { return _message.Ellipses; }
			set { _message.Ellipses = value; }
		}

		[DefaultSkinnable]
		public bool Multiline
		{
			get { return _message.Multiline; }
			set { _message.Multiline = value; }
		}

		[DefaultSkinnable]
		public double MessageBoxHeightPercent
		{
			get { return _messageBoxHeightPercent; }
			set { _messageBoxHeightPercent = value; }
		}

		[DefaultSkinnable]
		public double LeftPad
		{
			get { return _leftPad; }
			set { _leftPad = value; }
		}

		[DefaultSkinnable]
		public double RightPad
		{
			get { return _rightPad; }
			set { _rightPad = value; }
		}

		[DefaultSkinnable]
		public double TopPad
		{
			get { return _topPad; }
			set { _topPad = value; }
		}

		[DefaultSkinnable]
		public double BottomPad
		{
			get { return _bottomPad; }
			set { _bottomPad = value; }
		}

		public int VisibleItems
		{
			get
			{
				// Both accessors tolerate a missing list: the getter gives 0 and the setter does
				// nothing.
				if( _list == null )
					return 0;
				return _list.VisibleItems;
			}
			set
			{
				if( _list == null )
					return;
				_list.VisibleItems = value;
			}
		}

		[DefaultSkinnable]
		public double ItemSpacing
		{
			get
			{
				if( _list == null )
					return 0.0;
				return _list.GridPadding;
			}
			set
			{
				if( _list == null )
					return;
				_list.GridPadding = value;
			}
		}

		[DefaultSkinnable]
		public bool DoNotPosition
		{
			get { return _doNotPosition; }
			set { _doNotPosition = value; }
		}

		public MenuBox()
		{
			Modal = true;

			_cancelKeys = new ArrayList();
			_cancelKeys.AddRange( GlobalKeys.Cancel );

			_list = new GenericList();
			Add( _list );
			_list.ItemActivated += new ItemActivatedEventHandler( OnItemActivated );
			_list.Focus();

			_message = new TextWindow();
			Add( _message );

			// ApplyDefaults runs only when the object is exactly a MenuBox; for a subclass it is
			// skipped here, so it never runs before the subclass constructor has finished.
			if( typeof(MenuBox) == GetType() )
			{
				ApplyDefaults();
			}
		}

		public string CancelKeys
		{
			// Write-only; the string is parsed by InputHelpers.ParseKeys together with the current
			// set, and the result replaces _cancelKeys.
			set { _cancelKeys = InputHelpers.ParseKeys( _cancelKeys, value ); }
		}

		public void AddCancelKey( System.Windows.Forms.Keys keyCode )
		{
			if( _cancelKeys == null )
				_cancelKeys = new ArrayList();
			_cancelKeys.Add( keyCode );
		}

		public void AddMenuItem( string text )
		{
			int index;
			AddMenuItem( text, out index );
		}

		public void AddMenuItem( string text, out int index )
		{
			// index stays -1 for null text, so callers can tell that nothing was added.
			index = -1;
			if( text == null )
				return;
			_list.AddTextItem( text, out index );
		}

		public void SetSelectedItem( int newIndex )
		{
			_list.SelectedIndex = newIndex;
		}

		public void AddSelectorItem( OptionListItem item, out int index )
		{
			index = -1;
			if( item == null )
				return;
			_list.AddOptionListItem( item, out index );
		}

		public void GetSelectorItem( int index, out OptionListItem item )
		{
			item = null;
			if( _list == null )
				return;
			// Out-of-range indices and rows that are not OptionListItems leave item null instead
			// of throwing.
			if( index < 0 || index >= _list.Items.Count )
				return;
			BaseListItem lbitem = _list.Items[index] as BaseListItem;
			if( lbitem != null )
				item = lbitem as OptionListItem;
		}

		public void Clear()
		{
			if( _list == null )
				return;
			_list.Clear();
		}

		public event MenuBoxEventHandler Executed;
		public event MenuBoxEventHandler Canceled;

		public override void OnKeyDown( object sender, KeyEventArgs e )
		{
			// The base handles the key first; a key it marks handled never reaches the cancel
			// check.
			base.OnKeyDown( sender, e );
			if( e.Handled )
				return;

			if( _cancelKeys.Contains( e.KeyData ) )
			{
				RaiseCanceledEvent();
				// Canceled is raised before the fade starts.
				FadeOut();
			}
		}

		protected override void SetBoundsCore( int x, int y, int width, int height )
		{
			if( !_doNotPosition )
			{
				// For example, with width 400, height 300, all pads 0.1 and
				// MessageBoxHeightPercent 0.25, the message gets (40, 30, 320, 60), since 0.8 *
				// 300 * 0.25 = 60.
				Rectangle messageBounds = new Rectangle(
					(int)( _leftPad * width ),
					(int)( _topPad * height ),
					(int)( ( 1.0 - _leftPad - _rightPad ) * width ),
					(int)( ( 1.0 - _topPad - _bottomPad ) * height * _messageBoxHeightPercent )
					);
				_message.Bounds = messageBounds;

				// Continuing the example, the list gets top 90 and height (300 - 90) * 0.8 = 168,
				// so it ends at 258.
				int listTop = messageBounds.Bottom;
				Rectangle listBounds = new Rectangle(
					(int)( _leftPad * width ),
					listTop,
					(int)( ( 1.0 - _leftPad - _rightPad ) * width ),
					(int)( ( height - listTop ) * ( 1.0 - _topPad - _bottomPad ) )
					);
				_list.Bounds = listBounds;
			}

			// The children are placed before the base call applies the box's own bounds.
			base.SetBoundsCore( x, y, width, height );
		}

		protected override void OnVisibleChanged( EventArgs e )
		{
			base.OnVisibleChanged( e );
			// Each time the box is shown it is raised above its sibling windows.
			if( Visible )
				BringToFront();
		}

		private void OnItemActivated( object sender, ItemActivatedArgs e )
		{
			RaiseExecutedEvent( e.ActivatedIndex );
		}

		private void RaiseExecutedEvent( int id )
		{
			// With no subscribers the activation is dropped.
			if( Executed == null )
				return;
			Executed( this, new MenuBoxEventArgs( id ) );
		}

		private void RaiseCanceledEvent()
		{
			if( Canceled == null )
				return;
			Canceled( this, new MenuBoxEventArgs( -1 ) );
		}
	}
}
