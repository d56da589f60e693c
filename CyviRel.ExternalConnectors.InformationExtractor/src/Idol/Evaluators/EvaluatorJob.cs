/*
 * Wraps a named extraction in a delegate so it runs only when Invoke is called. Source records
 * which evaluator created the job, and each Invoke calls the delegate again.
 */
using System;
using System.Collections.Generic;

namespace CyviRel.ExternalConnectors.InformationExtractor.Idol.Evaluators;

internal class EvaluatorJob
{
    internal string Name { get; }

    internal string Source { get; }

    internal Func<IEnumerable<FilterableEntityAnnotation>> Job { get; }

    internal EvaluatorJob(string name, string source, Func<IEnumerable<FilterableEntityAnnotation>> job)
    {
        Name = name;
        Source = source;
        Job = job;
    }

    internal IEnumerable<FilterableEntityAnnotation> Invoke()
    {
        return Job();
    }
}
