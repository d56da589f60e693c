using System;
using System.IO;
using System.Linq;
using CyviRel.Extensibility.Applications;
using CyviRel.ExternalConnectors.InformationExtractor;
using CyviRelAPI;

namespace CyviRel.Tests
{
	/// <summary>
	/// Does the server's part for the tests: the sample vault of the example, the contexts, and the
	/// application initialized with the configurations set before Start.
	/// </summary>
	internal class TestHost
	{
		internal HostApplicationContext ApplicationContext { get; } = new HostApplicationContext();

		internal HostOperationContext OperationContext { get; } =
			new HostOperationContext(new Vault(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vault.json"))));

		internal Application Application { get; } = new Application();

		internal T Start<T>()
		{
			Application.Initialize(OperationContext, ApplicationContext);
			return Application.Services.OfType<T>().Single();
		}
	}
}
