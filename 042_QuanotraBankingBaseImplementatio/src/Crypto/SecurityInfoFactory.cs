/*
 * Creates SecurityInfo instances directly or from JSON, and exports any ISecurityInfo to JSON
 * using Newtonsoft's default settings.
 */
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Json;
using Newtonsoft.Json;

namespace Quanotra.Banking.Base.Implementation.Crypto
{
    /// <summary>
    /// Factory used for the creation of securityInfos
    /// </summary>
    internal class SecurityInfoFactory : ISecurityInfoFactory, IJsonSerializable<ISecurityInfo>
    {
        public ISecurityInfo Create(string keyPath, string encryptionKey)
        {
            return new SecurityInfo(keyPath, encryptionKey);
        }

        public ISecurityInfo CreateFromJson(string securityInfo)
        {
            // Json.NET builds SecurityInfo through its constructor, matching the keyPath and
            // encryptionKey parameters to JSON property names, because the properties have no
            // setters.
            return JsonConvert.DeserializeObject<SecurityInfo>(securityInfo);
        }

        public string ExportToJson(ISecurityInfo securityInfo)
        {
            return JsonConvert.SerializeObject(securityInfo);
        }
    }
}
