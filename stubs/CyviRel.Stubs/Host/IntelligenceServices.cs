// Stand-in for the server's intelligence service framework: requests, results, configuration,
// declarations and dashboard data that the server exchanges with a metadata suggestion service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CyviRel.Extensibility.Applications;

namespace CyviRel.Extensibility.IntelligenceServices
{
	public interface IIntelligenceProvider
	{
		MetadataResult ExtractMetadata(IOperationContext operationContext, MetadataRequest request);
	}

	public interface IMetadataExtractorComponent
	{
	}

	public class OperationOptions
	{
	}

	public interface IFileContentSource
	{
		LanguageDetectionResult DetectLanguage();
	}

	public class LanguageDetectionResult
	{
		public string Language { get; set; }

		public double Confidence { get; set; }
	}

	/// <summary>
	/// A document's file: its path and its text. Language detection counts a few common words of
	/// each known language; the language with most hits wins, with its share of all hits as the
	/// confidence.
	/// </summary>
	public class MetadataRequest : IFileContentSource
	{
		private static readonly Dictionary<string, string[]> StopWords = new Dictionary<string, string[]>
		{
			{ "en", new[] { "the", "and", "of", "to", "is", "in", "for", "with" } },
			{ "fi", new[] { "ja", "on", "ei", "se", "että", "oli", "kanssa", "tai" } },
			{ "de", new[] { "der", "die", "und", "ist", "nicht", "mit", "für", "das" } },
			{ "sv", new[] { "och", "att", "det", "som", "är", "för", "med", "inte" } },
			{ "fr", new[] { "le", "la", "et", "les", "des", "est", "pour", "avec" } }
		};

		public MetadataRequest(string filePath, string text)
		{
			FilePath = filePath;
			Text = text;
		}

		public string FilePath { get; }

		public string Text { get; }

		public LanguageDetectionResult DetectLanguage()
		{
			var words = Regex.Matches(Text ?? "", @"\w+").Cast<Match>().Select(m => m.Value.ToLowerInvariant()).ToList();
			var hits = StopWords.ToDictionary(x => x.Key, x => words.Count(w => x.Value.Contains(w)));
			var total = hits.Values.Sum();
			if (total == 0)
				return null;
			var best = hits.OrderByDescending(x => x.Value).First();
			return new LanguageDetectionResult { Language = best.Key, Confidence = (double)best.Value / total };
		}
	}

	public class MetadataSuggestion
	{
		public MetadataSuggestion(string term, string value, double confidence, int? valueListItemId = null)
		{
			Term = term;
			Value = value;
			Confidence = confidence;
			ValueListItemId = valueListItemId;
		}

		public string Term { get; }

		public string Value { get; }

		public double Confidence { get; }

		public int? ValueListItemId { get; }
	}

	public class MetadataResult
	{
		public List<MetadataSuggestion> Suggestions { get; } = new List<MetadataSuggestion>();
	}

	public enum TermMode
	{
		AnyProperty,
		SpecificProperty
	}

	/// <summary>
	/// Maps a term that the service extracts to a vault property.
	/// </summary>
	public class MetadataSuggestionDeclaration
	{
		public string Term { get; set; }

		public int? PropertyDefId { get; set; }

		public TermMode Mode { get; set; }
	}

	public class IntelligenceServiceDeclaration
	{
		public List<MetadataSuggestionDeclaration> Suggestions { get; set; } = new List<MetadataSuggestionDeclaration>();

		public uint TimeoutInSeconds { get; set; } = 60;
	}
}

namespace CyviRel.Extensibility.Framework.IntelligenceServices
{
	using CyviRel.Extensibility.IntelligenceServices;

	/// <summary>
	/// The common part of a service configuration; a configuration without a declaration gets an
	/// empty one.
	/// </summary>
	public class IntelligenceServiceConfiguration
	{
		public IntelligenceServiceDeclaration Declaration { get; set; } = new IntelligenceServiceDeclaration();
	}

	public class IntelligenceServiceConfiguration<T> : IntelligenceServiceConfiguration
	{
		public T CustomConfiguration { get; set; }
	}

	public class IntelligenceServiceDashboardMessage
	{
		public DateTime DateTime { get; set; }

		public string Message { get; set; }
	}

	/// <summary>
	/// Task statistics and the most recent messages of one provider.
	/// </summary>
	public class IntelligenceServiceDashboardData
	{
		private readonly Queue<IntelligenceServiceDashboardMessage> messages = new Queue<IntelligenceServiceDashboardMessage>();
		private double totalSeconds;

		public DateTime CreatedDateTime { get; } = DateTime.Now;

		public long Counter { get; private set; }

		public double AvgDuration => Counter == 0 ? 0 : totalSeconds / Counter;

		public DateTime MostRecentAccessDateTime { get; private set; } = DateTime.Now;

		public int QueueLength { get; } = 20;

		public IEnumerable<IntelligenceServiceDashboardMessage> MsgQueue
		{
			get { lock (messages) return messages.ToList(); }
		}

		public double UsagePerDay()
		{
			return Counter / Math.Max(1, (DateTime.Now - CreatedDateTime).TotalDays);
		}

		public void AddTask(TimeSpan duration)
		{
			lock (messages)
			{
				Counter++;
				totalSeconds += duration.TotalSeconds;
				MostRecentAccessDateTime = DateTime.Now;
			}
		}

		public void AddMessage(string message)
		{
			lock (messages)
			{
				messages.Enqueue(new IntelligenceServiceDashboardMessage { DateTime = DateTime.Now, Message = message });
				while (messages.Count > QueueLength)
					messages.Dequeue();
			}
		}
	}

	public static class IntelligenceServiceDashboardGenerator
	{
		public const int DefaultRefreshInterval = 30;
	}
}

namespace CyviRel.Extensibility.Framework.IntelligenceServices.Utilities
{
	/// <summary>
	/// The parts of a document's original path: the extension has no leading dot.
	/// </summary>
	public class OriginalFilePathInformation
	{
		public OriginalFilePathInformation(string filePath)
		{
			FilePathWithFilename = filePath ?? "";
			Filename = Path.GetFileNameWithoutExtension(FilePathWithFilename);
			FileExtension = Path.GetExtension(FilePathWithFilename).TrimStart('.');
		}

		public string FilePathWithFilename { get; }

		public string Filename { get; }

		public string FileExtension { get; }
	}
}
