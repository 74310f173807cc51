/*
 * Implements an on-screen keyboard widget: a text box sits above a grid of key cells that Render
 * draws every frame, and arrow keys, the mouse wheel or hovering move a selection box over those
 * cells. Activating a cell, by the Select key or a left click, turns it into real keystrokes
 * through Key.SendInput, while printable characters reach the text only through OnKeyPress and
 * Backspace through OnKeyDown. The static KeyGridItems table is built once, and SetBoundsCore
 * splits the widget into text box and grid areas from which every cell rectangle is recomputed.
 * While focused, FrameMove blinks a cursor after the text, and the widget reports its outcome
 * through the Accept, Cancel and Changed events.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;

using RalnoVia.Serialization;
using RalnoVia.Util;
using RalnoVia.Util.Helpers;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.ViewScape.Widgets
{
	public partial class TextEntry : AnimationWindow, IUriContext
	{
		/// <summary>
		/// Time between cursor toggles; FrameMove adds it to the current time to schedule the next
		/// toggle.
		/// </summary>
		readonly TimeSpan _CURSOR_BLINK_INTERVAL;
		const  char _CURSOR                        = '_';
		
		/// <summary>
		/// Cursor state is kept apart from the text itself: _isCursorShown is what Render draws,
		/// and _shouldBlinkCursor is true only between OnFocus and OnLostFocus.
		/// </summary>
		DateTime _nextCursorToggleTime;
		bool _isCursorShown;
		bool _shouldBlinkCursor;
		/// <summary>
		/// An empty string or Color.Empty in these four style fields means leave the text box as it
		/// is; the Set helpers check for that value.
		/// </summary>
		string _focusBackground;
		string _nonFocusBackground;
		Color _focusTextColor;
		Color _nonFocusTextColor;
		TextWindow _textBox;
		Window _selectionBox;
		float _paddingPercent;
		float _textBoxHeightPercent;
		/// <summary>
		/// Client-relative area below the text box that holds the key grid; all cell geometry is
		/// derived from it.
		/// </summary>
		Rectangle _textGridBounds;
		/// <summary>
		/// Current selection as a row index and an index into that row's array, not a grid unit
		/// column; -1 means nothing is selected yet.
		/// </summary>
		int _currentKeyItemRow;
		int _currentKeyItemColumn;
		/// <summary>
		/// One-shot shift set by the on-screen Shift cell; SendInput clears it after the next key
		/// and Render uses it to show shifted labels.
		/// </summary>
		bool _virtualShift;

		/// <summary>
		/// Rows may hold different numbers of items, and an item's Spaces value makes it span
		/// several grid units.
		/// </summary>
		static KeyGridItem[][] KeyGridItems;
		static int             NumberOfKeyGridRows;
		/// <summary>
		/// Width of the widest row in grid units, summing Spaces; with the table below, every row
		/// adds up to 10.
		/// </summary>
		static int             NumberOfKeyGridColumns;

		#region Live settings

		[DefaultSkinnable]
		public HAlignment HorizontalAlign
		{
			get { return _textBox.HorizontalAlign; }

			set { _textBox.HorizontalAlign = value; }
		}

		[DefaultSkinnable]
		public VAlignment VerticalAlign
		{
			get { return _textBox.VerticalAlign; }

			set { _textBox.VerticalAlign = value; }
		}

		public string Text
		{
			// Reading Text also hides the cursor, so any code that reads the text has that side
			// effect.
			get
			{
				ShowCursor( false );
				return _textBox.Text;
			}

			set { _textBox.Text = value; }
		}

		[DefaultSkinnable]
		public Color Color 
		{
			get { return _textBox.Color; }

			set { _textBox.Color = value; }
		}

		public int FontPixelSize
		{
			get { return _textBox.FontPixelSize; }

			set { _textBox.FontPixelSize = value; }
		}

		[DefaultSkinnable]
		public int FontSize
		{
			get { return _textBox.FontSize; }

			set { _textBox.FontSize = value; }
		}

		[DefaultSkinnable]
		public EllipsesFormat Ellipses
		{
			get { return _textBox.Ellipses; }

			set { _textBox.Ellipses = value; }
		}

		[DefaultSkinnable]
		public bool Multiline
		{
			get { return _textBox.Multiline; }

			set { _textBox.Multiline = value; }
		}

		/// <summary>
		/// Null is stored as an empty string, and an empty value leaves the text box background
		/// untouched; a new value takes effect at once only while focused, otherwise at the next
		/// OnFocus.
		/// </summary>
		[DefaultSkinnable]
		public string FocusBackground
		{
			get { return _focusBackground; }

			set
			{
				if ( value == null )
				{
					value = string.Empty;
				}

				_focusBackground = value;

				if ( IsFocused() )
				{
					SetFocusBackground();
				}
			}
		}

		/// <summary>
		/// Same rules as FocusBackground, applied immediately only while the widget is unfocused.
		/// </summary>
		[DefaultSkinnable]
		public string NonFocusBackground
		{
			get { return _nonFocusBackground; }

			set
			{
				if ( value == null )
				{
					value = string.Empty;
				}

				_nonFocusBackground = value;

				if ( ! IsFocused() )
				{
					SetNonFocusBackground();
				}
			}
		}

		/// <summary>
		/// Color.Empty disables the override, and the color is pushed to the text box only while
		/// focused.
		/// </summary>
		[DefaultSkinnable]
		public Color FocusTextColor
		{
			get { return _focusTextColor; }

			set
			{
				_focusTextColor = value;

				if ( IsFocused() )
				{
					SetFocusTextColor();
				}
			}
		}

		[DefaultSkinnable]
		public Color NonFocusTextColor
		{
			get { return _nonFocusTextColor; }

			set
			{
				_nonFocusTextColor = value;

				if ( ! IsFocused() )
				{
					SetNonFocusTextColor();
				}
			}
		}

		[DefaultSkinnable]
		public TextWindow TextBox
		{
			get { return _textBox; }
		}

		/// <summary>
		/// Swaps the child window that highlights the current cell; without one, keyboard selection
		/// still tracks indices but nothing marks the cell on screen.
		/// </summary>
		[DefaultSkinnable]
		public Window SelectionBox
		{
			get { return _selectionBox; }

			set
			{
				Remove( _selectionBox );
				_selectionBox = value;
				Add( _selectionBox );
			}
		}

		/// <summary>
		/// Fraction of width and height used as margins in SetBoundsCore; changing it has no
		/// visible effect until the bounds are set again.
		/// </summary>
		[DefaultSkinnable]
		public float PaddingPercent
		{
			get { return _paddingPercent; }
			set { _paddingPercent = value; }
		}

		[DefaultSkinnable]
		public float TextBoxHeightPercent
		{
			get { return _textBoxHeightPercent; }
			set { _textBoxHeightPercent = value; }
		}

		/// <summary>
		/// Moves the highlight to the first cell bound to key; does nothing when no selection box
		/// is set or no cell matches.
		/// </summary>
		public void SelectKey( Keys key )
		{
			SelectGridItem( key );
		}

		#endregion Live settings

		/// <summary>
		/// Builds the shared key table once: six rows of ten units each, where Space spans 4 units
		/// after six letters and the five control cells span 2 each.
		/// </summary>
		static TextEntry()
		{
			KeyGridItems = new KeyGridItem[6][]; 
			KeyGridItems[0] = new KeyGridItem[10] 
			{
				new KeyGridItem( Keys.D1, "1", "!" ),
				new KeyGridItem( Keys.D2, "2", "@" ),
				new KeyGridItem( Keys.D3, "3", "#" ),
				new KeyGridItem( Keys.D4, "4", "$" ),
				new KeyGridItem( Keys.D5, "5", "%" ),
				new KeyGridItem( Keys.D6, "6", "^" ),
				new KeyGridItem( Keys.D7, "7", "&" ),
				new KeyGridItem( Keys.D8, "8", "*" ),
				new KeyGridItem( Keys.D9, "9", "(" ),
				new KeyGridItem( Keys.D0, "0", ")" )
			};
			KeyGridItems[1] = new KeyGridItem[10]
			{
				new KeyGridItem( Keys.A, "a", "A" ),
				new KeyGridItem( Keys.B, "b", "B" ),
				new KeyGridItem( Keys.C, "c", "C" ),
				new KeyGridItem( Keys.D, "d", "D" ),
				new KeyGridItem( Keys.E, "e", "E" ),
				new KeyGridItem( Keys.F, "f", "F" ),
				new KeyGridItem( Keys.G, "g", "G" ),
				new KeyGridItem( Keys.H, "h", "H" ),
				new KeyGridItem( Keys.I, "i", "I" ),
				new KeyGridItem( Keys.J, "j", "J" ),
			};
			KeyGridItems[2] = new KeyGridItem[10]
			{
				new KeyGridItem( Keys.K, "k", "K" ),
				new KeyGridItem( Keys.L, "l", "L" ),
				new KeyGridItem( Keys.M, "m", "M" ),
				new KeyGridItem( Keys.N, "n", "N" ),
				new KeyGridItem( Keys.O, "o", "O" ),
				new KeyGridItem( Keys.P, "p", "P" ),
				new KeyGridItem( Keys.Q, "q", "Q" ),
				new KeyGridItem( Keys.R, "r", "R" ),
				new KeyGridItem( Keys.S, "s", "S" ),
				new KeyGridItem( Keys.T, "t", "T" )
			};
			KeyGridItems[3] = new KeyGridItem[7]
			{
				new KeyGridItem( Keys.U, "u", "U" ),
				new KeyGridItem( Keys.V, "v", "V" ),
				new KeyGridItem( Keys.W, "w", "W" ),
				new KeyGridItem( Keys.X, "x", "X" ),
				new KeyGridItem( Keys.Y, "y", "Y" ),
				new KeyGridItem( Keys.Z, "z", "Z" ),
				new KeyGridItem( Keys.Space, "Space", 4 )
			};
			KeyGridItems[4] = new KeyGridItem[10]
			{
				new KeyGridItem( Keys.OemMinus,      "-", "_" ),
				new KeyGridItem( Keys.Oemplus,       "=", "+" ),
				new KeyGridItem( Keys.OemOpenBrackets,  "[", "{" ),
				new KeyGridItem( Keys.OemCloseBrackets, "]", "}" ),
				new KeyGridItem( Keys.OemBackslash,     @"\", "|" ),
				new KeyGridItem( Keys.OemSemicolon,     ";", ":" ),
				new KeyGridItem( Keys.OemQuotes,        @"'", 
                                                        @"""" ),
				new KeyGridItem( Keys.Oemcomma,      ",", "<" ),
				new KeyGridItem( Keys.OemPeriod,     ".", ">" ),
				new KeyGridItem( Keys.OemQuestion,   "/", "?" )
			};
			KeyGridItems[5] = new KeyGridItem[5]
			{
				new KeyGridItem( Keys.ShiftKey,        "Shift",      2 ),
				new KeyGridItem( Keys.CapsLock,        "Shift Lock", 2 ),
				new KeyGridItem( Keys.Back,            "Back",       2 ),
				new KeyGridItem( Keys.Escape,          "Cancel",     2 ),
				new KeyGridItem( Keys.Enter,           "Done",       2 ),
			};

			NumberOfKeyGridRows    = 0;
			NumberOfKeyGridColumns = 0;
			// Rows are a plain count, while columns must be summed from Spaces because cells vary
			// in width.
			NumberOfKeyGridRows    = KeyGridItems.Length;

			for ( int r = 0; r < KeyGridItems.Length; ++r )
			{
				int c = 0;

				for ( int i = 0; i < KeyGridItems[r].Length; ++i )
				{
					c += KeyGridItems[r][i].Spaces;
				}

				if ( c > NumberOfKeyGridColumns )
				{
					NumberOfKeyGridColumns = c;
				}
			}
		}

		/// <summary>
		/// Runs every frame: while blinking it marks the widget dirty every frame and toggles the
		/// cursor once the scheduled time passes.
		/// </summary>
		public override void FrameMove( DateTime currentTime )
		{
			base.FrameMove( currentTime );

			if ( _shouldBlinkCursor )
			{
				RaiseDirtyEvent();

				if ( currentTime > _nextCursorToggleTime )
				{
					_nextCursorToggleTime = currentTime + _CURSOR_BLINK_INTERVAL;
					ToggleCursor();
				}
			}

			if ( _selectionBox == null )
				return;

			// Once the grid has a size, a missing or unplaced selection falls back to the Done
			// cell, which covers the first frames before layout has run.
			if ( _currentKeyItemColumn == -1 || _currentKeyItemRow == -1 || _selectionBox.Bounds.IsEmpty )
			{
				if ( ! _textGridBounds.IsEmpty )
				{
					SelectGridItem( Keys.Enter );
				}
			}
		}

		/// <summary>
		/// Example with 400x300 bounds, padding 0.05 and text height 0.2: text box at (20,15) sized
		/// 360x60, grid at (20,90) sized 360x195, leaving 15 pixels at the bottom.
		/// </summary>
		protected override void SetBoundsCore( int x, int y, int width, int height )
		{
			base.SetBoundsCore( x, y, width, height );

			Rectangle rcTextBox = new Rectangle();
			rcTextBox.X      = (int) ( width * _paddingPercent );
			rcTextBox.Y      = (int) ( height * _paddingPercent );
			rcTextBox.Width  = (int) ( width - width * _paddingPercent * 2 );
			rcTextBox.Height = (int) ( height * _textBoxHeightPercent );

			_textBox.Bounds = rcTextBox;

			_textGridBounds.X      = rcTextBox.X;
			_textGridBounds.Y      = (int) ( rcTextBox.Bottom + height * _paddingPercent );
			_textGridBounds.Width  = rcTextBox.Width;
			_textGridBounds.Height = (int) ( height - rcTextBox.Height - height * _paddingPercent * 3 );

			if ( _selectionBox == null )
				return;

			// The indices are cleared before reselecting so SelectGridItem's same-cell check does
			// not skip repositioning the box to the new cell size.
			if ( _currentKeyItemColumn != -1 && _currentKeyItemRow != -1 )
			{
				int row    = _currentKeyItemRow;
				int column = _currentKeyItemColumn;
				_currentKeyItemRow    = -1;
				_currentKeyItemColumn = -1;
				SelectGridItem( row, column );
			}
		}

		/// <summary>
		/// Draws the cursor and the key labels over the base rendering; grid drawing uses screen
		/// coordinates, unlike the hit tests, which stay client-relative.
		/// </summary>
		public override void Render()
		{
			base.Render();

			Sprite v_pSprite = Painter;

			if ( _isCursorShown )
			{
				Rectangle rcTextExtents = _textBox.CalculateExtents();
				rcTextExtents.X     += rcTextExtents.Width;
				// The cursor goes in the space to the right of the measured text, and is skipped
				// when the text already fills the box.
				rcTextExtents.Width  = _textBox.Bounds.Width - rcTextExtents.Width;

				if ( rcTextExtents.Width > 0 )
				{
					SingletonFontManager.Instance.StaticDraw( rcTextExtents,
						_textBox.FontPixelSize, _textBox.Color,
						TextFormatFlags.Top | TextFormatFlags.Left, v_pSprite, "" + _CURSOR );
				}
			}

			// Labels switch to their shifted form for the virtual shift, a held Shift (high bit
			// set makes GetKeyState negative) or Caps Lock toggled on (low bit), so Caps Lock also
			// shifts digits and punctuation.
			bool shift = false;

			if ( _virtualShift )
			{
				shift = true;
			}
			else if ( Key.GetKeyState( (int) Keys.ShiftKey ) < 0 )
			{
				shift = true;
			}
			else if ( ( Key.GetKeyState( (int) Keys.CapsLock ) & 1 ) != 0 )
			{
				shift = true;
			}

			Point ptScreen = PointToScreen( _textGridBounds.Location );
			// One grid unit measures grid width over 10 by grid height over 6 using integer
			// division; a 360x195 grid gives 36x32 units, leaving 3 unused pixel rows.
			Rectangle rcGridItem = new Rectangle( ptScreen, new Size(
				_textGridBounds.Width  / NumberOfKeyGridColumns,
				_textGridBounds.Height / NumberOfKeyGridRows ) );

			for ( int r = 0; r < KeyGridItems.Length; ++r )
			{
				for ( int c = 0; c < KeyGridItems[r].Length; ++c )
				{
					Rectangle rcActualGridItem = new Rectangle( rcGridItem.Location, new Size(
						rcGridItem.Width * KeyGridItems[r][c].Spaces, rcGridItem.Height ) );

					string text = shift ? KeyGridItems[r][c].ShiftText : KeyGridItems[r][c].Text;

					SingletonFontManager.Instance.StaticDraw( rcActualGridItem,
						_textBox.FontPixelSize, _textBox.Color,
						TextFormatFlags.Middle | TextFormatFlags.Center, v_pSprite, text );

					// Advancing by width times Spaces lets wide cells such as Space take up 4
					// units.
					rcGridItem.X += rcGridItem.Width * KeyGridItems[r][c].Spaces;
				}

				rcGridItem.X  = ptScreen.X;
				rcGridItem.Y += rcGridItem.Height;
			}
		}

		/// <summary>
		/// Backspace edits directly; the Select key acts on the highlighted cell, and the arrow
		/// keys move the highlight with wrap-around through SelectGridItem.
		/// </summary>
		public override void OnKeyDown( object sender, KeyEventArgs e )
		{
			base.OnKeyDown( sender, e );

			if ( e.Handled )
				return;

			if ( e.KeyData == Keys.Back )
			{
				if ( RemoveLastCharacter() )
				{
					SingletonSoundCache.Instance.PlaySound( DefaultSoundList.Move );
				}
				else
				{
					SingletonSoundCache.Instance.PlaySound( DefaultSoundList.NoMove );
				}

				e.Handled = true;
				return;
			}

			if ( GlobalKeys.Select.Contains( e.KeyData ) )
			{
				Keys key = KeyGridItems[_currentKeyItemRow][_currentKeyItemColumn].Key;

				// The Done cell accepts directly instead of sending Enter, while every other cell,
				// Cancel included, goes through SendInput.
				if ( key == Keys.Enter )
				{
					RaiseAcceptEvent();
				}
				else
				{
					SendInput( KeyGridItems[ _currentKeyItemRow ][ _currentKeyItemColumn ].Key );
				}

				e.Handled = true;
				return;
			}

			if ( GlobalKeys.Cancel.Contains( e.KeyData ) )
			{
				RaiseCancelEvent();
				e.Handled = true;
				return;
			}

			if ( GlobalKeys.Left.Contains( e.KeyData ) )
			{
				SingletonSoundCache.Instance.PlaySound( DefaultSoundList.Move );
				SelectGridItem( _currentKeyItemRow, ( _currentKeyItemColumn - 1 ) );
				e.Handled = true;
				return;
			}
			else if ( GlobalKeys.Right.Contains( e.KeyData ) )
			{
				SingletonSoundCache.Instance.PlaySound( DefaultSoundList.Move );
				SelectGridItem( _currentKeyItemRow, ( _currentKeyItemColumn + 1 ) );
				e.Handled = true;
				return;
			}

			// Up and Down keep the item index, not the horizontal position: going down from 's'
			// (row 2, index 8) lands on index 8 % 7 = 1 of row 3, which is 'v'.
			if ( GlobalKeys.Up.Contains( e.KeyData ) )
			{
				SingletonSoundCache.Instance.PlaySound( DefaultSoundList.Move );
				SelectGridItem( ( _currentKeyItemRow - 1 ), _currentKeyItemColumn );
				e.Handled = true;
				return;
			}
			if ( GlobalKeys.Down.Contains( e.KeyData ) )
			{
				SingletonSoundCache.Instance.PlaySound( DefaultSoundList.Move );
				SelectGridItem( ( _currentKeyItemRow + 1 ), _currentKeyItemColumn );
				e.Handled = true;
				return;
			}

			// Keys this widget does not handle still stop further processing when the arguments
			// support it.
			if ( e is SmartKeyEventArgs )
			{
				((SmartKeyEventArgs)e).ContinueProcessing = false;
			}
		}

		/// <summary>
		/// Control characters such as backspace, return and escape are dropped here, because
		/// OnKeyDown or SendInput deals with those keys.
		/// </summary>
		public override void OnKeyPress( object sender, KeyPressEventArgs e )
		{
			if ( Char.IsControl( e.KeyChar ) )
				return;

			AddCharacter( e.KeyChar );
		}

		/// <summary>
		/// A left press only captures the mouse; the cell is acted on at release.
		/// </summary>
		public override void OnMouseDown( object sender, MouseEventArgs e )
		{
			if ( e.Button != MouseButtons.Left )
			{
				base.OnMouseDown( sender, e );
				return;
			}

			Capture = true;
		}

		public override void OnMouseUp( object sender, MouseEventArgs e )
		{
			if ( e.Button != MouseButtons.Left )
			{
				base.OnMouseUp( sender, e );
				return;
			}

			// A release after a captured press also focuses the widget; the hit test below runs
			// either way.
			if ( Capture )
			{
				Focus();
			}

			Capture = false;

			int row;
			int column;
			KeyGridItem item;
			Point ptTest = PointToClient( new Point( e.X, e.Y ) );
			// PointToClient converts to client coordinates, matching the client-relative grid that
			// GetItemAtPoint walks.
			if ( ! GetItemAtPoint( ptTest, out row, out column, out item ) )
				return;

			SendInput( item.Key );
		}

		/// <summary>
		/// Hovering over a cell selects it, so mouse and keyboard share one highlight.
		/// </summary>
		public override void OnMouseMove( object sender, MouseEventArgs e )
		{
			base.OnMouseMove( sender, e );

			int row;
			int column;
			Point ptTest = PointToClient( new Point( e.X, e.Y ) );
			if ( ! GetItemAtPoint( ptTest, out row, out column ) )
				return;

			SelectGridItem( row, column );
		}

		public override void OnMouseWheel( object sender, MouseEventArgs e )
		{
			if ( e.Delta == 0 )
				return;

			// A positive delta moves the highlight down one row and a negative one moves it up,
			// wrapping at either end.
			if ( e.Delta > 0 )
			{
				SelectGridItem( _currentKeyItemRow + 1, _currentKeyItemColumn );
			}
			else
			{
				SelectGridItem( _currentKeyItemRow - 1, _currentKeyItemColumn );
			}
		}

		/// <summary>
		/// Gaining focus starts the blink, applies the focus styles, shows the highlight and puts
		/// it on the Done cell.
		/// </summary>
		protected override void OnFocus()
		{
			base.OnFocus();

			_shouldBlinkCursor = true;
			SetFocusBackground();
			SetFocusTextColor();

			if ( _selectionBox != null )
			{
				_selectionBox.Visible = true;
			}

			SelectGridItem( Keys.Enter );
		}

		/// <summary>
		/// Hides the cursor explicitly because the blink stops with it possibly still shown.
		/// </summary>
		protected override void OnLostFocus()
		{
			base.OnLostFocus();

			_shouldBlinkCursor = false;
			ShowCursor( false );
			SetNonFocusBackground();
			SetNonFocusTextColor();

			if ( _selectionBox != null )
			{
				_selectionBox.Visible = false;
			}
		}

		/// <summary>
		/// Appends through the Text property, so the character lands in the inner text box and
		/// Changed fires after it.
		/// </summary>
		void AddCharacter( char newChar )
		{
			ShowCursor( false );

			Text += newChar;
			RaiseChangedEvent();
		}

		/// <summary>
		/// Returns false on empty text, which OnKeyDown turns into the NoMove sound instead of
		/// Move.
		/// </summary>
		bool RemoveLastCharacter()
		{
			if ( Text.Length == 0 )
				return false;

			ShowCursor( false );

			string s = Text;
			s = s.Remove( s.Length - 1, 1 );
			Text = s;
			RaiseChangedEvent();
			return true;
		}

		void ToggleCursor()
		{
			ShowCursor( ! _isCursorShown );
		}

		/// <summary>
		/// Marks the widget dirty only on a real change, so repeated hide calls cost nothing.
		/// </summary>
		void ShowCursor( bool showNow )
		{
			if ( _isCursorShown == showNow )
				return ;

			_isCursorShown = showNow;
			RaiseDirtyEvent();
		}

		/// <summary>
		/// The empty string serves as a marker here, letting the skin's own background stay in
		/// place.
		/// </summary>
		void SetNonFocusBackground()
		{
			if ( _nonFocusBackground == string.Empty )
				return ;

			_textBox.Background = _nonFocusBackground;
		}

		void SetFocusBackground()
		{
			if ( _focusBackground == string.Empty )
				return ;

			_textBox.Background = _focusBackground;
		}

		/// <summary>
		/// Color.Empty serves as a marker here, letting the text box keep its current color.
		/// </summary>
		void SetNonFocusTextColor()
		{
			if ( _nonFocusTextColor == Color.Empty )
				return ;

			_textBox.Color = _nonFocusTextColor;
		}

		void SetFocusTextColor()
		{
			if ( _focusTextColor == Color.Empty )
				return ;

			_textBox.Color = _focusTextColor;
		}
		
		/// <summary>
		/// Hit test for callers that only need the position, such as hover selection.
		/// </summary>
		bool GetItemAtPoint( Point pt, out int row, out int column )
		{
			KeyGridItem dummy;

			return GetItemAtPoint( pt, out row, out column, out dummy );
		}

		/// <summary>
		/// Walks the cells in the same order and with the same widths as Render; a hit returns the
		/// row and the index within that row, for example any point over Space returns row 3, index
		/// 6. Points in the slack left by integer division hit nothing.
		/// </summary>
		bool GetItemAtPoint( Point ptTest, out int row, out int column, out KeyGridItem item )
		{
			row    = -1;
			column = -1;

			int r = 0;
			int c = 0;

			Point ptScreen = _textGridBounds.Location;
			Rectangle rcGridItem = new Rectangle( ptScreen, new Size(
				_textGridBounds.Width  / NumberOfKeyGridColumns,
				_textGridBounds.Height / NumberOfKeyGridRows ) );

			for ( int i = 0; i < KeyGridItems.Length; ++i )
			{
				for ( int j = 0; j < KeyGridItems[i].Length; ++j )
				{
					Rectangle rcActualGridItem = new Rectangle( rcGridItem.Location, new Size(
						rcGridItem.Width * KeyGridItems[i][j].Spaces, rcGridItem.Height ) );

					if ( rcActualGridItem.Contains( ptTest ) )
					{
						item   = KeyGridItems[i][j];
						row    = r;
						column = c;
						return true;
					}

					rcGridItem.X += rcGridItem.Width * KeyGridItems[i][j].Spaces;
					++c;
				}

				rcGridItem.X  = ptScreen.X;
				rcGridItem.Y += rcGridItem.Height;

				c = 0;
				++r;
			}

			// A miss returns a default item with Keys.None, which SendInput ignores.
			item = new KeyGridItem();
			return false;
		}

		/// <summary>
		/// Wraps row first and then column against the new row's length: index 9 moved from row 2
		/// to row 3 gives 9 % 7 = 2, which is 'w'. Indices are stored before the selection box
		/// check, so keyboard state works without a box.
		/// </summary>
		void SelectGridItem( int row, int column )
		{
			// In C# the remainder of a negative number stays negative, so a step below row 0 is
			// caught next and sent to the last row.
			row %= NumberOfKeyGridRows;
			if ( row < 0 )
			{
				row = NumberOfKeyGridRows - 1;
			}

			column %= KeyGridItems[row].Length;
			if ( column < 0 )
			{
				column = KeyGridItems[row].Length - 1;
			}

			// Reselecting the current cell returns early, so SetBoundsCore clears the indices
			// first when it only needs the box moved.
			if ( row == _currentKeyItemRow && column == _currentKeyItemColumn )
				return;

			_currentKeyItemRow    = row;
			_currentKeyItemColumn = column;

			if ( _selectionBox == null )
				return;

			int r = 0;
			int c = 0;

			Point ptScreen = _textGridBounds.Location;
			Rectangle rcGridItem = new Rectangle( ptScreen, new Size(
				_textGridBounds.Width  / NumberOfKeyGridColumns,
				_textGridBounds.Height / NumberOfKeyGridRows ) );

			for ( int i = 0; i < KeyGridItems.Length; ++i )
			{
				for ( int j = 0; j < KeyGridItems[i].Length; ++j )
				{
					if ( r == row && c == column )
					{
						_selectionBox.Bounds = new Rectangle( rcGridItem.Location, new Size(
							rcGridItem.Width * KeyGridItems[i][j].Spaces, rcGridItem.Height ) );

						return;
					}

					rcGridItem.X += rcGridItem.Width * KeyGridItems[i][j].Spaces;
					++c;
				}

				rcGridItem.X  = ptScreen.X;
				rcGridItem.Y += rcGridItem.Height;

				c = 0;
				++r;
			}
		}

		/// <summary>
		/// Unlike the index overload, this one changes the indices only when a selection box exists
		/// and a cell with the key is found.
		/// </summary>
		void SelectGridItem( Keys key )
		{
			if ( _selectionBox == null )
				return;

			int r = 0;
			int c = 0;

			Point ptScreen = _textGridBounds.Location;
			Rectangle rcGridItem = new Rectangle( ptScreen, new Size(
				_textGridBounds.Width  / NumberOfKeyGridColumns,
				_textGridBounds.Height / NumberOfKeyGridRows ) );

			for ( int i = 0; i < KeyGridItems.Length; ++i )
			{
				for ( int j = 0; j < KeyGridItems[i].Length; ++j )
				{
					if ( KeyGridItems[i][j].Key == key )
					{
						_selectionBox.Bounds = new Rectangle( rcGridItem.Location, new Size(
							rcGridItem.Width * KeyGridItems[i][j].Spaces, rcGridItem.Height ) );

						_currentKeyItemColumn = c;
						_currentKeyItemRow    = r;

						return;
					}

					rcGridItem.X += rcGridItem.Width * KeyGridItems[i][j].Spaces;
					++c;
				}

				rcGridItem.X  = ptScreen.X;
				rcGridItem.Y += rcGridItem.Height;

				c = 0;
				++r;
			}
		}

		/// <summary>
		/// Turns a cell into injected keyboard input: Shift cell toggles the one-shot shift, and
		/// otherwise a down-up pair is sent, wrapped in Shift down and up when shift applies.
		/// </summary>
		void SendInput( Keys key )
		{
			if ( key == Keys.None )
				return ;

			if ( key == Keys.ShiftKey )
			{
				_virtualShift = ! _virtualShift;
				RaiseDirtyEvent();
				return ;
			}

			bool holdingShift = false;

			// The virtual shift is used up by this one key and is cleared before sending, so
			// Render falls back to normal labels.
			if ( _virtualShift )
			{
				_virtualShift = false;
				RaiseDirtyEvent();
				holdingShift = true;
			}
			else if ( ( Key.GetKeyState( (int) Keys.CapsLock ) & 1 ) != 0 )
			{
				int v = (int) key;
				if ( ( v < (int) Keys.A || v > (int) Keys.Z ) &&
					key != Keys.Back && key != Keys.Enter && key != Keys.Escape )
				{
					holdingShift = true;
				}
			}

			// Two inputs are key down and key up; holding shift adds Shift down before them and
			// Shift up after.
			int inputs = 2;
			if ( holdingShift )
			{
				inputs += 2;
			}

			int index = 0;
			INPUT[] keyStrokes = new INPUT[inputs];

			if ( holdingShift )
			{
				keyStrokes[index].type       = INPUTType.INPUT_KEYBOARD;
				keyStrokes[index].ki.wVk     = (short) Keys.ShiftKey;
				++index;
			}

			keyStrokes[index].type       = INPUTType.INPUT_KEYBOARD;
			keyStrokes[index].ki.wVk     = (short) key;
			++index;
			keyStrokes[index].type       = INPUTType.INPUT_KEYBOARD;
			keyStrokes[index].ki.wVk     = (short) key;
			keyStrokes[index].ki.dwFlags = (int) KEYEVENTF.KEYUP;
			++index;

			if ( holdingShift )
			{
				keyStrokes[index].type       = INPUTType.INPUT_KEYBOARD;
				keyStrokes[index].ki.wVk     = (short) Keys.ShiftKey;
				keyStrokes[index].ki.dwFlags = (int) KEYEVENTF.KEYUP;
				++index;
			}

			// The Win32 call takes the count, the array and the size of one INPUT struct.
			Key.SendInput( (UInt32) keyStrokes.Length, keyStrokes, System.Runtime.InteropServices.Marshal.SizeOf( typeof( INPUT ) ) );
		}

		public event EventHandler
			Accept;

		public event EventHandler
			Cancel;

		public event EventHandler
			Changed;

		/// <summary>
		/// Accept is raised only by the Select key on the Done cell.
		/// </summary>
		protected void RaiseAcceptEvent()
		{
			if ( Accept != null )
			{
				Accept( this, EventArgs.Empty );
			}
		}

		protected void RaiseCancelEvent()
		{
			if ( Cancel != null )
			{
				Cancel( this, EventArgs.Empty );
			}
		}

		protected void RaiseChangedEvent()
		{
			if ( Changed != null )
			{
				Changed( this, EventArgs.Empty );
			}
		}

		#region IUriContext Members

		/// <summary>
		/// Setting the base URI also passes it to the inner text box so both stay in step.
		/// </summary>
		public new string BaseUri
		{
			get { return  base.BaseUri; }

			set
			{
				_textBox.BaseUri = value;
				base.BaseUri = value;
			}
		}

		#endregion

		/// <summary>
		/// Equality by == and != compares only Key and Spaces, while Equals and GetHashCode use the
		/// default struct behavior over all fields.
		/// </summary>
		private struct KeyGridItem
		{
			public Keys   Key;
			public int    Spaces;
			public string Text;
			public string ShiftText;

			public static bool operator==( KeyGridItem k1, KeyGridItem k2 )
			{
				return k1.Key == k2.Key && k1.Spaces == k2.Spaces;
			}

			public static bool operator!=( KeyGridItem k1, KeyGridItem k2 )
			{
				return k1.Key != k2.Key || k1.Spaces != k2.Spaces;
			}

			public override bool Equals( object obj )
			{
				return base.Equals( obj );
			}

			public override int GetHashCode()
			{
				return base.GetHashCode();
			}

			/// <summary>
			/// Constructors default Spaces to 1 and ShiftText to Text, for cells whose label does
			/// not change with shift.
			/// </summary>
			public KeyGridItem( Keys key, string text )
			{
				Key       = key;
				Spaces    = 1;
				Text      = text;
				ShiftText = text;
			}

			public KeyGridItem( Keys key, string text, string shiftText )
			{
				Key       = key;
				Spaces    = 1;
				Text      = text;
				ShiftText = shiftText;
			}

			public KeyGridItem( Keys key, string text, int spaces )
			{
				Key       = key;
				Spaces    = spaces;
				Text      = text;
				ShiftText = text;
			}

			public KeyGridItem( Keys key, string text, string shiftText, int spaces )
			{
				Key       = key;
				Spaces    = spaces;
				Text      = text;
				ShiftText = shiftText;
			}
		}
	}
}
