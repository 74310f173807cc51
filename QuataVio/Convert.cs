// Missing conversion helpers of Beyond Media. The class is named as its callers write it, so in namespace
// RalnoVia.BeyondMedia it also stands for System.Convert: the two System.Convert calls made there forward.
using System;

namespace RalnoVia.BeyondMedia
{
	public sealed class Convert
	{
		private Convert() {}

		/// <summary>Encodes a value for a URL query string.</summary>
		public static string ToQSEncodedString(string value)
		{
			return Uri.EscapeDataString(value == null ? string.Empty : value);
		}

		public static uint ToUInt32(object value, IFormatProvider provider)
		{
			return System.Convert.ToUInt32(value, provider);
		}

		public static long ToInt64(string value, IFormatProvider provider)
		{
			return System.Convert.ToInt64(value, provider);
		}
	}
}
