// Stand-in for the outside intelligence services library's number checks (Luhn, IBAN).
using System.Linq;
using System.Text.RegularExpressions;

namespace CyviRel.IntelligenceServices
{
	/// <summary>
	/// Checks and formatting for numbers found by grammars.
	/// </summary>
	public static class PostProcessing
	{
		/// <summary>
		/// True when the digits pass the Luhn check. Spaces and dashes are skipped; any other
		/// character, or fewer than two digits, fails.
		/// </summary>
		public static bool CheckLuhn(string number)
		{
			var sum = 0;
			var count = 0;
			for (var i = number.Length - 1; i >= 0; i--)
			{
				var c = number[i];
				if (c == ' ' || c == '-')
				{
					continue;
				}
				if (c < '0' || c > '9')
				{
					return false;
				}
				var digit = c - '0';
				if (count % 2 == 1)
				{
					digit = digit * 2 > 9 ? digit * 2 - 9 : digit * 2;
				}
				sum += digit;
				count++;
			}
			return count > 1 && sum % 10 == 0;
		}

		/// <summary>
		/// Keeps only the digits: "4111 1111 1111 1111" gives "4111111111111111".
		/// </summary>
		public static string FormatCreditCardNumber(string number)
		{
			return new string(number.Where(c => c >= '0' && c <= '9').ToArray());
		}

		/// <summary>
		/// ISO 13616 check: country letters, two check digits, 11 to 30 letters or digits, and the
		/// number read as digits (first four characters moved to the end, letters as 10-35) leaves
		/// 1 when divided by 97. Spaces are ignored, case is not significant.
		/// </summary>
		public static bool IbanCheck(string iban)
		{
			var compact = iban.Replace(" ", "").ToUpperInvariant();
			if (!Regex.IsMatch(compact, "^[A-Z]{2}[0-9]{2}[A-Z0-9]{11,30}$"))
			{
				return false;
			}
			var remainder = 0;
			foreach (var c in compact.Substring(4) + compact.Substring(0, 4))
			{
				remainder = c <= '9' ? (remainder * 10 + c - '0') % 97 : (remainder * 100 + c - 'A' + 10) % 97;
			}
			return remainder == 1;
		}
	}
}
