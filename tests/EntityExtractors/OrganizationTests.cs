/*
 * Checks that EntityExtractor takes capitalised words ending in a legal-form suffix as one
 * Organization, and how OrganizationKeywordUtils.IsSuffix treats case.
 */
using System.Linq;
using CyviRel.ExternalConnectors.Libs.EntityExtractors;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Organization;
using Xunit;

namespace CyviRel.Tests.EntityExtractors
{
	/// <summary>
	/// Organization names end in a legal-form suffix.
	/// </summary>
	public class OrganizationTests
	{
		[Fact]
		public void CapitalisedWordsBeforeALegalSuffixAreOrganizations()
		{
			// The double space in the first name is expected to collapse in the result, and
			// "Group" is not a suffix. The repeat on the second line adds an occurrence instead of
			// a new result.
			var text = "Contract between Acme  Widgets Ltd and Esimerkki Oyj, not the Big Company Group.\nAcme Widgets Ltd pays.";

			var results = new EntityExtractor(5) { SourceName = "test" }.ExtractEntities(text, "contract.txt", null);

			Assert.Equal(new[] { "Acme Widgets Ltd", "Esimerkki Oyj" }, results.Select(r => r.Text));
			Assert.All(results, r => Assert.Equal("Organization", r.Type));
			Assert.Equal(2, results[0].Occurrences.Count);
		}

		[Theory]
		[InlineData("LTD", false, true)]
		[InlineData("ltd", true, false)]
		[InlineData("Group", false, false)]
		public void SuffixCaseMattersOnlyWhenCaseSensitive(string word, bool caseSensitive, bool expected)
		{
			Assert.Equal(expected, OrganizationKeywordUtils.IsSuffix(word, caseSensitive));
		}
	}
}
