/*
 * Immutable description of one CLX server. Name, platform type, URLs, client ID, API versions and
 * tenant ID are stored as passed. The client secret is run through SymmetricEncryption.EncryptText
 * with the class's static key and is kept only as Base64 text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using Quanotra.Banking.Model.Implementation.Account;

namespace Quanotra.Pay.SixIbanTool
{
    public sealed class ClxServer
    {
        public ClxServer(
            string name,
            PlatformType platformType,
            ClxServerUrls urls,
            string clientId,
            string publicClientSecret,
            ClxApiVersions apiVersions,
            string tenantId)
        {
            this.Name = name;
            this.PlatformType = platformType;
            this.Urls = urls;
            this.ClientId = clientId;

            // The static key field is initialized before the first instance is built, so it is
            // already set here. The property holds the Base64 of the returned bytes, never the
            // text that was passed in.
            this.PublicClientSecret = Convert.ToBase64String(new SymmetricEncryption().EncryptText(publicClientSecret, ClxServer.EncryptionKey));
            this.ApiVersions = apiVersions;
            this.TenantId = tenantId;
        }

        public string Name { get; }

        /// <summary>
        /// Serialized as the enum member name instead of its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public PlatformType PlatformType { get; }

        public ClxServerUrls Urls { get; }

        public string ClientId { get; }

        public string PublicClientSecret { get; }

        public ClxApiVersions ApiVersions { get; }

        public string TenantId { get; }

        private static readonly string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
    }
}
