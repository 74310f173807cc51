/*
 * Lays out a single column of items whose heights can differ, and keeps the selected item fully
 * visible. _topVisibleItem names the first item placed inside the view, and every layout stacks
 * items from it downward with padding derived from the control height. Adding or removing items
 * only raises a rebuild flag under lock(this), and the next FrameMove performs the layout. Key
 * presses, the mouse wheel and the scroll bar all go through ChangeSelectedIndex, which moves the
 * selection, plays sounds and then re-lays out the items. Resizing sets the scroll bar bounds,
 * then the padding and item width, and then performs the layout.
 */
using System;
using System.Collections;
using System.Drawing;

using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Input;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// A list that takes up a single column that are variable height.
	/// </summary>
	public class VariableItemList : BaseList
	{
		/// <summary>
		/// Index of the first item placed inside the view. Items before it are parked just above
		/// the top edge, and UpdateTopVisibleItem moves it.
		/// </summary>
		private int _topVisibleItem = 0;

		/// <summary>
		/// Fraction of the list height used as padding; the GridPadding setter keeps it within 0 to
		/// 1.
		/// </summary>
		private double _gridPaddingPercent = 0;
		/// <summary>
		/// Padding in pixels, derived from _gridPaddingPercent by UpdateBuildParameters.
		/// </summary>
		private int _gridPaddingPixels = 0;

		/// <summary>
		/// Width left for items after padding on both sides; RebuildBounds narrows it further when
		/// the scroll bar shows.
		/// </summary>
		private int _itemWidth = 0;

		public new BaseListItem SelectedItem
		{
			get
			{
				if (base.SelectedItem != null)
				{
					return base.SelectedItem;
				}

				return null;
			}

			set
			{
				base.SelectedItem = value;
			}
		}

		/// <summary>
		/// An out-of-range value leaves the selection unchanged, so ChangeSelectedIndex plays the
		/// no-move sound instead of re-laying out the items.
		/// </summary>
		public override int SelectedIndex
		{
			get { return _selectedIndex; }
			set
			{
				if(value == _selectedIndex)
				{
					return;
				}

				ChangeSelectedIndex(value, true, true);
			}
		}

		[DefaultSkinnable]
		public double GridPadding
		{
			get { return _gridPaddingPercent; }
			// Values outside 0 to 1 are silently ignored. For example, 0.1 on a list 200 pixels
			// tall gives 20 pixels of padding and an item width of Bounds.Width - 40.
			set
			{
				if(value < 0 || value > 1)
				{
					return;
				}

				_gridPaddingPercent = value;
			
				UpdateBuildParameters();
			}
		}

		protected int GridPaddingPixels
		{
			get { return _gridPaddingPixels; }
		}

		protected int ItemWidth
		{
			get { return _itemWidth; }
		}

		/// <summary>
		/// Set under lock(this) by the add and remove methods, and cleared by FrameMove when it
		/// rebuilds.
		/// </summary>
		private bool _mustRebuild = false;

		/// <summary>
		/// Given by ApplyItemHeight to items that have neither Height nor AbsHeight set.
		/// _isDefaultHeightRelative chooses which of the two receives it.
		/// </summary>
		private int _defaultItemHeight = 25;
		private bool _isDefaultHeightRelative = true;

		[DefaultSkinnable]
		public int DefaultItemHeight
		{
			get { return _defaultItemHeight; }
			set { _defaultItemHeight = value; }
		}

		[DefaultSkinnable]
		public bool IsDefaultHeightRelative
		{
			get { return _isDefaultHeightRelative; }
			set { _isDefaultHeightRelative = value; }
		}

		#region Input
		private ArrayList _upKeys = new ArrayList();
		/// <summary>
		/// The constructor seeds these lists with GlobalKeys.Up and Down and with PageUp and
		/// PageDown. Each setter passes the current list and the string to InputHelpers.ParseKeys.
		/// </summary>
		public string UpKeys { set { _upKeys = InputHelpers.ParseKeys(_upKeys, value); } }

		private ArrayList _downKeys = new ArrayList();
		public string DownKeys { set{ _downKeys = InputHelpers.ParseKeys(_downKeys, value); } }

		private ArrayList _pageUpKeys = new ArrayList();
		public string PageUpKeys { set {_pageUpKeys = InputHelpers.ParseKeys(_pageUpKeys, value); } }

		private ArrayList _pageDownKeys = new ArrayList();
		public string PageDownKeys { set { _pageDownKeys = InputHelpers.ParseKeys(_pageDownKeys, value); } }
		#endregion

		public VariableItemList()
		{
			_topVisibleItem = 0;
			_gridPaddingPercent = 0;
			_gridPaddingPixels = 0;
			_itemWidth = 0;

			_upKeys.AddRange(GlobalKeys.Up);
			_downKeys.AddRange(GlobalKeys.Down);

			_pageUpKeys.Add(System.Windows.Forms.Keys.PageUp);
			_pageDownKeys.Add(System.Windows.Forms.Keys.PageDown);

			// We use this check so that derived classes don't try to apply skin settings
			if(typeof(VariableItemList) == GetType())
			{
				ApplyDefaults();
			}
		}

		public void AddTextItem(string text, out int index)
		{
			AddTextItem(text, out index, _defaultItemHeight, _isDefaultHeightRelative);
		}

		/// <summary>
		/// Null text adds nothing and leaves index at -1. Bounds are adjusted at once, but the
		/// position is set by the next FrameMove, and index is found through Items.IndexOf.
		/// </summary>
		public void AddTextItem(string text, out int index, int height, bool isHeightRelative)
		{
			index = -1;
			if(text == null)
			{
				return;
			}

			TextListItem item = new TextListItem(text);
			ApplyItemHeight(item, height, isHeightRelative);
			base.AddItem(item);		// Since we don't care about height yet, add it now so the width will get taken care of
			item.AdjustBounds();

			lock(this)
			{
				_mustRebuild = true;
			}

			index = Items.IndexOf(item);
		}

		/// <summary>
		/// Same flow as AddTextItem without the immediate AdjustBounds; RebuildBounds measures the
		/// item later if its end height is still 0.
		/// </summary>
		public void AddOptionListItem(OptionListItem item, out int index)
		{
			index = -1;
			if(item == null)
				return;

			ApplyItemHeight(item, _defaultItemHeight, _isDefaultHeightRelative);

			base.AddItem(item);		// Since we don't care about height yet, add it now so the width will get taken care of

			lock(this)
			{
				_mustRebuild = true;
			}

			index = Items.IndexOf(item);
		}

		/// <summary>
		/// A null item is ignored; otherwise the default height is applied only if the item has
		/// none, and a rebuild is flagged.
		/// </summary>
		public override void AddItem(BaseListItem item)
		{	
			if(item == null)
				return;

			ApplyItemHeight(item, _defaultItemHeight, _isDefaultHeightRelative);

			base.AddItem(item);

			lock(this)
			{
				_mustRebuild = true;
			}
		}

		public override void RemoveItem(BaseListItem item)
		{
			if(item == null)
				return;

			base.RemoveItem(item);

			lock(this)
			{
				_mustRebuild = true;
			}
		}

		#region Move selection
		/// <summary>
		/// Compares the index before and after the attempt. If it did not change (same index, out
		/// of range, or -1 from the jump helpers), it plays only the no-move sound, and only when
		/// playSound is set.
		/// </summary>
		protected void ChangeSelectedIndex(int newIndex, bool useAnimation, bool playSound)
		{
			int prevIndex = SelectedIndex;
			InternalSetSelectedIndex(newIndex);
			if(SelectedIndex == prevIndex)
			{
				if(!playSound)
				{
					return;
				}

				if(ShouldPlaySound(Sounds.NoMove))
				{
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				}

				return;
			}

			RebuildBounds(useAnimation);
		}

		/// <summary>
		/// Ignores out-of-range indices. The move sound plays only when a previous valid selection
		/// existed, so the first selection from -1 is silent. The event is raised before the sound.
		/// </summary>
		protected void InternalSetSelectedIndex(int index)
		{
			if(_selectedIndex == index)
			{
				// Nothing to do
				return;
			}

			if(index < 0 || index >= Items.Count)
			{
				return;
			}

			bool playMoveSound = false;
			BaseListItem item;
			if(_selectedIndex >= 0 && _selectedIndex < Items.Count)
			{
				// We can set the selected item
				item = Items[_selectedIndex] as BaseListItem;
				// If the old entry is not a BaseListItem, the selection is left unchanged.
				if(item == null)
				{
					return;
				}

				item.Selected = false;
				playMoveSound = true;
			}

			_selectedIndex = index;

			item = Items[_selectedIndex] as BaseListItem;

			if(item == null)
			{
				return;
			}
	
			item.Focus();
			item.Selected = true;			

			RaiseSelectedIndexChangedEvent();

			if(playMoveSound && ShouldPlaySound(Sounds.Move))
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
			}
		}
		#endregion

		#region Frame work
		protected void UpdateBuildParameters()
		{
			// Update the values all at once as floating point operations are time consuming
			_gridPaddingPixels = (int) (_gridPaddingPercent * Bounds.Height);
			_itemWidth = Bounds.Width - 2 * _gridPaddingPixels;

			RebuildBounds(false);
		}

		/// <summary>
		/// Places every item. Items from _topVisibleItem on are stacked with padding above each,
		/// and earlier ones sit at Y = -height. Items fade in or out by partial visibility. Without
		/// animation, Animator Start and End are both set to the final bounds, so items jump into
		/// place.
		/// </summary>
		protected virtual void RebuildBounds(bool useAnimation)
		{
			if(Items.Count == 0)
			{
				return;
			}

			UpdateTopVisibleItem();
			int x = _gridPaddingPixels;
			int width = _itemWidth;

			if(ScrollBarNeeded())
			{
				// A scroll bar on the left half pushes items right of it. SetBoundsCore puts it at
				// 95% of the width, so the else branch is the usual one: with a width of 200, a
				// bar X of 190 and 10 pixels of padding, the item width goes from 180 to 160.
				if(_scrollBar.Bounds.X < Bounds.Width / 2)
				{
					x += _scrollBar.Bounds.Right + _gridPaddingPixels;
					width -= _scrollBar.Bounds.Right + _gridPaddingPixels;
				}
				else
				{
					width -= Bounds.Width - _scrollBar.Bounds.X + _gridPaddingPixels;
				}
			}

			int startTicks = 0;
			if(useAnimation)
			{
				startTicks = DefaultFadeOutTicks;
			}

			int nextHeight = 0;
			Rectangle itemBounds = new Rectangle(x, 0, width, 0);
			for(int i = 0; i < Items.Count; ++i)
			{
				BaseListItem item = Items[i] as BaseListItem;
				if(item != null)
				{
					// A height of 0 means the item has not been measured yet, so AdjustBounds
					// computes it first.
					int height = item.Animator.End.Height;
					if(height == 0)
					{
						item.AdjustBounds();
						height = item.Animator.End.Height;
					}

					itemBounds.Height = height;
					itemBounds.Y = -height;

					if(i >= _topVisibleItem)
					{
						// With 5 pixels of padding and heights of 30 and 40, the first visible
						// item gets Y 5 (ending at 35) and the next gets Y 40 (ending at 80).
						itemBounds.Y = nextHeight + _gridPaddingPixels;
						
						nextHeight = itemBounds.Y + itemBounds.Height;
					}

					if(IsPartiallyVisible(i))
					{
						item.FadeIn(startTicks);
					}
					else
					{
						item.FadeOut(startTicks);
					}

					item.Bounds = itemBounds;

					if(!useAnimation)
					{
						item.Animator.Start = itemBounds;
						item.Animator.End = itemBounds;
					}
				}
			}

			UpdateScrollBar();
		}

		/***
		/* 1) Set the _topVisibleItem index to selected index
		/* 2) From the current _topVisibleItem, scroll up until IsTotallyVisible() is true or the index is 0
		/* 3) Aha!  We have our new _topVisibleItem
		 * ***/
		protected void UpdateTopVisibleItem()
		{
			// Walks _topVisibleItem one step at a time toward the selection until the selection
			// fits, instead of jumping straight to it.
			if(Items.Count == 0)
			{
				// Nothing to do
				return;
			}

			if(Items.Count == 1)
			{
				_topVisibleItem = 0;
				return;
			}

			if(IsTotallyVisible(SelectedIndex))
			{
				// Nothing to do
				return;
			}

			// With top 0 and selection 5 not fully visible, top goes to 1, 2 and so on until
			// padding plus the heights of items top through 5 is less than Bounds.Height.
			int change = 1;
			if(SelectedIndex < _topVisibleItem)
			{
				change = -1;
			}

			do
			{
				_topVisibleItem += change;
				if(IsTotallyVisible(SelectedIndex))
				{
					break;
				}

				// Stopping once top reaches the selection handles an item taller than the view,
				// which can never be totally visible.
				if(_topVisibleItem == SelectedIndex)
				{
					break;
				}
			}while(_topVisibleItem > 0 && _topVisibleItem < Items.Count - 1);
		}

		/***
		/* 1) Get the last visible element
		/* 2) Find next selectable index going down
		/* 3) If -1, then find previous index going up
		/* 4) If selectable index is less than the selected index, return -1
		/* 
		 * ***/
		protected int JumpDownIndex()
		{
			// Subtracts item heights plus padding, starting at the selection, from the control
			// height. The first item that no longer fits gives lastItemIndex = its index + 1. For
			// example, with a height of 100, no padding and items of 30 from index 2, items 2, 3
			// and 4 fit, and item 5 gives 6.
			if(SelectedIndex == Items.Count - 1)
			{
				// Nothing to do
				return (Items.Count - 1);
			}
			// Find the last visible item as an index
			int lastItemIndex = -1;
			int amountLeft = Bounds.Height;
			for(int index = SelectedIndex; index < Items.Count; ++index)
			{
				BaseListItem item = Items[index] as BaseListItem;
				if(item == null)
				{
					continue;
				}

				if(amountLeft < item.Bounds.Height)
				{
					lastItemIndex = index + 1;
					break;
				}

				amountLeft -= item.Bounds.Height;
				amountLeft -= _gridPaddingPixels;
			}

			// The index is clamped to the last item, both when everything fits and when the +1
			// overshoots.
			if(lastItemIndex == -1 || lastItemIndex > Items.Count - 1)
			{
				lastItemIndex = Items.Count - 1;
			}

			int newIndex = FindNextIndex(lastItemIndex);
			if(newIndex == -1)
			{
				newIndex = FindPreviousIndex(lastItemIndex);
			}

			// Returning -1 makes ChangeSelectedIndex treat the jump as no move.
			if(newIndex < SelectedIndex)
			{
				// Nothing to do
				newIndex = -1;
			}

			return newIndex;
		}

		/***
		/* 1) Get the first visible element
		/* 2) Find next selectable index going up
		/* 3) If -1, then find next index going down
		/* 4) If selectable index is greater than the selected index, return -1
		/* 
		 * ***/
		protected int JumpUpIndex()
		{
			// The mirror of JumpDownIndex: it walks upward from the selection, and the item that
			// fails to fit gives firstItemIndex = its index - 1, clamped to 0.
			if(SelectedIndex == 0)
			{
				// Nothing to do
				return 0;
			}

			// Find the first visible item as an index
			int firstItemIndex = -1;
			int amountLeft = Bounds.Height;
			for(int index = SelectedIndex; index >= 0; --index)
			{
				BaseListItem item = Items[index] as BaseListItem;
				if(item == null)
				{
					continue;
				}

				if(amountLeft < item.Bounds.Height)
				{
					firstItemIndex = index - 1;
					break;
				}

				amountLeft -= item.Bounds.Height;
				amountLeft -= _gridPaddingPixels;
			}

			if(firstItemIndex == -1 || firstItemIndex < 0)
			{
				firstItemIndex = 0;
			}

			int newIndex = FindPreviousIndex(firstItemIndex);
			if(newIndex == -1)
			{
				newIndex = FindNextIndex(firstItemIndex);
			}

			if(newIndex > SelectedIndex)
			{
				newIndex = -1;
			}

			return newIndex;				
		}		

		/// <summary>
		/// The base handler goes first and can consume the key. Each matching key is marked handled
		/// even if the selection cannot move. Page jumps skip animation.
		/// </summary>
		public override void OnKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			base.OnKeyDown(sender, e);
			if(e.Handled)
			{
				return;
			}

			if(_upKeys.Contains(e.KeyData))
			{
				ChangeSelectedIndex(FindPreviousIndex(), true, true);
                e.Handled = true;
				return;
			}

			if(_downKeys.Contains(e.KeyData))
			{
				ChangeSelectedIndex(FindNextIndex(), true, true);
                e.Handled = true;
				return;
			}

			if(_pageDownKeys.Contains(e.KeyData))
			{
				ChangeSelectedIndex(JumpDownIndex(), false, true);
                e.Handled = true;
				return;
			}

			if(_pageUpKeys.Contains(e.KeyData))
			{
				ChangeSelectedIndex(JumpUpIndex(), false, true);
                e.Handled = true;
			}
		}

		/// <summary>
		/// One wheel event moves the selection one item, whatever its magnitude: a positive delta
		/// moves up and a negative one moves down.
		/// </summary>
		public override void OnMouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
            if(e.Delta == 0)
				return;
			if(e.Delta > 0)
			{
				ChangeSelectedIndex(FindPreviousIndex(), true, true);
				return;
			}

			ChangeSelectedIndex(FindNextIndex(), true, true);
		}

		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			// Set before the base call so that UpdateBuildParameters sees the new bar. A width of
			// 200 gives a bar at X 190 that is 10 wide.
			_scrollBar.Bounds = new Rectangle((int)(0.95 * width), 0, (int)(0.05 * width), height);

			base.SetBoundsCore(x, y, width, height);

			UpdateBuildParameters();
		}

		public override void FrameMove(DateTime currentTime)
		{
			lock(this)
			{
				// Checking and clearing inside the same lock that the add and remove methods use
				// means a flag raised during this check is not lost.
				if(_mustRebuild)
				{
					_mustRebuild = false;

					RebuildBounds(false);
				}
			}

			base.FrameMove (currentTime);
		}
		#endregion

		protected override void CreateScrollBar ()
		{
			_scrollBar = new VScrollBar();
			_scrollBarEnabled = true;
		}

		/// <summary>
		/// The bar shows only when it is enabled, there are items, and the summed heights with
		/// padding exceed the control height.
		/// </summary>
		protected override bool ScrollBarNeeded ()
		{
			if(!base.ScrollBarNeeded())
			{
				// Scroll bar has been disabled
				return false;
			}

			if(Items.Count <= 0)
			{
				// Nothing to scroll
				return false;
			}

			if(GetTotalHeight() <= Bounds.Height)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Increments pick the next item from NewValue and all other scroll types pick the previous
		/// one; no sound plays.
		/// </summary>
		protected override void OnScrollBarScroll(object sender, ScrollEventArgs sea)
		{
			if(sea.Type == System.Windows.Forms.ScrollEventType.SmallIncrement || sea.Type == System.Windows.Forms.ScrollEventType.LargeIncrement)
			{
				ChangeSelectedIndex(FindNextIndex((int) sea.NewValue), true, false);
			}
			else 
			{
				ChangeSelectedIndex(FindPreviousIndex((int) sea.NewValue), true, false);		
			}
		}

		public override void Clear()
		{
			base.Clear ();

			// After the base clear, the top index is reset so the next layout starts from the
			// first item.
			_topVisibleItem = 0;
		}
		
		private int GetTotalHeight()
		{
			return GetHeightForItems(0, Items.Count - 1);
		}

		/// <summary>
		/// The range is inclusive and each item adds its height plus one padding. Out-of-range
		/// indices, including -1 for an empty list, give 0. For example, heights of 20 and 30 with
		/// 5 of padding give 60.
		/// </summary>
		private int GetHeightForItems(int startIndex, int stopIndex)
		{
			if(startIndex < 0 || stopIndex < 0)
			{
				// Nothing to do
				return 0;
			}
			
			if(startIndex >= Items.Count || stopIndex >= Items.Count)
			{
				// Nothing to do
				return 0;
			}

			int height = 0;
			for(int i = startIndex; i <= stopIndex; ++i)
			{
				BaseListItem item = Items[i] as BaseListItem;
				if(item != null)
				{
					if(item.Animator.End.Height == 0)
					{
						item.AdjustBounds();
					}
			
					height += item.Animator.End.Height;
					height += _gridPaddingPixels;
				}
			}

			return height;
		}

		/// <summary>
		/// Padding plus the heights from top through index must be strictly less than
		/// Bounds.Height. For example, 5 + (20+5) + (30+5) = 65 fits in 70.
		/// </summary>
		private bool IsTotallyVisible(int index)
		{
			if(index < _topVisibleItem)
			{
				return false;
			}

			int height = _gridPaddingPixels;
			height += GetHeightForItems(_topVisibleItem, index);

			if(height < Bounds.Height)
			{
				return true;
			}

			return false;
		}

		private bool IsPartiallyVisible(int index)
		{
			if(index < _topVisibleItem)
			{
				return false;
			}

			int height = _gridPaddingPixels;
			// Only the items before index are summed, so an item counts as visible when its top
			// edge starts inside the view.
			height += GetHeightForItems(_topVisibleItem, index - 1);

			if(height < Bounds.Height)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Items that already have either height keep it; only unsized items receive the given
		/// value.
		/// </summary>
		private void ApplyItemHeight(BaseListItem item, int height, bool isHeightRelative)
		{
			if(item.Height != 0 || item.AbsHeight != 0)
			{
				return;
			}

			if(isHeightRelative)
			{
				item.Height = height;
			}
			else
			{
				item.AbsHeight = height;
			}
		}
	}
}
