using RalnoVia.Serialization;

namespace RalnoVia.Menus
{
	/// <summary>
	/// The Menu object is a logical representation independent of display
	/// method. The Explorer and SSAction frameworks will attempt to display
	/// a Menu based on the current properties.
	/// </summary>
	public class Menu : MenuItem
	{
		/// <summary>
		/// Adds no members. Menus only accepts instances of this type as top-level entries.
		/// </summary>
		public Menu()
		{
		}
	}
}
