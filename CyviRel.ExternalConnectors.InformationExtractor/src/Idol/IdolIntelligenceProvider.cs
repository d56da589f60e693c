/*
 * Turns one document's text and file path into metadata suggestions. ExtractMetadata runs every
 * job that five evaluators produce, one after another in a fixed order. It merges annotations of
 * the same type and text, lets AnnotationLabeler revise them and normalizes their values. It then
 * keeps the most confident annotation per type and value and applies each annotation's per-term
 * limit before adding suggestions. Messages go through a ProviderLog that writes the log file and
 * feeds the same DashboardData that counts each finished extraction, and Dispose tells the owning
 * service the provider is gone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using CyviRel.Extensibility.Applications;
using CyviRel.Extensibility.Framework.IntelligenceServices;
using CyviRel.Extensibility.Framework.IntelligenceServices.Utilities;
using CyviRel.Extensibility.Framework.Terminologies;
using CyviRel.Extensibility.IntelligenceServices;
using CyviRel.Extensibility.Terminologies;
using CyviRel.ExternalConnectors.InformationExtractor.Idol.Dashboard;
using CyviRel.ExternalConnectors.InformationExtractor.Idol.Evaluators;
using CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration;
using CyviRel.ExternalConnectors.Libs.EntityExtractors.Normalization;
using CyviRel.SimpleLog;

namespace CyviRel.ExternalConnectors.InformationExtractor.Idol;

/// <summary>
/// Extracts metadata suggestions from a document with all evaluators (custom regex rules, built-in
/// organizations and dates, grammar files, national identification numbers, language), revises
/// their labels against the vault and counts its tasks for the dashboard.
/// </summary>
public class IdolIntelligenceProvider : IIntelligenceProvider, IIdolDashboardDataProvider, IDisposable
{
    public const string CustomSourceName = "CustomRegex";
    public const string EntityExtractorSourceName = "EntityExtractor";
    public const string IdolSourceName = "GrammarTool";
    public const string LanguageDetectorSourceName = "LanguageDetector";

    /// <summary>
    /// The grammar tool program is built next to this assembly.
    /// </summary>
    private static readonly string GrammarToolPath =
        Path.Combine(Path.GetDirectoryName(typeof(IdolIntelligenceProvider).Assembly.Location), "GrammarInfoExtractor.exe");

    public enum KnownEntityType
    {
        Default,
        Organization,
        Person,
        Language
    }

    private readonly IdolIntelligenceService service;
    /// <summary>
    /// When set, every request gets an empty result, with no job run and no task counted.
    /// </summary>
    private readonly bool hasConfigurationErrors;
    /// <summary>
    /// Passed unchanged to each evaluator, which decides what it overrides.
    /// </summary>
    private readonly bool forceEnabled;
    private readonly ProviderLog log;

    public IntelligenceServiceConfiguration<IdolConfiguration> Configuration { get; }

    public IdolConfiguration CustomConfiguration => Configuration.CustomConfiguration;

    public IdolDashboardData DashboardData { get; } = new IdolDashboardData();

    internal IApplicationContext ApplicationContext { get; }

    public IdolIntelligenceProvider(IdolIntelligenceService service, string instanceName, IntelligenceServiceConfiguration<IdolConfiguration> configuration,
        IApplicationContext applicationContext, bool hasConfigurationErrors, bool forceEnabled)
    {
        this.service = service;
        Configuration = configuration;
        ApplicationContext = applicationContext;
        this.hasConfigurationErrors = hasConfigurationErrors;
        this.forceEnabled = forceEnabled;
        // Configuration must already be assigned, since CustomConfiguration reads it;
        // DashboardData exists from its initializer, so the log can pass messages on to it.
        log = new ProviderLog(CustomConfiguration.LoggingConfiguration, DashboardData);
        // Null while logging is disabled, since ProviderLog sets a file only when logging is
        // enabled.
        DashboardData.LogFile = log.LogFile;
        log.AddMsg($"Provider '{instanceName}' created.", VerbosityOptions.Information);
    }

    internal void AddMsg(ExtractMetadataRequestContext requestContext, string message, VerbosityOptions verbosity)
    {
        // With a null context the prefix is just "[]", and the message is still logged.
        log.AddMsg($"[{requestContext?.RequestId}] {message}", verbosity);
    }

    /// <summary>
    /// The target names of all custom mappings and grammar file mapping groups, once each.
    /// </summary>
    public static ITerminology GetTerminologyFromConfiguration(IdolConfiguration configuration)
    {
        var terminology = new TerminologyRaw(null);
        // Distinct compares names exactly, so a name used by both a custom mapping and a category
        // becomes one term, while names that differ only in case stay two.
        terminology.Thesaurus.AddRootTermsAsTypes(configuration.CustomMappings.Select(x => x.TargetName)
            .Concat(configuration.GrammarFileMappingGroups.Select(x => x.TargetName))
            .Distinct().Select(x => new Term(x)).ToArray());
        return terminology;
    }

    public MetadataResult ExtractMetadata(IOperationContext operationContext, MetadataRequest request)
    {
        var result = new MetadataResult();
        // Disposed when the method returns, including on the early return below.
        using var requestContext = new ExtractMetadataRequestContext(operationContext, request);
        if (hasConfigurationErrors)
        {
            AddMsg(requestContext, "The configuration has errors: nothing extracted.", VerbosityOptions.Warning);
            return result;
        }

        var stopwatch = Stopwatch.StartNew();
        var text = request.Text ?? "";
        var filePathInfo = new OriginalFilePathInformation(request.FilePath);
        var culture = CultureInfo.InvariantCulture;
        // Falls back to "un" when no language is found; of the evaluators, only the entity
        // extractor is given this value.
        var language = LanguageEvaluator.GetTextLanguage(operationContext.TransactionVault, request)?.Language ?? "un";
        AddMsg(requestContext, $"Document language: {language}", VerbosityOptions.Debug);

        // Jobs run in this array's order, and that order decides which annotation of a merged
        // group carries the group's other properties, such as its normalization code and filtering
        // policy.
        var evaluators = new AbstractEvaluator[]
        {
            new CustomRegexEvaluator(this, requestContext, forceEnabled),
            new EntityExtractorEvaluator(this, requestContext, language, forceEnabled),
            new IdolEvaluator(this, requestContext, GrammarToolPath, forceEnabled),
            new IdentificationMappingEvaluator(this, requestContext, forceEnabled),
            new LanguageEvaluator(this, requestContext, operationContext, request, forceEnabled)
        };
        var annotations = new List<FilterableEntityAnnotation>();
        // Only Invoke is inside the try, so an exception thrown by an evaluator's GetJobs leaves
        // this method.
        foreach (var job in evaluators.SelectMany(x => x.GetJobs(text, filePathInfo, culture)))
        {
            AddMsg(requestContext, $"Running job {job.Name}", VerbosityOptions.Debug);
            try
            {
                annotations.AddRange(job.Invoke());
            }
            catch (Exception e)
            {
                // A failed job loses only its own annotations; the remaining jobs still run.
                AddMsg(requestContext, $"Job {job.Name} failed: {e.Message}", VerbosityOptions.Error);
            }
        }

        // The same value of the same type found by several jobs becomes one annotation.
        var merged = annotations.GroupBy(x => (x.Type, x.Text)).Select(g =>
        {
            // The first annotation in job order is changed in place and stands for its group:
            // Organization "Acme" found at 0.6 and then at 0.9 becomes that first annotation, with
            // both jobs' occurrences and confidence 0.9.
            var first = g.First();
            first.Occurrences = g.SelectMany(x => x.Occurrences).ToList();
            first.Confidence = g.Max(x => x.Confidence);
            return first;
        }).ToList();

        new AnnotationLabeler(Configuration.Declaration, new Dictionary<string, IEnumerable<string>>())
            .ReviseAnnotationLabel(merged, operationContext, request, new HashSet<string>(merged.Select(x => x.Type)));

        // Normalizer messages are logged with this request's id.
        var normalizer = new Normalizer((message, verbosity) => AddMsg(requestContext, message, verbosity));
        // Annotations whose value normalizes to null are dropped, and different texts that
        // normalize to the same value under one type collapse to the most confident of them.
        var values = merged
            .Select(x => (annotation: x, value: normalizer.NormalizeValue(x.Text, x.NormalizationCode, culture)))
            .Where(x => x.value != null)
            .GroupBy(x => (x.annotation.Type, x.value))
            .Select(g => g.OrderByDescending(x => x.annotation.Confidence).First());
        foreach (var term in values.GroupBy(x => x.annotation.Type))
        {
            var count = 0;
            // Most confident first, so a limit keeps the best ones; OrderByDescending is stable,
            // so ties keep job order.
            foreach (var x in term.OrderByDescending(x => x.annotation.Confidence))
            {
                // A policy's limit counts the term's more confident suggestions already taken.
                var max = x.annotation.MdsPolicyDef?.MaxSuggestionsPerTerm ?? 0;
                // The limit is read per annotation, so the loop skips instead of stopping: with a
                // limit of 2 on confidences 0.9, 0.8 and 0.7, the first two are added and 0.7 is
                // skipped, but an annotation with no policy (limit 0) is still added.
                if (max > 0 && count >= max)
                    continue;
                count++;
                result.Suggestions.Add(new MetadataSuggestion(term.Key, x.value, x.annotation.Confidence));
            }
        }

        // Recorded only for requests that passed the configuration check.
        DashboardData.AddTask(stopwatch.Elapsed);
        AddMsg(requestContext, $"{result.Suggestions.Count} suggestions in {stopwatch.Elapsed.TotalSeconds:0.###} s", VerbosityOptions.Information);
        return result;
    }

    public void Dispose()
    {
        service?.NotifyProviderDisposed(this);
    }
}
