/*
 * A vertically scrolling list widget that stacks its items in fixed-height rows and moves the
 * selection from keys, the mouse wheel and its vertical scroll bar. UpdateBuildParameters derives
 * row size and padding from the bounds. RebuildBounds then scrolls the visible window to the
 * selection, places every item, fades items outside the window out and those inside in, and puts
 * each item's separator beneath it. Selection changes go through ChangeSelectedIndex and
 * InternalSetSelectedIndex, which check the index, update item state, raise the change event and
 * pick sounds. Adding or removing items only sets a flag, so the next FrameMove does one rebuild.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;

using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.ViewScape.Widgets
{
    public class GenericList : BaseList
    {
        public new BaseListItem SelectedItem{get{if(base.SelectedItem != null){return base.SelectedItem;}return null;}set{base.SelectedItem = value;}}
        /// <summary>
        /// Assigning the current index does nothing. Any other value goes through
        /// ChangeSelectedIndex with animation and sound, so an out-of-range value leaves the
        /// selection as it is and may play the no-move sound.
        /// </summary>
        public override int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                if( value == _selectedIndex)
                {
                    return;
                }
                ChangeSelectedIndex(value, true, true);
            }
        }
        /// <summary>
        /// Number of rows shown at once. UpdateBuildParameters divides the available height by it,
        /// so it must be non-zero, and changing it recomputes the layout immediately.
        /// </summary>
        public int VisibleItems
        {
            get
            {
                return _visibleItemCount;
            }
            set
            {
                _visibleItemCount = value;
                UpdateBuildParameters();
            }
        }
        /// <summary>
        /// Padding between rows as a fraction of the widget height; values outside 0.0 to 1.0 are
        /// ignored without error.
        /// </summary>
        public double GridPadding
        {
            get
            {
                return _gridPaddingPercent;
            }
            set
            {
                if(value < 0.0 || value > 1.0)
                {
                    return;
                }
                _gridPaddingPercent = value;
                UpdateBuildParameters();
            }
        }
        protected int GridPaddingPixels{get{return _gridPaddingPixels;}}
        protected int ItemHeight{get{return _itemHeight;}}
        protected int ItemWidth{get{return _itemWidth;}}

        /// <summary>
        /// The setter applies the value at once to every existing TextListItem. AddTextDefaults
        /// applies it to text items added later, except that a value of 0.0 is not pushed onto new
        /// items. Exceptions raised while walking the items are swallowed.
        /// </summary>
        [DefaultSkinnableAttribute]
        public virtual double DefaultItemTextHeightPercent
        {
            get
            {
                return _defaultItemTextHeightPercent;
            }
            set
            {
                if(_defaultItemTextHeightPercent == value)
                {
                    return;
                }
                _defaultItemTextHeightPercent = value;
                try
                {
                    foreach( BaseListItem item in Items )
                    {
                        TextListItem textItem = item as TextListItem;
                        if(textItem != null)
                        {
                            textItem.TextHeightPercent = _defaultItemTextHeightPercent;
                        }
                    }
                }
                catch{}
            }

        }
        /// <summary>
        /// Each key setter hands the current list and the text to InputHelpers.ParseKeys and keeps
        /// the list it returns; OnKeyDown matches these lists against KeyData.
        /// </summary>
        public string UpKeys
        {
            set
            {
                _upKeys = InputHelpers.ParseKeys(_upKeys, value);;
            }
        }
        public string DownKeys
        {
            set
            {
                _downKeys = InputHelpers.ParseKeys(_downKeys, value);;
            }
        }
        public string PageUpKeys
        {
            set
            {
                _pageUpKeys = InputHelpers.ParseKeys(_pageUpKeys, value);;
            }
        }
        public string PageDownKeys
        {
            set
            {
                _pageDownKeys = InputHelpers.ParseKeys(_pageDownKeys, value);;
            }
        }

        /// <summary>
        /// Set by AddItem and RemoveItem and cleared by FrameMove when it rebuilds, so a burst of
        /// additions within one frame costs a single layout pass.
        /// </summary>
        private bool _mustRebuild = false;
        /// <summary>
        /// Index of the item drawn in the first row; UpdateTopVisibleItem moves it so that the
        /// selection stays inside the visible window.
        /// </summary>
        private int _topVisibleItem = 0;
        private double _gridPaddingPercent = 0.0;
        private int _gridPaddingPixels = 0;
        private int _itemHeight = 0;
        private int _itemWidth = 0;
        private int _visibleItemCount = 10;

        private double _defaultItemTextHeightPercent = 0.0;
        private ArrayList _upKeys = new ArrayList();
        private ArrayList _downKeys = new ArrayList();
        private ArrayList _pageUpKeys = new ArrayList();
        private ArrayList _pageDownKeys = new ArrayList();

        /// <summary>
        /// Key defaults are the shared GlobalKeys up and down sets plus PageUp and PageDown.
        /// </summary>
        public GenericList()
        {
            _upKeys.AddRange(GlobalKeys.Up);
            _downKeys.AddRange(GlobalKeys.Down);
            _pageUpKeys.Add(Keys.PageUp);
            _pageDownKeys.Add(Keys.PageDown);
        }
        public void AddTextItem(string text)
        {
            int index;
            AddTextItem(text, out index);
        }
        /// <summary>
        /// Null text adds nothing and leaves index at -1. Otherwise the index is looked up after
        /// AddItem has placed the item.
        /// </summary>
        public void AddTextItem(string text, out int index)
        {
            index = -1;
            if(text == null)
            {
                return;
            }
            TextListItem tli = new TextListItem(text);
            AddItem(tli);
            index = Items.IndexOf(tli);
        }

        public void AddOptionListItem(OptionListItem item)
        {
            int index;
            AddOptionListItem(item, out index);
        }
        public void AddOptionListItem(OptionListItem item, out int index)
        {
            index = -1;
            if(item == null)
            {
                return;
            }
            AddItem(item);
            index = Items.IndexOf(item);
        }
        /// <summary>
        /// Text items receive the default text height before being added. No layout happens here;
        /// setting _mustRebuild defers it to the next FrameMove.
        /// </summary>
        public override void AddItem(BaseListItem item)
        {
            if(item is TextListItem)
            {
                TextListItem textItem = item as TextListItem;
                AddTextDefaults(textItem);
            }
            base.AddItem(item);
            _mustRebuild = true;
        }

        public override void RemoveItem(BaseListItem item)
        {
            base.RemoveItem(item);
            _mustRebuild = true;
        }

        /// <summary>
        /// Compares the index before and after InternalSetSelectedIndex. If it did not change (same
        /// index, out of range, or -1 from a jump helper), the no-move sound may play when
        /// playSound is set. Otherwise the layout is rebuilt, animated or not as asked.
        /// </summary>
        protected void ChangeSelectedIndex(int newIndex, bool useAnimation, bool playSound)
        {
            int oldIndex = SelectedIndex;
            InternalSetSelectedIndex(newIndex);
            if(SelectedIndex == oldIndex)
            {
                if(!playSound)
                {
                    return;
                }
                if(ShouldPlaySound(Sounds.NoMove))
                {
                    SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
                }
            }
            else
            {
                RebuildBounds(useAnimation);
            }
        }
        /// <summary>
        /// Ignores the current index and any index outside 0 to Count-1. If the old slot holds
        /// something other than a BaseListItem, the call returns with nothing changed. The old item
        /// is deselected only if it was in range, and the move sound plays only in that case, so
        /// the very first selection is silent. Focus and Selected are set on the new item before
        /// the change event is raised, so handlers see the updated state.
        /// </summary>
        protected void InternalSetSelectedIndex(int index)
        {
            if(_selectedIndex == index)
            {
                return;
            }
            if(index < 0 || index >= Items.Count)
            {
                return;
            }
            BaseListItem oldItem;
            bool itemWasSelected = false;
            if(_selectedIndex >= 0 && _selectedIndex < Items.Count)
            {
                oldItem = Items[_selectedIndex] as BaseListItem;
                if(oldItem == null)
                {
                    return;
                }
                oldItem.Selected = false;
                itemWasSelected = true;
            }
            _selectedIndex = index;
            oldItem = Items[_selectedIndex] as BaseListItem;
            if(oldItem == null)
            {
                return;
            }
            oldItem.Focus();
            oldItem.Selected = true;
            RaiseSelectedIndexChangedEvent();
            if(itemWasSelected && ShouldPlaySound(Sounds.Move))
            {
                SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
            }
        }
        /// <summary>
        /// Worked example: height 500, GridPadding 0.02 and 10 visible rows give 10 pixels of
        /// padding and 100 in total. Rows are then (500-100)/10 = 40 pixels high, and for width 300
        /// a row is 300-20 = 280 wide before any scroll bar space is taken off.
        /// </summary>
        protected void UpdateBuildParameters()
        {
            _gridPaddingPixels = (int)(_gridPaddingPercent * Bounds.Height);
            int totalPadding = _visibleItemCount * _gridPaddingPixels;
            _itemHeight = (Bounds.Height - totalPadding) / _visibleItemCount;
            _itemWidth = Bounds.Width - 2*_gridPaddingPixels;
            RebuildBounds(false);
        }
        /// <summary>
        /// Does nothing for an empty list. Fade time is DefaultFadeOutTicks when animating and 0
        /// otherwise.
        /// </summary>
        protected virtual void RebuildBounds(bool useAnimation)
        {
            if(Items.Count == 0)
            {
                return;
            }
            UpdateTopVisibleItem();
            Rectangle itemBounds;
            double itemBoundsOffset;
            int fadeTicks = 0;
            if(useAnimation)
            {
                fadeTicks = DefaultFadeOutTicks;
            }
            int xPos = _gridPaddingPixels;
            int itemWidth = _itemWidth;
            // If the scroll bar sits in the left half, rows start to its right; otherwise they
            // stop short of it. With the bar SetBoundsCore makes for width 300 (X 285) and 10
            // pixels of padding, row width drops from 280 to 280-(15+10) = 255.
            if(ScrollBarNeeded())
            {
                if(_scrollBar.Bounds.X < Bounds.Width/2)
                {
                    xPos += _scrollBar.Bounds.Right + _gridPaddingPixels;
                    itemWidth -= _scrollBar.Bounds.Right + _gridPaddingPixels;
                }
                else
                {
                    itemWidth -= Bounds.Width - _scrollBar.Bounds.X + _gridPaddingPixels;
                }
            }
            itemBounds = new Rectangle(xPos, 0, itemWidth, _itemHeight);
            // Rows are padding plus item height apart and numbered from the top visible item, so
            // items above it get a negative Y. Example: top 3 and a row offset of 50 put item 5 at
            // Y 100.
            itemBoundsOffset = _gridPaddingPixels + _itemHeight;
            //Move items off screen
            for(int i = 0; i < Items.Count; i++)
            {
                int someIndex = i - _topVisibleItem;
                BaseListItem item = Items[i] as BaseListItem;
                if(item == null)
                {
                    continue;
                }
                itemBounds.Y = (int)(someIndex * itemBoundsOffset);
                bool visible;
                if(i < _topVisibleItem || i >= _topVisibleItem + _visibleItemCount)
                {
                    item.FadeOut(fadeTicks);
                    visible = false;
                }
                else
                {
                    item.FadeIn(fadeTicks);
                    visible = true;
                }
                item.Bounds = itemBounds;
                // Without animation the animator's start and end are both set to the final bounds,
                // so the item snaps into place.
                if(useAnimation == false)
                {
                    item.Animator.Start = itemBounds;
                    item.Animator.End = itemBounds;
                }
                HandleSeparatorBounds(item, itemBounds, useAnimation, visible, fadeTicks);
            }
            UpdateScrollBar();
        }
        /// <summary>
        /// When the selection lies outside the window, the top index steps one at a time toward it
        /// until it fits. Scrolling down therefore leaves the selection on the bottom row, and
        /// scrolling up leaves it on the top row. Example with 10 rows: top 0 and selection 12 stop
        /// at top 3; top 5 and selection 2 stop at top 2. The loop also ends once the top index
        /// leaves 0 to Count-1.
        /// </summary>
        protected void UpdateTopVisibleItem()
        {
            if(Items.Count == 0)
            {
                return;
            }
            if(Items.Count == 1)
            {
                _topVisibleItem = 0;
                return;
            }
            if(_visibleItemCount == 1)
            {
                _topVisibleItem = SelectedIndex;
                return;
            }
            int lastVisibleItem = _topVisibleItem + _visibleItemCount - 1;
            if(_topVisibleItem <= SelectedIndex && SelectedIndex <= lastVisibleItem)
            {
                return;
            }
            int step = 1;
            if(SelectedIndex < _topVisibleItem)
            {
                step = -1;
            }
            do
            {
                _topVisibleItem += step;
                if(_topVisibleItem <= SelectedIndex && SelectedIndex < _topVisibleItem + _visibleItemCount)
                {
                    return;
                }
            }while(_topVisibleItem >= 0 && _topVisibleItem < Items.Count);
        }
        /// <summary>
        /// Targets the item one page below, clamped to the last item, and resolves it with
        /// FindNextIndex, falling back to FindPreviousIndex. A result before the current selection
        /// becomes -1, which ChangeSelectedIndex treats as no move. At the last item the last index
        /// itself is returned, which is also no move.
        /// </summary>
        protected int JumpDownIndex()
        {
            if(SelectedIndex == Items.Count - 1)
            {
                return Items.Count - 1;
            }
            int index = SelectedIndex + _visibleItemCount;
            if(index >= Items.Count)
            {
                index = Items.Count - 1;
            }
            int nextIndex = FindNextIndex(index);
            if(nextIndex == -1)
            {
                nextIndex = FindPreviousIndex(index);
            }
            if(nextIndex < SelectedIndex)
            {
                nextIndex = -1;
            }
            return nextIndex;
        }
        /// <summary>
        /// Mirror of JumpDownIndex: one page up, clamped to 0, resolved with FindPreviousIndex and
        /// then FindNextIndex, and -1 if the result would lie after the selection.
        /// </summary>
        protected int JumpUpIndex()
        {
            if(SelectedIndex == 0)
            {
                return 0;
            }
            int index = SelectedIndex - _visibleItemCount;
            if(index < 0)
            {
                index = 0;
            }
            int nextIndex = FindPreviousIndex(index);
            if(nextIndex == -1)
            {
                nextIndex = FindNextIndex(index);
            }
            if(nextIndex > SelectedIndex)
            {
                nextIndex = -1;
            }
            return nextIndex;
        }
        /// <summary>
        /// Items without an entry in _itemsToSeparators are skipped. The separator fades with its
        /// item and takes the item's row rectangle, moved down to start at the row's bottom edge
        /// and given the separator's own height.
        /// </summary>
        protected void HandleSeparatorBounds(BaseListItem item, Rectangle newBounds, bool useAnimation, bool itemVisible, int fadeTicks)
        {
            SeparatorListItem separator =  _itemsToSeparators[item] as SeparatorListItem;
            if(separator == null)
            {
                return;
            }
            if(!itemVisible)
            {
                separator.FadeOut(fadeTicks);
            }
            else
            {
                separator.FadeIn(fadeTicks);
            }
            Rectangle separatorBounds = newBounds;
            separatorBounds.Height = separator.GetHeight();
            separatorBounds.Y = newBounds.Bottom;
            separator.Bounds = separatorBounds;
            if(useAnimation == false)
            {
                separator.Animator.Start = separatorBounds;
                separator.Animator.End = separatorBounds;
            }
        }
        /// <summary>
        /// A default of 0.0 leaves the item's own text height untouched.
        /// </summary>
        protected void AddTextDefaults(TextListItem item)
        {
            if(_defaultItemTextHeightPercent != 0.0)
            {
                item.TextHeightPercent = _defaultItemTextHeightPercent;
            }
        }
        /// <summary>
        /// Runs only when the base class did not handle the key. Lists are tested in the order up,
        /// down, page down, page up, and the first match wins. Single-line moves animate; page
        /// jumps do not.
        /// </summary>
        public override void OnKeyDown(object sender, KeyEventArgs e)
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
                return;
            }
        }

        /// <summary>
        /// One step per event whatever the size of the delta: positive moves to the previous item,
        /// negative to the next.
        /// </summary>
        public override void OnMouseWheel(object sender, MouseEventArgs e)
        {
            if(e.Delta == 0)
            {
                return;
            }
            if(e.Delta > 0)
            {
                ChangeSelectedIndex(FindPreviousIndex(), true, true);
                return;
            }
            ChangeSelectedIndex(FindNextIndex(), true, true);
        }

        /// <summary>
        /// The scroll bar is placed in the rightmost 5% of the width before the base call and the
        /// layout update, so RebuildBounds sees its new position; width 200 gives a bar at X 190
        /// that is 10 wide.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height)
        {
            _scrollBar.Bounds = new Rectangle((int)(0.95*width), 0, (int)(0.05*width), height);
            base.SetBoundsCore(x, y, width, height);
            UpdateBuildParameters();
        }
        /// <summary>
        /// The flag is checked and cleared under a lock on this, and cleared before the rebuild
        /// runs.
        /// </summary>
        public override void FrameMove(DateTime currentTime)
        {
            lock(this)
            {
                if(_mustRebuild)
                {
                    _mustRebuild = false;
                    RebuildBounds(false);
                }
            }
            base.FrameMove(currentTime);
        }
        protected override void CreateScrollBar()
        {
            _scrollBar = new VScrollBar();
            _scrollBarEnabled = true;
        }
        /// <summary>
        /// Needed only when the base allows it and there are more items than rows.
        /// </summary>
        protected override bool ScrollBarNeeded()
        {
            if(!base.ScrollBarNeeded())
            {
                return false;
            }
            if(Items.Count <= 0)
            {
                return false;
            }
            if(VisibleItems >= Items.Count)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Increments select from FindNextIndex at the bar's new value, and every other scroll type
        /// uses FindPreviousIndex. Moves made with the scroll bar play no sounds.
        /// </summary>
        protected override void OnScrollBarScroll(object sender, ScrollEventArgs sea)
        {
            if(sea.Type == ScrollEventType.LargeIncrement || sea.Type == ScrollEventType.SmallIncrement)
            {
                ChangeSelectedIndex(FindNextIndex((int)sea.NewValue), true, false);
            }
            else
            {
                ChangeSelectedIndex(FindPreviousIndex((int)sea.NewValue), true, false);
            }
        }

        /// <summary>
        /// The top row is reset so that a refilled list starts scrolled to its first item.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            _topVisibleItem = 0;
        }
    }
}
