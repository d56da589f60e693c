/*
 * Exercises RegularExpressionMatcher on user patterns, the Normalizer on value codes, and
 * EntityAnnotation.Clone. The tests check the text, positions, confidence and dropped values of
 * each result.
 */
using System.Globalization;
using System.Linq;
using CyviRel.ExternalConnectors.Libs.EntityExtractors;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Normalization;
using Xunit;

namespace CyviRel.Tests.EntityExtractors
{
	/// <summary>
	/// User regex matching, value normalization and annotation copies.
	/// </summary>
	public class RegularExpressionMatcherTests
	{
		/// <summary>
		/// DefaultConfidence applies when the options set no confidence. The normalization test
		/// sets 0.8 and gets that instead.
		/// </summary>
		private readonly RegularExpressionMatcher matcher = new RegularExpressionMatcher(null, "test") { DefaultConfidence = 0.4 };

		[Fact]
		public void MatchesAreGroupedByValueWithIndicesAndWithoutBlacklistedValues()
		{
			var options = new EntityExtractionOptions { Blacklist = new[] { "INV-2" }, AssignIndices = true };

			var annotation = Assert.Single(matcher.FindMatches(@"INV-\d+", "INV-1, INV-2, INV-1", "Invoice", options));

			Assert.Equal("INV-1", annotation.Text);
			// INV-1 stands at 0 to 5 and at 14 to 19, end exclusive. INV-2 at 7 is blacklisted,
			// which leaves one annotation.
			Assert.Equal(new[] { 0, 14 }, annotation.Occurrences.Select(o => o.Begin));
			Assert.Equal(new[] { 5, 19 }, annotation.Occurrences.Select(o => o.End));
			Assert.Equal(0.4, annotation.Confidence);
		}

		[Fact]
		public void MatchesAreNormalizedAndThoseThatCannotBeAreDropped()
		{
			var options = new EntityExtractionOptions { NormalizationCode = NormalizationCode.DateFi, Confidence = 0.8 };

			// The pattern also matches "1.2.3", which DateFi cannot read as a date, so only the
			// due date remains.
			var annotation = Assert.Single(matcher.FindMatches(@"[\d.]+\d", "Due 5.1.2024, ref 1.2.3", "Date", options));

			Assert.Equal("2024-01-05", annotation.Text);
			// AssignIndices is not set here, so the occurrence is expected with begin -1.
			Assert.Equal(-1, annotation.Occurrences[0].Begin);
			Assert.Equal(0.8, annotation.Confidence);
		}

		[Theory]
		[InlineData("INVOICE 12", new[] { "Invoice" })]
		[InlineData("Receipt 12", new string[0])]
		public void AnnotateIfMatchedGivesTheTargetValue(string input, string[] expected)
		{
			// The result text is the target value "Invoice", not the matched "INVOICE".
			var results = matcher.AnnotateIfMatched("(?i)invoice", input, "Invoice", "Document type", new EntityExtractionOptions());

			Assert.Equal(expected, results.Select(r => r.Text));
		}

		[Theory]
		[InlineData("January 5, 2024", NormalizationCode.DateEnUs, "2024-01-05")]
		[InlineData("5.1.2024", NormalizationCode.DateEnUs, null)]
		[InlineData("01/05/2024", NormalizationCode.Date, "2024-01-05")]
		[InlineData("hello", NormalizationCode.Date, null)]
		[InlineData("hello", "", "hello")]
		public void NormalizerGivesNullForValuesNotFittingTheCode(string value, string code, string expected)
		{
			// With the en-US culture, 01/05/2024 is read month first. DateEnUs rejects the dotted
			// form, and an empty code leaves the value unchanged.
			Assert.Equal(expected, new Normalizer(null).NormalizeValue(value, code, new CultureInfo("en-US")));
		}

		[Fact]
		public void CloneCopiesOccurrenceSources()
		{
			var original = new EntityAnnotation("x", "t", "src", 0, 1, 0.5);

			var copy = (EntityAnnotation)original.Clone();
			copy.Occurrences[0].Sources[0].Confidence = 0.9;

			Assert.Equal(0.5, original.Occurrences[0].Sources[0].Confidence);
		}
	}
}
