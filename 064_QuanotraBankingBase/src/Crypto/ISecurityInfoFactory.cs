/*
 * Reads an ISecurityInfo from JSON and writes one back as JSON.
 */
using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Base.Crypto
{
    public interface ISecurityInfoFactory : IJsonSerializable<ISecurityInfo>
    {
    }
}
