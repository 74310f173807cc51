/*
 * Defines a text list of OptionListItem rows that turns each row's selector change into a
 * ValueChanged event carrying the row index, its config name and the chosen name and value. Rows
 * added through AddItem or AddChildCore get the list's default and highlight text colours when
 * those are set, and CreateObject also gives new rows the list's images. Changing a colour later
 * repaints the existing rows. Selection changes move focus to the selected row, and a click raises
 * ItemActivated for the current selection.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.ViewScape.Widgets
{
	public class ValueChangedEventArgs : EventArgs
	{
		private int _optionIndex;
		private string _selectedConfigName;
		private string _selectedName;
		private string _selectedValue;

		public ValueChangedEventArgs( int optionIndex, string selectedConfigName, string selectedName, string selectedValue )
		{
			_optionIndex = optionIndex;
			_selectedConfigName = selectedConfigName;
			_selectedName = selectedName;
			_selectedValue = selectedValue;
		}

		public int OptionIndex
		{
			get{ return _optionIndex; }
		}

		public string SelectedConfigName
		{
			get{ return _selectedConfigName; }
		}

		public string SelectedName
		{
			get{ return _selectedName; }
		}

		public string SelectedValue
		{
			get{ return _selectedValue; }
		}
	}

	public class OptionList : TextList
	{
		private Color _defaultOptionsTextColor;
		private Color _highlightOptionsTextColor;

		public OptionList()
		{
			// Color.Empty means "not set": AddItem and CreateObject override item colours only
			// when these differ from it.
			_defaultOptionsTextColor = Color.Empty;
			_highlightOptionsTextColor = Color.Empty;

			if( typeof( OptionList ) == GetType() )
			{
				ApplyDefaults();
			}
		}

		[DefaultSkinnable]
		public Color DefaultOptionsTextColor
		{
			get { return _defaultOptionsTextColor; }
			set
			{
				// Setting an equal value returns early, so the items are not walked again.
				if( _defaultOptionsTextColor == value )
					return;

				_defaultOptionsTextColor = value;
				// Any exception while updating the items is swallowed; the new colour is already
				// stored and later rows still get it.
				try
				{
					foreach( BaseListItem o in Items )
					{
						OptionListItem item = o as OptionListItem;
						if( item != null )
							item.DefaultTextColor = _defaultOptionsTextColor;
					}
				}
				catch
				{}
			}
		}

		[DefaultSkinnable]
		public Color HighlightOptionsTextColor
		{
			get { return _highlightOptionsTextColor; }
			set
			{
				if( _highlightOptionsTextColor == value )
					return;

				_highlightOptionsTextColor = value;
				try
				{
					foreach( BaseListItem o in Items )
					{
						OptionListItem item = o as OptionListItem;
						if( item != null )
							item.HighlightTextColor = _highlightOptionsTextColor;
					}
				}
				catch
				{}
			}
		}

		public override int SelectedIndex
		{
			get { return base.SelectedIndex; }
			set
			{
				// Focus moves only when the index actually changes; setting 2 while 2 is selected
				// leaves focus where it is.
				int prev = SelectedIndex;
				base.SelectedIndex = value;
				if( prev != SelectedIndex )
				{
					OptionListItem selected = Items[SelectedIndex] as OptionListItem;
					if( selected != null )
						selected.Focus();
				}
			}
		}


		protected override void AddChildCore( object child )
		{
			// Option rows go through AddItem so they get event wiring and colours; anything else
			// goes to the base.
			OptionListItem item = child as OptionListItem;
			if( item != null )
			{
				AddItem( item );
				return;
			}

			base.AddChildCore( child );
		}

		public void AddItem( OptionListItem item )
		{
			// The handlers are attached on every call, so adding the same item twice makes it
			// raise ValueChanged twice.
			item.SelectorValueChanged += new SelectorValueChangedEventHandler( Item_SelectorValueChanged );
			item.Click += new EventHandler(Item_Click);

			if( _defaultOptionsTextColor != Color.Empty )
				item.DefaultTextColor = _defaultOptionsTextColor;
			if( _highlightOptionsTextColor != Color.Empty )
				item.HighlightTextColor = _highlightOptionsTextColor;

			base.AddItem( item );
			// The first row added takes focus, so a new list has a focused row before any
			// selection change.
			if( Items.Count == 1 )
				item.Focus();
		}

		public event ValueChangedEventHandler ValueChanged;

		protected override void RaiseSelectedIndexChangedEvent()
		{
			base.RaiseSelectedIndexChangedEvent ();
			
			// A non-option row at the selection is skipped without moving focus.
			OptionListItem selectedItem = Items[SelectedIndex] as OptionListItem;
			if( selectedItem == null )
				return;

			selectedItem.Focus();
		}

		protected void RaiseValueChangedEvent( object sender, SelectorValueChangedEventArgs args )
		{
			if( ValueChanged == null )
				return;

			OptionListItem o = sender as OptionListItem;
			if( o == null )
				return;

			ValueChangedEventArgs valueChangedArgs;
			// The index is looked up when the event is raised, so it reflects the row's current
			// position.
			int index = Items.IndexOf( o );
			valueChangedArgs = new ValueChangedEventArgs( index, o.ConfigName, args.SelectedName, args.SelectedValue );
			ValueChanged( this, valueChangedArgs );
		}

		private void Item_SelectorValueChanged( object sender, SelectorValueChangedEventArgs args )
		{
			RaiseValueChangedEvent( sender, args );
		}

		private void Item_Click( object sender, EventArgs e )
		{
			// Activation uses the current SelectedIndex, not the sender's position.
			RaiseItemActivatedEvent( SelectedIndex );
		}

		public override object CreateObject( System.Type type )
		{
			// Only OptionListItem creation is handled here; other types fall through to the base.
			if( typeof( OptionListItem ) != type )
			{
				return base.CreateObject( type );
			}

			//
			// Check for defaults
			//
			OptionListItem item = new OptionListItem();
			if( DefaultItemImage != null )
			{
				item.DefaultImage = DefaultItemImage;
			}

			if( DefaultOptionsTextColor != Color.Empty )
			{
				item.DefaultTextColor = DefaultOptionsTextColor;
			}

			if( HighlightItemImage != null )
			{
				item.HighlightImage = HighlightItemImage;
			}

			if( HighlightOptionsTextColor != Color.Empty )
			{
				item.HighlightTextColor = HighlightOptionsTextColor;
			}

			return item;
		}
	}
}
