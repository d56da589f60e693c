/*
 * Extends the shared intelligence-service dashboard data with one more string property, LogFile.
 */
using CyviRel.Extensibility.Framework.IntelligenceServices;


namespace CyviRel.ExternalConnectors.InformationExtractor.Idol.Dashboard
{
    public class IdolDashboardData : IntelligenceServiceDashboardData
    {
        public string LogFile { get; set; }
    }
}
