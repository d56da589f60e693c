/*
 * Holds the Text Analytics custom configuration, serialized with DataMember names and edited
 * through JsonConfEditor attributes, and supplies a default service configuration as JSON. Each
 * property initializer repeats its editor default, so an object built in code starts with the same
 * values as a new configuration. The default JSON declares four terms and gives each an enabled
 * category with the same target name, so every built-in finding has a declared term to go under.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using CyviRel.SimpleLog;
using CyviRel.VAF.Configuration;

namespace CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration
{
    /// <summary>
    /// The Text Analytics settings: logging, defaults for confidence and dates, the custom regex
    /// mappings and the grammar file mapping groups (built-in and grammar-file rules by target).
    /// </summary>
    [DataContract]
    [JsonConfEditor]
    public class IdolConfiguration
    {
        /// <summary>
        /// An object built in code starts with a default logging section; ProviderLog would also
        /// fall back to one if given null.
        /// </summary>
        [DataMember(Name = "loggingConfiguration")]
        [JsonConfEditor(Label = "Logging")]
        public LoggingConfiguration LoggingConfiguration { get; set; } = new LoggingConfiguration();

        /// <summary>
        /// Used by rules whose own confidence is 0: a rule set to 0.95 keeps 0.95, while one left
        /// at 0 gets 0.8.
        /// </summary>
        [DataMember(Name = "confidenceDefault")]
        [JsonConfEditor(Label = "Default Confidence", HelpText = "Confidence of suggestions whose rule sets none.", DefaultValue = 0.8)]
        public double ConfidenceDefault { get; set; } = 0.8;

        /// <summary>
        /// A .NET custom date format string; with the default, a found date is written as a
        /// four-digit year, two-digit month and two-digit day joined by hyphens.
        /// </summary>
        [DataMember(Name = "defaultDateFormat")]
        [JsonConfEditor(Label = "Default Date Format", HelpText = "Format of found dates, e.g. yyyy-MM-dd.", DefaultValue = "yyyy-MM-dd")]
        public string DefaultDateFormat { get; set; } = "yyyy-MM-dd";

        /// <summary>
        /// Off unless set, both in the initializer and in the editor.
        /// </summary>
        [DataMember(Name = "tryProcessing2DigitYears")]
        [JsonConfEditor(Label = "Accept 2-Digit Years", DefaultValue = false)]
        public bool TryProcessing2DigitYears { get; set; }

        /// <summary>
        /// Empty by default, so no custom regex rules run until some are added.
        /// </summary>
        [DataMember(Name = "customMappings")]
        [JsonConfEditor(Label = "Custom Regex Rules")]
        public List<CustomMapping> CustomMappings { get; set; } = new List<CustomMapping>();

        /// <summary>
        /// Empty when built in code, though the default JSON below fills it with four categories.
        /// </summary>
        [DataMember(Name = "grammarFileMappingGroups")]
        [JsonConfEditor(Label = "Suggestion Categories")]
        public List<GrammarFileMappingGroup> GrammarFileMappingGroups { get; set; } = new List<GrammarFileMappingGroup>();

        /// <summary>
        /// The whole service configuration (declaration and custom configuration) as JSON, with
        /// every built-in category enabled and suggested under its target name.
        /// </summary>
        public static string GetDefaultConfiguration()
        {
            // A C# raw string literal: the closing quotes' indentation is removed from every line,
            // so the JSON starts at column zero. Logging is off, there are no custom mappings, and
            // the other values match the property defaults. The Date category has four rules, the
            // national identification number category has ten, and Organization and Language have
            // one each; all are enabled and set no confidence, so they use 0.8.
            return """
            {
              "declaration": {
                "suggestions": [
                  { "term": "Organization" },
                  { "term": "Date" },
                  { "term": "Code/NationalIdentificationNumber" },
                  { "term": "Language" }
                ]
              },
              "customConfiguration": {
                "loggingConfiguration": { "enabled": false },
                "confidenceDefault": 0.8,
                "defaultDateFormat": "yyyy-MM-dd",
                "tryProcessing2DigitYears": false,
                "customMappings": [],
                "grammarFileMappingGroups": [
                  {
                    "targetName": "Organization", "enabled": true,
                    "grammarFileMappings": [
                      { "grammarFile": "mf_builtin_orgs", "entityID": "organization/builtin", "enabled": true }
                    ]
                  },
                  {
                    "targetName": "Date", "enabled": true,
                    "grammarFileMappings": [
                      { "grammarFile": "mf_builtin_dates", "entityID": "date/month_dd_longyear/eng", "enabled": true },
                      { "grammarFile": "mf_builtin_dates", "entityID": "date/ddmmyyyy_dotspace_written/fi", "enabled": true },
                      { "grammarFile": "mf_builtin_dates", "entityID": "date/dd_month_longyear_en_us_loose/eng", "enabled": true },
                      { "grammarFile": "mf_builtin_dates", "entityID": "date/arbitrary_dates", "enabled": true }
                    ]
                  },
                  {
                    "targetName": "Code/NationalIdentificationNumber", "enabled": true,
                    "grammarFileMappings": [
                      { "grammarFile": "mf_builtin_nin", "entityID": "code/nin/builtin/au", "enabled": true },
                      { "grammarFile": "mf_builtin_nin", "entityID": "code/nin/builtin/ca", "enabled": true },
                      { "grammarFile": "mf_builtin_nin", "entityID": "code/nin/builtin/ch", "enabled": true },
                      { "grammarFile": "mf_builtin_nin", "entityID": "code/nin/builtin/de", "enabled": true },
                      { "grammarFile": "mf_builtin_nin", "entityID": "code/nin/builtin/fi", "enabled": true },
                      { "grammarFile": "mf_builtin_nin", "entityID": "code/nin/builtin/fr", "enabled": true },
                      { "grammarFile": "mf_builtin_nin", "entityID": "code/nin/builtin/gb", "enabled": true },
                      { "grammarFile": "mf_builtin_nin", "entityID": "code/nin/builtin/no", "enabled": true },
                      { "grammarFile": "mf_builtin_nin", "entityID": "code/nin/builtin/se", "enabled": true },
                      { "grammarFile": "mf_builtin_nin", "entityID": "code/nin/builtin/us", "enabled": true }
                    ]
                  },
                  {
                    "targetName": "Language", "enabled": true,
                    "grammarFileMappings": [
                      { "grammarFile": "mf_builtin_language", "entityID": "language", "enabled": true }
                    ]
                  }
                ]
              }
            }
            """;
        }
    }
}
