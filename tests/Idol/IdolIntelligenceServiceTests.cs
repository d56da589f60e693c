/*
 * Starts the text analytics service under a test host with an edited default configuration, then
 * builds a provider from it and checks its suggestions, terminology and dashboard. Each test edits
 * only the JSON it needs: the declaration names the terms, customMappings adds regex rules, and
 * the grammar file mapping groups are switched off, limited or replaced. The dashboard shows
 * statistics only while a constructed provider exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyviRel.Extensibility.IntelligenceServices;
using CyviRel.ExternalConnectors.InformationExtractor.Idol;
using CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CyviRel.Tests.Idol
{
	/// <summary>
	/// Text Analytics as the server runs it: the default configuration with a declaration naming
	/// the terms (Organization on the Customer property) and two custom regex rules.
	/// </summary>
	public class IdolIntelligenceServiceTests
	{
		/// <summary>
		/// 131052-308T passes the Finnish identity-code check of ExtractNinFi: 131052308 mod 31 is
		/// 25, and place 25 of its check alphabet holds T.
		/// </summary>
		private const string Document = "Invoice INV-1234 from Nokia Oyj is for the project, dated January 5, 2024.\n"
			+ "The contact person is 131052-308T and the payment is due with the order.";

		private static IdolIntelligenceService Start(TestHost host, Action<JObject> edit = null)
		{
			var configuration = JObject.Parse(IdolConfiguration.GetDefaultConfiguration());
			configuration["declaration"] = JObject.Parse("{suggestions: [{term: 'Organization', propertyDefId: 1020}, {term: 'Date'},"
				+ " {term: 'Code/NationalIdentificationNumber'}, {term: 'Language'}, {term: 'Invoice'}]}");
			configuration["customConfiguration"]["customMappings"] = JArray.Parse("[{targetName: 'Invoice', documentContentPattern: 'INV-\\\\d+'},"
				+ " {targetName: 'Organization', documentContentPattern: 'Globex'}]");
			edit?.Invoke(configuration);
			host.ApplicationContext.Configurations[new Guid("31B6E175-B57E-4085-8224-A5A51ACC8CF7")] = configuration.ToString();
			return host.Start<IdolIntelligenceService>();
		}

		private static IdolIntelligenceProvider Construct(TestHost host, IdolIntelligenceService service, bool hasConfigurationErrors = false)
		{
			var configuration = service.LoadAndValidateProviderConfiguration(host.OperationContext, "", out _);
			return (IdolIntelligenceProvider)service.Construct("test", configuration, hasConfigurationErrors);
		}

		private static ILookup<string, string> Extract(string text, Action<JObject> edit = null)
		{
			var host = new TestHost();
			using var provider = Construct(host, Start(host, edit));
			// ToLookup gives an empty sequence for a term with no suggestion, and the Assert.Empty
			// checks below rely on that.
			return provider.ExtractMetadata(host.OperationContext, new MetadataRequest(@"C:\docs\invoice.txt", text))
				.Suggestions.ToLookup(x => x.Term, x => x.Value);
		}

		[Fact]
		public void SuggestsEveryCategoryFoundInOneDocument()
		{
			var suggestions = Extract(Document);

			Assert.Equal(new[] { "INV-1234" }, suggestions["Invoice"]);
			// Only Nokia Oyj is expected here, since the Globex rule has no hit in Document.
			Assert.Equal(new[] { "Nokia Oyj" }, suggestions["Organization"]);
			Assert.Equal(new[] { "2024-01-05" }, suggestions["Date"]);
			Assert.Contains("131052-308T", suggestions["Code/NationalIdentificationNumber"]);
			Assert.Equal(new[] { "en" }, suggestions["Language"]);
		}

		[Fact]
		public void TerminologyHoldsTheConfiguredTargetNames()
		{
			var host = new TestHost();
			var terms = Start(host).GetTerminology(host.OperationContext, "").Thesaurus.RootTerms.Select(x => x.Id);

			// Each target name appears once, custom mapping targets first, although Organization
			// is both a rule target and a declared term.
			Assert.Equal(new[] { "Invoice", "Organization", "Date", "Code/NationalIdentificationNumber", "Language" }, terms);
		}

		[Fact]
		public void DashboardShowsStatisticsOnlyWithAProvider()
		{
			var host = new TestHost();
			var service = Start(host);
			// With no provider constructed, the dashboard shows only the unavailable notice.
			Assert.Contains("Service Not Available", service.GetDashboardContent(host.OperationContext, ""));

			using (var provider = Construct(host, service))
			{
				provider.ExtractMetadata(host.OperationContext, new MetadataRequest("a.txt", Document));
				var dashboard = service.GetDashboardContent(host.OperationContext, "");
				Assert.Contains("Current Period Statistics", dashboard);
				// One extraction raises the provider's counter to 1.
				Assert.Equal(1, provider.DashboardData.Counter);
			}

			// Disposing the provider brings the notice back.
			Assert.Contains("Service Not Available", service.GetDashboardContent(host.OperationContext, ""));
		}

		[Fact]
		public void DisabledGroupsEmptyDocumentsAndConfigurationErrorsGiveNothing()
		{
			// In the default configuration, switching off the second grammar group takes Date away
			// while Organization stays.
			var suggestions = Extract(Document, c => c["customConfiguration"]["grammarFileMappingGroups"][1]["enabled"] = false);
			Assert.Empty(suggestions["Date"]);
			Assert.NotEmpty(suggestions["Organization"]);

			Assert.Empty(Extract(""));

			var host = new TestHost();
			// A provider built with configuration errors is expected to suggest nothing, even for
			// a document that otherwise gives suggestions.
			using var provider = Construct(host, Start(host), true);
			Assert.Empty(provider.ExtractMetadata(host.OperationContext, new MetadataRequest("a.txt", Document)).Suggestions);
		}

		[Fact]
		public void EachGroupKeepsItsOwnFilteringPolicy()
		{
			var suggestions = Extract("Acme Widgets Ltd and Nokia Oyj signed on January 5, 2024 and March 1, 2024.",
				c => c["customConfiguration"]["grammarFileMappingGroups"][0]["metadataSuggestionFilteringPolicy"] = JObject.Parse("{maxSuggestionsPerTerm: 1}"));

			// The one-suggestion limit on the first group keeps one of the two organizations,
			// while both dates, from another group, stay.
			Assert.Single(suggestions["Organization"]);
			Assert.Equal(2, suggestions["Date"].Count());
		}

		[Fact]
		public void GrammarRulesCitingOneEntityTakeOnlyTheirOwnHits()
		{
			// The tangible "-" of the second target keeps the tool from cutting the IBAN out of "-FI21".
			var suggestions = Extract("Pay to -FI21 1234 5600 0007 85 today.", c =>
			{
				c["declaration"]["suggestions"] = JArray.Parse("[{term: 'Number/Ibandn'}, {term: 'Number/Ibands'}]");
				c["customConfiguration"]["grammarFileMappingGroups"] = JArray.Parse(
					"[{targetName: 'Number/Ibandn', enabled: true, grammarFileMappings: [{grammarFile: 'sample.ecr', entityID: 'number/iban', enabled: true}]},"
					+ " {targetName: 'Number/Ibands', enabled: true, grammarFileMappings: [{grammarFile: 'sample.ecr', entityID: 'number/iban', enabled: true, tangibleChars: '-'}]}]");
			});

			// The first target, with no tangible characters, takes the IBAN. FI2112345600000785
			// read as 12345600000785151821 leaves 1 mod 97.
			Assert.Equal(new[] { "FI21 1234 5600 0007 85" }, suggestions["Number/Ibandn"]);
			Assert.Empty(suggestions["Number/Ibands"]);
		}

		[Fact]
		public void OrganizationTakesTheVaultSpelling()
		{
			// The Globex rule hits, and the suggestion is expected in the full spelling Globex
			// Corporation.
			Assert.Equal(new[] { "Globex Corporation" }, Extract("We met Globex on Monday.")["Organization"]);

			// An annotation text longer than the vault name that its occurrence found.
			var host = new TestHost();
			// The text is set longer than the six characters the occurrence covers, and the
			// labeler is expected to replace it with the full name.
			var annotation = new FilterableEntityAnnotation(new EntityAnnotation("Globex", "Organization", "test", 0, 6, 0.9), null) { Text = "Globex International Holdings" };
			var declaration = new IntelligenceServiceDeclaration();
			declaration.Suggestions.Add(new MetadataSuggestionDeclaration { Term = "Organization", PropertyDefId = 1020 });
			new AnnotationLabeler(declaration, new Dictionary<string, IEnumerable<string>>())
				.ReviseAnnotationLabel(new[] { annotation }, host.OperationContext, new MetadataRequest("a.txt", "Globex"), new HashSet<string> { "Organization" });
			Assert.Equal("Globex Corporation", annotation.Text);
		}
	}
}
