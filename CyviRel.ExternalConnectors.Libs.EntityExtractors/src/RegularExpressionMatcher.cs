using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Normalization;
using CyviRel.SimpleLog;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors
{
	/// <summary>
	/// Finds entities with user supplied regular expressions.
	/// </summary>
	public class RegularExpressionMatcher
	{
		private readonly AddMsgDelegate addMsg;
		private readonly string sourceName;
		private readonly Normalizer normalizer;

		/// <summary>Longest time one regex may run; zero or less means no limit.</summary>
		public TimeSpan DefaultTimeout { get; set; } = Regex.InfiniteMatchTimeout;

		/// <summary>Confidence used when the options give 0.</summary>
		public double DefaultConfidence { get; set; }

		public RegularExpressionMatcher(AddMsgDelegate addMsg, string sourceName)
		{
			this.addMsg = addMsg;
			this.sourceName = sourceName;
			normalizer = new Normalizer(addMsg);
		}

		/// <summary>
		/// Returns one annotation per distinct matched value, with one occurrence per match. Values
		/// are normalized with the options' code first; values that cannot be normalized or are
		/// blacklisted are dropped. On a regex timeout the matches found so far are returned.
		/// </summary>
		public List<EntityAnnotation> FindMatches(string pattern, string input, string targetName, EntityExtractionOptions options)
		{
			var results = new List<EntityAnnotation>();
			try
			{
				foreach (Match match in CreateRegex(pattern).Matches(input))
				{
					var value = normalizer.NormalizeValue(match.Value, options.NormalizationCode, options.CultureInfo);
					if (value == null || (options.Blacklist != null && options.Blacklist.Contains(value)))
					{
						continue;
					}
					Annotations.Add(results, value, targetName, sourceName, Begin(match, options), End(match, options), Confidence(options));
				}
			}
			catch (RegexMatchTimeoutException)
			{
				addMsg?.Invoke($"Regex for {targetName} timed out; keeping {results.Count} values found so far.", VerbosityOptions.Warning);
			}
			return results;
		}

		/// <summary>
		/// Returns one annotation holding the fixed target value when the pattern matches the input
		/// (its occurrence is the first match), otherwise an empty list.
		/// </summary>
		public List<EntityAnnotation> AnnotateIfMatched(string pattern, string input, string targetValue, string targetName, EntityExtractionOptions options)
		{
			var results = new List<EntityAnnotation>();
			try
			{
				var match = CreateRegex(pattern).Match(input);
				if (match.Success)
				{
					results.Add(new EntityAnnotation(targetValue, targetName, sourceName, Begin(match, options), End(match, options), Confidence(options)));
				}
			}
			catch (RegexMatchTimeoutException)
			{
				addMsg?.Invoke($"Regex for {targetName} timed out.", VerbosityOptions.Warning);
			}
			return results;
		}

		private Regex CreateRegex(string pattern)
		{
			return new Regex(pattern, RegexOptions.None, DefaultTimeout > TimeSpan.Zero ? DefaultTimeout : Regex.InfiniteMatchTimeout);
		}

		private double Confidence(EntityExtractionOptions options)
		{
			return options.Confidence > 0 ? options.Confidence : DefaultConfidence;
		}

		private static int Begin(Match match, EntityExtractionOptions options)
		{
			return options.AssignIndices ? match.Index : -1;
		}

		private static int End(Match match, EntityExtractionOptions options)
		{
			return options.AssignIndices ? match.Index + match.Length : -1;
		}
	}
}
