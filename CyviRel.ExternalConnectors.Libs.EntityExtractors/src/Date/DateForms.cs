using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.Date
{
	/// <summary>
	/// The date forms that are recognised. Values index DateForms.Patterns.
	/// </summary>
	internal enum DateForm
	{
		/// <summary>"January 5, 2024", "Jan. 5th 2024".</summary>
		LongUs,
		/// <summary>"5 January 2024", "5th Jan, 2024".</summary>
		LooseUs,
		/// <summary>"5.1.2024", "05. 01. 2024", "5.1.24".</summary>
		Finnish,
		/// <summary>"5. tammikuuta 2024".</summary>
		WrittenFinnish,
		/// <summary>"2024-01-05".</summary>
		Iso
	}

	/// <summary>
	/// Date patterns and month names shared by the date extractor and the normalizer. Each pattern
	/// has the groups d, m (number or month name) and y.
	/// </summary>
	internal static class DateForms
	{
		internal const string IsoFormat = "yyyy-MM-dd";
		internal const RegexOptions RegexOptions = System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant;

		internal static readonly DateForm[] English = { DateForm.LongUs, DateForm.LooseUs, DateForm.Iso };
		internal static readonly DateForm[] Finnish = { DateForm.Finnish, DateForm.WrittenFinnish, DateForm.Iso };
		internal static readonly DateForm[] All = { DateForm.LongUs, DateForm.LooseUs, DateForm.Finnish, DateForm.WrittenFinnish, DateForm.Iso };

		private static readonly string[] EnglishMonths =
		{
			"january", "february", "march", "april", "may", "june", "july", "august", "september", "october", "november", "december"
		};

		private static readonly string[] FinnishMonths =
		{
			"tammikuuta", "helmikuuta", "maaliskuuta", "huhtikuuta", "toukokuuta", "kesäkuuta",
			"heinäkuuta", "elokuuta", "syyskuuta", "lokakuuta", "marraskuuta", "joulukuuta"
		};

		// Full English names or their three-letter abbreviations, with an optional dot.
		private static readonly string En = "(?<m>" + string.Join("|", EnglishMonths.Select(m => m + "|" + m.Substring(0, 3))) + ")\\.?";

		internal static readonly string[] Patterns =
		{
			@"\b" + En + @"\s+(?<d>\d{1,2})(?:st|nd|rd|th)?,?\s+(?<y>\d{4})\b",
			@"\b(?<d>\d{1,2})(?:st|nd|rd|th)?\.?\s+" + En + @",?\s+(?<y>\d{4})\b",
			@"(?<![\d.])(?<d>\d{1,2})\.\s?(?<m>\d{1,2})\.\s?(?<y>\d{4}|\d{2})(?!\.?\d)",
			@"\b(?<d>\d{1,2})\.\s*(?<m>" + string.Join("|", FinnishMonths) + @")\s+(?<y>\d{4})\b",
			@"\b(?<y>\d{4})-(?<m>\d{2})-(?<d>\d{2})\b"
		};

		/// <summary>
		/// Reads the date from a match of one of the patterns. False when it is not a real date
		/// (31.2.2024) or has a two-digit year that is not allowed. Two-digit years map to
		/// 1930-2029.
		/// </summary>
		internal static bool TryGetDate(Match match, bool allowTwoDigitYears, out DateTime date)
		{
			date = DateTime.MinValue;
			var monthText = match.Groups["m"].Value.ToLowerInvariant();
			var month = char.IsDigit(monthText[0])
				? int.Parse(monthText, CultureInfo.InvariantCulture)
				: Math.Max(Array.FindIndex(EnglishMonths, m => m.StartsWith(monthText, StringComparison.Ordinal)), Array.IndexOf(FinnishMonths, monthText)) + 1;
			var day = int.Parse(match.Groups["d"].Value, CultureInfo.InvariantCulture);
			var year = int.Parse(match.Groups["y"].Value, CultureInfo.InvariantCulture);
			if (match.Groups["y"].Length == 2)
			{
				if (!allowTwoDigitYears)
				{
					return false;
				}
				year = CultureInfo.InvariantCulture.Calendar.ToFourDigitYear(year);
			}
			if (year < 1 || month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(year, month))
			{
				return false;
			}
			date = new DateTime(year, month, day);
			return true;
		}
	}
}
