namespace Quanotra.Pay.SixIbanTool
{
    /// <summary>
    /// Endpoints and parameter names of a ClxServer as read from the ISO information files (080's
    /// copy is internal).
    /// </summary>
    public sealed class ClxServerUrls : IClxServerUrls
    {
        public ClxServerUrls(string rootUrl, string authorizeUrl, string tokenUrl, string communicationUrl, string clientIdParam, string redirectParam, string responseTypeParam, string scopeParam, string loginIdParam, string codeParam, string grantTypeParam, string accessTokenParam, string refreshTokenParam, string localeParam, string contractNumberParam)
        {
            this.RootUrl = rootUrl;
            this.AuthorizeUrl = authorizeUrl;
            this.TokenUrl = tokenUrl;
            this.CommunicationUrl = communicationUrl;
            this.ClientIdParam = clientIdParam;
            this.RedirectParam = redirectParam;
            this.ResponseTypeParam = responseTypeParam;
            this.ScopeParam = scopeParam;
            this.LoginIdParam = loginIdParam;
            this.CodeParam = codeParam;
            this.GrantTypeParam = grantTypeParam;
            this.AccessTokenParam = accessTokenParam;
            this.RefreshTokenParam = refreshTokenParam;
            this.LocaleParam = localeParam;
            this.ContractNumberParam = contractNumberParam;
        }

        public string RootUrl { get; }
        public string AuthorizeUrl { get; }
        public string TokenUrl { get; }
        public string CommunicationUrl { get; }
        public string ClientIdParam { get; }
        public string RedirectParam { get; }
        public string ResponseTypeParam { get; }
        public string ScopeParam { get; }
        public string LoginIdParam { get; }
        public string CodeParam { get; }
        public string GrantTypeParam { get; }
        public string AccessTokenParam { get; }
        public string RefreshTokenParam { get; }
        public string LocaleParam { get; }
        public string ContractNumberParam { get; }
    }
}
