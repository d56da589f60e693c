/*
 * Holds one grammar rule of a suggestion category, serialized under its DataMember names and
 * edited through JsonConfEditor; GrammarFile and EntityID are the required pair that names the
 * entity to extract.
 */
using System.Runtime.Serialization;
using CyviRel.VAF.Configuration;

namespace CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration
{
    /// <summary>
    /// One rule of a category: an entity of a grammar file (a built-in name such as
    /// mf_builtin_dates, or a .ecr file next to the grammar tool).
    /// </summary>
    [DataContract]
    [JsonConfEditor]
    public class GrammarFileMapping
    {
        [DataMember(Name = "grammarFile")]
        [JsonConfEditor(Label = "Grammar File", IsRequired = true)]
        public string GrammarFile { get; set; }

        [DataMember(Name = "entityID")]
        [JsonConfEditor(Label = "Entity ID", IsRequired = true)]
        public string EntityID { get; set; }

        /// <summary>
        /// True when the object is built in code, matching the editor default.
        /// </summary>
        [DataMember(Name = "enabled")]
        [JsonConfEditor(Label = "Enabled", DefaultValue = true)]
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// A value of 0 falls back to IdolConfiguration.ConfidenceDefault.
        /// </summary>
        [DataMember(Name = "confidence")]
        [JsonConfEditor(Label = "Confidence", HelpText = "0 uses the default confidence.")]
        public double Confidence { get; set; }

        [DataMember(Name = "tangibleChars")]
        [JsonConfEditor(Label = "Tangible Characters")]
        public string TangibleChars { get; set; }

        /// <summary>
        /// A single comma-separated string, whereas the blacklists use ';'.
        /// </summary>
        [DataMember(Name = "equivalentEntityIDs")]
        [JsonConfEditor(Label = "Equivalent Entity IDs", HelpText = "Entity IDs treated as this one, separated by ','.")]
        public string EquivalentEntityIDs { get; set; }

        /// <summary>
        /// Set per rule here, whereas a category's blacklist and filtering policy are set once on
        /// its group.
        /// </summary>
        [DataMember(Name = "normalizeAs")]
        [JsonConfEditor(Label = "Normalize As", HelpText = "e.g. Date, DateEnUs, DateFi.")]
        public string NormalizeAs { get; set; }
    }
}
