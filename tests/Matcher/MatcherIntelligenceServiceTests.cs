/*
 * Runs the Matcher service through TestHost against the sample vault's two value lists. Each test
 * stores a configuration text under a fixed GUID in the host context before Start, because the
 * application reads configurations at initialization. The tests then load and validate a provider
 * configuration, construct the provider, and check its suggestions, validation findings,
 * terminology and dashboard text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyviRel.Extensibility.IntelligenceServices;
using CyviRel.ExternalConnectors.InformationExtractor.Matcher;
using CyviRel.VAF.Configuration;
using Xunit;

namespace CyviRel.Tests.Matcher
{
	/// <summary>
	/// The Matcher as the server runs it over the sample vault: configuration, provider, requests,
	/// validation, terminology and dashboard.
	/// </summary>
	public class MatcherIntelligenceServiceTests
	{
		private const string Customer = "{6C3B8A0E-4E47-4C5D-9B0F-1A2B3C4D5E01}";
		private const string Project = "{6C3B8A0E-4E47-4C5D-9B0F-1A2B3C4D5E02}";
		/// <summary>
		/// Both value lists as suggestion entries, using the default mode.
		/// </summary>
		private const string BothLists = "{ term: '" + Customer + "' }, { term: '" + Project + "' }";
		/// <summary>
		/// The text has whole-word items in a different case and the partial word "Apollonia",
		/// which must not match. It also has "Initech", which is not expected among the
		/// suggestions, and a second "Apollo" that must not give a second suggestion.
		/// </summary>
		private const string Text = "Between ACME WIDGETS LTD and Nokia Oyj, for the Apollo and Hermes projects " +
			"(not Apollonia; Initech is gone). Apollo again.";

		private readonly TestHost host = new TestHost();
		private MatcherIntelligenceService service;

		/// <summary>
		/// Must run before Construct, Extract or Dashboard, which all use the service it sets.
		/// </summary>
		private void Start(string suggestions, string customConfiguration)
		{
			host.ApplicationContext.Configurations[new Guid("BDFE4054-C64E-48FF-AD67-FE6D759F38A2")] =
				"{ declaration: { suggestions: [ " + suggestions + " ] }, customConfiguration: { " + customConfiguration + " } }";
			service = host.Start<MatcherIntelligenceService>();
		}

		/// <summary>
		/// Validation runs first and fills findings. Its configuration and the
		/// hasConfigurationErrors flag are then passed to Construct.
		/// </summary>
		private IIntelligenceProvider Construct(out List<ValidationFinding> findings, bool hasConfigurationErrors = false)
		{
			var configuration = service.LoadAndValidateProviderConfiguration(host.OperationContext, "matcher", out findings);
			return service.Construct("matcher", configuration, hasConfigurationErrors);
		}

		private List<MetadataSuggestion> Extract(IIntelligenceProvider provider)
		{
			return provider.ExtractMetadata(host.OperationContext, new MetadataRequest("contract.txt", Text)).Suggestions;
		}

		private string Dashboard()
		{
			return service.GetDashboardContent(host.OperationContext, "matcher");
		}

		/// <summary>
		/// Each expected entry is "list value item-ID", in the order found. With minDaysSinceUsage
		/// at 3650 only Hermes drops out; with 0 all four items stay.
		/// </summary>
		[Theory]
		[InlineData(0, "Customer Acme Widgets Ltd 1|Customer Nokia Oyj 2|Project Apollo 11|Project Hermes 12")]
		[InlineData(3650, "Customer Acme Widgets Ltd 1|Customer Nokia Oyj 2|Project Apollo 11")]
		public void ExtractMetadata_SuggestsEachWholeWordItemOnceUnderItsValueList(int minDaysSinceUsage, string expected)
		{
			Start(BothLists, "minDaysSinceUsage: " + minDaysSinceUsage);
			var lists = new Dictionary<string, string> { { Customer, "Customer" }, { Project, "Project" } };

			var suggestions = Extract(Construct(out _));

			// Term holds the value list GUID, which the dictionary maps back to a readable list
			// name.
			Assert.Equal(expected, string.Join("|", suggestions.Select(s => lists[s.Term] + " " + s.Value + " " + s.ValueListItemId)));
		}

		[Fact]
		public void ExtractMetadata_SuggestsNothingWhenTheConfigurationHasErrors()
		{
			Start(BothLists, "");

			// The configuration itself is valid, yet passing hasConfigurationErrors as true makes
			// the provider suggest nothing.
			Assert.Empty(Extract(Construct(out _, hasConfigurationErrors: true)));
		}

		[Fact]
		public void RunCustomValidation_WarnsOfInvalidTermsAndUnsearchableProperties()
		{
			Start("{ term: '{00000000-0000-0000-0000-000000000000}' }, " +
				"{ term: '" + Customer + "', mode: 'SpecificProperty', propertyDefId: 1022 }, " +
				"{ term: '" + Customer + "', mode: 'AnyProperty' }, { term: '" + Project + "' }", "minDaysSinceUsage: 30");

			Construct(out var findings);

			// The findings come in entry order: the bad term, property 1022 being unsearchable in
			// SpecificProperty mode, then the AnyProperty warning. The Project entry adds no
			// finding.
			Assert.Collection(findings,
				f => Assert.StartsWith("Invalid term GUID", f.Message),
				f => Assert.Contains("(ID: 1022) is not searchable", f.Message),
				f => Assert.Contains("some property definitions associated with the value list are not searchable", f.Message));
		}

		[Fact]
		public void GetTerminology_GivesTheValueListsAsTerms()
		{
			// No suggestions are configured, yet both value lists still come back as terms, so
			// terminology is taken from the vault, not the suggestions.
			Start("", "");

			var terms = service.GetTerminology(host.OperationContext, "matcher").Thesaurus.RootTerms;

			Assert.Equal(new[] { Customer + " Customer", Project + " Project" }, terms.Select(t => t.Id + " " + t.Name));
		}

		[Fact]
		public void Dashboard_ShowsTheActiveProvidersStates()
		{
			// Follows the dashboard through the provider's lifetime: "Service Not Available"
			// before Construct, "Initializing" after it, and "Ready" once an extraction has run.
			// After extraction it also shows patternLimit 5 as the maximum, a scheduled build, and
			// the active log.
			Start(BothLists, "patternLimit: 5, loggingConfiguration: { enabled: true }");
			Assert.Contains("Service Not Available", Dashboard());

			var provider = Construct(out _);
			Assert.Contains("Initializing", Dashboard());
			Extract(provider);
			var dashboard = Dashboard();
			Assert.Contains("Ready", dashboard);
			Assert.Contains("5 (maximum)", dashboard);
			Assert.Contains("Build Scheduled", dashboard);
			Assert.Contains("Logging to", dashboard);

			((IDisposable)provider).Dispose();
			Assert.Contains("Service Not Available", Dashboard());
			File.Delete(((MatcherIntelligenceProvider)provider).DashboardData.LogFile);
		}
	}
}
