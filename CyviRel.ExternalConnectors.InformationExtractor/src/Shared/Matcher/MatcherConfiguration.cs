/*
 * Holds the Matcher's settings as JSON data members with editor labels;
 * MatcherIntelligenceProvider reads them on every build. Also supplies a default service
 * configuration.
 */
using CyviRel.SimpleLog;
using CyviRel.VAF.Configuration;
using System.Runtime.Serialization;

namespace CyviRel.ExternalConnectors.InformationExtractor.Shared.Matcher
{
	/// <summary>
	/// The Matcher's own settings, the customConfiguration part of its service configuration.
	/// </summary>
	[DataContract]
	public class MatcherConfiguration
	{
		[DataMember(Name = "loggingConfiguration")]
		[JsonConfEditor(Label = "Logging")]
		public LoggingConfiguration LoggingConfiguration { get; set; } = new LoggingConfiguration();

		/// <summary>
		/// Any value of 0 or below turns the filter off, since the provider tests for a value above
		/// 0.
		/// </summary>
		[DataMember(Name = "minDaysSinceUsage")]
		[JsonConfEditor(Label = "Minimum Days Since Usage", DefaultValue = 0, HelpText = "When above 0, only value list items that objects modified within this many days refer to (through searchable properties) are matched.")]
		public int MinDaysSinceUsage { get; set; }

		/// <summary>
		/// Counts distinct names, not items: an item whose name is already in takes no slot, and a
		/// new name past the limit is skipped and marks the build as limit reached.
		/// </summary>
		[DataMember(Name = "patternLimit")]
		[JsonConfEditor(Label = "Pattern Limit", DefaultValue = 100000, HelpText = "The most value list item names that are matched; names past it are left out.")]
		public int PatternLimit { get; set; } = 100000;

		/// <summary>
		/// The next build falls due this many minutes after a build ends, but it runs only when a
		/// request arrives.
		/// </summary>
		[DataMember(Name = "rebuildIntervalMinutes")]
		[JsonConfEditor(Label = "Rebuild Interval (minutes)", DefaultValue = 60, HelpText = "How often the names are read again from the vault.")]
		public int RebuildIntervalMinutes { get; set; } = 60;

		/// <summary>
		/// The whole service configuration: no terms declared yet, and the settings at their defaults.
		/// </summary>
		public static string GetDefaultConfiguration()
		{
			// With no declared terms, the matcher is built empty and suggests nothing.
			return @"{
	""declaration"": { ""suggestions"": [] },
	""customConfiguration"": {
		""loggingConfiguration"": { ""enabled"": false },
		""minDaysSinceUsage"": 0,
		""patternLimit"": 100000,
		""rebuildIntervalMinutes"": 60
	}
}";
		}
	}
}
