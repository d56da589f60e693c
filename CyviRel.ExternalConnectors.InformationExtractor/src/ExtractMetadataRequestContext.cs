/*
 * Pairs one metadata request with its operation context, tagging it with a new request ID and the
 * logged-in user's ID when it is built; Dispose drops both references.
 */
using CyviRel.Extensibility.Applications;
using CyviRel.Extensibility.IntelligenceServices;
using System;

namespace CyviRel.ExternalConnectors.InformationExtractor
{
    internal class ExtractMetadataRequestContext : IDisposable
    {
        private bool disposedValue;

        public MetadataRequest MetadataRequest { get; private set; }
        public IOperationContext OperationContext { get; private set; }
        public CyviRelAPI.Vault TransactionVault
        {
            // Read through on every access, so after Dispose, when OperationContext is null, this
            // throws a NullReferenceException.
            get => OperationContext.TransactionVault;
        }
        public int UserId { get; }
        public string RequestId { get; }

        public ExtractMetadataRequestContext(IOperationContext operationContext, MetadataRequest metadataRequest)
        {
            OperationContext = operationContext;
            MetadataRequest = metadataRequest;
            // The "N" format gives 32 hex digits with no hyphens.
            RequestId = Guid.NewGuid().ToString("N");
            // Copied once, so UserId stays readable after disposal.
            UserId = operationContext.TransactionVault.CurrentLoggedInUserID;
        }


        protected virtual void Dispose(bool disposing)
        {
            // This flag makes a repeated Dispose call do nothing.
            if (!disposedValue)
            {
                this.OperationContext = null;
                this.MetadataRequest = null;
                disposedValue = true;
            }
        }


        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
