/*
 * Keeps an ordered list of item windows, tracks which one is selected by index, and turns keys and
 * mouse clicks into item activation and play events. Items arrive through AddChildCore or AddItem,
 * and separators are diverted into a map keyed by the item before them, so they never get an
 * index. Derived lists implement SelectedIndex, and the FindPreviousIndex and FindNextIndex
 * searches skip items that are not selectable. A mouse click activates an item only when the press
 * and the release land on the same item, and capture is held in between. Setting Menu loads items
 * from the menu manager, and a reload runs Clear and then loads again.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Input;

using RalnoVia.Action;
using RalnoVia.Menus;

namespace RalnoVia.ViewScape.Widgets
{
  // base class to all lists (grid, stack, etc)
	public abstract class BaseList : AnimationWindow
	{
    /// <summary>
    /// SelectedItem and Clear read or write this field directly rather than going through the
    /// abstract SelectedIndex, and -1 stands for no selection.
    /// </summary>
    protected int _selectedIndex;
    protected ScrollBar _scrollBar;
    protected bool _scrollBarEnabled;
    /// <summary>
    /// Maps the item that was last in the list when a separator arrived to that separator, so
    /// separators stay out of the index-based selection.
    /// </summary>
    protected Hashtable _itemsToSeparators;
    
    private string _defaultItemImage;
    private string _highlightItemImage;
    
    /// <summary>
    /// Holds only non-separator items, in the order they were added, and its indices are the ones
    /// that selection, events and the find helpers use.
    /// </summary>
    private ArrayList _items;
    
    /// <summary>
    /// Holds the index of the item pressed with the left button, or -1; OnMouseUp compares against
    /// it so that only a press and release on the same item activates it.
    /// </summary>
    private int _mouseDownSelection;
    
    private string _menuName;
    /// <summary>
    /// ShouldPlaySound tests individual flags against this value.
    /// </summary>
    private Sounds _autoPlaySounds = Sounds.All;

    /// <summary>
    /// Keys that activate the selected item: Enter by default, replaced through ExecuteKeys.
    /// </summary>
    private ArrayList _executeKeys = new ArrayList();
    private ArrayList _playKeys = new ArrayList();

    public abstract int SelectedIndex
    {
      get;
      set;
    }
    
    /// <summary>
    /// The scroll bar comes from the virtual CreateScrollBar, so subclasses can supply their own;
    /// since it is called from this constructor, an override runs before the derived constructor
    /// body. The bar starts hidden and is added as a child before its Scroll handler is hooked.
    /// </summary>
    public BaseList() : base()
    {
      _defaultItemImage = null;
      _highlightItemImage = null;

      _items = new ArrayList();

      _itemsToSeparators = new Hashtable();

      _mouseDownSelection = -1;
      _selectedIndex = -1;

      CreateScrollBar();
      _scrollBar.Visible = false;
      Add(_scrollBar);

      _scrollBar.Scroll += new ScrollEventHandler(OnScrollBarScroll);

      _executeKeys.Add(Keys.Enter);
      _playKeys.Add(Keys.P);
    }

    [ DefaultSkinnable() ]
    public virtual string DefaultItemImage
    {
      get
      {
        return _defaultItemImage;
      }

      set
      {
        if (_defaultItemImage == value)
        {
          return;
        }

        _defaultItemImage = value;

        // Pushes the image, null included, to every current item, selectable or not, whereas
        // AddItem only applies it to selectable items.
        foreach (BaseListItem item in _items)
        {
          item.DefaultImage = _defaultItemImage;
        }
      }
    }

    [ DefaultSkinnable() ]
    public virtual string HighlightItemImage
    {
      get
      {
        return _highlightItemImage;
      }

      set
      {
        if (_highlightItemImage == value)
        {
          return;
        }

        _highlightItemImage = value;

        foreach (BaseListItem item in _items)
        {
          item.HighlightImage = _highlightItemImage;
        }
      }
    }

    public BaseListItem SelectedItem
    {
      get
      {
        // Checks the bounds against _items, so -1 or a stale index returns null instead of
        // throwing.
        if (_selectedIndex >= 0 && _selectedIndex < _items.Count)
        {
          return _items[_selectedIndex] as BaseListItem;
        }
        return null;
      }

      set
      {
        // For an item that is not in the list, IndexOf gives -1, which is passed on to
        // SelectedIndex unchanged.
        int indexOfItem = _items.IndexOf(value);
        SelectedIndex = indexOfItem;
      }
    }

    public ArrayList Items
    {
      get
      {
        // Returns the live list: adding to it directly skips AddItem, so such items are not made
        // child windows and get no images.
        return _items;
      }
    }

    public Sounds AutoPlaySounds
    {
      set
      {
        _autoPlaySounds = value;
      }
      get
      {
        return _autoPlaySounds;
      }
    }

    [ DefaultSkinnable() ]
    public virtual ScrollBar ScrollBar
    {
      get
      {
        return _scrollBar;
      }
    }
    
    public virtual string Menu
    {
      get
      {
        return _menuName;
      }
      set
      {
        _menuName = value;
        // Loads the named menu into this list and registers OnReloadMenu, so a reload of that menu
        // rebuilds the items.
        SingletonMenuManager.Instance.LoadMenu(_menuName, this);
        SingletonMenuManager.Instance.AddReloadHandler(_menuName, new ReloadMenuHandler(OnReloadMenu));
      }
    }

    public string ExecuteKeys
    {
      set
      {
        _executeKeys = InputHelpers.ParseKeys(_executeKeys, value);
      }
    }

    public string PlayKeys
    {
      set
      {
        _playKeys = InputHelpers.ParseKeys(_playKeys, value);
      }
    }
    
    public override void OnKeyDown(object sender, KeyEventArgs e)
    {
      base.OnKeyDown(sender, e);

      // A key the base handling already consumed is left alone.
      if (e.Handled)
      {
        return;
      }

      // KeyData includes modifiers, so Shift+Enter does not match a plain Enter entry.
      if (_executeKeys.Contains(e.KeyData))
      {
        RaiseItemActivatedEvent(SelectedIndex);
        e.Handled = true;
        return;
      }

      if (_playKeys.Contains(e.KeyData))
      {
        // Unlike the execute keys, the key counts as handled only if an ItemPlayed subscriber set
        // Handled.
        e.Handled = RaiseItemPlayedEvent(SelectedIndex);
      }
    }

    public override void OnMouseDown(object sender, MouseEventArgs e)
    {
      base.OnMouseDown(sender, e);

      // No press is recorded while any window holds the top-level capture.
      if (TopLevelControl.CaptureWindow != null)
      {
        return;
      }

      if (e.Button != MouseButtons.Left)
      {
        return;
      }

      Point pointInControlSpace = PointToClient(new Point(e.X, e.Y));
      Window windowAtPoint = GetChildAtPoint(pointInControlSpace);

      if (windowAtPoint == null)
      {
        return;
      }

      if (!typeof(BaseListItem).IsInstanceOfType(windowAtPoint))
      {
        return;
      }

      BaseListItem listItemAtPoint = (BaseListItem)windowAtPoint;
      
      Capture = true;

      // Separators are BaseListItems but are not in _items, so a press on one records -1.
      // Selectable is not checked here; OnMouseUp checks it.
      _mouseDownSelection = _items.IndexOf(listItemAtPoint);
    }

    public override void OnMouseUp(object sender, MouseEventArgs e)
    {
      base.OnMouseUp(sender, e);

      // Every early exit clears _mouseDownSelection and releases capture, so an old press cannot
      // activate an item on a later release.
      if (e.Button != MouseButtons.Left)
      {
        _mouseDownSelection = -1;
        Capture = false;
        return;
      }

      Point pointInControlSpace = PointToClient(new Point(e.X, e.Y));
      Window windowAtPoint = GetChildAtPoint(pointInControlSpace);

      if (windowAtPoint == null)
      {
        _mouseDownSelection = -1;
        Capture = false;
        return;
      }

      if (!typeof(BaseListItem).IsInstanceOfType(windowAtPoint))
      {
        _mouseDownSelection = -1;
        Capture = false;
        return;
      }

      BaseListItem listItemAtPoint = (BaseListItem)windowAtPoint;

      if (!listItemAtPoint.Selectable)
      {
        _mouseDownSelection = -1;
        Capture = false;
        return;
      }

      int indexOfListItem = _items.IndexOf(listItemAtPoint);

      // The released item is selected even without a matching press. For example, pressing on item
      // 2, dragging and releasing on item 4 selects item 4 and activates nothing.
      SelectedIndex = indexOfListItem;

      if (indexOfListItem == _mouseDownSelection)
      {
        RaiseItemActivatedEvent(indexOfListItem);
      }

      _mouseDownSelection = -1;

      Capture = false;
    }

    /// <summary>
    /// Hovering over a selectable item selects it, so the selection follows the pointer even when
    /// no button is held.
    /// </summary>
    public override void OnMouseMove(object sender, MouseEventArgs e)
    {
      base.OnMouseMove(sender, e);

      Point pointInControlSpace = PointToClient(new Point(e.X, e.Y));
      Window windowAtPoint = GetChildAtPoint(pointInControlSpace);

      if (windowAtPoint == null)
      {
        return;
      }

      if (!typeof(BaseListItem).IsInstanceOfType(windowAtPoint))
      {
        return;
      }

      BaseListItem listItemAtPoint = (BaseListItem)windowAtPoint;

      if (!listItemAtPoint.Selectable)
      {
        return;
      }

      int indexOfListItem = _items.IndexOf(listItemAtPoint);
      SelectedIndex = indexOfListItem;
    }

    /// <summary>
    /// BaseListItem children are routed through AddItem so that they are tracked in _items, and all
    /// other children go to the base class.
    /// </summary>
    protected override void AddChildCore(object child)
    {
      BaseListItem item = child as BaseListItem;

      if (item != null)
      {
        AddItem(item);
        return;
      }

      base.AddChildCore(child);
    }

    public virtual void AddItem(BaseListItem item)
    {
      SeparatorListItem separatorListItem = item as SeparatorListItem;

      if (separatorListItem != null)
      {
        AddSeparator(separatorListItem);
        return;
      }

      base.Add(item);
      _items.Add(item);

      // Images are applied only to selectable items, and a null list-level image leaves the item's
      // own image in place.
      if (item.Selectable)
      {
        if (_defaultItemImage != null)
        {
          item.DefaultImage = _defaultItemImage;
        }

        if (_highlightItemImage != null)
        {
          item.HighlightImage = _highlightItemImage;
        }
      }

      // The first item added becomes selected, and later additions leave the selection as it is.
      if (_items.Count == 1)
      {
        SelectedIndex = 0;
      }
    }

    public virtual void RemoveItem(BaseListItem item)
    {
      if (!_items.Contains(item))
      {
        return;
      }

      int indexOfItem = _items.IndexOf(item);

      // Removing an unselected item after the selection leaves the selected index pointing at the
      // same item.
      if (!item.Selected && indexOfItem > SelectedIndex)
      {
        _items.Remove(item);
        base.Remove(item);
        return;
      }

      // An unselected item at or before the selection shifts the later indices down by one. For
      // example, with selection 3, removing item 1 sets the selection to 2, which is the same
      // item.
      if (!item.Selected)
      {
        _items.Remove(item);
        base.Remove(item);
        --SelectedIndex;
        return;
      }
      
      // When the selected item is removed, the nearest selectable item before it is preferred. If
      // there is none, the next selectable one is taken and reduced by one because the removed
      // item precedes it: with selection 0 and next selectable 1, the result is 0. If neither
      // exists, -1 is assigned.
      int previousIndex = FindPreviousIndex();

      if (previousIndex < 0)
      {
        previousIndex = FindNextIndex();

        if (previousIndex < 0)
        {
          _selectedIndex = -1;
        }
        else
        {
          --previousIndex;
          _selectedIndex = -1;
        }
      }

      _items.Remove(item);
      base.Remove(item);
      SelectedIndex = previousIndex;
    }

    public virtual void Clear()
    {
      // Detaches each item window; _items is emptied after the loop, not inside it.
      foreach (Window item in _items)
      {
        Remove(item);
      }

      _items.Clear();

      // Separators are not in _items, so they are detached separately from the map.
      foreach (DictionaryEntry de in _itemsToSeparators)
      {
        Window itemAsWindow = de.Value as Window;

        if (itemAsWindow != null)
        {
          Remove(itemAsWindow);
        }
      }

      _itemsToSeparators.Clear();
      _mouseDownSelection = -1;
      // Resets the field directly instead of going through SelectedIndex.
      _selectedIndex = -1;
    }

    protected virtual void CreateScrollBar()
    {
      _scrollBar = new ScrollBar();
      _scrollBarEnabled = false;
    }

    protected int FindPreviousIndex()
    {
      return FindPreviousIndex(SelectedIndex - 1);
    }

    /// <summary>
    /// Scans downward from startIndex, inclusive, for the first selectable BaseListItem and returns
    /// -1 if there is none. startIndex must be below Items.Count or the indexer throws. For
    /// example, with only item 0 selectable, a start of 2 returns 0.
    /// </summary>
    protected int FindPreviousIndex(int startIndex)
    {
      int index = startIndex;
      bool foundItem = false;

      for (; index >= 0; --index)
      {
        BaseListItem itemAsBaseListItem = Items[index] as BaseListItem;

        if (itemAsBaseListItem != null && itemAsBaseListItem.Selectable)
        {
          foundItem = true;
          break;
        }
      }

      if (foundItem)
      {
        return index;
      }

      return -1;
    }

    protected int FindNextIndex()
    {
      return FindNextIndex(SelectedIndex + 1);
    }

    /// <summary>
    /// Scans upward from startIndex, inclusive, for a selectable BaseListItem and returns -1 at the
    /// end. startIndex must not be negative; SelectedIndex -1 gives a start of 0.
    /// </summary>
    protected int FindNextIndex(int startIndex)
    {
      int index = startIndex;
      bool foundItem = false;

      for (; index < Items.Count; ++index)
      {
        BaseListItem itemAsBaseListItem = Items[index] as BaseListItem;

        if (itemAsBaseListItem != null && itemAsBaseListItem.Selectable)
        {
          foundItem = true;
          break;
        }
      }

      if (foundItem)
      {
        return index;
      }

      return -1;
    }

    protected virtual bool ScrollBarNeeded()
    {
      return _scrollBarEnabled;
    }

    protected virtual void UpdateScrollBar()
    {
      if (_scrollBar == null)
      {
        return;
      }

      if (!ScrollBarNeeded())
      {
        _scrollBar.Visible = false;
        return;
      }

      // The range spans the item indices, so the thumb position mirrors the selected index.
      _scrollBar.Maximum = Items.Count - 1;
      _scrollBar.Minimum = 0;

      _scrollBar.Value = SelectedIndex;

      _scrollBar.Visible = true;
    }

    protected void AddSeparator(BaseListItem separator)
    {
      if (separator == null)
      {
        return;
      }

      // A separator that comes before any item is dropped.
      if (_items.Count == 0)
      {
        return;
      }

      BaseListItem lastItem = Items[_items.Count - 1] as BaseListItem;

      // Only one separator is kept per item; a second consecutive separator is discarded and never
      // added as a child.
      if (!_itemsToSeparators.Contains(lastItem))
      {
        _itemsToSeparators.Add(lastItem, separator);
        Add(separator);
      }
    }

    protected bool ShouldPlaySound(Sounds sound)
    {
      // Returns true when any bit of sound is also set in _autoPlaySounds.
      if ((_autoPlaySounds & sound) == 0)
      {
        return false;
      }
      return true;
    }

    protected virtual void OnScrollBarScroll(object sender, ScrollEventArgs sea)
    {
      // Increments search forward from the new value, and every other scroll type searches
      // backward. The selection lands on a selectable item on the side the scroll moved toward, or
      // becomes -1 if none is found.
      if (sea.Type == ScrollEventType.SmallIncrement ||
        sea.Type == ScrollEventType.LargeIncrement)
      {
        SelectedIndex = FindNextIndex((int)sea.NewValue);
      }
      else
      {
        SelectedIndex = FindPreviousIndex((int)sea.NewValue);
      }
    }

    private void OnReloadMenu(string menuId, RalnoVia.Menus.Menu menu)
    {
      // Clearing first keeps the reloaded menu from being appended to the old items and
      // separators.
      Clear();
      SingletonMenuManager.Instance.LoadMenu(menu, this);
    }

    #region Events:Fields, Add/Remove, Raise

    public event ItemActivatedEventHandler ItemActivated;
    public event ItemActivatedEventHandler ItemPlayed;
    public event EventHandler SelectedIndexChanged;

    protected virtual void RaiseItemActivatedEvent(int index)
    {
      // List-level subscribers are notified even for an out-of-range index. The item's own
      // activation, which includes its action, runs only when the index names a real item.
      if (ItemActivated != null)
      {
        ItemActivatedArgs eventArgs = new ItemActivatedArgs(index);
        ItemActivated(this, eventArgs);
      }

      if ( (index < 0) || (index >= _items.Count) )
      {
        return;
      }

      BaseListItem item = _items[index] as BaseListItem;
      if (item != null)
      {
        item.RaiseActivatedEvent();
      }
    }

    protected virtual bool RaiseItemPlayedEvent(int index)
    {
      // The result reflects only ItemPlayed subscribers; the item's Played handlers cannot mark
      // the key handled.
      bool handled = false;
      if (ItemPlayed != null)
      {
        ItemActivatedArgs eventArgs = new ItemActivatedArgs(index);
        ItemPlayed(this, eventArgs);

        handled = eventArgs.Handled;
      }

      if ((index < 0) || (index >= _items.Count))
      {
        return handled;
      }

      BaseListItem item = _items[index] as BaseListItem;
      if (item != null)
      {
        item.RaisePlayedEvent();
      }

      return handled;
    }

    protected virtual void RaiseSelectedIndexChangedEvent()
    {
      // The scroll bar is brought in line with the selection before subscribers are notified.
      UpdateScrollBar();

      if (SelectedIndexChanged == null)
      {
        return;
      }
      SelectedIndexChanged(this, EventArgs.Empty);
    }
		#endregion
	}
}
