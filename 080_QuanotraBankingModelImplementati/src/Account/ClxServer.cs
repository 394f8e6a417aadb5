/*
 * Immutable description of a server on a given platform: name, URL set, client id, public client
 * secret, API versions and tenant id. All are stored as given, with no checks, and exposed
 * read-only. The URLs and API versions are kept as IClxServerUrls and IClxApiVersions references,
 * not copied.
 */
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Model.Implementation.Account
{
    internal class ClxServer : IClxServer
    {
        public ClxServer(string name, PlatformType platformType, IClxServerUrls urls, string clientId, string publicClientSecret, IClxApiVersions apiVersions, string tenantId)
        {
            this.Name = name;
            this.PlatformType = platformType;
            this.Urls = urls;
            this.ClientId = clientId;
            this.PublicClientSecret = publicClientSecret;
            this.ApiVersions = apiVersions;
            this.TenantId = tenantId;
        }

        public string Name { get; }
        public PlatformType PlatformType { get; }
        public IClxServerUrls Urls { get; }
        public string ClientId { get; }
        public string PublicClientSecret { get; }
        public IClxApiVersions ApiVersions { get; }
        public string TenantId { get; }
    }
}
