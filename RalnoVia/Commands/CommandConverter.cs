/*
 * Lets component-model consumers such as property grids turn a string into a command object by
 * passing it to the shared command manager's Register call; string is the only type accepted as a
 * source or as a target.
 */
using System;
using System.Globalization;
using System.ComponentModel;

namespace RalnoVia.Commands 
{
	#region Class CommandConverter ------------------------------

	public class CommandConverter : TypeConverter 
	{

		#region Overridden Instance Methods -----------------------

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) 
		{
			if (sourceType == typeof(string)) 
			{
				return true;
			}

			return false;
		}
		
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) 
		{
			if (destinationType == typeof(string)) 
			{
				return true;
			}

			return false;
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) 
		{
			if (value == null) { return null; }
			// A null value passes through as null; any value that is not a string throws
			// NotSupportedException instead of falling back to the base converter.
			if (value.GetType() != typeof(string)) { throw(new NotSupportedException()); }

			return SingletonCommandManager.Instance.Register((string)value);
		}

		#endregion
	}

	#endregion

}
