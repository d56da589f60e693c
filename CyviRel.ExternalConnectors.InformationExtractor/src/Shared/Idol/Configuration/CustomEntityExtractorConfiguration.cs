using System.Runtime.Serialization;

namespace CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration
{
    /// <summary>
    /// One configured Custom Entity Extractor instance: the same settings as Text Analytics.
    /// </summary>
    [DataContract]
    public class CustomEntityExtractorConfiguration : IdolConfiguration
    {
    }
}
