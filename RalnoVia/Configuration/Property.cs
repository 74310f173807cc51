// Missing PropertyBag entries: a named value (Property), a named list of values (PropertyArray),
// their XML form (<Name>/<Value> children, see Util.cs), and the type enums of the configuration.
using System;
using System.Collections;
using System.Xml;

namespace RalnoVia.Configuration
{
	public enum PropertyType
	{
		None,
		Property,
		Bag,
		Array
	}

	public enum SettingType
	{
		String,
		Boolean,
		Enumeration
	}

	[Serializable]
	public class Property
	{
		private string _name = string.Empty;
		private string _value = string.Empty;

		public Property()
		{
		}

		public Property(string name, string value)
		{
			Name = name;
			Value = value;
		}

		public string Name
		{
			get { return _name; }
			set { _name = value != null ? value : string.Empty; }
		}

		public string Value
		{
			get { return _value; }
			set { _value = value != null ? value : string.Empty; }
		}

		public Guid ValueAsGuid
		{
			get { return new Guid(_value); }
		}

		internal bool Serialize(XmlDocument doc, out XmlNode node)
		{
			node = doc.CreateElement(typeof(Property).Name);
			XmlNode name = doc.CreateElement(Util._NAME_TAG);
			name.InnerText = _name;
			node.AppendChild(name);
			XmlNode value = doc.CreateElement(Util._VALUE_TAG);
			value.InnerText = _value;
			node.AppendChild(value);
			return true;
		}

		internal void Deserialize(XmlNode node)
		{
			XmlNode name = node.SelectSingleNode(Util._NAME_TAG);
			XmlNode value = node.SelectSingleNode(Util._VALUE_TAG);
			Name = name != null ? name.InnerText : null;
			Value = value != null ? value.InnerText : null;
		}
	}

	[Serializable]
	public class PropertyArray
	{
		private string _name = string.Empty;
		private ArrayList _values = new ArrayList();

		public PropertyArray()
		{
		}

		public PropertyArray(string name)
		{
			Name = name;
		}

		public string Name
		{
			get { return _name; }
			set { _name = value != null ? value : string.Empty; }
		}

		public ArrayList Values
		{
			get { return _values; }
		}

		internal bool Serialize(XmlDocument doc, out XmlNode node)
		{
			node = doc.CreateElement(typeof(PropertyArray).Name);
			XmlNode name = doc.CreateElement(Util._NAME_TAG);
			name.InnerText = _name;
			node.AppendChild(name);
			foreach (object item in _values)
			{
				XmlNode value = doc.CreateElement(Util._VALUE_TAG);
				value.InnerText = Convert.ToString(item);
				node.AppendChild(value);
			}
			return true;
		}

		internal void Deserialize(XmlNode node)
		{
			XmlNode name = node.SelectSingleNode(Util._NAME_TAG);
			Name = name != null ? name.InnerText : null;
			_values.Clear();
			foreach (XmlNode value in node.SelectNodes(Util._VALUE_TAG))
				_values.Add(value.InnerText);
		}
	}
}
