// Stand-in for the outside intelligence services library's national identification number
// extractors: each finds its country's number format and keeps only numbers passing its check rule.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace CyviRel.IntelligenceServices.Libs
{
	/// <summary>
	/// One number found: the matched span as written, its normal form, and its place (end exclusive).
	/// </summary>
	public class ExtractionResult
	{
		public string OriginalText { get; set; }
		public string Text { get; set; }
		public int Begin { get; set; }
		public int End { get; set; }
	}

	/// <summary>
	/// The matching loop and digit helpers shared by the country extractors.
	/// </summary>
	internal static class NinMatcher
	{
		/// <summary>
		/// Matches regexBefore + pattern + regexAfter; check gives the normal form of a match, or
		/// null when the number is not valid.
		/// </summary>
		internal static List<ExtractionResult> Extract(string text, string regexBefore, string pattern, string regexAfter, Func<string, string> check)
		{
			var results = new List<ExtractionResult>();
			foreach (Match match in Regex.Matches(text, regexBefore + "(?:" + pattern + ")" + regexAfter))
			{
				var normalized = check(match.Value);
				if (normalized != null)
				{
					results.Add(new ExtractionResult { OriginalText = match.Value, Text = normalized, Begin = match.Index, End = match.Index + match.Length });
				}
			}
			return results;
		}

		internal static string Digits(string value)
		{
			return new string(value.Where(c => c >= '0' && c <= '9').ToArray());
		}

		/// <summary>Sum of each digit times the weight at its place.</summary>
		internal static int WeightedSum(string digits, params int[] weights)
		{
			return weights.Select((w, i) => w * (digits[i] - '0')).Sum();
		}
	}

	/// <summary>Australian tax file number: 9 digits whose weighted sum (1 4 3 7 5 8 6 9 10) is divisible by 11.</summary>
	public static class ExtractNinAu
	{
		public static List<ExtractionResult> Extract(string text, string regexBefore, string regexAfter)
		{
			return NinMatcher.Extract(text, regexBefore, @"\d{3}[ -]?\d{3}[ -]?\d{3}", regexAfter, value =>
			{
				var d = NinMatcher.Digits(value);
				return NinMatcher.WeightedSum(d, 1, 4, 3, 7, 5, 8, 6, 9, 10) % 11 == 0 ? d : null;
			});
		}
	}

	/// <summary>Canadian social insurance number: 9 digits passing the Luhn check.</summary>
	public static class ExtractNinCa
	{
		public static List<ExtractionResult> Extract(string text, string regexBefore, string regexAfter)
		{
			return NinMatcher.Extract(text, regexBefore, @"\d{3}[ -]?\d{3}[ -]?\d{3}", regexAfter,
				value => PostProcessing.CheckLuhn(value) ? NinMatcher.Digits(value) : null);
		}
	}

	/// <summary>Swiss AHV number 756.xxxx.xxxx.xx with an EAN-13 check digit; normal form is dotted.</summary>
	public static class ExtractNinCh
	{
		public static List<ExtractionResult> Extract(string text, string regexBefore, string regexAfter)
		{
			return NinMatcher.Extract(text, regexBefore, @"756[. ]?\d{4}[. ]?\d{4}[. ]?\d{2}", regexAfter, value =>
			{
				var d = NinMatcher.Digits(value);
				return NinMatcher.WeightedSum(d, 1, 3, 1, 3, 1, 3, 1, 3, 1, 3, 1, 3, 1) % 10 == 0
					? $"{d.Substring(0, 3)}.{d.Substring(3, 4)}.{d.Substring(7, 4)}.{d.Substring(11)}"
					: null;
			});
		}
	}

	/// <summary>
	/// German tax id: 11 digits, no leading 0; among the first ten exactly one digit repeats (two or
	/// three times, never three in a row); check digit by ISO 7064 MOD 11,10.
	/// </summary>
	public static class ExtractNinDe
	{
		public static List<ExtractionResult> Extract(string text, string regexBefore, string regexAfter)
		{
			return NinMatcher.Extract(text, regexBefore, @"[1-9]\d ?\d{3} ?\d{3} ?\d{3}", regexAfter, value =>
			{
				var d = NinMatcher.Digits(value);
				var counts = d.Substring(0, 10).GroupBy(c => c).Select(g => g.Count()).ToList();
				if (counts.Count(c => c > 1) != 1 || counts.Max() > 3 || Enumerable.Range(0, 8).Any(i => d[i] == d[i + 1] && d[i] == d[i + 2]))
				{
					return null;
				}
				var product = 10;
				for (var i = 0; i < 10; i++)
				{
					var sum = (d[i] - '0' + product) % 10;
					product = (sum == 0 ? 10 : sum) * 2 % 11;
				}
				return (11 - product) % 10 == d[10] - '0' ? d : null;
			});
		}
	}

	/// <summary>Finnish personal identity code DDMMYY, century sign, 3 digits, check character (mod 31).</summary>
	public static class ExtractNinFi
	{
		public static List<ExtractionResult> Extract(string text, string regexBefore, string regexAfter)
		{
			return NinMatcher.Extract(text, regexBefore, @"\d{6}[-+A-FU-Y]\d{3}[0-9A-Y]", regexAfter, value =>
			{
				var code = value.ToUpperInvariant();
				var number = long.Parse(code.Substring(0, 6) + code.Substring(7, 3));
				return "0123456789ABCDEFHJKLMNPRSTUVWXY"[(int)(number % 31)] == code[10] ? code : null;
			});
		}
	}

	/// <summary>
	/// French social security number (NIR): 13 digits (Corsica 2A/2B as 19/18 when checking) and a
	/// key equal to 97 minus the number mod 97. Normal form has no spaces.
	/// </summary>
	public static class ExtractNinFr
	{
		public static List<ExtractionResult> Extract(string text, string regexBefore, string regexAfter)
		{
			return NinMatcher.Extract(text, regexBefore, @"[12] ?\d{2} ?\d{2} ?(?:\d{2}|2[AB]) ?\d{3} ?\d{3} ?\d{2}", regexAfter, value =>
			{
				var nir = value.Replace(" ", "").ToUpperInvariant();
				var number = long.Parse(nir.Substring(0, 13).Replace("2A", "19").Replace("2B", "18"));
				return 97 - number % 97 == int.Parse(nir.Substring(13)) ? nir : null;
			});
		}
	}

	/// <summary>
	/// UK National Insurance number: two letters, six digits, A-D. The first letter is not D F I Q U V,
	/// the second not D F I O Q U V, and BG GB KN NK NT TN ZZ are not used. Normal form is upper case
	/// without spaces.
	/// </summary>
	public static class ExtractNinGb
	{
		public static List<ExtractionResult> Extract(string text, string regexBefore, string regexAfter)
		{
			return NinMatcher.Extract(text, regexBefore, @"[A-Z]{2} ?\d{2} ?\d{2} ?\d{2} ?[A-D]", regexAfter, value =>
			{
				var nino = value.Replace(" ", "").ToUpperInvariant();
				var valid = "DFIQUV".IndexOf(nino[0]) < 0 && "DFIOQUV".IndexOf(nino[1]) < 0
					&& !new[] { "BG", "GB", "KN", "NK", "NT", "TN", "ZZ" }.Contains(nino.Substring(0, 2));
				return valid ? nino : null;
			});
		}
	}

	/// <summary>
	/// Norwegian national identity number: 11 digits whose two mod 11 check digits make both
	/// weighted sums (3 7 6 1 8 9 4 5 2 1 and 5 4 3 2 7 6 5 4 3 2 1) divisible by 11.
	/// </summary>
	public static class ExtractNinNo
	{
		public static List<ExtractionResult> Extract(string text, string regexBefore, string regexAfter)
		{
			return NinMatcher.Extract(text, regexBefore, @"\d{6} ?\d{5}", regexAfter, value =>
			{
				var d = NinMatcher.Digits(value);
				return NinMatcher.WeightedSum(d, 3, 7, 6, 1, 8, 9, 4, 5, 2, 1) % 11 == 0
					&& NinMatcher.WeightedSum(d, 5, 4, 3, 2, 7, 6, 5, 4, 3, 2, 1) % 11 == 0 ? d : null;
			});
		}
	}

	/// <summary>Swedish personal identity number (YY)YYMMDD-NNNC; the last ten digits pass the Luhn check.</summary>
	public static class ExtractNinSe
	{
		public static List<ExtractionResult> Extract(string text, string regexBefore, string regexAfter)
		{
			return NinMatcher.Extract(text, regexBefore, @"(?:\d{2})?\d{6}[-+]?\d{4}", regexAfter, value =>
			{
				var d = NinMatcher.Digits(value);
				return PostProcessing.CheckLuhn(d.Substring(d.Length - 10)) ? d : null;
			});
		}
	}

	/// <summary>US social security number AAA-GG-SSSS: area not 000, 666 or 900-999, group not 00, serial not 0000.</summary>
	public static class ExtractNinUs
	{
		public static List<ExtractionResult> Extract(string text, string regexBefore, string regexAfter)
		{
			return NinMatcher.Extract(text, regexBefore, @"\d{3}[- ]?\d{2}[- ]?\d{4}", regexAfter, value =>
			{
				var d = NinMatcher.Digits(value);
				var area = d.Substring(0, 3);
				var valid = area != "000" && area != "666" && d[0] != '9' && d.Substring(3, 2) != "00" && d.Substring(5) != "0000";
				return valid ? d : null;
			});
		}
	}
}
