/*
 * Collects list items under a group ID, which defaults to "Unknown", and finds them by ID; as an
 * IAddChild it accepts only BaseListItem children and ignores text and other objects.
 */
using System.Collections;
using RalnoVia.ViewScape.Services;
using RalnoVia.Serialization;

namespace RalnoVia.ViewScape.Widgets
{
	public class OptionGroup : IAddChild
	{
		public string GroupID
		{
			get { return _groupID; }
			set { _groupID = value; }
		}

		public ArrayList Options
		{
			get { return _options; }
		}

		// ----------------------------------------------------
		// constructors
		// ----------------------------------------------------
		public OptionGroup()
		{}

		public BaseListItem GetItemByID( string id )
		{
			if( id == null )
				return null;

			foreach( BaseListItem item in _options )
			{
				// Plain string equality is used, and when IDs repeat the first matching item wins.
				if( item.ID == id )
					return item;
			}

			return null;
		}

		public void AddOption( BaseListItem item )
		{
			if( item == null )
				return;

			// Duplicates are not checked, so the same item can be added twice.
			_options.Add( item );
		}

		void IAddChild.AddChild( object child )
		{
			if( !( child is BaseListItem ) )
				return;

			AddOption( child as BaseListItem );
		}

		void IAddChild.AddText( string text )
		{}

		private string _groupID = "Unknown";
		private ArrayList _options = new ArrayList();
	}
}
