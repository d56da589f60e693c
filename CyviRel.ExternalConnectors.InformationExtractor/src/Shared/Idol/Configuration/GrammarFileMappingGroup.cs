/*
 * Holds a suggestion category as stored in the configuration: one target name, an on/off switch, a
 * blacklist and a filtering policy that apply to the whole group, and its list of rules.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using CyviRel.VAF.Configuration;

namespace CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration
{
    /// <summary>
    /// A suggestion category: the grammar rules (built-in or grammar files) whose findings are
    /// suggested under TargetName.
    /// </summary>
    [DataContract]
    [JsonConfEditor]
    public class GrammarFileMappingGroup
    {
        /// <summary>
        /// Merged with the custom mappings' target names into the provider's terminology, once per
        /// distinct name.
        /// </summary>
        [DataMember(Name = "targetName")]
        [JsonConfEditor(Label = "Target Name", IsRequired = true)]
        public string TargetName { get; set; }

        [DataMember(Name = "enabled")]
        [JsonConfEditor(Label = "Enabled", DefaultValue = true)]
        public bool Enabled { get; set; } = true;

        [DataMember(Name = "blacklist")]
        [JsonConfEditor(Label = "Blacklist", HelpText = "Values never suggested, separated by ';'.")]
        public string Blacklist { get; set; }

        [DataMember(Name = "metadataSuggestionFilteringPolicy")]
        [JsonConfEditor(Label = "Filtering Policy")]
        public MetadataSuggestionFilteringPolicyDef MetadataSuggestionFilteringPolicy { get; set; }

        /// <summary>
        /// Starts as an empty list when built in code, so there a group without rules has no null
        /// list.
        /// </summary>
        [DataMember(Name = "grammarFileMappings")]
        [JsonConfEditor(Label = "Rules")]
        public List<GrammarFileMapping> GrammarFileMappings { get; set; } = new List<GrammarFileMapping>();
    }
}
