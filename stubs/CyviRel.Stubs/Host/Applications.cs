// Stand-in for the document-management server's application framework: the server that loads the
// vault application is not rebuilt; these types carry what the application reads from it.
using System;
using System.Collections.Generic;
using CyviRel.Extensibility.Applications;
using CyviRel.VAF.Common;
using CyviRelAPI;

namespace CyviRel.VAF.Common
{
	/// <summary>
	/// A service that a vault application registers with the server.
	/// </summary>
	public interface IService
	{
	}
}

namespace CyviRel.Extensibility.Applications
{
	/// <summary>
	/// What the server tells the application: its running mode, feature overrides and the
	/// configuration JSON of each service (by service GUID).
	/// </summary>
	public interface IApplicationContext
	{
		ServerAccess ServerAccess { get; }

		IDictionary<Guid, string> Configurations { get; }
	}

	/// <summary>
	/// The context of one server call: the vault it runs in.
	/// </summary>
	public interface IOperationContext
	{
		Vault TransactionVault { get; }
	}

	/// <summary>
	/// Answers the server's running mode and per-feature maturity overrides from settings that the
	/// start sets.
	/// </summary>
	public class ServerAccess
	{
		public string ExecutionMode { get; set; }

		public IDictionary<string, string> FeatureOverrides { get; } = new Dictionary<string, string>();

		public string GetServerBinaryExecutionMode()
		{
			return ExecutionMode;
		}

		public string GetServerFeatureFlagMaturityLevelOverride(string featureName)
		{
			return FeatureOverrides.TryGetValue(featureName, out var value) ? value : null;
		}
	}

	public class HostApplicationContext : IApplicationContext
	{
		public ServerAccess ServerAccess { get; } = new ServerAccess();

		public IDictionary<Guid, string> Configurations { get; } = new Dictionary<Guid, string>();
	}

	public class HostOperationContext : IOperationContext
	{
		public HostOperationContext(Vault vault)
		{
			TransactionVault = vault;
		}

		public Vault TransactionVault { get; }
	}
}

namespace CyviRel.Extensibility.Framework.Applications
{
	public class ApplicationDefinition
	{
		public Version Version { get; set; }
	}

	/// <summary>
	/// Base of a vault application: Initialize stores the application context, then lets the
	/// application create its services.
	/// </summary>
	public abstract class VaultApplication
	{
		public IApplicationContext ApplicationContext { get; private set; }

		public ApplicationDefinition ApplicationDefinition { get; private set; }

		public abstract IEnumerable<IService> Services { get; }

		protected abstract void CreateServices(IOperationContext operationContext);

		public virtual void Initialize(IOperationContext operationContext, IApplicationContext applicationContext)
		{
			ApplicationContext = applicationContext;
			ApplicationDefinition = new ApplicationDefinition { Version = GetType().Assembly.GetName().Version };
			CreateServices(operationContext);
		}

		public virtual void Uninitialize(IOperationContext operationContext, IApplicationContext applicationContext)
		{
		}
	}
}
