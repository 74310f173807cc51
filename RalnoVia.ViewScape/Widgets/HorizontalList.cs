/*
 * Shows text items in a single left-to-right row, displaying VisibleItems of them at a time,
 * starting from _leftVisibleItem. Key presses, ScrollLeft/ScrollRight and the SelectedIndex setter
 * all go through ChangeSelectedIndex. It marks the new item selected, then RebuildBounds shifts
 * the visible window and repositions every item with animation. UpdateBuildParameters recomputes
 * the item size and padding whenever the bounds, padding or visible count change. AddItem only
 * sets _mustRebuild under a lock, so the layout for new items happens in the next FrameMove.
 * Default text styles are pushed to existing items by their setters and copied onto new items.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.Serialization;

namespace RalnoVia.ViewScape.Widgets
{
	public class HorizontalList : BaseList, IObjectFactory
	{
		/// <summary>
		/// Applied to new items only after the DefaultItemEllipses setter has set
		/// _shouldSetDefaultEllipses, so a list that never sets it leaves each item's own ellipses
		/// format alone.
		/// </summary>
		private EllipsesFormat _defaultItemEllipses;
		private bool _shouldSetDefaultEllipses;
		private Color _defaultItemTextColor;
		/// <summary>
		/// AddTextDefaults and CreateObject skip this when it is 0, leaving the item's own text
		/// height.
		/// </summary>
		private double _defaultItemTextHeightPercent = 0.5;
		private Color _highlightItemTextColor;
		/// <summary>
		/// RebuildBounds places every item relative to this index, so items before it get negative
		/// X and fall off the left edge.
		/// </summary>
		private int _leftVisibleItem;
		/// <summary>
		/// Set by AddItem and cleared by FrameMove, both under lock on this, so several adds within
		/// one frame cause a single rebuild.
		/// </summary>
		private bool _mustRebuild = false;
		/// <summary>
		/// Seeded from GlobalKeys and replaced through the LeftKeys/RightKeys setters.
		/// </summary>
		private ArrayList _leftKeys = new ArrayList();
		private ArrayList _rightKeys = new ArrayList();

		// Calculated properties
		private int _gridPaddingPixels;
		/// <summary>
		/// Both sizes are derived only in UpdateBuildParameters and read by RebuildBounds.
		/// </summary>
		private double _itemHeight;
		private double _itemWidth;

		// Layout properties
		private double _gridPaddingPercent;
		private int _visibleItemCount;
		
		public HorizontalList()
		{
			_defaultItemEllipses = EllipsesFormat.None;
			_shouldSetDefaultEllipses = false;
			_defaultItemTextColor = Color.Empty;
			_highlightItemTextColor = Color.Empty;
			_leftVisibleItem = 0;

			_gridPaddingPercent = 0;
			_gridPaddingPixels = 0;
			_itemHeight = 0;
			_itemWidth = 0;
			_visibleItemCount = 1;

			_leftKeys.AddRange(GlobalKeys.Left);
			_rightKeys.AddRange(GlobalKeys.Right);

			// Derived types skip this, so ApplyDefaults runs here only for a plain HorizontalList.
			if (this.GetType() == typeof(HorizontalList)) {
				ApplyDefaults();
			}
		}
		
		public EllipsesFormat DefaultItemEllipses
		{
			get	{ return _defaultItemEllipses; }
			set {
				// The equality shortcut needs the flag, so the first assignment always marks the
				// flag and pushes to items, even when the value equals the initial None.
				if (_shouldSetDefaultEllipses && (_defaultItemEllipses == value))
					return;

				_shouldSetDefaultEllipses = true;
				_defaultItemEllipses = value;

				// Any exception while walking Items is swallowed; the field keeps the new value
				// either way.
				try {
					foreach (BaseListItem obj in Items) {
						TextListItem item = obj as TextListItem;
						if (item != null)
							item.Ellipses = _defaultItemEllipses;
					}
				} catch {}
			}
		}

		[DefaultSkinnable]
		public virtual Color DefaultItemTextColor 
		{	 
			get { return _defaultItemTextColor; } 
			set 
			{
				if (_defaultItemTextColor == value) 
					return;
				
				_defaultItemTextColor = value;

				try {
					foreach (BaseListItem obj in Items) {
						TextListItem item = obj as TextListItem;
						if (item != null)
							item.DefaultTextColor = _defaultItemTextColor;
					}
				} catch {}
			}
		}
		
		[DefaultSkinnable]
		public virtual double DefaultItemTextHeightPercent
		{
			get { return _defaultItemTextHeightPercent;	}
			set
			{
				if (_defaultItemTextHeightPercent == value)
					return;

				_defaultItemTextHeightPercent = value;

				try {
					foreach (BaseListItem obj in Items) {
						TextListItem item = obj as TextListItem;
						if (item != null)
							item.TextHeightPercent = _defaultItemTextHeightPercent;
					}
				} catch {}
			}
		}
		
		[DefaultSkinnable]
		public virtual Color HighlightItemTextColor
		{
			get { return _highlightItemTextColor; }
			set
			{
				if (_highlightItemTextColor == value)
					return;
				
				_highlightItemTextColor = value;
				
				try {
					foreach (BaseListItem obj in Items) {
						TextListItem item = obj as TextListItem;
						if (item != null)
							item.HighlightTextColor = _highlightItemTextColor;
					}
				} catch {}
			}
		}
		
		public TextListItem SelectedItem 
		{
			get	
			{
				// Also yields null when the base selection is not a TextListItem, because of the
				// as-cast.
				if (base.SelectedItem != null)
					return base.SelectedItem as TextListItem;
				else
					return null;
			}
			set { base.SelectedItem = value; }
		}
		
		public override int SelectedIndex 
		{	 
			get { return _selectedIndex; } 
			set
			{
				if (value == _selectedIndex)
					return;

				// An out-of-range value leaves the selection unchanged and plays the NoMove sound
				// instead of throwing.
				ChangeSelectedIndex(value);
			}
		}

		[DefaultSkinnable]
		public int VisibleItems
		{
			get { return _visibleItemCount; }
			set 
			{ 
				// Not validated; the value is the divisor for item width and the window size in
				// the layout methods.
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
				// Out-of-range values are dropped silently; the percentage is a fraction of the
				// control width.
				if ((value < 0) || (value > 1))
					return;
				_gridPaddingPercent = value; 
				UpdateBuildParameters();
			}
		}
		
		public string LeftKeys
		{
			set { _leftKeys = InputHelpers.ParseKeys(_leftKeys, value); }
		}
		
		public string RightKeys
		{
			set { _rightKeys = InputHelpers.ParseKeys(_rightKeys, value); }
		}

		public override void OnKeyDown(object sender, KeyEventArgs e) 
		{
			// The base gets the key first; anything it marks handled never moves the selection
			// here.
			base.OnKeyDown(sender, e);
			
			if (e.Handled)
				return;
	
			// KeyData carries modifier flags, so a key pressed with modifiers matches only if that
			// exact combination is in the list.
			if (_leftKeys.Contains(e.KeyData))
			{
				ChangeSelectedIndex(FindPreviousIndex());
				e.Handled = true;
			}			
			else if (_rightKeys.Contains(e.KeyData))
			{
				ChangeSelectedIndex(FindNextIndex());
				e.Handled = true;
			}
		}

		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			base.SetBoundsCore(x, y, width, height);
			// A resize recomputes sizes and snaps items into place without animation.
			UpdateBuildParameters();
		}
		
		public override void FrameMove(DateTime currentTime)
		{
			lock (this)
			{
				if (_mustRebuild)
				{
					_mustRebuild = false;
					RebuildBounds(false);
				}
			}
			
			base.FrameMove(currentTime);
		}
		
		public void AddItem(TextListItem item)
		{
			// Defaults are applied before the base add, so the item is styled by the time it joins
			// Items.
			AddTextDefaults(item);
			base.AddItem(item);
			lock (this)
			{
				// The layout is deferred to FrameMove instead of running here.
				_mustRebuild = true;
			}
		}

		public void AddTextItem(string text)
		{
			TextListItem item = new TextListItem(text);
			item.HighlightImage = null;
			item.TextOffsetPercent = 10;
			// AddTextDefaults inside AddItem applies these colors and the ellipses again, and adds
			// the text height.
			if (_defaultItemTextColor != Color.Empty)
				item.DefaultTextColor = _defaultItemTextColor;
			if (_highlightItemTextColor != Color.Empty)
				item.HighlightTextColor = _highlightItemTextColor;
			if (_shouldSetDefaultEllipses)
				item.Ellipses = _defaultItemEllipses;
			this.AddItem(item);
		}

		public void ScrollLeft()
		{
			ScrollLeft(false);
		}
		
		public void ScrollLeft(bool wrap)
		{
			int index = FindPreviousIndex();
			// With wrap, a -1 from the left search restarts from the last index; without it, -1
			// reaches ChangeSelectedIndex, which rejects it and plays NoMove.
			if (wrap && (index == -1))
				index = FindPreviousIndex(Items.Count-1);
			
			ChangeSelectedIndex(index);
		}
		
		public void ScrollRight()
		{
			ScrollRight(false);
		}
		
		public void ScrollRight(bool wrap)
		{
			int index = FindNextIndex();
			if (wrap && (index == -1))
				index = FindNextIndex(0);
			
			ChangeSelectedIndex(index);
		}

		private void AddTextDefaults(TextListItem item)
		{
			if (_defaultItemTextHeightPercent != 0)
				item.TextHeightPercent = _defaultItemTextHeightPercent;
			if (_defaultItemTextColor != Color.Empty)
				item.DefaultTextColor = _defaultItemTextColor;
			if (_highlightItemTextColor != Color.Empty)
				item.HighlightTextColor = _highlightItemTextColor;
			if (_shouldSetDefaultEllipses) 
				item.Ellipses = _defaultItemEllipses;
		}

		/// <summary>
		/// Either plays NoMove when the selection did not change, or rebuilds with animation.
		/// </summary>
		private void ChangeSelectedIndex(int newIndex)
		{
			// Remember the old selection
			int oldIndex = _selectedIndex;
			// Update
			InternalSetSelectedIndex(newIndex);
			
			// This covers an unchanged index, an out-of-range index, and an old item that is not a
			// BaseListItem.
			if (this.SelectedIndex == oldIndex)
			{
				// Changing the selection didn't work
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				return;
			}
			
			// Rebuild
			RebuildBounds(true);
		}
		
		private void InternalSetSelectedIndex(int index)
		{
			if (_selectedIndex == index)
				return;
				
			if ((index < 0) || (index >= Items.Count))
				return;
				
			BaseListItem item;
			bool bPlaySound = false;

			// Unselect the previous selection
			if ((_selectedIndex >= 0) && (_selectedIndex < Items.Count))
			{
				item = Items[_selectedIndex] as BaseListItem;
				if (item == null) 
					return;
				item.Selected = false;
				bPlaySound = true;
			}
						
			// Select the new selection
			_selectedIndex = index;
			item = Items[_selectedIndex] as BaseListItem;
			if (item == null)
				return;
			item.Selected = true;

			// Fire an event
			RaiseSelectedIndexChangedEvent();

			if (bPlaySound)
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
		}

		private void UpdateBuildParameters()
		{
			// Example: width 400, padding 0.05, 3 visible gives 20 px of padding, 60 px in total,
			// and items (400-60)/3 = 113.33 wide and Height-40 tall.
			_gridPaddingPixels = (int)(_gridPaddingPercent * Bounds.Width);
			int totalPadding = _visibleItemCount * _gridPaddingPixels;
			_itemHeight = Bounds.Height - 2*_gridPaddingPixels;
			_itemWidth = (double)(Bounds.Width - totalPadding) / _visibleItemCount;
			RebuildBounds(false);
		}
	
		private void RebuildBounds(bool useAnimation)
		{
			if (Items.Count == 0)
				return;

			// Calculate variables
			UpdateLeftVisibleItem();

			int fadeTime = 0;
			if (useAnimation)
				fadeTime = DefaultFadeOutTicks;

			// Every item shares Y and size; only X differs per item.
			Rectangle r = new Rectangle(0, _gridPaddingPixels, (int)_itemWidth, (int)_itemHeight);
			// Stride between item left edges, e.g. 20 + 113.33 = 133.33.
			double itemDelta = _gridPaddingPixels + _itemWidth;

			// Update the bounds for all the items
			for (int i = 0; i < Items.Count; ++i)
			{
				// This will partially calculate the item index offset from the
				// left visible item. From here, it must be multiplied by the itemDelta
				// to be correct.
				int itemIndexOffset = (i - _leftVisibleItem);

				TextListItem item = Items[i] as TextListItem;
				if (item != null)
				{
					// Example: with _leftVisibleItem 2, item 0 gets X = (int)(-2*133.33) = -266;
					// off-window items are faded out rather than removed.
					r.X = (int)(itemIndexOffset * itemDelta);
					if ((i < _leftVisibleItem) || (i >= (_leftVisibleItem + VisibleItems)))
						item.FadeOut(fadeTime);
					else
						item.FadeIn(fadeTime);
					
					item.Bounds = r;
					
					// Only the unanimated path pins the animator's start and end to the new
					// rectangle.
					if (useAnimation == false)
					{
						item.Animator.Start = r;
						item.Animator.End = r;
					}
				}
			}
		}
		
		/// <summary>
		/// Moves the window by one item when the selection lands on an edge slot, keeping one
		/// neighbour in view. Example: 5 items, 3 visible, left 0, selection 2 gives a right slot
		/// of 2 &lt; 4, so left becomes 1 and items 1..3 show.
		/// </summary>
		private void UpdateLeftVisibleItem()
		{
			#region Update the left visible item
			// *************************************
			// * Update the left visible item. The left visible item defines which items
			// * are visible (starting from the left).
			// *************************************

			// If there are no items, don't bother.
			if (Items.Count == 0) 
				return;

			// Short-circuit the process if there's only one item.
			if (Items.Count == 1)
			{
				_leftVisibleItem = 0;
				return;
			}

			// Short-circuit the process if we can only see one item.
			if (_visibleItemCount == 1)
			{
				// With a single visible slot, the window simply follows the selection.
				_leftVisibleItem = SelectedIndex;
				return;
			}

			// If the selection moved off the left side of the list,
			// scroll the list down one item
			if ((SelectedIndex == _leftVisibleItem) && (_leftVisibleItem > 0))
			{
				_leftVisibleItem--;
				return;
			}

			// If the selection moved off the right side of the list,
			// scroll the list up one item
			int rightVisibleItem = _leftVisibleItem + _visibleItemCount - 1;
			if (SelectedIndex == rightVisibleItem && rightVisibleItem < Items.Count-1)
			{
				_leftVisibleItem++;
				return;
			}

			// Check to see whether the list bound overlaps the selected item
			if ((_leftVisibleItem <= SelectedIndex) && (SelectedIndex <= rightVisibleItem))
				return;

			// The visible items and the selected items don't overlap. Figure out
			// which direction we have to scoot the list to get them to overlap.
			int itemDelta = 1;
			if (SelectedIndex < _leftVisibleItem)
				itemDelta = -1;
			
			// Handles jumps, stepping one at a time until the selection fits or left leaves
			// 0..Count-1. Example: left 0, 3 visible, selection 7 stops at left 5, showing items
			// 5..7.
			do
			{
				_leftVisibleItem += itemDelta;
			} while (((_leftVisibleItem > SelectedIndex) || (SelectedIndex >= (_leftVisibleItem + _visibleItemCount))) && (_leftVisibleItem >= 0 && _leftVisibleItem < Items.Count));
		}
		#endregion

		#region implementation of IObjectFactory
		/// <summary>
		/// Builds only TextListItem and returns null for any other type. Defaults are read through
		/// the virtual getters, so overrides in subclasses apply.
		/// </summary>
		public object CreateObject(Type type)
		{
			if (type != typeof(TextListItem)) 
				return null;

			TextListItem obj = new TextListItem();
			
			// propagate defaults
			if (DefaultItemTextHeightPercent != 0)
				obj.TextHeightPercent = DefaultItemTextHeightPercent;

			if (DefaultItemImage != null) 
				obj.DefaultImage = DefaultItemImage;

			if (DefaultItemTextColor != Color.Empty)
				obj.DefaultTextColor = DefaultItemTextColor;

			if (HighlightItemImage != null) 
				obj.HighlightImage = HighlightItemImage;

			if (HighlightItemTextColor != Color.Empty)
				obj.HighlightTextColor = HighlightItemTextColor;

			return obj;
		}
		#endregion
	}
}
