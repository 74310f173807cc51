/*
 * Keeps an ordered list of HotbarButton objects that share one group ID. AddButton and
 * IAddChild.AddChild both stamp the group's ID onto each button. AddChild ignores any child that
 * is not a HotbarButton, and AddText ignores text.
 */
using System.Collections;
using WinFormsInput = System.Windows.Forms;
using RalnoVia.Serialization;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// Summary description for HotbarGroup.
	/// </summary>
	public class HotbarGroup : IAddChild
	{
		private string _groupID;
		private ArrayList _buttons;
		private bool _visible = false;

		#region Properties

		public string GroupID
		{
			set {_groupID = value;}
			get {return _groupID;}
		}

		public ArrayList Buttons
		{
			get{return _buttons;}
		}

		public bool Visible
		{
			set
			{
				_visible = value;
				// Setting Visible applies the value to every button already in the list. Buttons
				// added later keep their own visibility until Visible is set again.
				foreach(HotbarButton button in _buttons)
				{
					button.Visible = _visible;
				}
			}

			get {return _visible;}
		}
		#endregion

		#region Constructors

		public HotbarGroup()
		{
			_buttons = new ArrayList();
			_groupID = "Unknown";
		}

		public HotbarGroup(string groupID)
		{
			_buttons = new ArrayList();
			_groupID = groupID;
		}
		#endregion

		#region Public methods

		public void AddButton(HotbarButton button)
		{
			// The button's GroupID is overwritten with this group's ID, even if it already had
			// another.
			button.GroupID = _groupID;
			_buttons.Add(button);
		}

		public HotbarButton GetButton(string buttonID)
		{
			// Linear search in insertion order. The first button with a matching ButtonID wins,
			// and null is returned when none matches.
			foreach(HotbarButton button in _buttons)
				if(button.ButtonID == buttonID)
					return button;
			return null;
		}
		#endregion

		#region IAddChild Members

		void IAddChild.AddChild(object child)
		{
			HotbarButton button = child as HotbarButton;
			if(button != null)
			{
				AddButton(button);
			}
		}

		void IAddChild.AddText(string text)
		{
			// do nothing
		}

		#endregion
	}
}
