/*
 * Turns user-defined regex mappings into evaluator jobs and runs them against a document's file
 * extension, file name, full path and plain text. GetJobs keeps the active mappings and gives each
 * one a short description for logging. It wraps each mapping in a deferred job; when run, the job
 * calls ExecuteRegexMappingConcurrently. That method pairs each non-blank pattern with its input,
 * and FindMatches turns each pair into annotations through one RegularExpressionMatcher shared by
 * all jobs. Each hit is tagged with the mapping's filtering policy and normalization code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CyviRel.Extensibility.Framework.IntelligenceServices;
using CyviRel.Extensibility.Framework.IntelligenceServices.Utilities;
using CyviRel.IntelligenceServices;
using CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration;
using CyviRel.ExternalConnectors.Libs.EntityExtractors;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;


namespace CyviRel.ExternalConnectors.InformationExtractor.Idol.Evaluators
{
    /// <summary>
    /// Generates suggestions based on user regex rules
    /// </summary>
    internal class CustomRegexEvaluator : AbstractEvaluator
    {

        private readonly RegularExpressionMatcher regexMatcher;
        public CustomRegexEvaluator(IdolIntelligenceProvider provider, ExtractMetadataRequestContext requestContext, bool forceEnabled = false)
            : base(provider, requestContext, forceEnabled)
        {
            // The matcher is built once per evaluator and shared by every job. It reports through
            // AddMsg and falls back to the evaluator's timeout and default confidence when a call
            // supplies none.
            regexMatcher = new RegularExpressionMatcher(AddMsg, IdolIntelligenceProvider.CustomSourceName)
            {
                DefaultTimeout = TimeSpan.FromSeconds(TimeoutInSeconds), DefaultConfidence = ConfidenceDefault
            };
        }

        /// <summary>
        /// Generates an EvaluatorJob for _each_ regex rule
        /// </summary>
        internal override IEnumerable<EvaluatorJob> GetJobs(string plainText, OriginalFilePathInformation originalFilePathInfo, CultureInfo cultureInfo)
        {
            var fileExt = originalFilePathInfo.FileExtension;
            var filename = originalFilePathInfo.Filename;
            var filePath = originalFilePathInfo.FilePathWithFilename;

            // ForceEnabled takes every configured mapping, even disabled ones and ones whose
            // target is not among the requested suggestion terms.
            var mappings = ForceEnabled ? CustomConfiguration.CustomMappings : CustomConfiguration.CustomMappings.Where(x => x.Enabled && SuggestionTerms.Contains(x.TargetName));

            var jobs = mappings.Select(x =>
            {
                // Get a somewhat concise description for the log messages
                var description = x.TargetName + ": ";
                // Each pair holds a pattern and the label used for it in the log description.
                foreach (var e in new[]
                              {
                                  new Tuple<string, string>(x.FileExtensionPattern, "File extension"),
                                  new Tuple<string, string>(x.FilenamePattern, "File name"),
                                  new Tuple<string, string>(x.FilePathPattern, "File path"),
                                  new Tuple<string, string>(x.DocumentContentPattern, "Document content")
                              })
                {
                    // Only non-blank patterns are listed, each cut to at most 50 characters; an
                    // 80-character pattern shows its first 50.
                    if (!string.IsNullOrWhiteSpace(e.Item1))
                        description += Environment.NewLine + "\t" + e.Item2 + ": " + e.Item1.Substring(0, Math.Min(e.Item1.Length, 50));
                }
                // If no pattern was appended, the mapping has nothing to match, so it yields null,
                // which the Where below drops.
                if (description == x.TargetName + ": ")
                    return null;

                // The lambda captures the mapping and the inputs, so no regex runs until the job
                // is executed.
                return new EvaluatorJob(description, "CustomEntityExtractor",
                        () => ExecuteRegexMappingConcurrently(x, fileExt, filename, filePath, plainText, cultureInfo));
                    })
                .Where(x => x != null);
            
            // The sequence is lazy, so the mappings are filtered and the jobs are built again on
            // each enumeration.
            return jobs;
        }

        /// <summary>
        /// Results from all four parts go into one list, in the order extension, file name, path,
        /// content.
        /// </summary>
        private List<FilterableEntityAnnotation> ExecuteRegexMappingConcurrently(CustomMapping rm, string fileExt, string filename, string filePath, string plainText, CultureInfo cultureInfo)
        {
            var returnValue = new List<FilterableEntityAnnotation>();
            var parts = new[]
                    {
                        new Tuple<string, string>(rm.FileExtensionPattern, fileExt), 
                        new Tuple<string, string>(rm.FilenamePattern, filename), 
                        new Tuple<string, string>(rm.FilePathPattern, filePath),
                        new Tuple<string, string>(rm.DocumentContentPattern, plainText)
                    };

            foreach (var e in parts)
            {
                // A part is skipped when either its pattern or its input is blank, so empty plain
                // text never reaches a content pattern.
                if (string.IsNullOrWhiteSpace(e.Item1) || string.IsNullOrWhiteSpace(e.Item2))
                    continue;

                // This compares by value, so it is true for the content part and for any other
                // part whose text is identical. Character indices are requested only then.
                var isDocumentContent = e.Item2.Equals(plainText);
                var results = FindMatches(e.Item1, e.Item2, cultureInfo, rm, isDocumentContent).Select(x => new FilterableEntityAnnotation(x, rm.MetadataSuggestionFilteringPolicy, rm.NormalizeAs));
                returnValue.AddRange(results);
            }

            return returnValue;
        }
        
        private List<EntityAnnotation> FindMatches(string pattern, string inputString, CultureInfo cultureInfo, CustomMapping rm, bool assignIndices)
        {
            // The mapping's blacklist string is parsed on each call, once per matched part.
            var blacklist = Utils.ParseBlacklist(rm.Blacklist);

            var options = new EntityExtractionOptions
            {
                CultureInfo = cultureInfo,
                Confidence = rm.Confidence,
                Blacklist = blacklist,
                NormalizationCode = rm.NormalizeAs,
                PostProcessing = EntityExtractionOptions.RegexParsePostProcessing.None,
                AssignIndices = assignIndices
            };

            // With no TargetValue, the matched text becomes the suggestion through FindMatches.
            // Otherwise AnnotateIfMatched receives the fixed TargetValue to use for a match.
            if (string.IsNullOrWhiteSpace(rm.TargetValue))
            {
                return regexMatcher.FindMatches(pattern, inputString, rm.TargetName, options);
            }
            else
            {
                return regexMatcher.AnnotateIfMatched(pattern, inputString, rm.TargetValue, rm.TargetName, options);
            }
        }

    }
}
