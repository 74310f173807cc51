using System;
using System.Drawing;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Services;


namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// Contains an individually selectable item to be added to a RalnoVia RadioButtonGroup window.
	/// </summary>
	/// <remarks>
	/// <para>RadioButtonGroupItem objects are used to contain items for selection; the class is 
	/// fully skinnable.  See the <see cref="TextListItem"/> reference for a full list of properties 
	/// available in its skinnable form.</para>
	/// <para>RalnoVia's group buttons also work similarly to radio buttons as you may know
	/// them from, for instance, Windows or HTML; check one, and the group defaults to that 
	/// checked button, and only that one, until another is requested to be checked.</para>
	/// <para>See the reference section for RadiobuttonGroup for implementation details and 
	/// examples.  Note that the item does have its own properties separate from 
	/// <see cref="TextListItem"/>:</para>
	/// <list type="table">
	/// 	<item>
	/// 		<term><b>RadioButtonPadding</b></term>
	/// 		<description><para>Specifies how far the <see cref="RadioButton"/> window sits from
	/// 		the edges of the borders, top and bottom; 0.3 is the default.</para>
	/// 		<para>Note that the RadioButton will appear only on the left side, vertically 
	/// 		centered.  The text of the TextListItem indicates the item's content.</para></description>
	/// 	</item>
	/// 	<item>
	/// 		<term><b>Checked</b></term>
	/// 		<description>Specifies whether this <see cref="RadioButtonGroupItem"/> is checked.
	/// 		There are three ways to set which RadioButtonGroupItem is checked;
	/// 		<list type="bullet">
	/// 			<item>Using <see cref="RadioButtonGroup.CheckedItem"/>.</item>
	/// 			<item>Using the <see cref="RadioButton.Checked"/> property of a RadioButton
	/// 			object (without setting this property).</item>
	/// 			<item>By positioning your selection using the arrow keys, Tab, and/or 
	/// 			Space.</item>
	/// 		</list></description>
	/// 	</item>
	///		<item>
	/// 		<term><b>RadioButton</b> *</term>
	/// 		<description>Reference to the RadioButton object (used for advanced development
	/// 		purposes only); it can be used to check the RadioButton's
	/// 		<see cref="RadioButton.Checked"/> state.</description>
	/// 	</item>
	///		<item>
	/// 		<term><b>Check</b> *</term>
	/// 		<description>An event fired when an RadioButtonGroupItem is checked; users generally
	/// 		will want to monitor the RadioButtonsGroup window object's CheckedItem property
	/// 		instead (used for advanced development purposes only)</description>
	/// 	</item>
	/// </list>
	/// <para>\* <i>Note that the RadioButtonGroup object sets/gets checking and unchecking
	/// of the various RadioButtonGroupItem items placed into the object. Advanced developers may
	/// set or get the Checked/Check properties, above, and should be aware that the RadioButtonGroup
	/// object responds to their changes.</i></para>
	/// </remarks>
	public class RadioButtonGroupItem : TextListItem
	{
		private RadioButton _radioButton;

		/// <summary>
		/// Represents an event that is raised when the items in a RadioButtonGroupItem object are
		/// selected/checked.
		/// </summary>
		public EventHandler Check;

		public RadioButtonGroupItem() : this(String.Empty, null)
		{
		}

		public RadioButtonGroupItem(string text) : this(text, null)
		{
		}

		private double _radioButtonPadding = 0.3;

		public RadioButtonGroupItem(string text, object value) : base(text, value)
		{
			_radioButton = new RadioButton();
			this.Add(_radioButton);
			_radioButton.Check += new EventHandler(this.OnCheck);

			if(typeof(RadioButtonGroupItem) == this.GetType())
				this.ApplyDefaults();
		}

		public RadioButtonGroupItem(string text, object value, double radioButtonPadding) : this(text, value)
		{
			_radioButtonPadding = radioButtonPadding;
		}

		/// <summary>
		/// Gets the RadioButton object representing the on/off state of this group item.
		/// </summary>
		[DefaultSkinnable]
		public RadioButton RadioButton
		{
			get { return _radioButton; }
		}

		/// <summary>
		/// Gets or sets the ratio of the height of this item that is taken up by spacing between the
		/// button and the top/bottom of this item.
		/// </summary>
		/// <remarks>This controls spacing in the default skin of this item.  Setting it higher than 45%
		/// will cause the button to disappear, as it will take up no space.</remarks>
		[DefaultSkinnable]
		public double RadioButtonPadding
		{
			get { return _radioButtonPadding; }
			set { if(_radioButtonPadding != value) { _radioButtonPadding = value; RaiseDirtyEvent(); } }
		}

		/// <summary>
		/// Gets or sets the state of the radio button checking.
		/// </summary>
		/// <remarks><para>This object is replaceable for <see cref="RadioButton.Checked"/>.</para></remarks>
		public bool Checked 
		{
			get { return _radioButton.Checked; }
			set { _radioButton.Checked = value; }
		}

		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			base.SetBoundsCore (x, y, width, height);
			int paddingPixels = (int)(height * _radioButtonPadding);
			int buttonSizePixels = height - paddingPixels * 2;
			_radioButton.Bounds = new System.Drawing.Rectangle(paddingPixels, paddingPixels, buttonSizePixels, buttonSizePixels);

    		double floatTextOffset = (TextOffsetPercent / 100 * width);
    		int textHeightPixels = (int)(height * TextHeightPercent);
			this.TextWindow.Bounds = new Rectangle(buttonSizePixels + paddingPixels * 2 , (height - textHeightPixels) / 2, (int)(width - 2 * floatTextOffset), textHeightPixels);
		}
		
		private void OnCheck(object sender, EventArgs e)
		{
			if(this.Check != null)
				this.Check(this, EventArgs.Empty);
		}
	}
}
