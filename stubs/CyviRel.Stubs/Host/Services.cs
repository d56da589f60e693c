// Stand-in for the server's service framework: the service bases a vault application derives
// from, configured components and application extensions. Configuration JSON comes from the
// application context, by service GUID.
using System;
using System.Collections.Generic;
using System.Linq;
using CyviRel.Extensibility.Applications;
using CyviRel.Extensibility.Framework.IntelligenceServices;
using CyviRel.Extensibility.IntelligenceServices;
using CyviRel.Extensibility.Terminologies;
using CyviRel.VAF.Common;
using CyviRel.VAF.Configuration;
using Newtonsoft.Json;

namespace CyviRel.Extensibility.Framework.Applications
{
	public static class ConfigurationManager
	{
		public static T LoadConfigurationFromData<T>(IService service, string data)
		{
			return JsonConvert.DeserializeObject<T>(data);
		}
	}

	public class ExtensionInfo
	{
		public ExtensionInfo(string extensionType, string instanceId, string name, string description, string group)
		{
			ExtensionType = extensionType;
			InstanceId = instanceId;
		}

		public string ExtensionType { get; }

		public string InstanceId { get; }
	}

	/// <summary>
	/// What one application hands to another.
	/// </summary>
	public class ApplicationExtension
	{
	}

	/// <summary>
	/// Hands out a provider as an application extension; the caller uses it through the
	/// interfaces that the wrapper implements.
	/// </summary>
	public class ApplicationExtensionWrapper<T> : ApplicationExtension, IIntelligenceProvider where T : IIntelligenceProvider
	{
		public ApplicationExtensionWrapper(T extension, string instanceId)
		{
			Extension = extension;
		}

		public T Extension { get; }

		public MetadataResult ExtractMetadata(IOperationContext operationContext, MetadataRequest request)
		{
			return Extension.ExtractMetadata(operationContext, request);
		}
	}

	public interface IApplicationExtensionService
	{
	}
}

namespace CyviRel.Extensibility.Framework.IntelligenceServices
{
	using CyviRel.Extensibility.Framework.Applications;

	/// <summary>
	/// What every service of a vault application has: its application, the application's context,
	/// its name and GUID.
	/// </summary>
	public abstract class ServiceBase : IService
	{
		protected ServiceBase(VaultApplication vaultApplication)
		{
			VaultApplication = vaultApplication;
		}

		public VaultApplication VaultApplication { get; }

		public IApplicationContext ApplicationContext => VaultApplication.ApplicationContext;

		public abstract string Name { get; }

		public abstract Guid Guid { get; }
	}

	/// <summary>
	/// A service that builds one provider from its configuration. The server loads and validates
	/// the configuration, constructs the provider and sends it requests.
	/// </summary>
	public abstract class ApplicationExtensionService<TProvider, TConfig> : ServiceBase
	{
		/// <summary>
		/// The most recently constructed provider; null until one is built or after it is disposed.
		/// </summary>
		protected TProvider activeProviderCanBeNull;

		protected ApplicationExtensionService(IOperationContext operationContext, VaultApplication vaultApplication)
			: base(vaultApplication)
		{
		}

		protected abstract string ExtensionInstanceId { get; }

		public abstract string GetDefaultConfigurationString(IOperationContext operationContext, string instance);

		public abstract string GetDashboardContent(IOperationContext operationContext, string instance);

		public abstract IIntelligenceProvider Construct(string instanceName, IntelligenceServiceConfiguration<TConfig> config, bool hasConfigurationErrors);

		public abstract ITerminology GetTerminology(IOperationContext operationContext, string providerId);

		public virtual IEnumerable<ValidationFinding> RunCustomValidation(IOperationContext operationContext, string instance, IntelligenceServiceConfiguration<TConfig> newConfiguration)
		{
			return Enumerable.Empty<ValidationFinding>();
		}

		/// <summary>
		/// Reads the service's configuration from the application context (the default
		/// configuration when none is set) and validates it.
		/// </summary>
		public IntelligenceServiceConfiguration<TConfig> LoadAndValidateProviderConfiguration(IOperationContext operationContext, string providerId, out List<ValidationFinding> findings)
		{
			if (!ApplicationContext.Configurations.TryGetValue(Guid, out var data))
				data = GetDefaultConfigurationString(operationContext, providerId);
			var configuration = ConfigurationManager.LoadConfigurationFromData<IntelligenceServiceConfiguration<TConfig>>(this, data);
			findings = RunCustomValidation(operationContext, providerId, configuration).ToList();
			return configuration;
		}
	}

	/// <summary>
	/// A configured instance of a multi-instance service.
	/// </summary>
	public abstract class ConfigurableIntelligenceComponent<T>
	{
		protected ConfigurableIntelligenceComponent(string instanceId, T configuration)
		{
			InstanceId = instanceId;
			Configuration = configuration;
		}

		public string InstanceId { get; }

		public T Configuration { get; }
	}

	/// <summary>
	/// A service with any number of configured instances, each run as a component. Its
	/// configuration JSON is an object of instance id to instance configuration.
	/// </summary>
	public abstract class MultiInstanceIntelligenceComponentService<TConfig> : ServiceBase, IApplicationExtensionService
	{
		protected MultiInstanceIntelligenceComponentService(IOperationContext operationContext, VaultApplication vaultApplication)
			: base(vaultApplication)
		{
		}

		public Dictionary<string, ConfigurableIntelligenceComponent<TConfig>> Components { get; } = new Dictionary<string, ConfigurableIntelligenceComponent<TConfig>>();

		protected abstract ConfigurableIntelligenceComponent<TConfig> CreateIntelligenceComponent(string instanceId, TConfig configuration);

		public abstract IEnumerable<ExtensionInfo> GetExtensionInfos(string extensionType);

		public abstract ApplicationExtension GetExtension(string extensionType, string instanceId, object configuration);

		public abstract void RegisterToConfigurationsEditor(IOperationContext operationContext);

		public void ReloadComponents(IOperationContext operationContext)
		{
			Components.Clear();
			if (!ApplicationContext.Configurations.TryGetValue(Guid, out var data))
				return;
			foreach (var instance in ConfigurationManager.LoadConfigurationFromData<Dictionary<string, TConfig>>(this, data))
				Components[instance.Key] = CreateIntelligenceComponent(instance.Key, instance.Value);
		}
	}
}
