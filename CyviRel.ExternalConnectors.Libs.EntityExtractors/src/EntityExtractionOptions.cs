using System.Collections.Generic;
using System.Globalization;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors
{
	/// <summary>
	/// Settings for one extraction run.
	/// </summary>
	public class EntityExtractionOptions
	{
		/// <summary>
		/// Extra processing of regex matches. Only None exists.
		/// </summary>
		public enum RegexParsePostProcessing
		{
			None
		}

		public CultureInfo CultureInfo { get; set; }
		/// <summary>Confidence of the results; 0 means the extractor's default.</summary>
		public double Confidence { get; set; }
		/// <summary>Values (after normalization) that are never returned; compared exactly.</summary>
		public IEnumerable<string> Blacklist { get; set; }
		/// <summary>A code from NormalizationCode; empty or unknown leaves values as found.</summary>
		public string NormalizationCode { get; set; }
		public RegexParsePostProcessing PostProcessing { get; set; }
		/// <summary>When false, occurrences get -1 as begin and end.</summary>
		public bool AssignIndices { get; set; }
	}
}
