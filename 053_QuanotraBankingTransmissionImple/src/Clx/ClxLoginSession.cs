/*
 * Bundles the tokens, client certificate, tenant id, server URLs and API versions for one Clx
 * login, all fixed at construction. The constructor tags the base session with ContractType.Clx
 * and fills in defaults when the tenant id or API versions are null.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;
using Quanotra.Banking.Transmission.Implementation.Login;
using System.Security.Cryptography.X509Certificates;

namespace Quanotra.Banking.Transmission.Implementation.Clx;

internal class ClxLoginSession
    : LoginSession, Quanotra.Banking.Transmission.Login.ILoginSession
{
    public ClxLoginSession(
        string accessToken,
        string refreshToken,
        X509Certificate2 certificate,
        string tenantId,
        IClxServerUrls urls,
        IClxApiVersions apiVersions)
         : base(ContractType.Clx)
    {
        AccessToken = accessToken;
        RefreshToken = refreshToken;
        Certificate = certificate;
        // Only null falls back to the fixed value; an empty string is kept as is.
        TenantId = tenantId ?? "781";
        Urls = urls;
        // A null argument is replaced by versions built through the IBankFactory that
        // InterfaceProvider resolves, so this path needs that factory to be available.
        ApiVersions = apiVersions ?? InterfaceProvider.Provide<IBankFactory>().CreateCustomVersions("2", "1", "1", "1");
    }

    public string AccessToken { get; }
    public string RefreshToken { get; }
    public X509Certificate2 Certificate { get; }
    public string TenantId { get; }
    public IClxServerUrls Urls { get; }
    public IClxApiVersions ApiVersions { get; }
}
