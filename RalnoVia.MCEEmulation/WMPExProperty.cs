/*
 * Read-only name/value pair for one media attribute; both strings are fixed at construction.
 */
namespace RalnoVia.MCEEmulation
{
	public class WMPExProperty : IExProperty
	{
		string _name;
		string _value;

		public WMPExProperty(string name, string val)
		{
			_name = name;
			_value = val;
		}

		#region IExProperty Members

		public string Name
		{
			get 
			{
				return _name;
			}
		}

		public string Value
		{
			get 
			{
				return _value;
			}
		}

		#endregion
	}
}
