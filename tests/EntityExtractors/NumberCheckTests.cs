using System;
using System.Collections.Generic;
using System.Linq;
using CyviRel.IntelligenceServices;
using CyviRel.IntelligenceServices.Libs;
using Xunit;

namespace CyviRel.Tests.EntityExtractors
{
	/// <summary>
	/// Check rules of national identification numbers, card numbers and IBANs.
	/// </summary>
	public class NumberCheckTests
	{
		private static readonly Dictionary<string, Func<string, string, string, List<ExtractionResult>>> Extractors =
			new Dictionary<string, Func<string, string, string, List<ExtractionResult>>>
			{
				["au"] = ExtractNinAu.Extract, ["ca"] = ExtractNinCa.Extract, ["ch"] = ExtractNinCh.Extract,
				["de"] = ExtractNinDe.Extract, ["fi"] = ExtractNinFi.Extract, ["fr"] = ExtractNinFr.Extract,
				["gb"] = ExtractNinGb.Extract, ["no"] = ExtractNinNo.Extract, ["se"] = ExtractNinSe.Extract,
				["us"] = ExtractNinUs.Extract
			};

		[Theory]
		[InlineData("au", "TFN 123 456 782.", "123456782")]
		[InlineData("au", "TFN 123 456 783.", null)]
		[InlineData("ca", "SIN 046-454-286", "046454286")]
		[InlineData("ca", "SIN 046-454-287", null)]
		[InlineData("ch", "AHV 756.9217.0769.85", "756.9217.0769.85")]
		[InlineData("ch", "AHV 756.9217.0769.84", null)]
		[InlineData("de", "IdNr 86 095 742 719", "86095742719")]
		[InlineData("de", "IdNr 86 095 742 718", null)]
		[InlineData("fi", "hetu 131052-308t", "131052-308T")]
		[InlineData("fi", "hetu 131052-308U", null)]
		[InlineData("fr", "NIR 1 84 12 76 451 089 46", "184127645108946")]
		[InlineData("fr", "NIR 1 84 12 76 451 089 47", null)]
		[InlineData("gb", "NINO ab 12 34 56 c", "AB123456C")]
		[InlineData("gb", "NINO QQ 12 34 56 C", null)]
		[InlineData("gb", "NINO GB 12 34 56 C", null)]
		[InlineData("no", "fnr 010107 50160", "01010750160")]
		[InlineData("no", "fnr 010107 50161", null)]
		[InlineData("se", "pnr 811228-9874", "8112289874")]
		[InlineData("se", "pnr 811228-9875", null)]
		[InlineData("us", "SSN 123-45-6789", "123456789")]
		[InlineData("us", "SSN 666-45-6789", null)]
		public void OnlyNumbersPassingTheCountryRuleAreReturned(string country, string text, string expected)
		{
			var results = Extractors[country](text, @"(?i)\b", @"\b");

			Assert.Equal(expected == null ? new string[0] : new[] { expected }, results.Select(r => r.Text));
			Assert.All(results, r => Assert.Equal(text.Substring(r.Begin, r.End - r.Begin), r.OriginalText));
		}

		[Theory]
		[InlineData("4111 1111 1111 1111", "4111111111111111")]
		[InlineData("4111 1111 1111 1112", null)]
		public void CreditCardNumbersAreLuhnCheckedAndCompacted(string number, string expected)
		{
			Assert.Equal(expected, PostProcessing.CheckLuhn(number) ? PostProcessing.FormatCreditCardNumber(number) : null);
		}

		[Theory]
		[InlineData("GB82 WEST 1234 5698 7654 32", true)]
		[InlineData("GB82 WEST 1234 5698 7654 33", false)]
		public void IbanMustLeaveOneModulo97(string iban, bool valid)
		{
			Assert.Equal(valid, PostProcessing.IbanCheck(iban));
		}
	}
}
