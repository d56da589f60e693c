/*
 * Runs the custom entity extractor service under a test host. Configured instances become
 * components, and the tests check their extraction and terminology. Providers handed out as
 * extensions are looked up by type and instance id. A bad configuration falls back to the
 * defaults, and a repeat lookup gives the same object.
 */
using System.Linq;
using CyviRel.Extensibility.IntelligenceServices;
using CyviRel.ExternalConnectors.InformationExtractor.Idol;
using Xunit;

namespace CyviRel.Tests.CustomEntityExtractors
{
	/// <summary>
	/// The Custom Entity Extractor as the server runs it: configured instances as components, and
	/// providers handed to other applications as extensions.
	/// </summary>
	public class CustomEntityExtractorServiceTests
	{
		private static readonly MetadataRequest Request = new MetadataRequest("invoice.txt", "Invoice INV-1234 from Nokia Oyj, dated January 5, 2024.");

		/// <summary>
		/// The configuration is stored only when given, so Start() starts the service with none
		/// set.
		/// </summary>
		private static (TestHost, CustomEntityExtractorService) Start(string configuration = null)
		{
			var host = new TestHost();
			if (configuration != null)
				host.ApplicationContext.Configurations[CustomEntityExtractorService.ServiceGuid] = configuration;
			return (host, host.Start<CustomEntityExtractorService>());
		}

		[Fact]
		public void ConfiguredInstanceRunsEveryRuleOfItsOwn()
		{
			// The doubled escapes leave the regex INV-\d+. The rule is marked enabled: false, yet
			// the component is still expected to apply it and to list its target as a term.
			var (host, service) = Start("{invoices: {customMappings: [{targetName: 'Invoice', documentContentPattern: 'INV-\\\\d+', enabled: false}]}}");
			var component = (CustomEntityExtractor)service.Components["invoices"];

			var result = component.ExtractMetadata(host.OperationContext, Request, new OperationOptions());

			Assert.Equal(new[] { "Invoice=INV-1234" }, result.Suggestions.Select(x => x.Term + "=" + x.Value));
			Assert.Equal(new[] { "Invoice" }, component.GetTerminology(host.OperationContext).Thesaurus.RootTerms.Select(x => x.Name));
		}

		[Fact]
		public void ExtensionWithBadConfigurationUsesTheDefaultAndIsCachedPerInstance()
		{
			var (host, service) = Start();
			var infos = service.GetExtensionInfos(nameof(IIntelligenceProvider)).Concat(service.GetExtensionInfos(nameof(IIntelligenceProvider))).ToList();
			Assert.Equal(2, infos.Select(x => x.InstanceId).Distinct().Count());

			// "{not json" cannot be parsed, yet the provider is expected to find the Organization
			// and Date values the default configuration gives.
			var extension = service.GetExtension(infos[0].ExtensionType, infos[0].InstanceId, "{not json");
			var suggestions = ((IIntelligenceProvider)extension).ExtractMetadata(host.OperationContext, Request).Suggestions;

			Assert.Contains(suggestions, x => x.Term == "Organization" && x.Value == "Nokia Oyj");
			Assert.Contains(suggestions, x => x.Term == "Date" && x.Value == "2024-01-05");
			// A second lookup for the same instance returns the cached object, even with a null
			// configuration.
			Assert.Same(extension, service.GetExtension(infos[0].ExtensionType, infos[0].InstanceId, null));
		}

		[Fact]
		public void UnknownExtensionTypeAndForeignInstanceGiveNothing()
		{
			var (_, service) = Start();

			Assert.Empty(service.GetExtensionInfos("IDisposable"));
			Assert.Null(service.GetExtension("IDisposable", "MF_CUSTOM_ENTITY_EXTRACTOR0", null));
			Assert.Null(service.GetExtension(nameof(IIntelligenceProvider), "MF_INFO_EXTRACTOR_MATCHER0", null));
		}
	}
}
