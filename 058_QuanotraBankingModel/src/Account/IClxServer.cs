namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// A communication server that must bealigned with the server of the financial institution.
    /// </summary>
    public interface IClxServer
    {
        /// <summary>
        /// The user friendly name of this OAuth platform.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The type of the OAuth platform.
        /// </summary>
        PlatformType PlatformType { get; }

        /// <summary>
        /// Gets the urls.
        /// </summary>
        /// <value>
        /// The urls.
        /// </value>
        IClxServerUrls Urls { get; }

        /// <summary>
        /// The client identifier.
        /// </summary>
        string ClientId { get; }

        /// <summary>
        /// The public client secret.
        /// </summary>
        string PublicClientSecret { get; }

        /// <summary>
        /// The API versions
        /// </summary>
        IClxApiVersions ApiVersions { get; }

        /// <summary>
        /// The tenant identifier.
        /// </summary>
        string TenantId { get; }
    }

    /// <summary>
    /// The CLX urls and url parameters.
    /// </summary>
    public interface IClxServerUrls
    {
        /// <summary>
        /// The root URL.
        /// </summary>
        string RootUrl { get; }

        ///<summary>
        /// The authorize URL.
        /// </summary>
        string AuthorizeUrl { get; }

        /// <summary>
        /// The Token URL.
        /// </summary>
        string TokenUrl { get; }

        /// <summary>
        /// The communication URL.
        /// </summary>
        string CommunicationUrl { get; }

        /// <summary>
        /// The client identifier URL parameter.
        /// </summary>
        string ClientIdParam { get; }

        /// <summary>
        /// The redirect URL parameter.
        /// </summary>
        string RedirectParam { get; }

        /// <summary>
        /// The response type URL parameter.
        /// </summary>
        string ResponseTypeParam { get; }

        /// <summary>
        /// The scope URL parameter.
        /// </summary>
        string ScopeParam { get; }

        /// <summary>
        /// The login identifier URL parameter.
        /// </summary>
        string LoginIdParam { get; }

        /// <summary>
        /// The code URL parameter.
        /// </summary>
        string CodeParam { get; }

        /// <summary>
        /// The grant type URL parameter.
        /// </summary>
        string GrantTypeParam { get; }

        /// <summary>
        /// The access token URL parameter.
        /// </summary>
        string AccessTokenParam { get; }

        /// <summary>
        /// The refresh token URL parameter.
        /// </summary>
        string RefreshTokenParam { get; }

        /// <summary>
        /// The locale URL parameter.
        /// </summary>
        string LocaleParam { get; }

        /// <summary>
        /// The contract number URL parameter.
        /// </summary>
        string ContractNumberParam { get; }
    }
}
