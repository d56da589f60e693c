using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CyviRel.Extensibility.Framework.IntelligenceServices;
using CyviRel.Extensibility.Framework.IntelligenceServices.Utilities;
using CyviRel.IntelligenceServices;
using CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration;
using CyviRel.ExternalConnectors.Libs.EntityExtractors;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Eduction;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Model;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Normalization;
using CyviRel.ExternalConnectors.Libs.FlaggedFeatures;
using CyviRel.SimpleLog;

namespace CyviRel.ExternalConnectors.InformationExtractor.Idol.Evaluators
{
    /// <summary>
    /// Runs user grammar (.ecr) rules through the IDOL Eduction runner and maps the found entities
    /// to configured targets, with normalization, blacklist, number checks and confidence applied.
    /// </summary>
    internal class IdolEvaluator : AbstractEvaluator
    {
        private readonly IdolEductionRunner eductionRunner;
        private readonly Normalizer normalizer;

        /// <summary>
        /// The path to the Information Extractor tool used for suggestions (and previewing results) in this tenant configuration of Open Text IDOL.
        /// </summary>
        private string ResolvedGrammarInfoExtractorToolPath { 
            get { return eductionRunner.ResolvedGrammarInfoExtractorToolPath; } 
            set { eductionRunner.ResolvedGrammarInfoExtractorToolPath = value; }
        }

        private bool LogSensitiveInformation { get; }

        public IdolEvaluator(IdolIntelligenceProvider provider, ExtractMetadataRequestContext requestContext, string resolvedGrammarInfoExtractorToolPath, bool forceEnabled = false) : base(provider, requestContext, forceEnabled)
        {
            AddMsgDelegate logMessageDelegate = AddMsg;
            eductionRunner = new IdolEductionRunner(logMessageDelegate, TimeoutInSeconds, ConfidenceDefault, IdolIntelligenceProvider.IdolSourceName);
            normalizer = new Normalizer(logMessageDelegate);
            ResolvedGrammarInfoExtractorToolPath = resolvedGrammarInfoExtractorToolPath;
            LogSensitiveInformation = new ApplicationFlaggedFeatures(provider.ApplicationContext).SensitiveLogMessages;
        }

        internal override IEnumerable<EvaluatorJob> GetJobs(string plainText, OriginalFilePathInformation originalFilePathInfo, CultureInfo cultureInfo)
        {
            var jobs = new List<EvaluatorJob>();
            // Without plain text no grammar can match, so no jobs are created.
            if (string.IsNullOrWhiteSpace(plainText))
            {
                AddMsg("Got no plain text, continue.", VerbosityOptions.Information);
                return jobs;
            }
            // This query is deferred, so it is evaluated again inside each job when the results
            // are mapped.
            var activeCustomMappings = ForceEnabled ? CustomConfiguration.GrammarFileMappingGroups : CustomConfiguration.GrammarFileMappingGroups.Where(x => x.Enabled && SuggestionTerms.Contains(x.TargetName));
            if (!activeCustomMappings.Any())
                return jobs;

            AddMsg("Getting Grammar Tool output.", VerbosityOptions.Information);

            // grammar rules are grouped by their IDOL configuration, i.e. which grammar files, which entities to extract etc. are grouped 
            // and resolved together in a single call

            var grammarConfigurations = new Dictionary<Tuple<string, string>, IdolEductionInvocationConfiguration>();

            foreach (var cm in activeCustomMappings)
            {
                foreach(var gfm in cm.GrammarFileMappings)
                {
                    // Only enabled .ecr grammar files are sent to the runner. Built-in grammar
                    // names without that extension are skipped here.
                    if (!gfm.Enabled || !gfm.GrammarFile.EndsWith(".ecr"))
                        continue;

                    // Grammar files are resolved relative to the folder of the extractor tool.
                    var fullGFPath = Path.Combine(Path.GetDirectoryName(ResolvedGrammarInfoExtractorToolPath), gfm.GrammarFile);

                    // The characters are sorted so that the same set written in any order gives
                    // one key. For example "b-a" becomes "-ab".
                    var sortedTangibleChars = SortTangibleChars(gfm.TangibleChars);

                    if (!File.Exists(fullGFPath))
                    {
                        AddMsg($"Warning: A non-existing grammar file was cited in a rule: {gfm.GrammarFile} (expected to find it at {fullGFPath})", VerbosityOptions.Debug);
                        continue;
                    }

                    // Rules that share a target name and tangible characters are merged into one
                    // configuration, so one runner call covers all of them.
                    var key = Tuple.Create(cm.TargetName, sortedTangibleChars);
                    IdolEductionInvocationConfiguration conf;
                    if (!grammarConfigurations.TryGetValue(key, out conf))
                    {
                        conf = new IdolEductionInvocationConfiguration();
                        grammarConfigurations[key] = conf;
                    }

                    conf.GrammarFiles.Add(fullGFPath);
                    conf.Entities.Add(gfm.EntityID);
                    if (!string.IsNullOrEmpty(gfm.EquivalentEntityIDs))
                    {
                        // Equivalent IDs are split on commas without trimming, so "a, b" adds " b"
                        // with its leading space.
                        conf.Entities.UnionWith(gfm.EquivalentEntityIDs.Split(new[] { ',' }));
                    }

                }
            }

            if (grammarConfigurations.Count == 0)
            {
                AddMsg("No Grammar rules to be evaluated.", VerbosityOptions.Information);
                return jobs;
            }

            return grammarConfigurations.Select(kvp => new EvaluatorJob(kvp.Key.Item1, nameof(IdolEvaluator),
                () =>
                {
                    var results = new List<FilterableEntityAnnotation>();
                    // Output is keyed by entity name, and each key holds the annotations found for
                    // that entity.
                    var idolOutput = eductionRunner.GetIdolResultUsingGrammars(kvp.Value, kvp.Key.Item2, plainText);

                    // each entity type defined by the rule (e.g. email address) is associated with a list of annotations (instances of that entity type)
                    foreach(var entityName in idolOutput.Keys)
                    {
                        // go through all rules which cite this grammar file 
                        // - since a single grammar file can be cited recursively
                        //   by multiple other grammar files and since they can also cite different entities from that grammar file,
                        //   a configured rule may receive entities from other rules as well 
                        // - thus we must match the configured entities with the respective annotations in the results
                        // Only the rules grouped into this job (its target name and tangible
                        // characters) take its output; the other rules have jobs of their own.
                        foreach (var cm in activeCustomMappings.Where(x => x.TargetName == kvp.Key.Item1))
                        {
                            foreach (var gfm in cm.GrammarFileMappings)
                            {
                                // Built-in grammar rules are left to the entity extractor
                                // evaluator and never mapped here.
                                if (!gfm.Enabled || gfm.GrammarFile.StartsWith("mf_builtin")
                                    || SortTangibleChars(gfm.TangibleChars) != kvp.Key.Item2)
                                    continue;

                                var equivalence = false;
                                // some (mostly built-in) entities are treated by the rule as a single entity, e.g. date/arbitrary_date_generic/* are mapped to just "Date"
                                if (!string.IsNullOrEmpty(gfm.EquivalentEntityIDs))
                                {
                                    // The match is exact and case-sensitive, with no trimming of
                                    // the comma-separated IDs.
                                    equivalence = gfm.EquivalentEntityIDs.Split(new[] { ',' }).Any(x => x == entityName);
                                }

                                if (!gfm.EntityID.Equals(entityName) && !equivalence)
                                    continue;

                                foreach (var entityAnnotation in idolOutput[entityName])
                                {
                                    var annotation = new FilterableEntityAnnotation(entityAnnotation, cm.MetadataSuggestionFilteringPolicy, gfm.NormalizeAs);
                                    var propValue = entityAnnotation.Text;

                                    // Normalization
                                    if (!string.IsNullOrWhiteSpace(gfm.NormalizeAs))
                                    {
                                        propValue = normalizer.NormalizeValue(propValue, gfm.NormalizeAs, cultureInfo);
                                    }

                                    // Blacklist
                                    if (propValue == null || Utils.ParseBlacklist(cm.Blacklist).Contains(propValue))
                                    {
                                        AddMsg($"Grammar Tool blocked suggestion for entity \"{entityName}\", mapped as \"{cm.TargetName}\": {propValue}", VerbosityOptions.Information);
                                        continue;
                                    }

                                    // Confidence
                                    double confidence = ConfidenceDefault;
                                    // A confidence of 0 means unset, so the default is used.
                                    if (gfm.Confidence != 0)
                                        confidence = gfm.Confidence;

                                    if (cm.TargetName == "Number/CreditCard")
                                    {
                                        // Custom validations and modifications for number/credit card:
                                        // Built-in grammarfile credit_card returns numbers as xxxx xxxx xxxx xxxx 
                                        // (where x is any digit) instead of the desired xxxxxxxxxxxxxxxx
                                        if (!PostProcessing.CheckLuhn(propValue))
                                        {
                                            continue; // the number is not valid accoring to the Luhn checksum algorithm  
                                        }
                                        else
                                        {
                                            propValue = PostProcessing.FormatCreditCardNumber(propValue);
                                        }
                                    }
                                    else if ((cm.TargetName == "Number/Ibandn" || cm.TargetName == "Number/Ibands") && !PostProcessing.IbanCheck(propValue))
                                    {
                                        continue; // the number did not match a valid ISO 13616 IBAN format.
                                    }

                                    annotation.Text = propValue;
                                    annotation.Confidence = confidence;
                                    annotation.Type = cm.TargetName;

                                    // The chosen confidence overwrites the confidence on every
                                    // occurrence and source so that they all agree with the
                                    // annotation.
                                    foreach (var occ in annotation.Occurrences)
                                    {
                                        occ.Confidence = confidence;
                                        foreach (var source in occ.Sources)
                                        {
                                            source.Confidence = confidence;
                                        }
                                    }
                                    
                                    results.Add(annotation);

                                    // log sensitive info only if explicitly requested
                                    if (LogSensitiveInformation) 
                                    {
                                        AddMsg($"Grammar Tool suggesting entity \"{entityName}\", map as \"{cm.TargetName}\" = \"{propValue}\" ({confidence})", VerbosityOptions.Information);
                                    }
                                    else
                                    {
                                        AddMsg($"Grammar Tool suggesting entity \"{entityName}\", map as \"{cm.TargetName}\"", VerbosityOptions.Information);
                                    }
                                }
                            }
                        }
                    }
                    return results;
                }));
        }

        /// <summary>
        /// The tangible characters in sorted order ("" for none), the part of a job's key that the
        /// grouping and the mapping of its hits both compare.
        /// </summary>
        private static string SortTangibleChars(string tangibleChars)
        {
            return string.IsNullOrEmpty(tangibleChars) ? "" : String.Concat(tangibleChars.OrderBy(c => c));
        }
    }
}
