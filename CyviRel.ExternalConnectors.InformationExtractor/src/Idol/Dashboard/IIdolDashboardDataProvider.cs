using CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration;

namespace CyviRel.ExternalConnectors.InformationExtractor.Idol.Dashboard
{
    /// <summary>
    /// Interface provided to VAF AIS to extract dashboard data from.
    /// </summary>
    public interface IIdolDashboardDataProvider
    {
        /// <summary>
        /// Source of the statistics and message queue shown on the dashboard.
        /// </summary>
        IdolDashboardData DashboardData { get; }

        /// <summary>
        /// Its logging setting decides whether the log file row is shown.
        /// </summary>
        IdolConfiguration CustomConfiguration { get; }
    }
}
