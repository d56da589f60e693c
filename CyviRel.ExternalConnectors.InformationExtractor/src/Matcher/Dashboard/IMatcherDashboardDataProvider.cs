using CyviRel.ExternalConnectors.InformationExtractor.Shared.Matcher;

namespace CyviRel.ExternalConnectors.InformationExtractor.Matcher.Dashboard
{

    /// <summary>
    /// Interface provided to VAF AIS to extract dashboard data from.
    /// </summary>
    public interface IMatcherDashboardDataProvider
    {
        /// <summary>
        /// Statistics and messages for the matcher dashboard.
        /// </summary>
        MatcherDashboardData DashboardData { get;}

        /// <summary>
        /// Configuration of the matcher service.
        /// </summary>
        MatcherConfiguration CustomConfiguration { get; }
    }
}
