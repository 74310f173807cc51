// Missing attached-property system: DependencyProperty (registered per name and owner type) and
// DependencyObject (a per-instance store that answers the registered default when unset).
using System;
using System.Collections;

namespace RalnoVia
{
	public class DependencyProperty
	{
		static Hashtable _registered = new Hashtable();

		string _name;
		Type _propertyType;
		Type _ownerType;
		object _defaultValue;

		DependencyProperty(string name, Type propertyType, Type ownerType, object defaultValue)
		{
			_name = name;
			_propertyType = propertyType;
			_ownerType = ownerType;
			if (defaultValue == null && propertyType.IsValueType)
				defaultValue = Activator.CreateInstance(propertyType);
			_defaultValue = defaultValue;
		}

		public string Name { get { return _name; } }
		public Type PropertyType { get { return _propertyType; } }
		public Type OwnerType { get { return _ownerType; } }
		internal object DefaultValue { get { return _defaultValue; } }

		public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType)
		{
			return RegisterAttached(name, propertyType, ownerType, null);
		}

		public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, object defaultValue)
		{
			string key = ownerType.FullName + "." + name;
			lock (_registered)
			{
				DependencyProperty property = _registered[key] as DependencyProperty;
				if (property == null)
				{
					property = new DependencyProperty(name, propertyType, ownerType, defaultValue);
					_registered[key] = property;
				}
				return property;
			}
		}

		/// <summary>Finds a property registered by the type or one of its base types.</summary>
		public static DependencyProperty FromName(string name, Type ownerType)
		{
			for (Type type = ownerType; type != null; type = type.BaseType)
			{
				// Registration happens in static fields: make sure they have run.
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				lock (_registered)
				{
					DependencyProperty property = _registered[type.FullName + "." + name] as DependencyProperty;
					if (property != null)
						return property;
				}
			}
			return null;
		}
	}

	public class DependencyObject
	{
		Hashtable _values = new Hashtable();

		public void SetValue(DependencyProperty property, object value)
		{
			lock (_values)
				_values[property] = value;
		}

		public object GetValue(DependencyProperty property)
		{
			lock (_values)
			{
				if (_values.Contains(property))
					return _values[property];
			}
			return property.DefaultValue;
		}
	}
}
