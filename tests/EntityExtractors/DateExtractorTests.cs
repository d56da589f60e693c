/*
 * Calls the extractor for each date form of DateExtractor directly and checks the ISO text it
 * returns. The tests also cover skipping impossible dates, allowing two-digit years, merging
 * occurrences of one date, the blacklist, and the forms each language allows.
 */
using System.Collections.Generic;
using System.Linq;
using CyviRel.ExternalConnectors.Libs.EntityExtractors;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Date;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
using Xunit;

namespace CyviRel.Tests.EntityExtractors
{
	/// <summary>
	/// Date forms, their normalization, invalid dates, blacklist and language choice.
	/// </summary>
	public class DateExtractorTests
	{
		private static readonly EntityExtractionOptions NoOptions = new EntityExtractionOptions();

		/// <summary>
		/// The 0.5 comes back as each annotation's confidence. A null format keeps the yyyy-MM-dd
		/// output, while "dd.MM.yyyy" gives 05.01.2024.
		/// </summary>
		private static DateExtractor Create(string format = null, bool twoDigitYears = false)
		{
			return new DateExtractor(null, 5, format, twoDigitYears, 0.5, "test");
		}

		private static IEnumerable<string> Texts(IEnumerable<EntityAnnotation> annotations)
		{
			return annotations.Select(a => a.Text);
		}

		[Theory]
		[InlineData("long-us", "Signed on January 5, 2024 in Espoo.")]
		[InlineData("loose-us", "Signed on 5 January 2024.")]
		[InlineData("fi", "Allekirjoitettu 05.01.2024.")]
		[InlineData("written-fi", "Allekirjoitettu 5. tammikuuta 2024.")]
		[InlineData("any", "Signed 2024-01-05.")]
		public void EachFormGivesTheIsoDate(string form, string text)
		{
			var extractor = Create();
			var results = form == "long-us" ? extractor.ExtractLongUsDates(text, "Date", NoOptions)
				: form == "loose-us" ? extractor.ExtractLooseUsDates(text, "Date", NoOptions)
				: form == "fi" ? extractor.ExtractFinnishDates(text, "Date", NoOptions)
				: form == "written-fi" ? extractor.ExtractWrittenFinnishDates(text, "Date", NoOptions)
				: extractor.ExtractAnyDates(text, "un", "Date", 0);

			Assert.Equal(new[] { "2024-01-05" }, Texts(results));
		}

		[Fact]
		public void DatesThatDoNotExistAreSkipped()
		{
			// February has no 31st day, so the match yields no annotation.
			Assert.Empty(Create().ExtractFinnishDates("31.2.2024", "Date", NoOptions));
		}

		[Theory]
		[InlineData(false, new string[0])]
		[InlineData(true, new[] { "2024-01-05" })]
		public void TwoDigitYearsOnlyWhenAllowed(bool allowed, string[] expected)
		{
			// "5.1.24" is expected only when two-digit years are allowed, and then with its year
			// read as 2024.
			Assert.Equal(expected, Texts(Create(null, allowed).ExtractFinnishDates("5.1.24", "Date", NoOptions)));
		}

		[Fact]
		public void SameDateIsOneAnnotationInTheDefaultFormatWithoutBlacklistedDates()
		{
			var options = new EntityExtractionOptions { Blacklist = new[] { "06.01.2024" } };
			// The blacklist is checked against the formatted value, so Jan 6, 2024 becomes
			// 06.01.2024 and is dropped.
			var results = Create("dd.MM.yyyy").ExtractLongUsDates("January 5, 2024, Jan. 5th 2024 and Jan 6, 2024", "Date", options);

			var annotation = Assert.Single(results);
			Assert.Equal("05.01.2024", annotation.Text);
			// Both spellings of January 5 merge into one annotation. Its occurrences start at 0
			// and 17, after "January 5, 2024, " fills places 0 to 16.
			Assert.Equal(new[] { 0, 17 }, annotation.Occurrences.Select(o => o.Begin));
			Assert.Equal(0.5, annotation.Confidence);
		}

		[Theory]
		[InlineData("fi", new[] { "2024-01-05" })]
		[InlineData("un", new[] { "2024-01-06", "2024-01-05" })]
		public void LanguageLimitsTheFormsOfAnyDates(string language, string[] expected)
		{
			// With "fi" only the numeric Finnish form is found. With "un" the long US form is
			// found too, and it is listed first although it stands later in the text.
			Assert.Equal(expected, Texts(Create().ExtractAnyDates("5.1.2024 or January 6, 2024", language, "Date", 0.7)));
		}
	}
}
