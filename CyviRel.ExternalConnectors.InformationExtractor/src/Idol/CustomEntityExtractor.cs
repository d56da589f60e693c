/*
 * Turns a CustomEntityExtractorConfiguration into an intelligence component. The constructor wraps
 * the configuration in an IntelligenceServiceConfiguration and builds one
 * IdolIntelligenceProvider, which then handles metadata extraction, while the terminology is read
 * straight from the configuration.
 */
using CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration;
using CyviRel.Extensibility.Applications;
using CyviRel.Extensibility.Framework.Applications;
using CyviRel.Extensibility.Framework.IntelligenceServices;
using CyviRel.Extensibility.IntelligenceServices;
using CyviRel.Extensibility.Terminologies;
using Newtonsoft.Json.Linq;

namespace CyviRel.ExternalConnectors.InformationExtractor.Idol
{
	public class CustomEntityExtractor : ConfigurableIntelligenceComponent<CustomEntityExtractorConfiguration>, IMetadataExtractorComponent
	{
		private readonly IdolIntelligenceProvider entityExtractor;

		public CustomEntityExtractor(VaultApplication application, string instanceId, CustomEntityExtractorConfiguration configuration)
			: base(instanceId, configuration)
		{
			var vafConfiguration = new IntelligenceServiceConfiguration<IdolConfiguration>();

			vafConfiguration.CustomConfiguration = configuration;
			// The provider is built once per component, with this instance id, so every
			// ExtractMetadata call on this instance reuses it.
			entityExtractor = new IdolIntelligenceProvider(null, instanceId, vafConfiguration, application.ApplicationContext, false, true);
		}

		public virtual ITerminology GetTerminology(IOperationContext operationContext)
		{
			// Reads the Configuration held by the base class, not the provider.
			return IdolIntelligenceProvider.GetTerminologyFromConfiguration(Configuration);
		}

		public virtual MetadataResult ExtractMetadata(IOperationContext operationContext, MetadataRequest request, OperationOptions operationOptions)
		{
			// operationOptions is not passed on; only the context and the request reach the
			// provider.
			return entityExtractor.ExtractMetadata(operationContext, request);
		}
	}
}
