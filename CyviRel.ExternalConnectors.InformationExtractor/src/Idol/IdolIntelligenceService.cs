/*
 * Registers the information extraction service with the application framework and creates its
 * provider from validated configuration. Construct stores the newest provider, which the dashboard
 * reads and which may be null. NotifyProviderDisposed clears it only when the disposed instance is
 * that same provider, so disposing an older provider leaves a newer one in place. Terminology
 * comes from configuration that is loaded and validated on each call, not from the active
 * provider.
 */
using System;
using CyviRel.Extensibility.Applications;
using CyviRel.Extensibility.Framework.Applications;
using CyviRel.Extensibility.IntelligenceServices;
using CyviRel.ExternalConnectors.InformationExtractor.Idol.Dashboard;
using CyviRel.ExternalConnectors.InformationExtractor.Shared.Idol.Configuration;
using CyviRel.Extensibility.Framework.IntelligenceServices;

namespace CyviRel.ExternalConnectors.InformationExtractor.Idol;

public partial class IdolIntelligenceService : ApplicationExtensionService<IdolIntelligenceProvider, IdolConfiguration>, IInformationExtractorService
{
    public override string Name => "M-Files Text Analytics";
    public override Guid Guid => ServiceGuid;
    protected override string ExtensionInstanceId { get; } = "MF_INFO_EXTRACTOR_TEXTANALYTICS";
    /// <summary>
    /// Fixed identifier returned by Guid; changing it gives the service a different identity.
    /// </summary>
    private static readonly Guid ServiceGuid = new Guid("31B6E175-B57E-4085-8224-A5A51ACC8CF7");

    public IdolIntelligenceService(IOperationContext operationContext, VaultApplication vaultApplication) : base(operationContext, vaultApplication)
    {
    }

    public override string GetDefaultConfigurationString(IOperationContext operationContext, string instance)
    {
        return IdolConfiguration.GetDefaultConfiguration();
    }

    public override string GetDashboardContent(IOperationContext operationContext, string instance)
    {
        // The provider may be null here, for example before Construct has run or after the
        // provider has been disposed.
        return IdolDashboardGenerator.CreateInstanceDashboard(activeProviderCanBeNull, "This intelligence service generates metadata suggestions based on document content analysis. The suggestions may include, for instance, company names, phone numbers, and email addresses. As content analysis may take time, it is recommended you use the service-specific settings to enable only the suggestion categories (such as \"Company\") and the individual rules (such as \"company/all/engus\") that you actually need. In addition to this, using the common settings, you need to define how suggestions (for example \"ESTT Corporation\") are mapped to your vault properties, such as \"Customer\".", "").ToString();
    }

    public override IIntelligenceProvider Construct(string instanceName, IntelligenceServiceConfiguration<IdolConfiguration> config, bool hasConfigurationErrors)
    {
        activeProviderCanBeNull = new IdolIntelligenceProvider(this, instanceName, config, ApplicationContext, hasConfigurationErrors, false);

        return activeProviderCanBeNull;
    }

    public override Extensibility.Terminologies.ITerminology GetTerminology(IOperationContext operationContext, string providerId)
    {
        // The out value from loading is discarded, so terminology is built from the custom
        // configuration regardless of it.
        return IdolIntelligenceProvider.GetTerminologyFromConfiguration(this.LoadAndValidateProviderConfiguration(operationContext, providerId, out _).CustomConfiguration);
    }

    internal void NotifyProviderDisposed(IdolIntelligenceProvider provider)
    {
        if (activeProviderCanBeNull == provider)
        {
            activeProviderCanBeNull = null;
        }
    }

    public void StartService()
    {
    }

    public void RequestStop()
    {
    }

    public void WaitForStop()
    {
    }
}
