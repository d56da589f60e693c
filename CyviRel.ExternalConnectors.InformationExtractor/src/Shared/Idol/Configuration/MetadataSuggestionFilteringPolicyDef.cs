using System.Runtime.Serialization;
using CyviRel.VAF.Configuration;

namespace CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration
{
    /// <summary>
    /// How many of a rule's findings become suggestions of its term: the most confident ones up to
    /// the limit.
    /// </summary>
    [DataContract]
    [JsonConfEditor]
    public class MetadataSuggestionFilteringPolicyDef
    {
        /// <summary>
        /// No limit: every finding is suggested.
        /// </summary>
        public static MetadataSuggestionFilteringPolicyDef Unfiltered => new MetadataSuggestionFilteringPolicyDef();

        [DataMember(Name = "maxSuggestionsPerTerm")]
        [JsonConfEditor(Label = "Maximum Suggestions per Term", HelpText = "0 means no limit.", DefaultValue = 0)]
        public int MaxSuggestionsPerTerm { get; set; }
    }
}
