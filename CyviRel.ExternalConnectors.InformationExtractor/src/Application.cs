/*
 * Builds the vault application's services, records the server and application version strings, and
 * drives the start and stop of the extraction services. CreateServices fills the shared services
 * list with a MatcherIntelligenceService, an IdolIntelligenceService and a
 * CustomEntityExtractorService, reloading the last one's components before adding it. Initialize
 * then starts every listed service that implements IInformationExtractorService, after the base
 * initialization. Uninitialize asks all such services to stop and only then waits on each, so they
 * can wind down together rather than one after another.
 */
using System.Collections.Generic;
using CyviRel.Extensibility.Applications;
using CyviRel.ExternalConnectors.InformationExtractor.Idol;
using CyviRel.ExternalConnectors.InformationExtractor.Matcher;
using CyviRel.VAF.Common;

namespace CyviRel.ExternalConnectors.InformationExtractor
{
    public class Application : CyviRel.Extensibility.Framework.Applications.VaultApplication
    {
        private List<IService> services = new List<IService>();

        public override IEnumerable<IService> Services => services;

        internal static string ServerVersion { get; private set; } = "0.0.0.0";
        internal static string VaultAppVersion { get; private set; } = "0.0.0.0";

        protected override void CreateServices(IOperationContext operationContext)
        {
            ServerVersion = operationContext.TransactionVault.GetServerVersionOfVault().Display;
            VaultAppVersion = ApplicationDefinition.Version.ToString();

            services.Add(new MatcherIntelligenceService(operationContext, this));
            services.Add(new IdolIntelligenceService(operationContext, this));
            CustomEntityExtractorService customEntityExtractorService = new CustomEntityExtractorService(operationContext, this);
            // Components are loaded before the service joins the list that Initialize later walks.
            customEntityExtractorService.ReloadComponents(operationContext);
            services.Add(customEntityExtractorService);
        }

        public override void Initialize(IOperationContext operationContext, IApplicationContext applicationContext)
        {
            base.Initialize(operationContext, applicationContext);
            foreach (IService service in services)
            {
                if (service is IInformationExtractorService)
                {
                    (service as IInformationExtractorService).StartService();
                }
            }
        }

        public override void Uninitialize(IOperationContext operationContext, IApplicationContext applicationContext)
        {
            base.Uninitialize(operationContext, applicationContext);
            // Stop requests go out in a first pass, and the waits happen in a second pass.
            foreach (IService service in services)
            {
                if (service is IInformationExtractorService)
                {
                    (service as IInformationExtractorService).RequestStop();
                }
            }

            foreach (IService service in services)
            {
                if (service is IInformationExtractorService)
                {
                    (service as IInformationExtractorService).WaitForStop();
                }
            }
        }
    }
}
