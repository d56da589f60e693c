/*
 * Builds one deferred job for each enabled built-in national identification number rule, so the
 * text is scanned only when a job is invoked. GetJobs walks the configured mapping groups and
 * keeps the identification number group when it is enabled and requested, or when ForceEnabled is
 * set. It maps each enabled builtin mapping's entity ID to a country extractor. Each job runs its
 * extractor over the captured plain text with the shared pattern pair. Convert then turns the
 * results into annotations that carry the group's target name, its filtering policy and the
 * resolved confidence.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CyviRel.Extensibility.Framework.IntelligenceServices.Utilities;
using CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration;
using CyviRel.IntelligenceServices.Libs;
using CyviRel.SimpleLog;

namespace CyviRel.ExternalConnectors.InformationExtractor.Idol.Evaluators;

internal class IdentificationMappingEvaluator : AbstractEvaluator
{
    public IdentificationMappingEvaluator(IdolIntelligenceProvider provider, ExtractMetadataRequestContext requestContext, bool forceEnabled = false) : base(provider, requestContext, forceEnabled)
    {
    }

    internal override IEnumerable<EvaluatorJob> GetJobs(string plainText, OriginalFilePathInformation originalFilePathInfo, CultureInfo cultureInfo)
    {
        var jobs = new List<EvaluatorJob>();

        // Empty or whitespace-only text yields an empty list, so no job is created that would scan
        // nothing.
        if (string.IsNullOrWhiteSpace(plainText))
        {
            AddMsg("Got no plain text, continue.");
            return jobs;
        }
        
        foreach (var group in CustomConfiguration.GrammarFileMappingGroups)
        {
            // ForceEnabled bypasses both the group's Enabled flag and the suggestion-term check,
            // but each mapping's own Enabled flag below is still honoured.
            if (ForceEnabled || (group.Enabled && SuggestionTerms.Contains(group.TargetName)))
            {
                if (group.TargetName == "Code/NationalIdentificationNumber")
                {
                    foreach (var mapping in group.GrammarFileMappings)
                    {
                        if (mapping.GrammarFile == "mf_builtin_nin" && mapping.Enabled)
                        {
                            // A confidence of zero or less falls back to the configured default:
                            // with a default of 0.7, a mapping set to 0 yields 0.7, while one set
                            // to 0.9 keeps 0.9. The variable is declared inside the loop, so each
                            // job captures its own value.
                            var confidence = mapping.Confidence > 0 ? mapping.Confidence : ConfidenceDefault;

                            // An entity ID not listed here produces no job and no message. A group
                            // that lists the same entity ID twice gets two identical jobs.
                            switch (mapping.EntityID)
                            {
                                case "code/nin/builtin/au":
                                    jobs.Add(new EvaluatorJob("Australia", nameof(IdentificationMappingEvaluator), () =>
                                    {
                                        return Convert(group, ExtractNinAu.Extract(plainText, RegexBefore, RegexAfter), confidence);
                                    }));
                                    break;
                                case "code/nin/builtin/ca":
                                    jobs.Add(new EvaluatorJob("Canada", nameof(IdentificationMappingEvaluator), () =>
                                    {
                                        return Convert(group, ExtractNinCa.Extract(plainText, RegexBefore, RegexAfter), confidence);
                                    }));
                                    break;
                                case "code/nin/builtin/ch":
                                    jobs.Add(new EvaluatorJob("Switzerland", nameof(IdentificationMappingEvaluator), () =>
                                    {
                                        return Convert(group, ExtractNinCh.Extract(plainText, RegexBefore, RegexAfter), confidence);
                                    }));
                                    break;
                                case "code/nin/builtin/de":
                                    jobs.Add(new EvaluatorJob("Germany", nameof(IdentificationMappingEvaluator), () =>
                                    {
                                        return Convert(group, ExtractNinDe.Extract(plainText, RegexBefore, RegexAfter), confidence);
                                    }));
                                    break;
                                case "code/nin/builtin/fi":
                                    jobs.Add(new EvaluatorJob("Finland", nameof(IdentificationMappingEvaluator), () =>
                                    {
                                        return Convert(group, ExtractNinFi.Extract(plainText, RegexBefore, RegexAfter), confidence);
                                    }));
                                    break;
                                case "code/nin/builtin/fr":
                                    jobs.Add(new EvaluatorJob("France", nameof(IdentificationMappingEvaluator), () =>
                                    {
                                        return Convert(group, ExtractNinFr.Extract(plainText, RegexBefore, RegexAfter), confidence);
                                    }));
                                    break;
                                case "code/nin/builtin/gb":
                                    jobs.Add(new EvaluatorJob("Great Britain", nameof(IdentificationMappingEvaluator), () =>
                                    {
                                        return Convert(group, ExtractNinGb.Extract(plainText, RegexBefore, RegexAfter), confidence);
                                    }));
                                    break;
                                case "code/nin/builtin/no":
                                    jobs.Add(new EvaluatorJob("Norway", nameof(IdentificationMappingEvaluator), () =>
                                    {
                                        return Convert(group, ExtractNinNo.Extract(plainText, RegexBefore, RegexAfter), confidence);
                                    }));
                                    break;
                                case "code/nin/builtin/se":
                                    jobs.Add(new EvaluatorJob("Sweden", nameof(IdentificationMappingEvaluator), () =>
                                    {
                                        return Convert(group, ExtractNinSe.Extract(plainText, RegexBefore, RegexAfter), confidence);
                                    }));
                                    break;
                                case "code/nin/builtin/us":
                                    jobs.Add(new EvaluatorJob("United States", nameof(IdentificationMappingEvaluator), () =>
                                    {
                                        return Convert(group, ExtractNinUs.Extract(plainText, RegexBefore, RegexAfter), confidence);
                                    }));
                                    break;
                            }
                        }
                    }
                }
            }
        }

        return jobs;
    }

    /// <summary>
    /// The projection is lazy: the extractor has already run by the time a job calls Convert, but
    /// annotations are built only as the caller enumerates them. Begin and end come straight from
    /// each extraction result, and Text is set separately from the original text.
    /// </summary>
    private IEnumerable<FilterableEntityAnnotation> Convert(GrammarFileMappingGroup group, List<ExtractionResult> extractedResults, double confidence)
    {
        return extractedResults.Select(x =>
        {
            return new FilterableEntityAnnotation(x.OriginalText, group.TargetName, IdolIntelligenceProvider.EntityExtractorSourceName, x.Begin, x.End, confidence, group.MetadataSuggestionFilteringPolicy, "")
            {
                Text = x.Text
            };
        });
    }

    /// <summary>
    /// The before pattern turns on case-insensitive matching, and both patterns are word
    /// boundaries. Every country extractor receives the same pair.
    /// </summary>
    private static readonly string RegexBefore = @"(?i)\b";
    private static readonly string RegexAfter = @"\b";
}
