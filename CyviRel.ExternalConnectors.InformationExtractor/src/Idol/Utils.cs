/*
 * Static helpers that map suggestion terms to known entity types, group property definition IDs by
 * term, and split a semicolon-separated blacklist.
 */
using System.Collections.Generic;
using System.Linq;
using CyviRel.ExternalConnectors.Libs.StringUtilities.Extensions;
using CyviRel.Extensibility.IntelligenceServices;

namespace CyviRel.ExternalConnectors.InformationExtractor.Idol;

internal sealed class Utils
{
    internal static IdolIntelligenceProvider.KnownEntityType NormalizeTerm(string term)
    {
        // Null or empty gives Default. "Company", "Organization" and "Bank" give Organization,
        // "Person/Name" gives Person, "Language" gives Language, and any other term gives Default.
        return string.IsNullOrEmpty(term)
                   ? IdolIntelligenceProvider.KnownEntityType.Default
                   : term.EqualsAny(new[] { "Company", "Organization", "Bank" })
                       ? IdolIntelligenceProvider.KnownEntityType.Organization
                       : term.EqualsAny(new[] { "Person/Name" })
                           ? IdolIntelligenceProvider.KnownEntityType.Person
                           : term.EqualsAny(new[] { "Language" })
                               ? IdolIntelligenceProvider.KnownEntityType.Language
                               : IdolIntelligenceProvider.KnownEntityType.Default;
    }

    internal static Dictionary<string, HashSet<int>> GetPropertyDefIdsByTerm(IEnumerable<MetadataSuggestionDeclaration> suggestions)
    {
        var results = new Dictionary<string, HashSet<int>>();

        // Suggestions without a property definition ID are skipped, and repeated IDs collapse. For
        // example, Company with 10 plus Company with 10 and 12 gives Company mapped to {10, 12}.
        foreach (var suggestion in suggestions)
        {
            if (suggestion.PropertyDefId.HasValue)
            {
                var pdid = suggestion.PropertyDefId.GetValueOrDefault();
                if (!results.TryGetValue(suggestion.Term, out var hashSet))
                {
                    hashSet = new HashSet<int>();
                    results.Add(suggestion.Term, hashSet);
                }
                hashSet.Add(pdid);
            }
        }
        return results;
    }

    internal static IEnumerable<string> ParseBlacklist(string blacklist)
    {
        // Empty entries are dropped but entries are not trimmed, so "a;;b;" gives "a" and "b",
        // while "a; b" gives "a" and " b". Null or whitespace input gives an empty sequence.
        return string.IsNullOrWhiteSpace(blacklist) == false ? blacklist.Split(new[] { ";" }, System.StringSplitOptions.RemoveEmptyEntries) : Enumerable.Empty<string>();
    }
}
