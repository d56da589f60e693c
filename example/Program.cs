using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using CyviRel.Extensibility.Applications;
using CyviRel.Extensibility.Framework.Applications;
using CyviRel.Extensibility.IntelligenceServices;
using CyviRel.Extensibility.Terminologies;
using CyviRel.ExternalConnectors.InformationExtractor;
using CyviRel.ExternalConnectors.InformationExtractor.Idol;
using CyviRel.ExternalConnectors.InformationExtractor.Matcher;
using CyviRelAPI;
using Newtonsoft.Json;

namespace CyviRel.Example
{
	/// <summary>
	/// Does the server's part for one document: builds the stand-in vault and the contexts from the
	/// files beside this program (host.json: running mode and feature overrides; config/GUID.json:
	/// a service's configuration), initializes the application, runs each service on the document
	/// named on the command line as the server would, prints what comes back and stops.
	/// </summary>
	public static class Program
	{
		private static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

		public static int Main(string[] args)
		{
			// Exit code 2 means wrong usage; a full run returns 0.
			if (args.Length != 1)
			{
				Console.Error.WriteLine("Usage: mono Example.exe DOCUMENT");
				return 2;
			}

			var request = new MetadataRequest(Path.GetFullPath(args[0]), File.ReadAllText(args[0]));
			var operationContext = new HostOperationContext(new Vault(File.ReadAllText(Path.Combine(Folder, "vault.json"))));
			var applicationContext = new HostApplicationContext();
			// Only properties present in host.json are overwritten on the existing ServerAccess
			// object; the rest keep their defaults.
			JsonConvert.PopulateObject(File.ReadAllText(Path.Combine(Folder, "host.json")), applicationContext.ServerAccess);
			foreach (var file in Directory.GetFiles(Path.Combine(Folder, "config"), "*.json"))
			{
				// Each file name must parse as a GUID, or new Guid throws FormatException and the
				// run stops.
				applicationContext.Configurations[new Guid(Path.GetFileNameWithoutExtension(file))] = File.ReadAllText(file);
			}

			var application = new Application();
			application.Initialize(operationContext, applicationContext);

			// Single throws unless exactly one service of this type was registered during
			// Initialize.
			var matcher = application.Services.OfType<MatcherIntelligenceService>().Single();
			// Findings are only printed; the provider is constructed with this configuration even
			// when findings exist.
			var configuration = matcher.LoadAndValidateProviderConfiguration(operationContext, matcher.Name, out var findings);
			findings.ForEach(x => Console.WriteLine($"{matcher.Name} finding: {x.Type} {x.Path}: {x.Message}"));
			// The provider must be IDisposable or the cast throws; disposal happens after all
			// three prints.
			using (var provider = (IDisposable)matcher.Construct(matcher.Name, configuration, false))
			{
				Print(matcher.Name, ((IIntelligenceProvider)provider).ExtractMetadata(operationContext, request));
				Print(matcher.Name, matcher.GetTerminology(operationContext, matcher.Name));
				PrintDashboard(matcher.Name, matcher.GetDashboardContent(operationContext, matcher.Name));
			}

			var textAnalytics = application.Services.OfType<IdolIntelligenceService>().Single();
			var idolConfiguration = textAnalytics.LoadAndValidateProviderConfiguration(operationContext, textAnalytics.Name, out _);
			using (var provider = (IDisposable)textAnalytics.Construct(textAnalytics.Name, idolConfiguration, false))
			{
				Print(textAnalytics.Name, ((IIntelligenceProvider)provider).ExtractMetadata(operationContext, request));
				Print(textAnalytics.Name, textAnalytics.GetTerminology(operationContext, textAnalytics.Name));
				PrintDashboard(textAnalytics.Name, textAnalytics.GetDashboardContent(operationContext, textAnalytics.Name));
			}

			var customExtractor = application.Services.OfType<CustomEntityExtractorService>().Single();
			// Cast throws if any component is not a CustomEntityExtractor.
			foreach (var component in customExtractor.Components.Values.Cast<CustomEntityExtractor>())
			{
				var name = customExtractor.Name + " [" + component.InstanceId + "]";
				Print(name, component.ExtractMetadata(operationContext, request, new OperationOptions()));
				Print(name, component.GetTerminology(operationContext));
			}
			foreach (var info in customExtractor.GetExtensionInfos(nameof(IIntelligenceProvider)))
			{
				var extension = (IIntelligenceProvider)customExtractor.GetExtension(info.ExtensionType, info.InstanceId, null);
				Print(customExtractor.Name + " extension " + info.InstanceId, extension.ExtractMetadata(operationContext, request));
			}

			application.Uninitialize(operationContext, applicationContext);
			return 0;
		}

		private static void Print(string service, MetadataResult result)
		{
			foreach (var suggestion in result.Suggestions)
			{
				// "0.##" keeps up to two decimals, so 0.857 prints as 0.86 and 0.9 as 0.9.
				Console.WriteLine($"{service} suggests: {suggestion.Term} = {suggestion.Value} ({suggestion.Confidence:0.##})");
			}
		}

		private static void Print(string service, ITerminology terminology)
		{
			Console.WriteLine($"{service} terms: " + string.Join(", ", terminology.Thesaurus.RootTerms.Select(x => x.Name)));
		}

		private static void PrintDashboard(string service, string html)
		{
			// Tags become spaces before entities are decoded, so an escaped "&lt;b&gt;" survives
			// as the text "<b>"; for example "<p>A&amp;B</p><br/>x" prints as "A&B x".
			var text = WebUtility.HtmlDecode(Regex.Replace(html.Replace("<br/>", " "), "<[^>]+>", " "));
			Console.WriteLine($"{service} dashboard: " + Regex.Replace(text, @"\s+", " ").Trim());
		}
	}
}
