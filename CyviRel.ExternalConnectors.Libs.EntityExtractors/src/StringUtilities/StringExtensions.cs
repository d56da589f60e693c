using System;
using System.Collections.Generic;
using System.Linq;

namespace CyviRel.ExternalConnectors.Libs.StringUtilities.Extensions
{
	/// <summary>
	/// String helpers.
	/// </summary>
	public static class StringExtensions
	{
		/// <summary>
		/// True when the string equals one of the values, compared ordinally ignoring case, so
		/// "company" equals "Company". A null string only equals a null value.
		/// </summary>
		public static bool EqualsAny(this string s, IEnumerable<string> values)
		{
			return values.Any(v => string.Equals(s, v, StringComparison.OrdinalIgnoreCase));
		}
	}
}
