using System;
using System.Linq;

namespace CyviRel.ExternalConnectors.Libs.EntityExtractors.Organization
{
	/// <summary>
	/// Legal-form words that end company names, such as "Ltd" or "Oyj".
	/// </summary>
	public static class OrganizationKeywordUtils
	{
		/// <summary>
		/// The suffixes in their usual spelling. Ab and AB are both listed because both spellings
		/// are common (Finland, Sweden).
		/// </summary>
		internal static readonly string[] Suffixes =
		{
			"Ltd", "Ltd.", "Limited", "Inc", "Inc.", "Incorporated", "Corp", "Corp.", "Corporation", "Co.",
			"LLC", "LLP", "PLC", "plc", "Oy", "Oyj", "Ab", "AB", "Abp", "AS", "ASA", "A/S", "ApS",
			"GmbH", "AG", "KG", "SA", "S.A.", "NV", "N.V.", "BV", "B.V.", "SpA", "S.p.A.", "Srl", "S.r.l."
		};

		/// <summary>
		/// True when the word is a legal-form suffix. With caseSensitive false the spelling's case
		/// is ignored ("LTD" and "ltd" count); with true it must be spelled as listed ("Ltd").
		/// </summary>
		public static bool IsSuffix(string word, bool caseSensitive)
		{
			return Suffixes.Contains(word, caseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase);
		}
	}
}
