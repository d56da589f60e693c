using System;
using System.Globalization;
using System.Text.RegularExpressions;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Date;
using CyviRel.SimpleLog;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.Normalization
{
	/// <summary>
	/// Turns found values into their normal form according to a NormalizationCode.
	/// </summary>
	public class Normalizer
	{
		private readonly AddMsgDelegate addMsg;

		public Normalizer(AddMsgDelegate addMsg)
		{
			this.addMsg = addMsg;
		}

		/// <summary>
		/// Returns the normalized value, or null when the value does not fit the code (e.g. a date
		/// code on "hello"). An empty or unknown code returns the value unchanged. Codes are
		/// compared ignoring case.
		/// </summary>
		public string NormalizeValue(string value, string code, CultureInfo culture)
		{
			var isGeneric = string.Equals(code, NormalizationCode.Date, StringComparison.OrdinalIgnoreCase);
			var forms = isGeneric ? DateForms.All
				: string.Equals(code, NormalizationCode.DateEnUs, StringComparison.OrdinalIgnoreCase) ? DateForms.English
				: string.Equals(code, NormalizationCode.DateFi, StringComparison.OrdinalIgnoreCase) ? DateForms.Finnish
				: null;
			if (forms == null)
			{
				return value;
			}

			var trimmed = (value ?? "").Trim();
			foreach (var form in forms)
			{
				var match = Regex.Match(trimmed, DateForms.Patterns[(int)form], DateForms.RegexOptions);
				if (match.Success && match.Length == trimmed.Length && DateForms.TryGetDate(match, true, out var date))
				{
					return date.ToString(DateForms.IsoFormat, CultureInfo.InvariantCulture);
				}
			}
			// Only the generic code falls back to the culture's own date forms.
			if (isGeneric && DateTime.TryParse(trimmed, culture ?? CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed))
			{
				return parsed.ToString(DateForms.IsoFormat, CultureInfo.InvariantCulture);
			}
			addMsg?.Invoke($"Value could not be normalized as {code}.", VerbosityOptions.Debug);
			return null;
		}
	}
}
