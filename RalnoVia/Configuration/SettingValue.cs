/*
 * Holds one selectable value of a setting: an optional Id, a label that is never null, and the
 * value object itself.
 */
namespace RalnoVia.Configuration
{
	public class SettingValue
	{
		public SettingValue() : this((string)null, (string)null, null)
		{
		}

		public SettingValue(string label, object value) : this(null, label, value)
		{
		}

		public SettingValue(string id, string label, object  value)
		{
			this.Id = id;
			this.Label = label;
			this.Value = value;
		}

		public string Id
		{
			get
			{
				// Without an explicit Id, a string Value doubles as the Id. For example, Value
				// "red" gives Id "red", while Value 5 gives an empty Id.
				if(this._id == null && this._value is string)
					return (string)this._value;

				if(_id == null)
					return string.Empty;

				return this._id;
			}
			set{this._id = value;}
		}

		public string Label
		{
			get{return this._label;}
			set{
				if(value != null)
					this._label = value;
				else
					this._label = string.Empty;
			}
		}

		public object Value
		{
			get{return this._value;}
			set{this._value = value;}
		}


		private string	_id = null;	
		private string	_label = string.Empty;
		private object	_value;
	}
}
