/*
 * Creates at most one deferred job, which reports the document's language as a suggestion. The job
 * is created only when text is present, a group targets "Language", that group is enabled and
 * requested (or ForceEnabled is set), and its builtin language mapping exists and is enabled. When
 * invoked, the job asks the file content source for the language rather than reading the plain
 * text. It does so only if the vault reports the capability.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CyviRel.Extensibility.Applications;
using CyviRel.Extensibility.Framework.IntelligenceServices.Utilities;
using CyviRel.Extensibility.IntelligenceServices;

namespace CyviRel.ExternalConnectors.InformationExtractor.Idol.Evaluators;

internal class LanguageEvaluator : AbstractEvaluator
{
    private readonly IOperationContext operationContext;
    private readonly IFileContentSource fileContentSource;

    public LanguageEvaluator(IdolIntelligenceProvider provider, ExtractMetadataRequestContext requestContext, IOperationContext operationContext, IFileContentSource fileContentSource, bool forceEnabled = false) : base(provider, requestContext, forceEnabled)
    {
        this.operationContext = operationContext;
        this.fileContentSource = fileContentSource;
    }

    internal override IEnumerable<EvaluatorJob> GetJobs(string plainText, OriginalFilePathInformation originalFilePathInfo, CultureInfo cultureInfo)
    {
        var jobs = new List<EvaluatorJob>();

        if (string.IsNullOrWhiteSpace(plainText))
        {
            AddMsg("Got no plain text, continue.");
            return jobs;
        }

        var langGrp = Provider.CustomConfiguration.GrammarFileMappingGroups.FirstOrDefault(x => x.TargetName == "Language");

        if (langGrp is null)
        {
            return jobs;
        }

        if (!ForceEnabled && (!langGrp.Enabled || !SuggestionTerms.Contains(langGrp.TargetName)))
        {
            return jobs;
        }

        // A missing mapping yields null, which also fails the comparison with true, so no job is
        // added.
        if (langGrp.GrammarFileMappings.FirstOrDefault(x => x.GrammarFile == "mf_builtin_language")?.Enabled != true)
        {
            return jobs;
        }

        jobs.Add(new EvaluatorJob("Language", nameof(LanguageEvaluator), () =>
        {
            var results = new List<FilterableEntityAnnotation>();

            var language = GetTextLanguage(operationContext.TransactionVault, fileContentSource);

            // Only a confidence strictly above 0.5 is kept: 0.5 gives no annotation, 0.51 gives
            // one. Begin and end are -1 because the result is not taken from a span of the text.
            if (language is not null && language.Confidence > 0.5)
            {
                results.Add(new FilterableEntityAnnotation(language.Language, langGrp.TargetName, IdolIntelligenceProvider.LanguageDetectorSourceName, -1, -1, language.Confidence, langGrp.MetadataSuggestionFilteringPolicy, null));
            }

            return results;
        }));

        return jobs;
    }

    public static LanguageDetectionResult? GetTextLanguage(CyviRelAPI.Vault vault, IFileContentSource fileContentSource)
    {
        var detectTextLanguageSupported = false;
        try
        {
            detectTextLanguageSupported = DetectTextLanguageSupported(vault);
        }
        catch (Exception)
        {
            detectTextLanguageSupported = false;
        }

        return detectTextLanguageSupported ? fileContentSource.DetectLanguage() : null;
    }

    private static bool DetectTextLanguageSupported(CyviRelAPI.Vault vault)
    {
        return vault.SessionInfo.ServerVaultCapabilities.DetectTextLanguageSupported;
    }
}
