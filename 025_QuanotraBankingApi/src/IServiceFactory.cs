using System;
using Quanotra.Banking.Base.Crypto;

namespace Quanotra.Banking.Api
{
    /// <summary>
    /// This interface will manage IService creation, there is only one implementation of each version.
    /// </summary>
    public interface IServiceFactory
    {
        /// <summary>
        /// Returns a service instance ready to send queries and commands
        /// </summary>
        /// <param name="instanceId">The identification of the instance to share, retreive...</param>
        /// <param name="shared">Wether the instance is shared among several processes or not</param>
        /// <param name="securityInfo">It holds all proper data to decrypt the data (needed to create the crypto variables)</param>
        /// <param name="commandUrl">Optional command URL address if the API version suports this feature, this is mainly used for testing purposes</param>
        /// <param name="queryUrl">Optional query URL address if the API version suports this feature, this is mainly used for testing purposes</param>
        /// <param name="queryAbortUrl">Optional query abort URL address if the API version suports this feature, this is mainly used for testing purposes</param>
        IService Create(
            Guid instanceId,
            bool shared,
            ISecurityInfo securityInfo,
            string commandUrl,
            string queryUrl,
            string queryAbortUrl
        );

        /// <returns>The name of the API (without version) </returns>
        string GetApiName();

        /// <returns>The version (numbers) of the API as MAJOR.MINOR.BUCKFIX, where 0.0.0 is an empty version</returns>
        string GetApiVersion(int digits = 3);

        /// <summary>
        /// Separate from GetApiVersion, which returns only the numeric part.
        /// </summary>
        string GetDevStageVersion();
        /// <summary>
        /// Returns the full version string rather than the numeric MAJOR.MINOR.BUCKFIX form.
        /// </summary>
        string GetCompleteApiVersion();
    }
}
