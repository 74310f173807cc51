/*
 * Holds shared tag-name constants and has no behavior of its own.
 */
namespace RalnoVia.Configuration
{
	public class Util
	{
		public const string _NAME_TAG = "Name";
		public const string _VALUE_TAG = "Value";
		public const string _URI_TAG = "";

		public Util()
		{
		}

	}
}
