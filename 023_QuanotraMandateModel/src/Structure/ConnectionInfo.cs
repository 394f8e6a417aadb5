/*
 * Immutable holder of the bucket id, crypto key and service URI; ConfigurationInfo copies
 * ServiceUri into its Uri.
 */
namespace Quanotra.Mandate.Model.Structure
{
    public class ConnectionInfo
    {
        public ConnectionInfo(string bucketId, string cryptoKey, string serviceUri)
        {
            this.BucketId = bucketId;
            this.CryptoKey = cryptoKey;
            this.ServiceUri = serviceUri;
        }

        public string BucketId { get; }

        public string CryptoKey { get; }

        public string ServiceUri { get; }
    }
}
