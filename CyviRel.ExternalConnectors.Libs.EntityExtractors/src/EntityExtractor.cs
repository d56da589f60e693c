using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Organization;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors
{
	/// <summary>
	/// Finds organization names: one to five capitalised words on one line followed by a legal-form
	/// suffix spelled as listed in OrganizationKeywordUtils, e.g. "Acme Widgets Ltd". A capitalised
	/// word just before the name (such as a sentence's first word) becomes part of the name.
	/// </summary>
	public class EntityExtractor
	{
		/// <summary>Every name found gets this confidence: a legal suffix is a strong, not certain, sign.</summary>
		private const double OrganizationConfidence = 0.9;

		private static readonly string Pattern =
			@"(?<![\w&])(?<name>\p{Lu}[\w'&-]*(?:[ \t]+(?:\p{Lu}[\w'&-]*|&)){0,4})[ \t]+(?<suffix>"
			+ string.Join("|", OrganizationKeywordUtils.Suffixes.OrderByDescending(s => s.Length).Select(Regex.Escape))
			+ @")(?!\w)";

		private readonly Regex regex;

		/// <summary>Source name put on every occurrence.</summary>
		public string SourceName { get; set; }

		/// <param name="timeoutSeconds">Longest time the search may run; 0 means no limit.</param>
		public EntityExtractor(uint timeoutSeconds)
		{
			regex = new Regex(Pattern, RegexOptions.None, timeoutSeconds == 0 ? Regex.InfiniteMatchTimeout : TimeSpan.FromSeconds(timeoutSeconds));
		}

		/// <summary>
		/// Returns one "Organization" annotation per distinct name, with one occurrence per place.
		/// Spaces and tabs inside a name become single spaces. The file path and culture are not
		/// used by this search. A timeout throws RegexMatchTimeoutException.
		/// </summary>
		public List<EntityAnnotation> ExtractEntities(string text, string filePath, CultureInfo culture)
		{
			var results = new List<EntityAnnotation>();
			foreach (Match match in regex.Matches(text))
			{
				var name = Regex.Replace(match.Groups["name"].Value, @"[ \t]+", " ") + " " + match.Groups["suffix"].Value;
				Annotations.Add(results, name, "Organization", SourceName, match.Index, match.Index + match.Length, OrganizationConfidence);
			}
			return results;
		}
	}
}
