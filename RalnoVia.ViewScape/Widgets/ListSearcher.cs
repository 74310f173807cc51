/*
 * Provides a modal search popup: a text entry filters a caller-supplied string array by
 * case-insensitive substring match and shows the hits in a list, reporting the outcome through the
 * Cancel and ItemSelected events. StartSearch stores the array, clears the entry and the list, and
 * shows the window. Each text change reruns SearchItems over that array and rebuilds the list, and
 * every row carries its index into the array. Accepting the text or activating a row raises
 * ItemSelected, and the Cancel keys or the Back message raise Cancel.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Collections;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.Menus;
using RalnoVia.ViewScape.Util;

namespace RalnoVia.ViewScape.Widgets
{
	public class ListSearcher : AnimationWindow
	{
		// ----------------------------------------------------
		// constructors
		// ----------------------------------------------------
		public ListSearcher()
		{
			_textEntry = new TextEntry();
			Add( _textEntry );
			_textEntry.Focus();
			_textEntry.Changed += new EventHandler( OnTextChanged );
			_textEntry.Accept  += new EventHandler( OnTextAccept );

			_results = new TextList();
			Add( _results );
			_results.ItemActivated += new ItemActivatedEventHandler( OnResultItemActivated );

			Modal = true;
		}

		// ----------------------------------------------------
		// public stuffs
		// ----------------------------------------------------
		public TextEntry TextEntry
		{
			get { return _textEntry; }
		}

		public TextList Results
		{
			get { return _results; }
		}

		public int SelectedItem
		{
			get
			{
				TextListItem selectedItem = _results.SelectedItem;
				if( selectedItem == null )
					return -1;
				// Value holds the index stored in OnTextChanged, so this is the position in the
				// array given to StartSearch, not the row number in the list.
				return (int)selectedItem.Value;
			}
		}

		public event EventHandler Cancel;
		public event EventHandler ItemSelected;

		public void StartSearch( IStringList list )
		{
			if( list == null )
				throw new ArgumentNullException( "list" );

			string[] items = list.Strings;
			// A null Strings array returns quietly, while a null list throws.
			if( items == null )
				return;

			StartSearch( items );
		}

		public void StartSearch( string[] items )
		{
			if( items == null )
				throw new ArgumentNullException( "items" );

			// An empty array leaves the window hidden and keeps any earlier _items.
			if( items.Length == 0 )
				return;

			// _items must be set before any text change, because OnTextChanged and SearchItems
			// index into it without checks.
			_items = items;

			_textEntry.Text = string.Empty;
			_textEntry.Focus();
			_results.Clear();

			BringToFront();
			Visible = true;
		}

		public override void OnKeyDown( object sender, KeyEventArgs e )
		{
			// The first cancel key from the result list only returns focus to the entry; a cancel
			// key while the entry has focus raises Cancel.
			if( GlobalKeys.Cancel.Contains( e.KeyData ) )
			{
				if( _textEntry.IsFocused() )
					RaiseCancelEvent();
				else
					_textEntry.Focus();
				e.Handled = true;
				return;
			}

			// Tab toggles focus between the entry and the results.
			if( e.KeyCode == Keys.Tab )
			{
				if( _textEntry.IsFocused() )
					_results.Focus();
				else
					_textEntry.Focus();
				e.Handled = true;
				return;
			}

			base.OnKeyDown( sender, e );
		}

		public override void OnSSMsg( SSMsgEvent msg )
		{
			base.OnSSMsg( msg );
			if( msg.Handled )
				return;

			// While hidden, Back is left unhandled so other windows can still act on it.
			if( !IsWindowShown() )
				return;

			if( msg.Message == SSMsg.Back )
			{
				RaiseCancelEvent();
				msg.Handled = true;
			}
		}

		// ----------------------------------------------------
		// privates
		// ----------------------------------------------------
		private TextEntry _textEntry;
		private TextList _results;
		private string[] _items;

		private void OnTextChanged( object sender, EventArgs e )
		{
			// An empty entry yields no indices, so clearing the text empties the list.
			int[] resultIndices = SearchItems( _textEntry.Text );
			_results.Clear();
			for( int i = 0; i < resultIndices.Length; i++ )
			{
				string item = _items[resultIndices[i]];
				if( item == null || item == string.Empty )
					continue;
				// Each row keeps its _items index as its value so SelectedItem can map back to the
				// source array.
				_results.AddItem( new TextListItem( item, resultIndices[i] ) );
			}
		}

		private void OnTextAccept( object sender, EventArgs e )
		{
			// Enter acts on the hit count: none raises Cancel, exactly one raises ItemSelected at
			// once, and more moves focus to the list so the user can pick one.
			if( _results.Items.Count == 0 )
			{
				RaiseCancelEvent();
				return;
			}
			else if( _results.Items.Count == 1 )
			{
				RaiseItemSelectedEvent();
				return;
			}
			else
				_results.Focus();
		}

		private void OnResultItemActivated( object sender, ItemActivatedArgs e )
		{
			TextListItem item = _results.Items[e.ActivatedIndex] as TextListItem;
			if( item == null )
				return;

			RaiseItemSelectedEvent();
			// The list is cleared after the handlers run, so SelectedItem must be read inside the
			// ItemSelected handler.
			_results.Clear();
		}

		private int[] SearchItems( string s )
		{
			if( s == null || s == string.Empty )
				return new int[0];
			ArrayList indices = new ArrayList();
			// Matching uses the current culture with IgnoreCase, so "mus" finds both "Music" and
			// "Hummus".
			CompareInfo compareInfo = System.Globalization.CultureInfo.CurrentCulture.CompareInfo;
			for( int i = 0; i < _items.Length; i++ )
			{
				string item = _items[i];
				if( item == null || compareInfo.IndexOf( item, s, CompareOptions.IgnoreCase ) == -1 )
					continue;
				indices.Add( i );
			}
			// The boxed ints are turned into an int[] in ascending array order.
			return (int[])indices.ToArray( typeof( int ) );
		}

		private void RaiseCancelEvent()
		{
			if( Cancel != null )
				Cancel( this, EventArgs.Empty );
		}

		private void RaiseItemSelectedEvent()
		{
			if( ItemSelected != null )
				ItemSelected( this, EventArgs.Empty );
		}
	}
}
