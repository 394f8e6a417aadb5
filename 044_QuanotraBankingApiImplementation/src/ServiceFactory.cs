using Quanotra.Banking.Api.Implementation.Queries;
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using System;
using System.Linq;
using System.Reflection;

namespace Quanotra.Banking.Api.Implementation
{
    /// <summary>
    /// Default implementation of <see cref="Quanotra.Banking.Api.IServiceFactory"/>.
    /// </summary>
    internal class ServiceFactory : IServiceFactory
    {
        /// <summary>
        /// Create a new instance of <see cref="Quanotra.Banking.Api.IService"/>.
        /// </summary>
        /// <returns>The new instance of <see cref="Quanotra.Banking.Api.IService"/>.</returns>
        public IService Create(Guid instanceId, bool shared, ISecurityInfo securityInfo, string commandUrl, string queryUrl, string queryAbortUrl)
        {
            return new Service(instanceId, shared, securityInfo, commandUrl, queryUrl, queryAbortUrl);
        }

        /// <summary>
        /// Gets the API name.
        /// </summary>
        /// <returns>The API name.</returns>
        public string GetApiName()
        {
            return typeof(ServiceFactory).GetTypeInfo().Assembly.GetCustomAttribute<AssemblyProductAttribute>().Product;
        }

        /// <summary>
        /// Gets the API version.
        /// </summary>
        /// <param name="digits">The number of digits (1, 2 or 3).</param>
        /// <returns>The API version.</returns>
        public string GetApiVersion(int digits = 3)
        {
            // Any value outside 1 to 3 is rejected here, before the version attribute is read.
            if (digits < 1 || digits > 3)
            {
                throw new ArgumentException("Invalid number of version digits: should be between 1 and 3");
            }

            var fullVersion = typeof(ServiceFactory).GetTypeInfo().Assembly.GetCustomAttribute<AssemblyFileVersionAttribute>().Version;

            return string.Join(".", fullVersion.Split('.').Take(digits));
        }

        /// <summary>
        /// Gets the development stage of the API version.
        /// </summary>
        /// <returns>The stage (e.g. a1), or an empty string if the version has no stage.</returns>
        public string GetDevStageVersion()
        {
            var fullVersion = typeof(ServiceFactory).GetTypeInfo().Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
            // A stage is returned only when the informational version contains exactly one dash,
            // for example "1.2.3-a1" gives "a1". With no dash or with several dashes the result is
            // empty.
            var dashSplit = fullVersion.Split('-');
            if (dashSplit.Length !=2)
            {
                return "";
            }

            return dashSplit.Last();
        }


        /// <summary>
        /// Gets the concatenation of the apivVersion and API stage
        /// This version is used for database version and query and commands endpoints
        /// </summary>
        /// <returns>The complete version</returns>
        public string GetCompleteApiVersion()
        {
            // Joins the three-part version and the stage with a dash; how an empty stage is
            // handled depends on CombineTexts.
            return StringExtensions.CombineTexts("-", new string[] { this.GetApiVersion(), this.GetDevStageVersion() });
        }

    }
}
