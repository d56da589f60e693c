/*
 * Offers the custom entity extractor both as a multi-instance intelligence service and as a source
 * of application extensions. CreateIntelligenceComponent builds one CustomEntityExtractor for each
 * configured instance. GetExtensionInfos hands out extension ids that start with
 * ExtensionInstanceId. GetExtension builds one wrapped IdolIntelligenceProvider for each such id
 * on first request and caches it in TextAnalyticsProviders, which, like the id counter, persists
 * for the life of the service.
 */
using System;
using System.Collections.Generic;
using CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration;
using CyviRel.Extensibility.Applications;
using CyviRel.Extensibility.Framework.Applications;
using CyviRel.Extensibility.Framework.IntelligenceServices;
using CyviRel.Extensibility.IntelligenceServices;
using CyviRel.Extensibility.Terminologies;
using Newtonsoft.Json.Linq;

namespace CyviRel.ExternalConnectors.InformationExtractor.Idol
{
	public class CustomEntityExtractorService : MultiInstanceIntelligenceComponentService<Shared.Idol.Configuration.CustomEntityExtractorConfiguration>, IApplicationExtensionService
	{
		public static readonly Guid ServiceGuid = new Guid("24935823-A169-47F9-9927-3087E1BBE7E6");
		public static readonly string ServiceName = "M-Files Custom Entity Extractor Service";
		private const string ExtensionInstanceId = "MF_CUSTOM_ENTITY_EXTRACTOR";

		public override Guid Guid
		{
			get { return ServiceGuid; }
		}

		public override string Name
		{
			get { return ServiceName; }
		}

		public Dictionary<string, ApplicationExtensionWrapper<IdolIntelligenceProvider>> TextAnalyticsProviders { get; set; } =
			new Dictionary<string, ApplicationExtensionWrapper<IdolIntelligenceProvider>>();

		private int InstanceIdCounter { get; set; }

		public CustomEntityExtractorService(IOperationContext operationContext, VaultApplication vaultApplication)
			: base(operationContext, vaultApplication)
		{
		}

		protected override ConfigurableIntelligenceComponent<CustomEntityExtractorConfiguration> CreateIntelligenceComponent(string instanceId, CustomEntityExtractorConfiguration configuration)
		{
			return new CustomEntityExtractor(VaultApplication, instanceId, configuration);
		}

		public override IEnumerable<ExtensionInfo> GetExtensionInfos(string extensionType)
		{
			// Type.GetInterface looks up an interface by name on the open generic wrapper type; if
			// the wrapper has no interface with that name, an empty list is returned.
			if (typeof(ApplicationExtensionWrapper<>).GetInterface(extensionType) == null)
				return new List<ExtensionInfo>();

			var extensionInfos = new List<ExtensionInfo>
			{
				new ExtensionInfo(extensionType, ExtensionInstanceId + InstanceIdCounter++, ServiceName, ServiceName,
					ExtensionInstanceId)
			};

			return extensionInfos;
		}

		/// <summary>
		/// Left empty, so this service adds nothing to the configurations editor.
		/// </summary>
		public override void RegisterToConfigurationsEditor(IOperationContext operationContext)
		{
		}

		public override ApplicationExtension GetExtension(string extensionType, string instanceId, object configuration)
		{
			// The instanceId must start with ExtensionInstanceId here. Otherwise, another application extension of the same service might get wrapped here.

			if (typeof(ApplicationExtensionWrapper<>).GetInterface(extensionType) == null || !instanceId.StartsWith(ExtensionInstanceId))
				return null;

			// A provider is created only the first time an id is requested; later calls return the
			// cached wrapper, so a different configuration passed for an existing id has no
			// effect.
			if (!TextAnalyticsProviders.ContainsKey(instanceId))
			{
				IntelligenceServiceConfiguration<IdolConfiguration> idolConfiguration;

				// A string configuration is parsed as JSON; if parsing or conversion throws, the
				// default IDOL configuration is loaded instead, just as for any value that is not
				// a string.
				if (configuration is string configurationObj)
				{
					try
					{
						idolConfiguration =
							JObject.Parse(configurationObj).ToObject<IntelligenceServiceConfiguration<IdolConfiguration>>();
					}
					catch (Exception)
					{
						idolConfiguration =
							ConfigurationManager.LoadConfigurationFromData<IntelligenceServiceConfiguration<IdolConfiguration>>(this,
								IdolConfiguration.GetDefaultConfiguration());
					}
				}
				else
				{
					idolConfiguration =
						ConfigurationManager.LoadConfigurationFromData<IntelligenceServiceConfiguration<IdolConfiguration>>(this,
							IdolConfiguration.GetDefaultConfiguration());
				}

				// Initializing here instead of in the constructor to be more lenient.
				var textAnalyticsProvider =
					new IdolIntelligenceProvider(null, Name, idolConfiguration, ApplicationContext, false, true);
				// The provider is given the service Name rather than instanceId; the instanceId
				// keys the cache and is passed to the wrapper.
				TextAnalyticsProviders.Add(instanceId, new ApplicationExtensionWrapper<IdolIntelligenceProvider>(
					textAnalyticsProvider, instanceId));
			}

			return TextAnalyticsProviders[instanceId];
		}
	}
}
