using System;
using System.Collections;
using System.Windows.Forms;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Services;
using Microsoft.DirectX;
using RalnoVia.ViewScape.Input;


namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// Represents a RalnoVia radio button (set).
	/// </summary>
	/// <remarks>
	/// <para>RadioButtonGroup window objects are used to provide a list of objects, all of
	/// which are exclusively checkable (meaning that only one of the items in the group can
	/// be checked at a time).</para>
	/// <para>Individual items are set in the skin file as follows: <example>
	/// <code>&lt;Window Type="RadioButton" 
	///	ID="MyButtons"&gt;
	///	&lt;Items&gt;
	///	&lt;item text="Boo!"/&gt;
	///	&lt;item text="Foo!"/&gt;
	///	&lt;/Items&gt;
	///	&lt;/Window&gt;</code></example>
	/// </para>
	/// </remarks>
	public class RadioButtonGroup : TextList
	{
		/// <summary>
		/// Gets or sets the checked RadioButtonGroupItem (in the set of RadioButtonGroupItems).
		/// </summary>
		/// <remarks>
		/// There are three ways to set which RadioButtonGroupItem is checked;
		/// <list type="bullet">
		/// 	<item><description>Using CheckedItem.</description></item>
		/// 	<item><description>Using the RadioButton.Checked property of a 
		/// RadioButtonGroupItem object.</description></item>
		/// 	<item><description>By positioning your selection using the arrow keys, 
		/// Tab, and/or Space.</description></item>
		/// </list>
		/// </remarks>
		public RadioButtonGroupItem CheckedItem
		{
			get { return _checkedItem; }
			set { UpdateActiveItem(Items.IndexOf(value)); }
		}
		private RadioButtonGroupItem _checkedItem;

		/// <summary>
		/// Adds a RadioButtonGroupItem to the set of RadioButtonGroupItems.
		/// </summary>
		/// <remarks>
		/// RadioButtonGroupItem objects can either be added using this method, or
		/// by simply including RadioButtonGroupItem objects within Items section
		/// of the skinfile.
		/// </remarks>
		/// <param name="item">RadioButtonGroupItem object to add to the RadioButtonGroup.</param>
		public void AddItem(RadioButtonGroupItem item)
		{
			base.AddItem(item);
			item.Check += new EventHandler(OnItemCheck);
			if(item.RadioButton.Checked)
				UpdateActiveItem(Items.IndexOf(item));
		}

		/// <summary>
		/// Gets or sets the selected RadioButtonGroupItem (in the set of RadioButtonGroupItems).
		/// </summary>
		/// <remarks>
		/// <para>The selected item is the one the list selection is on; it is not necessarily
		/// the checked item.</para>
		/// </remarks>
		public new RadioButtonGroupItem SelectedItem
		{
			get 
			{ 
				if(base.SelectedItem != null)
					return base.SelectedItem as RadioButtonGroupItem;
				return null;
			}
			set { base.SelectedItem = value; }
		}

		protected override void RaiseItemActivatedEvent(int index)
		{
			UpdateActiveItem(index);
			base.RaiseItemActivatedEvent (index);
		}

		protected override void RaiseSelectedIndexChangedEvent()
		{
			base.RaiseSelectedIndexChangedEvent();
		}

		protected override void AddChildCore(object child)
		{
			if(child is RadioButtonGroupItem)
			{
				AddItem((RadioButtonGroupItem)child);
			}
			else base.AddChildCore(child);
		}

		private void UpdateActiveItem(int index)
		{
			_checkedItem = null;
			ArrayList list = Items;
			for(int i = 0; i < list.Count; i++)
			{
				RadioButtonGroupItem item = list[i] as RadioButtonGroupItem;
				if(item == null) continue;
				if(i == index)
				{
					item.RadioButton.Checked = true;
					_checkedItem = item;
				}
				else
				{
					item.RadioButton.Checked = false;
				}
			}
		}

		private void OnItemCheck(object sender, EventArgs e)
		{
			UpdateActiveItem(Items.IndexOf(sender));
		}
	}
}
