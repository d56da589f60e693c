/*
 * Builds evaluator jobs for the built-in organization and date rules, using an entity extractor
 * and a date extractor that live as long as the evaluator. GetJobs first walks the grammar-file
 * mapping groups to collect, from the Organization and Date groups, on/off flags, filtering
 * policies and per-rule CustomMapping objects made by CreateCustomMapping. It then adds one
 * deferred job per enabled rule; the Finnish rule adds two. Each job runs an extractor over the
 * plain text and wraps the hits with MapToFilterableAnnotations, attaching the group's policy and
 * a normalization code. No extraction runs until a job is executed.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CyviRel.Extensibility.Framework.IntelligenceServices;
using CyviRel.Extensibility.Framework.IntelligenceServices.Utilities;
using CyviRel.IntelligenceServices;
using CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration;
using CyviRel.ExternalConnectors.Libs.EntityExtractors;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Date;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Normalization;
using CyviRel.SimpleLog;


namespace CyviRel.ExternalConnectors.InformationExtractor.Idol.Evaluators
{
    /// <summary>
    /// Generates suggestions using the built-in rules and customized rules that use the “Entity Extractor” binaries (the parts that use Information Extractor grammar tool binaries).
    /// </summary>
    internal class EntityExtractorEvaluator : AbstractEvaluator
    {
        /// <summary>
        /// Shared by every organization job this evaluator produces.
        /// </summary>
        readonly EntityExtractor entityExtractor;
        /// <summary>
        /// Shared by all date jobs; its format, two-digit-year and confidence settings are fixed
        /// when the evaluator is built.
        /// </summary>
        readonly DateExtractor dateExtractor;
        /// <summary>
        /// Passed only to the arbitrary-dates extraction; callers that give no language get the
        /// default "un".
        /// </summary>
        private readonly string documentLanguage;

        public EntityExtractorEvaluator(IdolIntelligenceProvider provider, ExtractMetadataRequestContext requestContext, string language = "un", bool forceEnabled = false)
             : base(provider, requestContext, forceEnabled)
        {
            entityExtractor = new EntityExtractor(TimeoutInSeconds) {SourceName = IdolIntelligenceProvider.EntityExtractorSourceName};
            // The default date format and the two-digit-year setting come from the provider's
            // configuration; ConfidenceDefault is its fallback confidence.
            dateExtractor = new DateExtractor(AddMsg, TimeoutInSeconds, provider.CustomConfiguration.DefaultDateFormat, provider.CustomConfiguration.TryProcessing2DigitYears, ConfidenceDefault, IdolIntelligenceProvider.EntityExtractorSourceName);
            documentLanguage = language;
        }

        /// <summary>
        /// Generates a job for each enabled built-in rule
        /// </summary>
        internal override IEnumerable<EvaluatorJob> GetJobs(string plainText, OriginalFilePathInformation originalFilePathInfo, CultureInfo cultureInfo)
        {
            var jobs = new List<EvaluatorJob>();
            // Whitespace-only or null text returns an empty list before any configuration is read.
            if (string.IsNullOrWhiteSpace(plainText))
            {
                AddMsg("Got no plaintext, continue.", VerbosityOptions.Information);
                return jobs; 
            }
            // Configuration 
            var entityExtractorConfigured = false;
            // Every flag starts false, so a job is added only when a matching mapping is found and
            // that mapping is enabled.
            var dateExtractorConfigured = false;
            var finnishDatesEnabled = false;
            var looseUsDatesEnabled = false;
            var arbitraryDatesEnabled = false;

            // Each group has its own variable, because the job lambdas capture the variable, not
            // its value: organization jobs use the Organization group's policy and date jobs the
            // Date group's.
            var orgFilterPolicy = MetadataSuggestionFilteringPolicyDef.Unfiltered;
            var filterPolicy = MetadataSuggestionFilteringPolicyDef.Unfiltered;  
            // These are replaced by CreateCustomMapping when their entity is found. A flag becomes
            // true only in the same branch that replaces its mapping, so no job reads an empty
            // placeholder.
            var longUsDatesCustomMapping = new CustomMapping();
            var finnishDatesCustomMapping = new CustomMapping();
            var looseUsDatesCustomMapping = new CustomMapping();
            var arbitraryDatesCustomMapping = new CustomMapping();

            // Groups are read in configuration order; a later group with the same target name
            // overwrites the flags, mappings and policy set by an earlier one.
            foreach (var gfmg in CustomConfiguration.GrammarFileMappingGroups)
            {
                // Outside ForceEnabled, a group must be enabled and its target must be a requested
                // suggestion term.
                if (!ForceEnabled && (!gfmg.Enabled || !SuggestionTerms.Contains(gfmg.TargetName)))
                {
                     continue;
                }

                // "Organization" mapping in built-in rules
                if (gfmg.TargetName == "Organization")
                {
                    // The policy is taken from the group even when it holds no built-in
                    // organizations mapping.
                    orgFilterPolicy = gfmg.MetadataSuggestionFilteringPolicy;
                   foreach (var gfm in gfmg.GrammarFileMappings)
                    {
                        // The loop breaks at the first mf_builtin_orgs mapping, so only that
                        // mapping's Enabled value counts.
                        if (gfm.GrammarFile == "mf_builtin_orgs")
                        {
                            entityExtractorConfigured = gfm.Enabled;
                            break;
                        }
                    }
                }
                
                
                // The two target names differ, so a group enters at most one of these branches.
                if (gfmg.TargetName == "Date")
                    {
                        filterPolicy = gfmg.MetadataSuggestionFilteringPolicy;
                        foreach (var gfm in gfmg.GrammarFileMappings)
                        {
                            // There is no break here: a later mapping with the same entity ID
                            // overwrites both the flag and the mapping. The blacklist and policy
                            // always come from the enclosing group.
                            if (gfm.GrammarFile == "mf_builtin_dates" && gfm.EntityID == "date/month_dd_longyear/eng")
                            {
                                dateExtractorConfigured = gfm.Enabled;
                                // Long US dates are normalized as DateEnUs; a configured
                                // confidence of 0 becomes ConfidenceDefault inside
                                // CreateCustomMapping.
                                longUsDatesCustomMapping = CreateCustomMapping("Date", NormalizationCode.DateEnUs, gfm.Confidence, filterPolicy, gfmg.Blacklist);
                            }
                            if (gfm.GrammarFile == "mf_builtin_dates" && gfm.EntityID == "date/ddmmyyyy_dotspace_written/fi")
                            {
                                finnishDatesEnabled = gfm.Enabled;
                                // This one mapping feeds both Finnish jobs below.
                                finnishDatesCustomMapping = CreateCustomMapping("Date", NormalizationCode.DateFi, gfm.Confidence, filterPolicy, gfmg.Blacklist);
                            }
                            if (gfm.GrammarFile == "mf_builtin_dates" && gfm.EntityID == "date/dd_month_longyear_en_us_loose/eng")
                            {
                                looseUsDatesEnabled = gfm.Enabled;
                                looseUsDatesCustomMapping = CreateCustomMapping("Date", NormalizationCode.DateEnUs, gfm.Confidence, filterPolicy, gfmg.Blacklist);
                            }
                            if (gfm.GrammarFile == "mf_builtin_dates" && gfm.EntityID == "date/arbitrary_dates")
                            {
                                arbitraryDatesEnabled = gfm.Enabled;
                                // The mapping says DateEnUs, but the arbitrary-dates job passes
                                // NormalizationCode.Date and never reads this NormalizeAs.
                                arbitraryDatesCustomMapping = CreateCustomMapping("Date", NormalizationCode.DateEnUs, gfm.Confidence, filterPolicy, gfmg.Blacklist);
                            }
                        }
                        
                    }
            }
            // Configured jobs 
            if (entityExtractorConfigured)
            {
                // Organization hits get the Organization group's policy and no normalization code
                // (null).
                jobs.Add(new EvaluatorJob("Built-in orgs", nameof(EntityExtractorEvaluator), () =>
                {
                    // The file path is passed along with the text and culture.
                    var results = entityExtractor.ExtractEntities(plainText, originalFilePathInfo.FilePathWithFilename, cultureInfo);
                    return MapToFilterableAnnotations(results, orgFilterPolicy);
                }));
            }

            if (dateExtractorConfigured)
            {
                jobs.Add(new EvaluatorJob("Built-in long US dates", nameof(EntityExtractorEvaluator), () =>
                {
                    // The blacklist is parsed and the options are built only when the job runs.
                    var results = dateExtractor.ExtractLongUsDates( 
                        plainText,
                        longUsDatesCustomMapping.TargetName, new EntityExtractionOptions()
                        {
                            CultureInfo = cultureInfo, Blacklist = Utils.ParseBlacklist(longUsDatesCustomMapping.Blacklist), 
                            Confidence = longUsDatesCustomMapping.Confidence
                        });
                    // The policy and normalization come from the Date group and the long-US
                    // mapping.
                    return MapToFilterableAnnotations(results, filterPolicy, longUsDatesCustomMapping.NormalizeAs);
                }));
            }

            if (finnishDatesEnabled)
            {
                // Numeric Finnish dates and written Finnish dates run as separate jobs; they share
                // the same mapping, blacklist and confidence.
                jobs.Add(new EvaluatorJob("Built-in Finnish dates", nameof(EntityExtractorEvaluator), () =>
                {
                    var results = dateExtractor.ExtractFinnishDates(
                        plainText,
                        finnishDatesCustomMapping.TargetName, new EntityExtractionOptions()
                        {
                            CultureInfo = cultureInfo, Blacklist = Utils.ParseBlacklist(finnishDatesCustomMapping.Blacklist), Confidence = finnishDatesCustomMapping.Confidence
                        });
                    return MapToFilterableAnnotations(results, filterPolicy, finnishDatesCustomMapping.NormalizeAs);
                }));
                jobs.Add(new EvaluatorJob("Built-in written Finnish dates", nameof(EntityExtractorEvaluator), () =>
                {
                    var results = dateExtractor.ExtractWrittenFinnishDates(
                        plainText,
                        finnishDatesCustomMapping.TargetName, new EntityExtractionOptions()
                        {
                            CultureInfo = cultureInfo, Blacklist = Utils.ParseBlacklist(finnishDatesCustomMapping.Blacklist), Confidence = finnishDatesCustomMapping.Confidence
                        });
                    return MapToFilterableAnnotations(results, filterPolicy, finnishDatesCustomMapping.NormalizeAs);
                }));
            }

            if (looseUsDatesEnabled)
            {
                jobs.Add(new EvaluatorJob("Built-in loose US dates", nameof(EntityExtractorEvaluator), () =>
                {
                    // The loose US extractor takes the same kind of options object as the long US
                    // one, filled from its own mapping.
                    var results = dateExtractor.ExtractLooseUsDates(
                        plainText,
                        looseUsDatesCustomMapping.TargetName, new EntityExtractionOptions()
                        {
                            CultureInfo = cultureInfo, Blacklist = Utils.ParseBlacklist(looseUsDatesCustomMapping.Blacklist), 
                            Confidence = looseUsDatesCustomMapping.Confidence
                        });
                    return MapToFilterableAnnotations(results, filterPolicy, looseUsDatesCustomMapping.NormalizeAs);
                }));
            }

            if (arbitraryDatesEnabled)
            {
                jobs.Add(new EvaluatorJob("Built-in arbitrary dates", nameof(EntityExtractorEvaluator), () =>
                {
                    // This extractor receives the document language and the mapping's confidence
                    // as plain arguments; no EntityExtractionOptions object is built for it.
                    var results = dateExtractor.ExtractAnyDates(
                        plainText, documentLanguage,
                        arbitraryDatesCustomMapping.TargetName, arbitraryDatesCustomMapping.Confidence);
                    // The normalization is fixed to NormalizationCode.Date rather than the
                    // mapping's NormalizeAs.
                    return MapToFilterableAnnotations(results, filterPolicy, NormalizationCode.Date);
                }));
            }
            // Jobs come back in a fixed order: organizations, long US, Finnish, written Finnish,
            // loose US, arbitrary dates.
            return jobs;
        }

        /// <summary>
        /// Creates a CustomMapping from the given arguments
        /// </summary>
        /// <returns>a CustomMapping</returns>
        private CustomMapping CreateCustomMapping(string targetName, string normalizeAs, 
                                                    double confidence, MetadataSuggestionFilteringPolicyDef filterPolicy,
                                                    string blacklist)
        {
            // A confidence of exactly 0.0 counts as unset: 0.0 becomes ConfidenceDefault, while
            // 0.7 stays 0.7. TargetValue is left empty.
            return new CustomMapping()
            {
                Confidence = confidence == 0.0 ? ConfidenceDefault : confidence,
                NormalizeAs = normalizeAs,
                TargetName = targetName,
                MetadataSuggestionFilteringPolicy = filterPolicy,
                Blacklist = blacklist,
                TargetValue = ""
            };
        }
        
        /// <summary>
        /// Creates filterable entity annotations starting from entity annotations
        /// </summary>
        private IEnumerable<FilterableEntityAnnotation> MapToFilterableAnnotations(IEnumerable<EntityAnnotation> annotations, MetadataSuggestionFilteringPolicyDef filterPolicy, string normalizationCode = null)
        {
           // The Select is lazy, so each annotation is wrapped only when the result is enumerated;
           // each wrapper gets the same policy and normalization code.
           return annotations.Select(ea => new FilterableEntityAnnotation(ea, filterPolicy, normalizationCode));
        }
    }
}
