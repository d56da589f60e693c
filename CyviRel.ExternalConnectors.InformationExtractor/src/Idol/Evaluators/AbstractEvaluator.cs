/*
 * Base class for evaluators that turn a document's plain text into deferred extraction jobs. It
 * holds the provider and the request context. It reads the timeout, the default confidence and
 * both configurations through the provider on every access rather than copying them. Derived
 * classes implement GetJobs, which decides from configuration which jobs to create and returns
 * them without running any extraction.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CyviRel.Extensibility.Framework.IntelligenceServices;
using CyviRel.Extensibility.Framework.IntelligenceServices.Utilities;
using CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration;
using CyviRel.SimpleLog;

namespace CyviRel.ExternalConnectors.InformationExtractor.Idol.Evaluators;

internal abstract class AbstractEvaluator
{
    internal IdolIntelligenceProvider Provider { get; }

    internal ExtractMetadataRequestContext RequestContext { get; }

    internal IdolConfiguration CustomConfiguration => Provider.CustomConfiguration;

    internal IntelligenceServiceConfiguration Configuration => Provider.Configuration;

    internal uint TimeoutInSeconds => Configuration.Declaration.TimeoutInSeconds;

    internal double ConfidenceDefault => CustomConfiguration.ConfidenceDefault;

    internal HashSet<string> SuggestionTerms { get; }

    internal bool ForceEnabled { get; }

    internal abstract IEnumerable<EvaluatorJob> GetJobs(string plainText, OriginalFilePathInformation originalFilePathInfo, CultureInfo cultureInfo);

    internal AbstractEvaluator(IdolIntelligenceProvider provider, ExtractMetadataRequestContext requestContext, bool forceEnabled = false)
    {
        Provider = provider;
        RequestContext = requestContext;
        // Collected once at construction, so duplicate terms collapse. Derived classes test a
        // group's target name against this set to decide whether that category was requested.
        SuggestionTerms = new HashSet<string>(Configuration.Declaration.Suggestions.Select(x => x.Term));
        ForceEnabled = forceEnabled;
    }

    /// <summary>
    /// Messages are routed to the provider under this request's context. Debug verbosity is the
    /// default.
    /// </summary>
    internal void AddMsg(string message, VerbosityOptions verbosityOfThisMsg = VerbosityOptions.Debug)
    {
        Provider.AddMsg(RequestContext, message, verbosityOfThisMsg);
    }
}
