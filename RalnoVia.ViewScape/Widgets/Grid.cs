using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// This class represents a single grid and implements all of the default grid
	/// functionality
	/// </summary>
	public class Grid : AnimationWindow
	{
		/// <summary>
		/// Provides data for grid selection and execution events
		/// </summary>
		public delegate void SelectedEventHandler(object sender, GridEventArgs gea);

		/// <summary>
		/// Provides data for grid selection and execution events
		/// </summary>
		public delegate void ExecutedEventHandler(object sender, GridEventArgs gea);

		/// <summary>
		/// Fires when the user pressed <see cref="_playKeys"/>
		/// </summary>
		public delegate void PlayedEventHandler(object sender, GridEventArgs gea);

		/// <summary>
		/// When images are being pulled out of the cache and sized, they should all be
		/// scaled this large to accommodate the selected image (which by default is 20%
		/// bigger).
		/// </summary>
		private const float _ITEM_SCALING_FACTOR = 1.2f;
		
		/// <summary>
		/// Fires when the user changed which item is selected
		/// </summary>
		public event SelectedEventHandler Selected;

		/// <summary>
		/// Fires when the user pressed <see cref="_executeKeys"/>
		/// </summary>
		public event ExecutedEventHandler Executed;

		/// <summary>
		/// Fires when the user pressed <see cref="_playKeys"/>
		/// </summary>
		public event PlayedEventHandler Played;

		#region Protected Members

		protected ArrayList _items = null;

		protected int _verticalItems = 3;
		protected int _horizontalItems = 4;
		protected int _firstIndex = 0;
		protected int _selectedIndex = 0;
		protected int _mouseDownItem = -1;
		protected bool _mustRebuild = false;

		protected VScrollBar _scrollBar = null;

		protected ArrayList _upKeys = new ArrayList();
		protected ArrayList _downKeys = new ArrayList();
		protected ArrayList _pageUpKeys = new ArrayList();
		protected ArrayList _pageDownKeys = new ArrayList();
		protected ArrayList _leftKeys = new ArrayList();
		protected ArrayList _rightKeys = new ArrayList();
		protected ArrayList _executeKeys = new ArrayList();
		protected ArrayList _playKeys = new ArrayList();

		#endregion

		/// <summary>
		/// Initializes a new grid panel
		/// </summary>
		public Grid()
		{
			_items = new ArrayList();

			_scrollBar = new VScrollBar();
			_scrollBar.Scroll += new ScrollEventHandler(OnScrollBarScroll);
			Add(_scrollBar);

			_upKeys.AddRange(GlobalKeys.Up);
			_downKeys.AddRange(GlobalKeys.Down);
			_pageUpKeys.Add(Keys.PageUp);
			_pageDownKeys.Add(Keys.PageDown);
			_leftKeys.AddRange(GlobalKeys.Left);
			_rightKeys.AddRange(GlobalKeys.Right);
			_executeKeys.AddRange(GlobalKeys.Select);
			_playKeys.Add(Keys.P);

			if (this.GetType() == typeof(Grid))
			{
				ApplyDefaults();
			}
		}

		#region Skinnable Properties

		/// <summary>
		/// The number of items to display vertically in the grid at any one time
		/// </summary>
		[DefaultSkinnable()]
		public int VerticalItems
		{
			get 
			{ 
				return _verticalItems;
			}
			set
			{
				if (value <= 0)
				{
					_verticalItems = 1;
				}
				else
				{
					_verticalItems = value;
				}
			}
		}
		
		/// <summary>
		/// The number of items to display horizontally in the grid at any one time
		/// </summary>
		[DefaultSkinnable()]
		public int HorizontalItems
		{
			get { return _horizontalItems; }
			set
			{
				if (value <= 0)
				{
					_horizontalItems = 1;
				}
				else
				{
					_horizontalItems = value;
				}
			}
		}

		/// <summary>
		/// The index of the item currently displayed at the very first vertical and horizontal position.
		/// </summary>
		public int FirstIndex
		{
			get
			{
				return _firstIndex;
			}
			set
			{
				if ((value >= 0) && (value < _items.Count))
				{
					_firstIndex = value;
					lock (this)
					{
						_mustRebuild = true;
					}
				}
			}
		}

		/// <summary>
		/// The index of the last item currently visible.
		/// </summary>
		public int LastIndex
		{
			get
			{
				return Math.Min(_firstIndex + _horizontalItems * _verticalItems - 1, _items.Count - 1);
			}
		}

		/// <summary>
		/// The index of the item currently selected (may not be visible by default)
		/// </summary>
		public int SelectedIndex
		{
			get
			{
				return _selectedIndex;
			}
			set
			{
				ChangeSelectedIndex(value);
			}
		}

		/// <summary>
		/// The current row of the selected item
		/// </summary>
		public int SelectedRow
		{
			get
			{
				return _selectedIndex / _horizontalItems;
			}
		}

		/// <summary>
		/// The current column of the selected item
		/// </summary>
		public int SelectedColumn
		{
			get
			{
				return _selectedIndex % _horizontalItems;
			}
		}

		/// <summary>
		/// The total number of rows needed to display all the items in the grid
		/// </summary>
		public int TotalRows
		{
			get
			{
				return (_items.Count + _horizontalItems - 1) / _horizontalItems;
			}
		}

		/// <summary>
		/// The total number of columns in the grid
		/// </summary>
		public int TotalColumns
		{
			get
			{
				return _horizontalItems;
			}
		}

		/// <summary>
		/// Gets the currently selected item.
		/// </summary>
		public GridItem SelectedItem
		{
			get
			{
				if (_items == null)
					return null;

				if (_selectedIndex >= _items.Count)
					return null;

				if (_selectedIndex < 0)
					return null;

				return (GridItem) _items[_selectedIndex];
			}
		}

		/// <summary>
		/// Returns the height of each item.  This is probably only useful to implement
		/// classes that need to do more complex drawing 
		/// </summary>
		public int ItemHeight
		{
			get
			{
				return (int) (Bounds.Height / VerticalItems / _ITEM_SCALING_FACTOR);
			}
		}

		/// <summary>
		/// Returns the number of items in the grid.
		/// </summary>
		public virtual int Count
		{
			get
			{
				if (_items == null)
				{
					return 0;
				}
				else
				{
					return _items.Count;
				}
			}
		}

		/// <summary>
		/// Keys from ViewScape.Input.GlobalKeys that indicate the user wants to move up
		/// in the grid.
		/// </summary>
		public string UpKeys
		{
			set 
			{ 
				_upKeys = InputHelpers.ParseKeys(_upKeys, value); 
			}
		}

		/// <summary>
		/// Keys from ViewScape.Input.GlobalKeys that indicate the user wants to move down
		/// in the grid.
		/// </summary>
		public string DownKeys
		{
			set
			{
				_downKeys = InputHelpers.ParseKeys(_downKeys, value);
			}
		}

		/// <summary>
		/// Keys from ViewScape.Input.GlobalKeys that indicate the user wants to page up
		/// in the grid.
		/// </summary>
		public string PageUpKeys
		{
			set
			{
				_pageUpKeys = InputHelpers.ParseKeys(_pageUpKeys, value);
			}
		}

		/// <summary>
		/// Keys from ViewScape.Input.GlobalKeys that indicate the user wants to page down
		/// in the grid.
		/// </summary>
		public string PageDownKeys
		{
			set
			{
				_pageDownKeys = InputHelpers.ParseKeys(_pageDownKeys, value);
			}
		}

		/// <summary>
		/// Keys from ViewScape.Input.GlobalKeys that indicate the user wants to move left
		/// in the grid.
		/// </summary>
		public string LeftKeys
		{
			set
			{
				_leftKeys = InputHelpers.ParseKeys(_leftKeys, value);
			}
		}

		/// <summary>
		/// Keys from ViewScape.Input.GlobalKeys that indicate the user wants to move right
		/// in the grid.
		/// </summary>
		public string RightKeys
		{
			set
			{
				_rightKeys = InputHelpers.ParseKeys(_rightKeys, value);
			}
		}

		/// <summary>
		/// Keys from ViewScape.Input.GlobalKeys that indicate the user wants to execute an item
		/// </summary>
		public string ExecuteKeys
		{
			set
			{
				_executeKeys = InputHelpers.ParseKeys(_executeKeys, value);
			}
		}

		/// <summary>
		/// Keys that indicate the user wants to play an item
		/// </summary>
		public string PlayKeys
		{
			set
			{
				_playKeys = InputHelpers.ParseKeys(_playKeys, value);
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Adds a new item to the grid, placing it in the next available grid cell
		/// </summary>
		/// <param name="item">The new item to add</param>
		public void AddItem(GridItem item)
		{
			if (item == null)
			{
				return;
			}

			_items.Add(item);
			Add(item);

			lock (this)
			{
				_mustRebuild = true;
			}
		}

		/// <summary>
		/// Insert a new item to the grid at a specific position
		/// </summary>
		/// <param name="index">The index to insert the item</param>
		/// <param name="item">The new item to add</param>
		public void InsertItem(int index, GridItem item)
		{
			if (item == null)
			{
				return;
			}

			_items.Insert(index, item);
			Add(item);

			lock (this)
			{
				_mustRebuild = true;
			}
		}

		/// <summary>
		/// Allows the user to remove an item from the grid
		/// </summary>
		/// <param name="item">The item to remove from the grid</param>
		public void RemoveItem(GridItem item)
		{
			if (item == null)
			{
				return;
			}

			_items.Remove(item);
			Remove(item);

			lock (this)
			{
				_mustRebuild = true;
			}
		}

		/// <summary>
		/// Returns a <see cref="GridItem"/> object from the grid at a specific index.
		/// </summary>
		/// <param name="index">Zero based index of item to get.</param>
		/// <returns>A <see cref="GridItem"/> object.</returns>
		public GridItem GetItem(int index)
		{
			if (index >= _items.Count)
			{
				return null;
			}

			return (GridItem) _items[index];
		}

		#endregion

		#region Overridable Protected Methods

		/// <summary>
		/// Clear all items from the grid.
		/// </summary>
		protected virtual void ClearGrid()
		{
			GridItem item = null;
			for (int i = _items.Count-1; i >= 0; i--)
			{
				item = (GridItem) _items[i];
				RemoveItem(item);
			}
			_selectedIndex = 0;
			_firstIndex = 0;
		}

		/// <summary>
		/// Allows the user to change which grid cell is selected and will scroll the grid
		/// to ensure that the selected item is visible.  The method does not check to make
		/// sure that the specified index is within scrollable range of the previously
		/// selected item.  Therefore, the calling function should handle this case or
		/// risk having the selection change by more than one cell in any direction.
		/// </summary>
		/// <param name="newIndex">The index of the item to make current</param>
		protected void ChangeSelectedIndex(int newIndex)
		{
			if (newIndex == _selectedIndex)
				return;

			if (newIndex < 0) 
			{
				newIndex = 0;
			}

			if (newIndex > _items.Count - 1)
			{
				newIndex = _items.Count - 1;
			}

			try
			{
				GridItem item = (GridItem) _items[_selectedIndex];
				item.Selected = false;

				_selectedIndex = newIndex;

				item = (GridItem) _items[_selectedIndex];
				item.Selected = true;
			}
			catch ( Exception )
			{
				// on an unknown/unfound problem, revert to first grid item
				if (_items.Count > 0)
				{
					_selectedIndex = 0;
				}
				else
				{
					return;
				}
			}

			if (!(_selectedIndex >= FirstIndex && _selectedIndex <= LastIndex))
				EnsureSelectedIndexVisible();

			UpdateScrollBar();

			RaiseSelectedEvent();
		}

		/// <summary>
		/// Overides this method to determine if the scroll bar should be visible or not.
		/// </summary>
		/// <returns>True if the scroll bar should be visible, false if not.</returns>
		protected virtual bool ScrollBarNeeded()
		{
			return Count > HorizontalItems * VerticalItems;
		}

		/// <summary>
		/// Overide this method to do whatever is necessary to update the scroll bar after the
		/// grid has changed.
		/// </summary>
		protected virtual void UpdateScrollBar()
		{
			if (_scrollBar == null) 
				return;

			if (!ScrollBarNeeded())
			{
				_scrollBar.Visible = false;
				return;
			}

			_scrollBar.Maximum = TotalRows - 1;
			_scrollBar.Minimum = 0;
			_scrollBar.LargeChange = VerticalItems;
			_scrollBar.Value = SelectedRow;
			_scrollBar.Visible = true;
		}

		/// <summary>
		/// This method should be called after the grid has been changed to redo the 
		/// layout of the grid items.
		/// </summary>
		private void Rebuild()
		{
			int xOffset = 0;
			int xWidth = Bounds.Width;

			if (ScrollBarNeeded())
			{
				if (_scrollBar.Bounds.X < Bounds.Width / 2)
				{
					// Scroll bar is on the left.  Shift grid items right, and decrease their
					// total width.
					xOffset += _scrollBar.Bounds.Right;
					xWidth -= _scrollBar.Bounds.Right;
				}
				else
				{
					// Scroll bar is on the right, just shrink grid items width
					xWidth -= Bounds.Width - _scrollBar.Bounds.X;	
				}
			}

			// width of item to show compensates for _ITEM_SCALING_FACTOR of selected item
			int newItemWidth = (int) (xWidth / HorizontalItems / _ITEM_SCALING_FACTOR);

			for (int currentIndex = 0; currentIndex < _items.Count; currentIndex++)
			{
				GridItem item = (GridItem) _items[currentIndex];
				int visualIndex = currentIndex - FirstIndex;

				// positions the grid items in the proper location
				Rectangle newPosition;
				if (visualIndex >= 0)
				{
					newPosition = new Rectangle( 
						xOffset + (int) ((visualIndex % HorizontalItems) * newItemWidth * _ITEM_SCALING_FACTOR),
						(int) ((visualIndex / HorizontalItems) * ItemHeight * _ITEM_SCALING_FACTOR),
						newItemWidth, ItemHeight);
				}
				else
				{
					newPosition = new Rectangle(
						xOffset + (int) ((HorizontalItems - Math.Abs((visualIndex + 1) % HorizontalItems) - 1) * newItemWidth * _ITEM_SCALING_FACTOR),
						(int) (((visualIndex - HorizontalItems + 1)/ HorizontalItems) * ItemHeight *_ITEM_SCALING_FACTOR),
						newItemWidth, ItemHeight);
				}

				if (currentIndex < FirstIndex || currentIndex > LastIndex)
					item.FadeOut(DefaultFadeOutTicks);
				else
					item.FadeIn(DefaultFadeOutTicks);
				
				item.Bounds = newPosition;
				item.Selected = (currentIndex == SelectedIndex);
			}

			UpdateScrollBar();
		}

		/// <summary>
		/// Changes <see cref="FirstIndex"/> so that the current <see cref="SelectedIndex"/> 
		/// is shown.
		/// </summary>
		private void EnsureSelectedIndexVisible()
		{
			if (SelectedIndex >= FirstIndex && SelectedIndex <= LastIndex)
				return;

			int firstIndex = FirstIndex;
			int lastIndex = LastIndex;
			
			if (SelectedIndex > LastIndex)
			{
				do
				{
					firstIndex += HorizontalItems;
					lastIndex += HorizontalItems ;

					if (SelectedIndex >= firstIndex && SelectedIndex <= lastIndex)
					{
						FirstIndex = firstIndex;
						return;
					}
				}
				while (lastIndex <= _items.Count-1);
			}
			else
			{
				do
				{
					firstIndex -= HorizontalItems;
					lastIndex -= HorizontalItems ;

					if (SelectedIndex >= firstIndex && SelectedIndex <= lastIndex)
					{
						FirstIndex = firstIndex;
						return;
					}
				}
				while (firstIndex >= 0);
			}
		}

		/// <summary>
		/// Override the SetBoundsCore to set the bounds of the scroll bar
		/// as proportional to its parent's width.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			_scrollBar.Bounds = new Rectangle((int)(.95 * width),0, (int)(.05 * width), height);
			base.SetBoundsCore(x,y,width,height);
			lock (this)
			{
				_mustRebuild = true;
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Called by the parent class to pass key events down to this component.
		/// </summary>
		/// <param name="sender">Object that raised this event.</param>
		/// <param name="e">Key event args.</param>
		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (_pageUpKeys.Contains(e.KeyData))
			{
				if (SelectedIndex >= FirstIndex + HorizontalItems)
				{
					// All we need to do is move the selected index.
					// This delta will still leave it on the current screen
					ChangeSelectedIndex(FirstIndex + (SelectedIndex % HorizontalItems));
				}
				else if (FirstIndex > 0)
				{
					// Move up a page:
					// - All we need is to move the selection and the offset
					if (FirstIndex - HorizontalItems * VerticalItems >= 0)
					{
						FirstIndex -= (HorizontalItems * VerticalItems);
						ChangeSelectedIndex(SelectedIndex - (HorizontalItems * VerticalItems));
					}
						// - Current selection and offset are too close to the beginning
					else
					{
						ChangeSelectedIndex(SelectedIndex % HorizontalItems);
						FirstIndex = 0;
					}
				}
				e.Handled = true;
			}
			
			if (_pageDownKeys.Contains(e.KeyData))
			{
				if (SelectedIndex < FirstIndex + (HorizontalItems * (VerticalItems-1)))
				{
					if (FirstIndex + (HorizontalItems * (VerticalItems-1)) + (SelectedIndex % HorizontalItems) < _items.Count)
					{
						ChangeSelectedIndex(FirstIndex + (HorizontalItems * (VerticalItems -1)) + (SelectedIndex % HorizontalItems));
					}
					else
					{
						ChangeSelectedIndex(LastIndex - (LastIndex % HorizontalItems)
							+ Math.Min(LastIndex % HorizontalItems, SelectedIndex % HorizontalItems ));
					}
				}
				else if (LastIndex < _items.Count -1)
				{
					if (LastIndex + HorizontalItems*VerticalItems < _items.Count)
					{
						FirstIndex += (HorizontalItems * VerticalItems);
						ChangeSelectedIndex(SelectedIndex + (HorizontalItems * VerticalItems));
					}
					else
					{
						FirstIndex = (_items.Count-1) - ((_items.Count-1) % HorizontalItems) - HorizontalItems * (VerticalItems -1);
						ChangeSelectedIndex(LastIndex - (LastIndex % HorizontalItems)
							+ Math.Min((_items.Count-1) % HorizontalItems, SelectedIndex % HorizontalItems ));
					}
				}
				e.Handled = true;
			}

			if (_upKeys.Contains(e.KeyData))
			{
				if (SelectedIndex - HorizontalItems >= 0)
				{
					ChangeSelectedIndex(_selectedIndex - HorizontalItems);

					if (SelectedIndex < FirstIndex)
						FirstIndex -= HorizontalItems;

					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
				}
				else
				{
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				}

				e.Handled = true;
			}

			if (_downKeys.Contains(e.KeyData))
			{
				if (SelectedIndex + HorizontalItems < _items.Count)
				{
					ChangeSelectedIndex(_selectedIndex + HorizontalItems);

					if (SelectedIndex > LastIndex)
						FirstIndex += HorizontalItems;

					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
				}
				else if (LastIndex < _items.Count - 1)
				{
					FirstIndex += HorizontalItems;
					ChangeSelectedIndex(_items.Count - 1);
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
				}
				else
				{
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				}
				e.Handled = true;
			}

			if (_leftKeys.Contains(e.KeyData))
			{
				if (SelectedIndex > 0)
				{
					ChangeSelectedIndex(_selectedIndex - 1);

					if (SelectedIndex < FirstIndex)
						FirstIndex -= HorizontalItems;

					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
				}
				else
				{
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				}
				e.Handled = true;
			}

			if (_rightKeys.Contains(e.KeyData))
			{
				if (SelectedIndex < _items.Count - 1)
				{
					ChangeSelectedIndex(_selectedIndex + 1);

					if (SelectedIndex > LastIndex)
						FirstIndex += HorizontalItems;

					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
				}
				else
				{
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				}
				e.Handled = true;
			}

			if (_executeKeys.Contains(e.KeyData))
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
				RaiseExecutedEvent();
				e.Handled = true;
			}

			if (_playKeys.Contains(e.KeyData))
			{
				e.Handled = RaisePlayedEvent();
				if (e.Handled)
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
			}
			else if (!e.Handled)
				base.OnKeyDown (sender, e);
		}

		/// <summary>
		/// Called by the parent class to pass mousewheel events down to this component.
		/// </summary>
		/// <param name="sender">Object that raised this event.</param>
		/// <param name="e">Mousewheel event args.</param>
		public override void OnMouseWheel(object sender, MouseEventArgs e)
		{
			// A positive delta moves the selection up a row, otherwise down a row
			if (e.Delta > 0)
			{
				if (SelectedIndex - HorizontalItems >= 0)
				{
					ChangeSelectedIndex(_selectedIndex - HorizontalItems);

					if (SelectedIndex < FirstIndex)
						FirstIndex -= HorizontalItems;

					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
				}
				else
				{
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				}
			}
			else 
			{
				if (SelectedIndex + HorizontalItems < _items.Count)
				{
					ChangeSelectedIndex(_selectedIndex + HorizontalItems);

					if (SelectedIndex > LastIndex)
						FirstIndex += HorizontalItems;

					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
				}
				else if (LastIndex < _items.Count - 1)
				{
					FirstIndex += HorizontalItems;
					ChangeSelectedIndex(_items.Count - 1);
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
				}
				else
				{
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				}
			}
		}

		/// <summary>
		/// Called by the parent class to pass MouseMove events down to this component.
		/// </summary>
		/// <param name="sender">Object that raised this event.</param>
		/// <param name="e">Mouse move event args.</param>
		public override void OnMouseMove(object sender, MouseEventArgs e)
		{
			base.OnMouseMove (sender, e);
			
			if (_mouseDownItem != -1)
				return;

			Point clientFormPosition = PointToClient(new Point(e.X, e.Y));

			for (int i = 0; i < _items.Count; i++)
			{
				GridItem gridItem = (GridItem) _items[i];

				if (gridItem.Contains(clientFormPosition) && gridItem.Visible)
				{
					ChangeSelectedIndex(i);
					break;
				}
			}
		}

		/// <summary>
		/// Called by the parent class to pass up all MouseDown events down to this component.
		/// </summary>
		/// <param name="sender">Object that raised this event.</param>
		/// <param name="e">Mouse event args.</param>
		public override void OnMouseDown(object sender, MouseEventArgs e)
		{
			base.OnMouseDown(sender, e);
			
			// Only the left mouse button selects an item
			if (e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				Point clientFormPosition = PointToClient(new Point(e.X, e.Y));

				for (int i = 0; i < _items.Count; i++)
				{
					GridItem gridItem = (GridItem) _items[i];

					if (gridItem.Contains(clientFormPosition) && gridItem.Visible)
					{
						_mouseDownItem = i;
						ChangeSelectedIndex(i);
						Capture = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Called by the parent class to pass up all MouseUp events down to this component.
		/// </summary>
		/// <param name="sender">Object that raised this event.</param>
		/// <param name="e">Mouse event args.</param>
		public override void OnMouseUp(object sender, MouseEventArgs e)
		{
			base.OnMouseUp(sender, e);
			
			// Only handle the Left mouse button clicks.
			if (e.Button != System.Windows.Forms.MouseButtons.Left)
				return;

			if (_mouseDownItem == -1)
				return;

			Point clientFormPosition = PointToClient(new Point(e.X, e.Y));

			int mouseUpItem = -1;
			GridItem gridItem = null;
			for (int i = 0; i < _items.Count; i++)
			{
				gridItem = (GridItem) _items[i];

				if (gridItem.Contains(clientFormPosition) && gridItem.Visible)
				{
					mouseUpItem = i;
					ChangeSelectedIndex(i);
					break;
				}
			}

			// Execute an item if mouse is clicked AND released on the same item
			if (mouseUpItem == _mouseDownItem)
			{
				RaiseExecutedEvent();
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
			}

			_mouseDownItem = -1;
			Capture = false;
		}


		/// <summary>
		/// Does per-frame application logic.
		/// </summary>
		/// <param name="currentTime">Time the current frame started to be processed.</param>
		public override void FrameMove(DateTime currentTime)
		{
			lock (this)
			{
				if (_mustRebuild)
				{
					_mustRebuild = false;
					Rebuild();
				}
			}

			// Must call the base last, because it does animation update
			// (alpha fading in, etc)
			base.FrameMove (currentTime);
		}

		/// <summary>
		/// Handles scroll bar events.
		/// </summary>
		/// <param name="sender">Object that raised this event.</param>
		/// <param name="args">Scroll event args.</param>
		private void OnScrollBarScroll(object sender, ScrollEventArgs args)
		{
			int newIndex = (int) (args.NewValue * HorizontalItems);
			int selectedPosition = SelectedColumn;

			if (selectedPosition != 0)
			{
				newIndex += selectedPosition;
				for(;newIndex >= _items.Count; newIndex--);
			}

			ChangeSelectedIndex(newIndex);
		}

		#endregion

		#region Event Raisers

		/// <summary>
		/// Raises the grid selected event
		/// </summary>
		protected virtual void RaiseSelectedEvent()
		{
			if (Selected == null) 
				return;

			GridEventArgs gea = new GridEventArgs(SelectedIndex, _items.Count);
			Selected(this, gea);
		}

		/// <summary>
		/// Raises the grid played event
		/// </summary>
		protected virtual bool RaisePlayedEvent()
		{
			if (Played == null)
				return false;

			GridEventArgs gea = new GridEventArgs(SelectedIndex, _items.Count);
			Played(this, gea);
			return gea.Handled;
		}

		/// <summary>
		/// Raises the grid executed event
		/// </summary>
		protected virtual void RaiseExecutedEvent()
		{
			if (Executed == null) 
				return;

			GridEventArgs gea = new GridEventArgs(SelectedIndex, _items.Count);
			Executed(this, gea);
		}

		#endregion
}
}
