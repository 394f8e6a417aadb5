/*
 * Immutable bundle of four endpoint addresses (root, authorize, token, communication) and eleven
 * parameter strings. The parameter strings cover client id, redirect, response type, scope, login
 * id, code, grant type, access token, refresh token, locale and contract number. The constructor
 * copies its fifteen strings into get-only properties, so one instance can be shared, and
 * ClxServer holds one as Urls.
 */
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Model.Implementation.Account
{
    public class ClxServerUrls : IClxServerUrls
    {
        /// <summary>
        /// Every argument is a plain string, and none is validated, trimmed or checked as a
        /// well-formed URL. Since all fifteen share one type, two swapped arguments still compile,
        /// so the order must match exactly.
        /// </summary>
        public ClxServerUrls(
            string rootUrl,
            string authorizeUrl,
            string tokenUrl,
            string communicationUrl,
            string clientIdParam,
            string redirectParam,
            string responseTypeParam,
            string scopeParam,
            string loginIdParam,
            string codeParam,
            string grantTypeParam,
            string accessTokenParam,
            string refreshTokenParam,
            string localeParam,
            string contractNumberParam)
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
