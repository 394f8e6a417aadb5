/*
 * Builds an IUserConfig from an issuer, with every other setting optional.
 */
using System.Collections.Generic;

namespace Quanotra.Banking.Base.Config
{
    public interface IUserConfigFactory
    {
        /// <summary>
        /// issuerType is nullable yet defaults to Unspecified; both dictionaries default to null.
        /// </summary>
        IUserConfig Create(
            string issuer,
            string url = null,
            string dataPath = null,
            string filePath = null,
            string locale = null,
            string softwareName = null,
            string softwareVersion = null,
            IssuerType? issuerType = IssuerType.Unspecified,
            Dictionary<string, string> hackPayload = null,
            Dictionary<string, string> userData = null);
    }
}
