/*
 * Shows a vertical list of text items through a window of VisibleItems slots that scrolls to
 * follow the selection. Items fade and slide as they enter or leave the window.
 * UpdateBuildParameters turns Bounds, GridPadding and VisibleItems into a padding size and an item
 * size. RebuildBounds then places the items in the window and sends the items that just left it
 * offscreen. Keys, the wheel, the scroll bar and the SelectedIndex setter all go through
 * ChangeSelectedIndex and InternalSetSelectedIndex, which update selection flags, raise events,
 * play sounds and trigger a rebuild. Adding or removing items only sets _mustRebuild, and the next
 * FrameMove performs the rebuild. Appearance defaults are pushed to existing items when changed
 * and copied onto new ones.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using RalnoVia.Menus;
using RalnoVia.Serialization;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Util;

namespace RalnoVia.ViewScape.Widgets
{
	[MenuItemType(typeof(TextListItem), typeof(SeparatorListItem))]
	public class TextList : BaseList, IObjectFactory, IStringList
	{
		#region Private Members
		
		private Color _defaultItemTextColor = Color.Empty;
		private Color _highlightItemTextColor = Color.Empty;
		private double _defaultItemTextHeightPercent = 0.5;

		/// <summary>
		/// Index of the first item in the scrolling window.
		/// </summary>
		private int _topVisibleItem = 0;
		/// <summary>
		/// Window top as of the previous rebuild. RebuildBounds uses it to fade out items that left
		/// and to choose whether newly shown items enter from above or below.
		/// </summary>
		private int _lastTopIndex = 0;
		/// <summary>
		/// Deferred-rebuild flag, set by AddItem and RemoveItem and consumed by FrameMove.
		/// </summary>
		private bool _mustRebuild = false;
		
		/// <summary>
		/// Padding as a fraction of the control height, kept within 0 to 1 by GridPadding;
		/// _gridPaddingPixels is derived from it.
		/// </summary>
		private double _gridPaddingPercent = 0;
		private int _gridPaddingPixels = 0;

		private int _itemHeight = 0;
		private int _itemWidth = 0;
		private int _visibleItemCount = 10;

		private ArrayList _upKeys = new ArrayList();
		private ArrayList _downKeys = new ArrayList();
		private ArrayList _pageUpKeys = new ArrayList();
		private ArrayList _pageDownKeys = new ArrayList();
		#endregion
		#region Public Constructors
		
		public TextList()
		{
			// The key lists start from the global navigation keys plus PageUp and PageDown. The
			// string setters below pass the current list to InputHelpers.ParseKeys and store the
			// list it returns.
			_upKeys.AddRange( GlobalKeys.Up );
			_downKeys.AddRange( GlobalKeys.Down );
			_pageUpKeys.Add( Keys.PageUp );
			_pageDownKeys.Add( Keys.PageDown );

			// Hook the most derived class's constructor, so we can apply the super-constructor values.
			if( typeof( TextList ) == this.GetType() )
			{
				ApplyDefaults();
			}
		}
		
		#endregion
		
		#region Overrides
		
		protected override void CreateScrollBar()
		{
			this._scrollBar = new VScrollBar();
			_scrollBarEnabled = true;		
		}

		protected override bool ScrollBarNeeded()
		{
			if( !base.ScrollBarNeeded() )
				return false;
			
			if( Items.Count <= 0 )
				return false;

			// A bar is shown only when there are more items than slots, e.g. 12 items with
			// VisibleItems 10.
			if( VisibleItems < Items.Count )
				return true;
			
			return false;
		}
		
		protected override void OnScrollBarScroll( object sender, ScrollEventArgs sea )
		{
			// Only single-step scrolls animate. Increments search forward from the bar's new
			// value, and every other scroll type searches backward from it, all without sounds.
			bool useAnimation = false;
			if( sea.Type == ScrollEventType.SmallDecrement ||
				sea.Type == ScrollEventType.SmallIncrement )
			{
				useAnimation = true;
			}
			if( sea.Type == ScrollEventType.LargeIncrement ||
				sea.Type == ScrollEventType.SmallIncrement )
			{
				ChangeSelectedIndex( FindNextIndex( (int)sea.NewValue ), useAnimation, false );
			}
			else
			{
				ChangeSelectedIndex( FindPreviousIndex( (int)sea.NewValue ), useAnimation, false );
			}
		}
		#endregion
		#region Public Methods
	
		// Appearance
		[DefaultSkinnable]
		public Color DefaultItemTextColor
		{
			get { return _defaultItemTextColor; }
			set
			{
				if( _defaultItemTextColor == value ) return;

				_defaultItemTextColor = value;

				// Pushes the colour to every text item. Any exception leaves the loop, so items
				// after the failing one keep their old colour.
				try
				{
					foreach( BaseListItem item in Items )
					{
						TextListItem tli = item as TextListItem;
						if( tli == null ) continue;

						tli.DefaultTextColor = _defaultItemTextColor;
					}
				}
				catch{}
			}
		}

		[DefaultSkinnable]
		public virtual double DefaultItemTextHeightPercent
		{
			get { return _defaultItemTextHeightPercent; }
			set
			{
				if( _defaultItemTextHeightPercent == value ) return;

				_defaultItemTextHeightPercent = value;
				try
				{
					foreach( BaseListItem item in Items )
					{
						TextListItem tli = item as TextListItem;
						if( tli == null ) continue;
						tli.TextHeightPercent = _defaultItemTextHeightPercent;
					}
				}
				catch{}
			}
		}
		
		[DefaultSkinnable]
		public Color HighlightItemTextColor
		{
			get { return _highlightItemTextColor; }
			set
			{
				if( _highlightItemTextColor == value ) return;
				_highlightItemTextColor = value;
				try
				{
					foreach( BaseListItem item in Items )
					{
						TextListItem tli = item as TextListItem;
						if( tli == null ) continue;
						tli.HighlightTextColor = _highlightItemTextColor;
					}
				}
				catch {}
			}
		}
		public new TextListItem SelectedItem
		{
			// Returns null when the base selection is missing or is not a TextListItem, for
			// example a separator.
			get { return base.SelectedItem != null ? base.SelectedItem as TextListItem : null; }
			set { base.SelectedItem = value; }
		}

		public override int SelectedIndex
		{
			get{ return _selectedIndex; }
			set
			{
				if( value == _selectedIndex ) return;
				// An index outside the item range is rejected in InternalSetSelectedIndex, which
				// leads to the no-move sound.
				ChangeSelectedIndex( value, true, true );
			}
		}
		
		[DefaultSkinnable]
		public int VisibleItems
		{
			get { return _visibleItemCount; }
			set
			{
				// Must be at least 1, because UpdateBuildParameters divides the available height
				// by it.
				_visibleItemCount = value;
				UpdateBuildParameters();
			}
		}
		[DefaultSkinnable]
		public double GridPadding
		{
			get { return _gridPaddingPercent; }
			set
			{
				// Values outside 0 to 1 are ignored without error.
				if( value < 0.0 || value > 1.0 ) return;
				_gridPaddingPercent = value;
				UpdateBuildParameters();
			}
		}

		public string UpKeys
		{
			set
			{
				_upKeys = InputHelpers.ParseKeys( _upKeys, value );
			}
		}
		
		public string DownKeys
		{
			set
			{
				_downKeys = InputHelpers.ParseKeys( _downKeys, value );
			}
		}
		
		public string PageUpKeys
		{
			set
			{
				_pageUpKeys = InputHelpers.ParseKeys( _pageUpKeys, value );
			}
		}
		
		public string PageDownKeys
		{
			set
			{
				_pageDownKeys = InputHelpers.ParseKeys( _pageDownKeys, value );
			}
		}
		#endregion
		#region Protected Properties

		protected int GridPaddingPixels
		{
			get { return _gridPaddingPixels; }
		}
		

		protected int ItemHeight
		{
			get { return _itemHeight; }
		}

		protected int ItemWidth
		{
			get { return _itemWidth; }
		}
		#endregion
		#region Overridden Methods
		
		public override void OnKeyDown( object sender, KeyEventArgs e )
		{
			base.OnKeyDown( sender, e );
			if( e.Handled ) return;
			
			// Checked in the order up, down, page down, page up; the first match handles the key.
			// Page jumps skip animation because several rows move at once.
			if( _upKeys.Contains(e.KeyData ) )
			{
				ChangeSelectedIndex( FindPreviousIndex(), true, true );
				e.Handled = true;
				return;
			}
			
			if( _downKeys.Contains(e.KeyData ) )
			{
				ChangeSelectedIndex( FindNextIndex(), true, true );
				e.Handled = true;
				return;
			}
			
			if( _pageDownKeys.Contains(e.KeyData ) )
			{
				ChangeSelectedIndex( JumpDownIndex(), false, true );
				e.Handled = true;
				return;
			}
			
			if( _pageUpKeys.Contains(e.KeyData ) )
			{
				ChangeSelectedIndex( JumpUpIndex(), false, true );
				e.Handled = true;
				return;
			}
		}	
		
		public override void OnMouseWheel(object sender, MouseEventArgs e)
		{
			if( e.Delta == 0 ) return;
			
			// A positive delta (wheel away from the user) moves the selection up one step.
			if( e.Delta > 0 )
			{
				ChangeSelectedIndex( FindPreviousIndex(), true, true );
			}
			else
			{
				ChangeSelectedIndex( FindNextIndex(), true, true );
			}
		}
		
		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			// The scroll bar takes the rightmost 5% of the width, e.g. width 400 gives X 380 and
			// width 20, before the layout is recomputed for the new size.
			_scrollBar.Bounds = new Rectangle( (int)(0.95*width), 0, (int)(0.05*width), height );
			base.SetBoundsCore (x, y, width, height);
			
			UpdateBuildParameters();
		}		

	    public override void FrameMove(DateTime currentTime)
		{
			lock( this )
			{
				// Runs the rebuild deferred by AddItem and RemoveItem at most once per frame,
				// under the same lock AddItem uses to set the flag.
				if( _mustRebuild )
				{
					_mustRebuild = false;
					RebuildBounds( false );		
				}
			}
			base.FrameMove (currentTime);
		}
		
		// Item Utilities
		public override void Clear()
		{
			base.Clear ();
			// Resets the window tracking so the next rebuild starts from the top with no previous
			// window to fade out.
			_topVisibleItem = 0;
			_lastTopIndex = 0;
			ChangeSelectedIndex( 0, false, false );
		}
		
		public override void RemoveItem( BaseListItem item )
		{
			base.RemoveItem(item);
			_mustRebuild = true;
		}

		protected override void AddChildCore( object child )
		{
			SeparatorListItem separator = child as SeparatorListItem;
			if( separator != null )
			{
				this.AddSeparator( separator );
				return;
			}
			
			TextListItem item = child as TextListItem;
			if( item != null )
			{
				this.AddItem( item );
				return;
			}
			
			base.AddChildCore(child);
		}
		
		public void AddItem( TextListItem item )
		{
			// Defaults are applied before the item joins the list.
			AddTextDefaults( item );

			base.AddItem( item );
			
			// Starting hidden marks the item as new, so RebuildBounds first places it at the entry
			// position instead of animating it from the origin.
			item.Visible = false;
			
			lock( this )
			{
				_mustRebuild = true;
			}
		}
		
		public void AddTextItem( string text )
		{
			TextListItem item = new TextListItem( text );
			AddItem(item);
		}
		
		public void AddTextItem( string textToSet, string valueToSet )
		{
			TextListItem item = new TextListItem( textToSet, valueToSet );
			AddItem(item);
		}
		
		public void ScrollUp()
		{
			ChangeSelectedIndex( FindPreviousIndex(), true, true );
		}
		
		public void ScrollDown()
		{
			ChangeSelectedIndex( FindNextIndex(), true, true );
		}
		
		public int[] FindString( string s )
		{
			return FindString( s, true );
		}

		public int[] FindString( string s, bool ignoreCase )
		{
			// Returns an empty array for null or empty input. Otherwise it does a culture-aware
			// substring match and returns indices in ascending order. For example, items Apple,
			// Pineapple and Pear searched for "apple" ignoring case give 0 and 1; separators and
			// other non-text items never match.
			if( s == null || s == String.Empty )
				return new int[0];
			ArrayList indices = new ArrayList();
			CompareInfo info = CultureInfo.CurrentCulture.CompareInfo;
			CompareOptions options = CompareOptions.None;
			if( ignoreCase )
				options |= CompareOptions.IgnoreCase;
			for( int i = 0; i < Items.Count; i++ )
			{
				TextListItem item = Items[i] as TextListItem;
				if( item == null ) continue;
				if( info.IndexOf( item.Text, s, options ) != -1 )
					indices.Add( i );
			}
			return (int[])indices.ToArray( typeof( int ) );
		}
		#endregion 
		#region Private / Protected Methods
		
		
		private void AddTextDefaults( TextListItem item )
		{
			if( _defaultItemTextHeightPercent != 0.0 )
				item.TextHeightPercent = _defaultItemTextHeightPercent;
			if( _defaultItemTextColor != Color.Empty )
				item.DefaultTextColor = _defaultItemTextColor;
			if( _highlightItemTextColor != Color.Empty )
				item.HighlightTextColor = _highlightItemTextColor;				
		}
		
		private void ChangeSelectedIndex( int newIndex, bool useAnimation, bool playSound )
		{
			// If the index did not change, because it was already selected or was out of range
			// (including the -1 from the page jumps), nothing is rebuilt. The no-move sound plays
			// only if sounds were requested.
			int oldIndex = SelectedIndex;
			this.InternalSetSelectedIndex( newIndex );
			if( this.SelectedIndex == oldIndex )
			{
				if( !playSound ) return;
				if( ShouldPlaySound( Sounds.NoMove ) )
					SingletonSoundCache.Instance.PlaySound( DefaultSoundList.NoMove );
				return;
			}
			this.RebuildBounds( useAnimation );
		}
		
		private void InternalSetSelectedIndex( int index )
		{
			if( _selectedIndex == index )
				return;
			if( index < 0 || index >= Items.Count )
				return;
			
			BaseListItem bli;
			bool indexPreviouslySet = false;
			// The previous item is deselected only if the old index was valid. Otherwise this is
			// the first selection, and the move sound below stays silent.
			if( _selectedIndex >= 0 && _selectedIndex < Items.Count )
			{
				bli = Items[_selectedIndex] as BaseListItem;
				if( bli == null )
					return;
				bli.Selected = false;
				indexPreviouslySet = true;
			}
			
			_selectedIndex = index;
			bli = Items[_selectedIndex] as BaseListItem;
			if( bli == null ) return;
			bli.Selected = true;
			RaiseSelectedIndexChangedEvent();
			
			if( indexPreviouslySet && ShouldPlaySound( Sounds.Move ) )
				SingletonSoundCache.Instance.PlaySound( DefaultSoundList.Move );
		}
		
		void UpdateBuildParameters()
		{
			// Example: height 300 and GridPadding 0.02 give 6 pixels. With 10 visible items the
			// total padding is 60, so each item is (300 - 60) / 10 = 24 high, and a width of 400
			// gives items 400 - 12 = 388 wide.
			_gridPaddingPixels = (int)(_gridPaddingPercent * Bounds.Height);
			int totalPadding = this._visibleItemCount * _gridPaddingPixels;
			
			this._itemHeight = (Bounds.Height - totalPadding) / _visibleItemCount;
			this._itemWidth = Bounds.Width - 2*_gridPaddingPixels;
			
			RebuildBounds( false );
		}
		
		protected virtual void RebuildBounds( bool useAnimation )
		{
			if( Items.Count == 0 ) return;
			
			// The window must be settled first, because every position below is relative to
			// _topVisibleItem.
			this.UpdateTopVisibleItem();
			
			int effectiveTicks = 0;
			if( useAnimation )
				effectiveTicks = DefaultFadeOutTicks;

			Rectangle onscreenBounds;
			double offset;
			int topIndex = 0;
					
			// Do we have a scroll bar?
			int scrollAdjust = this._gridPaddingPixels;
			int effectiveItemWidth;
			if( this.ScrollBarNeeded() )
			{
				// IS IT ON THE RIGHT OR THE LEFT?
				if( _scrollBar.Bounds.X < Bounds.Width / 2 )
				{
					scrollAdjust += _scrollBar.Bounds.Right + this._gridPaddingPixels;
					effectiveItemWidth = this._itemWidth - (_scrollBar.Bounds.Right + this._gridPaddingPixels);
				}
				else
				{
					effectiveItemWidth = this._itemWidth - (Bounds.Width - _scrollBar.Bounds.X + this._gridPaddingPixels);
				}
			}
			else
				effectiveItemWidth = _itemWidth;

			onscreenBounds = new Rectangle( scrollAdjust, 0, effectiveItemWidth, _itemHeight );
			offset = (double)_gridPaddingPixels + (double)_itemHeight;

			// The entry position for new items is one slot above the window. When the window moved
			// down since the last rebuild, it is just below the last slot instead.
			topIndex = -(int)offset;
			if( _lastTopIndex < _topVisibleItem )
			{
				topIndex = (int)( this._visibleItemCount * offset );
			}


			Rectangle offscreenBounds = new Rectangle( scrollAdjust, topIndex, effectiveItemWidth, _itemHeight );

			
			// Now iterate through all "visible" indices, give them an onscreen position
			for( int curIndex = this._topVisibleItem; curIndex < this._topVisibleItem + _visibleItemCount; curIndex++ )
			{
				if( Items.Count > curIndex )
				{

					int offsetIndex = curIndex - _topVisibleItem;
					onscreenBounds.Y = (int)( offsetIndex * offset );
				
					TextListItem item = Items[curIndex] as TextListItem;
					
					if( item != null )
					{
						// Make sure that all new items appear at a reasonable onscreen position
						// instead of zooming in from 0,0 which looks ugly...
						if( !item.Visible )
						{
							// Hidden items start from the entry position, so they slide in from
							// the side the window is moving toward.
							item.Bounds = offscreenBounds;
							item.Animator.Start = offscreenBounds;
							item.Animator.End = offscreenBounds;
						}
						
						item.FadeIn( effectiveTicks );
						item.Bounds = onscreenBounds;
						if( !useAnimation )
						{
							item.Animator.Start = onscreenBounds;
							item.Animator.End = onscreenBounds;
						}
						HandleSeparatorBounds( item, onscreenBounds, useAnimation, true, effectiveTicks );
					}
				}
			}
			
			// Now Iterate through all "previously" visible indices, and make sure they go offscreen.
			for( int oldVisibleIndex = _lastTopIndex; oldVisibleIndex < (_lastTopIndex + this._visibleItemCount); oldVisibleIndex++ )
			{
				if( oldVisibleIndex >= _topVisibleItem && oldVisibleIndex < _topVisibleItem + _visibleItemCount )
					continue;
				
				if( oldVisibleIndex < 0 || oldVisibleIndex >= Items.Count )
					continue;
				
				TextListItem item = Items[oldVisibleIndex] as TextListItem;
				if( item == null )
					continue;
				
				item.FadeOut( effectiveTicks );

				int offsetIndex = _visibleItemCount;
				if( oldVisibleIndex < _topVisibleItem )
					offsetIndex = -1;
				onscreenBounds.Y = (int)( offsetIndex * offset );
				item.Bounds = onscreenBounds;
				
				if( !useAnimation )
				{
					item.Animator.Start = onscreenBounds;
					item.Animator.End = onscreenBounds;
				}
				
				HandleSeparatorBounds( item, onscreenBounds, useAnimation, true, effectiveTicks );
			}
			
			// Recorded after both loops so the next rebuild can tell which items left and which
			// way the window moved.
			_lastTopIndex = _topVisibleItem;

			this.UpdateScrollBar();
		}
		
		void UpdateTopVisibleItem()
		{
			// Is this the first or the last item... just display em.
			
			if( Items.Count == 0 )
				return;
			if( Items.Count == 1 )
			{
				_topVisibleItem = 0;
				return;
			}
			
			//Are we displaying only one item (too small a display to show more, then
			// the top item is always the selected index.
			if( _visibleItemCount == 1 )
			{
				// With a single slot, the window top is always the selection itself.
				_topVisibleItem = SelectedIndex;
				return;
			}
			// Otherwise, the selected index is off-screen, relative to _topVisibleItem
			// we must either walk up or walk down
			int bottomVisibleItem = _topVisibleItem + _visibleItemCount - 1;
			
			if( _topVisibleItem <= SelectedIndex && SelectedIndex <= bottomVisibleItem )
				return; // No need to change visibility

			// Walk up or walk down in direction of selected index.
			int inc =1;
			if( SelectedIndex < _topVisibleItem )
				inc = -1;
			
			// Walks one item at a time toward the selection. For example, top 0, window 10 and
			// selection 15 stop at top 6, showing items 6 through 15. The walk also ends if the
			// top leaves the 0 to Count - 1 range.
			do
			{
				_topVisibleItem += inc;
				// Are we there yet?
				if( _topVisibleItem <= SelectedIndex && SelectedIndex < _topVisibleItem + _visibleItemCount )
					return;
			}while( _topVisibleItem >= 0 && _topVisibleItem < Items.Count );
		}
		
		private int JumpDownIndex()
		{
			if( SelectedIndex == Items.Count - 1 )
				return Items.Count - 1;
			
			// Jumps by one window and clamps to the last item, e.g. 25 items, selection 20 and
			// window 10 give 30, clamped to 24.
			int newIndex = SelectedIndex + _visibleItemCount;
			if( newIndex >= Items.Count )
				newIndex = Items.Count - 1;
			
			int ret = FindNextIndex( newIndex );
			if( ret == -1 ) ret = FindPreviousIndex( newIndex );
			// A forward jump that would land before the current selection becomes -1, which
			// ChangeSelectedIndex treats as no move.
			if( ret < SelectedIndex ) ret = -1;
			return ret;
		}

		private int JumpUpIndex()
		{
			if( SelectedIndex == 0 )
				return 0;
			
			int newIndex = SelectedIndex - _visibleItemCount;
			if( newIndex < 0 )
				newIndex = 0;			

			int ret = FindPreviousIndex( newIndex );
			if( ret == -1 ) ret = FindNextIndex( newIndex );
			// Mirror of JumpDownIndex: a result after the current selection becomes -1, which also
			// counts as no move.
			if( ret > SelectedIndex ) ret = -1;
			return ret;
		}

		protected void HandleSeparatorBounds( BaseListItem item, Rectangle newBounds, bool useAnimation, bool itemVisible, int fadeTicks )
		{
			// Items without an attached separator are left alone. Otherwise the separator sits
			// directly under the item with its own height and follows the item's fade and
			// animation mode.
			SeparatorListItem separator = _itemsToSeparators[item] as SeparatorListItem;
			if( separator == null )
				return;
			
			if( !itemVisible )
				separator.FadeOut( fadeTicks );
			else
				separator.FadeIn( fadeTicks );
			
			Rectangle newSeparatorBounds = newBounds;
			newSeparatorBounds.Height = separator.GetHeight();
			newSeparatorBounds.Y = newBounds.Bottom;
			
			separator.Bounds = newSeparatorBounds;
			if( !useAnimation )
			{
				separator.Animator.Start = newSeparatorBounds;
				separator.Animator.End = newSeparatorBounds;
			}
		}
		
		protected override void RaiseItemActivatedEvent( int index )
		{
			// The select sound plays before the base class raises the activation event.
			if( ShouldPlaySound( Sounds.Select ) )
				SingletonSoundCache.Instance.PlaySound( DefaultSoundList.Select );
			
			base.RaiseItemActivatedEvent( index );
		}

		public virtual object CreateObject( Type type )
		{
			// Factory for list children: only text items and separators are built, and any other
			// type returns null. New text items take every list default that has been set.
			if( type != typeof( TextListItem ) && type != typeof( SeparatorListItem ) )
				return null;
			
			if( type == typeof( SeparatorListItem ) )
			{
				return new SeparatorListItem();
			}
			TextListItem retItem = new TextListItem();
			
			// this is ugly...
			if( DefaultItemTextHeightPercent != 0.0 ) retItem.TextHeightPercent = DefaultItemTextHeightPercent;
			if( DefaultItemImage != null ) retItem.DefaultImage = DefaultItemImage;
			if( DefaultItemTextColor != Color.Empty ) retItem.DefaultTextColor = DefaultItemTextColor;
			if( HighlightItemImage != null ) retItem.HighlightImage = HighlightItemImage;
			if( HighlightItemTextColor != Color.Empty ) retItem.HighlightTextColor = HighlightItemTextColor;
			
			return retItem;
		}
		string[] IStringList.Strings
		{
			get
			{
				// Produces one entry per item, using an empty string for non-text items so the
				// array indices match Items.
				string[] strings = new string[Items.Count];
				for( int i = 0; i < Items.Count; i++ )
				{
					TextListItem item = Items[i] as TextListItem;
					if( item == null )
					{
						strings[i] = String.Empty;
						continue;
					}
					strings[i] = item.Text;
				}
				return strings;
			}
		}
		#endregion 
	}
}
