/*
 * A horizontal value picker built from a left button, a right button and a HorizontalList between
 * them, scrolling with optional wrap. In Selector mode the arrows are visible, and the toggle key
 * or a click in the list area scrolls right. In Button mode the arrows are hidden, and the toggle
 * key or an activated item plays the select sound and raises Click. The list's selection changes
 * are re-raised as this control's SelectedIndexChanged. Values are matched as strings against each
 * SelectorItem's Value.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.ViewScape.Widgets
{
	public class Selector : AnimationWindow 
	{
		private enum SelectorMode
		{
			Selector, Button
		}

		private Button _leftButton;
		private Button _rightButton;
		private HorizontalList _horizontalList;

		// Selector Variables
		private bool _wrap;
		private Selector.SelectorMode _mode;

		/// <summary>
		/// These lists are matched against KeyEventArgs.KeyData, which includes modifier keys, so
		/// Shift+Left does not match a plain Left entry.
		/// </summary>
		private ArrayList _leftKeys = new ArrayList();
		private ArrayList _rightKeys = new ArrayList();
		private ArrayList _toggleKeys = new ArrayList();

        public Selector()
		{
			_leftButton = new Button();
			_leftButton.Click +=new EventHandler(leftButton_Clicked);
			Add(_leftButton);
			_rightButton = new Button();
			_rightButton.Click +=new EventHandler(rightButton_Clicked);
			Add(_rightButton);
			_horizontalList = new HorizontalList();
			_horizontalList.SelectedIndexChanged += new EventHandler(HorizontalList_SelectedIndexChanged);
			_horizontalList.ItemActivated += new ItemActivatedEventHandler(HorizontalList_ItemActivated);
			Add(_horizontalList);
			_horizontalList.Focus();

			_mode = Selector.SelectorMode.Selector;
			_wrap = true;

			// Return starts as the only toggle key, and the left and right lists start as copies
			// of the shared GlobalKeys lists.
			_toggleKeys.Add((Keys)Enum.Parse(typeof(Keys), "Return"));
			_leftKeys.AddRange(GlobalKeys.Left);
			_rightKeys.AddRange(GlobalKeys.Right);

			// A derived class's constructor body runs after this one, so skin defaults are applied
			// here only for an exact Selector.
			if(this.GetType() == typeof(Selector))
			{
				ApplyDefaults();
			}
        }
		[DefaultSkinnable]
		public bool Wrap
		{
			get{return _wrap;}
			set{_wrap = value;}
		}
		[DefaultSkinnable]
		public Color DefaultTextColor
		{
			get{return this._horizontalList.DefaultItemTextColor;}
			set{this._horizontalList.DefaultItemTextColor = value;}
		}
		[DefaultSkinnable]
		public Color HighlightTextColor
		{
			get{return this._horizontalList.HighlightItemTextColor;}
			set{this._horizontalList.HighlightItemTextColor = value;}
		}
		[DefaultSkinnable]
		public string DefaultItemImage
		{
			get{return this._horizontalList.DefaultItemImage;}
			set{this._horizontalList.DefaultItemImage = value;}
		}
		[DefaultSkinnable]
		public string HighlightItemImage
		{
			get{return this._horizontalList.HighlightItemImage;}
			set{this._horizontalList.HighlightItemImage = value;}
		}
		[DefaultSkinnable]
		public double DefaultItemTextHeightPercent
		{
			get{return this._horizontalList.DefaultItemTextHeightPercent;}
			set{this._horizontalList.DefaultItemTextHeightPercent = value;}
		}
		public EllipsesFormat DefaultItemEllipses
		{
			get{return this._horizontalList.DefaultItemEllipses;}
			set{this._horizontalList.DefaultItemEllipses = value;}
		}
		public bool Button
		{
			get
			{
				if(_mode == Selector.SelectorMode.Button)
					return true;
				else 
					return false;
			}
			set
			{
				// SetButtonMode always runs first, so assigning false passes through Button mode
				// and ends in Selector mode with both arrows visible.
				SetButtonMode();
				if(value == false)
					SetSelectorMode();
			}
		}
		public string SelectedName
		{
			get
			{
				SelectorItem sItem = (SelectorItem)_horizontalList.SelectedItem;
				if(sItem == null)
					return string.Empty;
				else
					return sItem.Text;
            }
		}
		public string SelectedValue
		{
			get
			{
				SelectorItem sItem = (SelectorItem)_horizontalList.SelectedItem;
				if(sItem==null)
					return string.Empty;
				else
					return sItem.Value as string;
			}
			set
			{
				// Selects the first item whose Value, read as a string, equals the given value;
				// with no match the current selection stays. Every item must be a SelectorItem or
				// the cast throws.
				for(int i = 0; i < _horizontalList.Items.Count ; i++)
				{
					SelectorItem tmp = (SelectorItem)_horizontalList.Items[i];
					string tmpVal = tmp.Value as string;
					if(tmpVal==value)
					{
						_horizontalList.SelectedIndex = i;
						return;
					}
				}
			}
		}
		public int SelectedIndex
		{
			get{return this._horizontalList.SelectedIndex;}
			set{this._horizontalList.SelectedIndex = value;}
		}
		public SelectorItem SelectedItem
		{
			get{return this._horizontalList.SelectedItem as SelectorItem;}
			set{this._horizontalList.SelectedItem = value;}
		}
		public int Count
		{
			get{return this._horizontalList.Items.Count;}
		}
		[DefaultSkinnable]
		public Button LeftButton
		{
			get{return this._leftButton;}
		}
		[DefaultSkinnable]
		public Button RightButton
		{
			get{return this._rightButton;}
		}
		public string LeftKeys
		{
			// The field is replaced by what InputHelpers.ParseKeys returns when given the current
			// list and the string; these key properties have no getter.
			set{this._leftKeys = InputHelpers.ParseKeys(_leftKeys,value);}
		}
		public string RightKeys
		{
			set{this._rightKeys = InputHelpers.ParseKeys(_rightKeys,value);}
		}
		public string ToggleKeys
		{
			set{this._toggleKeys = InputHelpers.ParseKeys(_toggleKeys,value);}
		}
		public void ScrollLeft()
		{
			this._horizontalList.ScrollLeft(_wrap);
		}
		public void ScrollRight()
		{
			this._horizontalList.ScrollRight(_wrap);
		}
		public void AddSelectorItem(SelectorItem item)
		{
			this._horizontalList.AddItem(item);
		}
		public void AddSelectorItem(string name,string valueIn)
		{
			SelectorItem item = new SelectorItem(name,valueIn);
			// Items added by name and value get no images and centred text.
			item.DefaultImage = "";
			item.HighlightImage = item.DefaultImage;
			item.HorizontalAlign = HAlignment.Center;
			this.AddSelectorItem(item);
		}
		public void Clear()
		{
			this._horizontalList.Clear();
		}
		public bool HasValue(string valueIn)
		{
			for(int i = 0; i < _horizontalList.Items.Count ; i++)
			{
				SelectorItem tmp = (SelectorItem)_horizontalList.Items[i];
				string tmpVal = tmp.Value as string;
				if(tmpVal==valueIn)
				{
					return true;
				}
			}
			return false;
		}
		public void SetButtonMode()
		{
			this._leftButton.Visible = false;
			this._rightButton.Visible = false;
			this._mode = Selector.SelectorMode.Button;
		}
		public void SetSelectorMode()
		{
			this._leftButton.Visible = true;
			this._rightButton.Visible = true;
			this._mode = Selector.SelectorMode.Selector;
			
		}
		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			// The toggle branch does not return, so a key that is also in the left or right list
			// is handled again below.
			if(this._toggleKeys.Contains(e.KeyData))
			{
				if(this._mode == Selector.SelectorMode.Selector)
				{
					ScrollRight();
					e.Handled = true;
				}
				else if(this._mode == Selector.SelectorMode.Button)
				{
					// This is the Enter or Space - toggle case
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
					this.RaiseClickEvent();
					e.Handled = true;			
				}
			}
			// Left and right keys stop here and never reach the base handler; any other key falls
			// through to it.
			if(this._leftKeys.Contains(e.KeyData) )
			{
				ScrollLeft();
				e.Handled = true;
				return;
			}
			if(this._rightKeys.Contains(e.KeyData) )
			{
				ScrollRight();
				e.Handled = true;
				return;
			}
			base.OnKeyDown(sender,e);
		}
		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			base.SetBoundsCore (x, y, width, height);
			// Arrows are squares one third of the height. For width 300 and height 90: size 30,
			// left button at (0,30) and right button at (270,30), both 30×30; the list sits at x
			// 30+15=45, y 9, 210 wide and 72 high.
			int size = height / 3;
			this._leftButton.Bounds = new Rectangle(0,height/3,size,size);
			this._rightButton.Bounds = new Rectangle(width-size,height/3,size,size);
			this._horizontalList.Bounds = new Rectangle(this._leftButton.Bounds.Right + size/2,height/10,width-3*size,height*4/5);

		}

		// Mouse
		public override void OnMouseDown(object sender, MouseEventArgs e)
		{
			// Other buttons, and Button mode, get the default handling; in Button mode no capture
			// is taken, so a release does not scroll.
			if(e.Button != MouseButtons.Left || Button == true)
			{
				base.OnMouseDown(sender,e);
				return;
			}
			Point loc = this.PointToClient(new Point(e.X,e.Y));
			Window mHit = GetChildAtPoint(loc);
			if(mHit == _leftButton || mHit == _rightButton)
			{
				base.OnMouseDown(sender,e);
			}
			else
			{
				// capture so we can scroll right
				this.Capture = true;
			}

			
		}
		public override void OnMouseUp(object sender, MouseEventArgs e)
		{
			if(e.Button != MouseButtons.Left)
			{
				base.OnMouseUp(sender,e);
				return;
			}

			Point loc = this.PointToClient(new Point(e.X,e.Y));
			Window mHit = GetChildAtPoint(loc);
			// && binds tighter than ||, so a hit on the left button reaches the base handler
			// whatever Capture is, while a hit on the right button reaches it only without
			// capture.
			if(mHit == _leftButton || mHit == _rightButton && Capture == false)
			{
				base.OnMouseUp (sender, e);
			}
			else if(Capture == true && mHit != _leftButton  && mHit != _rightButton)
			{
				// Capture is released here after the single scroll; a captured release over an
				// arrow button leaves it set.
				ScrollRight();
				Capture = false;
			}

		}
		
		public override void OnMouseOut(object sender, MouseEventArgs e)
		{
			base.OnMouseOut (sender, e);
		}

		private void leftButton_Clicked(object sender,EventArgs e)
		{
			ScrollLeft();
		}
		private void rightButton_Clicked(object sender, EventArgs e)
		{
			ScrollRight();
		}
		private void HorizontalList_SelectedIndexChanged(object sender, EventArgs e)
		{
			RaiseSelectedIndexChangedEvent();
		}
		private void HorizontalList_ItemActivated(object sender, ItemActivatedArgs e)
		{
			// Item activation raises Click only in Button mode; in Selector mode it is ignored.
			if(this._mode == Selector.SelectorMode.Button)
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
				RaiseClickEvent();
			}
		}
		public event EventHandler Click;
		public event EventHandler SelectedIndexChanged;

		protected void RaiseSelectedIndexChangedEvent()
		{
			// The delegate is copied to a local first so that a handler removed between the null
			// check and the call cannot cause a null invocation.
			EventHandler se = this.SelectedIndexChanged;
			if(se != null)
				se(this, EventArgs.Empty);
		}
		protected void RaiseClickEvent()
		{
			EventHandler se = this.Click;
			if(se != null)
				se(this, EventArgs.Empty);
		}
	}
}
