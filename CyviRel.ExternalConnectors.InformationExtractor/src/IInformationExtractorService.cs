namespace CyviRel.ExternalConnectors.InformationExtractor
{
    /// <summary>
    /// Start and stop contract driven by vault lifecycle events; a stop is requested first, then
    /// awaited.
    /// </summary>
    public interface IInformationExtractorService
    {
        /// <summary>
        /// Called on Vault Starts and after Service is stopped
        /// </summary>
        void StartService();

        /// <summary>
        /// Called on Vault Stops without notifying to wait for termination
        /// </summary>
        void RequestStop();

        /// <summary>
        /// Called on Vault Stop to wait for terminating
        /// </summary>
        void WaitForStop();
    }
}
