/*
 * Holds one custom regex rule as stored in the configuration: DataMember names give its JSON keys,
 * and JsonConfEditor attributes give its editor labels, required flags, defaults and help texts.
 */
using System.Runtime.Serialization;
using CyviRel.VAF.Configuration;

namespace CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration
{
    /// <summary>
    /// A custom regex rule: patterns on the file extension, name, path and document content; a
    /// match suggests the matched text, or TargetValue when one is set, under TargetName.
    /// </summary>
    [DataContract]
    [JsonConfEditor]
    public class CustomMapping
    {
        /// <summary>
        /// Also becomes a root term type in the terminology built by
        /// IdolIntelligenceProvider.GetTerminologyFromConfiguration, shared with any category of
        /// the same name.
        /// </summary>
        [DataMember(Name = "targetName")]
        [JsonConfEditor(Label = "Target Name", IsRequired = true)]
        public string TargetName { get; set; }

        [DataMember(Name = "targetValue")]
        [JsonConfEditor(Label = "Target Value", HelpText = "Suggested on a match; blank suggests the matched text.")]
        public string TargetValue { get; set; }

        /// <summary>
        /// True when the object is built in code, matching the editor default.
        /// </summary>
        [DataMember(Name = "enabled")]
        [JsonConfEditor(Label = "Enabled", DefaultValue = true)]
        public bool Enabled { get; set; } = true;

        [DataMember(Name = "fileExtensionPattern")]
        [JsonConfEditor(Label = "File Extension Pattern")]
        public string FileExtensionPattern { get; set; }

        [DataMember(Name = "filenamePattern")]
        [JsonConfEditor(Label = "File Name Pattern")]
        public string FilenamePattern { get; set; }

        [DataMember(Name = "filePathPattern")]
        [JsonConfEditor(Label = "File Path Pattern")]
        public string FilePathPattern { get; set; }

        [DataMember(Name = "documentContentPattern")]
        [JsonConfEditor(Label = "Document Content Pattern")]
        public string DocumentContentPattern { get; set; }

        /// <summary>
        /// A value of 0 falls back to IdolConfiguration.ConfidenceDefault, which is 0.8 unless
        /// configured otherwise.
        /// </summary>
        [DataMember(Name = "confidence")]
        [JsonConfEditor(Label = "Confidence", HelpText = "0 uses the default confidence.")]
        public double Confidence { get; set; }

        /// <summary>
        /// Stored as a single ';'-separated string rather than as a list.
        /// </summary>
        [DataMember(Name = "blacklist")]
        [JsonConfEditor(Label = "Blacklist", HelpText = "Values never suggested, separated by ';'.")]
        public string Blacklist { get; set; }

        /// <summary>
        /// Takes the same normalization names as GrammarFileMapping.NormalizeAs.
        /// </summary>
        [DataMember(Name = "normalizeAs")]
        [JsonConfEditor(Label = "Normalize As", HelpText = "e.g. Date, DateEnUs, DateFi.")]
        public string NormalizeAs { get; set; }

        [DataMember(Name = "metadataSuggestionFilteringPolicy")]
        [JsonConfEditor(Label = "Filtering Policy")]
        public MetadataSuggestionFilteringPolicyDef MetadataSuggestionFilteringPolicy { get; set; }
    }
}
