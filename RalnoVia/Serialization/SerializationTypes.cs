// Missing parts of the XAML loader that Parser.cs and the loaded classes use: the child, uri, load and
// factory contracts, the %key% string table, the mapper hook and value conversion.
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace RalnoVia.Serialization
{
	/// <summary>Told by the Parser when it starts and ends loading an object.</summary>
	public interface ILoaded
	{
		void DeferLoad();
		void EndDeferLoad();
	}

	public interface IAddChild
	{
		void AddChild(object child);
		void AddText(string text);
	}

	public interface IUriContext
	{
		string BaseUri { get; set; }
	}

	/// <summary>Creates the children of a parent; null means "create it yourself".</summary>
	public interface IObjectFactory
	{
		object CreateObject(Type type);
	}

	public delegate Mapper GetDefaultMapperDelegate(ParserContext context);

	/// <summary>Strings substituted for %key% in attribute values.</summary>
	public class StringTable
	{
		Hashtable _strings = new Hashtable();

		public string this[string key]
		{
			get { return _strings[key] as string; }
			set { _strings[key] = value; }
		}
	}

	/// <summary>Converts attribute text (or any value) to the type of the property it is set on.</summary>
	public class TypeConversion
	{
		public static object Convert(object value, Type target)
		{
			return Convert(value, target, string.Empty);
		}

		public static object Convert(object value, Type target, string baseUri)
		{
			if (value == null || target.IsInstanceOfType(value))
				return value;
			try
			{
				string text = value as string;
				if (text != null)
				{
					if (target.IsEnum)
						return Enum.Parse(target, text, true);
					if (target.IsPrimitive || target == typeof(decimal) || target == typeof(DateTime))
						return System.Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
					TypeConverter converter = TypeDescriptor.GetConverter(target);
					if (converter.CanConvertFrom(typeof(string)))
						return converter.ConvertFromInvariantString(text);
				}
				else if (target == typeof(string))
				{
					return TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);
				}
				else if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
				{
					return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
				}
			}
			catch (Exception)
			{
			}
			return null;
		}
	}
}
