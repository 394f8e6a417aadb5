/*
 * Holds the header and registered claim values of a web token as read-only properties, with any
 * further claims in a ClaimCollection.
 */
using System.Collections.Immutable;
using Quanotra.Net.Utilities;

namespace Quanotra.Auth
{
    public sealed class WebToken
    {
        public WebToken(string issuer, string audience, string subject, UnixSeconds issuedAt, UnixSeconds expirationTime, UnixSeconds notBefore, string jwtId, ClaimCollection claims)
        {
            // Type and Algorithm are fixed to "JWT" and "RS512" whatever the caller passes.
            this.Type           = "JWT";
            this.Algorithm      = "RS512";

            this.Issuer         = issuer;
            this.Audience       = audience;
            this.Subject        = subject;

            this.IssuedAt       = issuedAt;
            this.ExpirationTime = expirationTime;
            this.NotBefore      = notBefore;

            this.JwtId          = jwtId;

            // A null claims argument becomes ClaimCollection.Empty, so readers such as
            // ResourceScope.FromScope can query Claims without a null check.
            this.Claims         = claims ?? ClaimCollection.Empty;
        }


        public string Type { get; }
        public string Algorithm { get; }
        public string Issuer { get; }
        public string Audience { get; }
        public string Subject { get; }
        public UnixSeconds ExpirationTime { get; }
        public UnixSeconds NotBefore { get; }
        public UnixSeconds IssuedAt { get; }
        public string JwtId { get; }
        public ClaimCollection Claims { get; }
    }
}
