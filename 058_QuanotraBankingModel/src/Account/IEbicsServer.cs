using System.Collections.Generic;

namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// A server that must be aligned with the EBICS API of the financial institution
    /// </summary>
    public interface IEbicsServer
    {
        /// <summary>
        /// Returns all supported EBICS order types to upload (Dta, Pain...) and to download (Camt, Pain...).
        /// </summary>
        Dictionary<EbicsOrderType, string> GetAllSupportedOrderTypes();

        /// <summary>
        /// The user friendly server name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The EBICS version used by the server
        /// </summary>
        string EbicsVersion { get; }
        
        /// <summary>
        /// The host identification
        /// </summary>
        string HostId { get; }

        /// <summary>
        /// The type of platform it belongs to.
        /// </summary>
        PlatformType PlatformType { get; }

        /// <summary>
        /// Indicates if the bank server will get certificates from ERP.
        /// </summary>
        bool UseCertificates { get; }

        /// <summary>
        /// Gets the url to communicate with.
        /// </summary>
        string Url { get; }

        /// <summary>
        /// Gets the supported signature types.
        /// </summary>
        EbicsSignatureTypes SupportedSignatures { get; }

        /// <summary>
        /// Gets the supported order types (A005, A006, E002, etc.). (key=id, value=description).
        /// </summary>
        Dictionary<EbicsOrderType, string> SupportedOrderTypes { get; }

        /// <summary>
        /// Gets the additional supported order types (all bank-specific order types that are not officialy specified).
        /// </summary>
        Dictionary<EbicsOrderType, string> AdditionalSupportedOrderTypes { get; }

        /// <summary>
        /// Gets the configuration of each order type.
        /// </summary>
        Dictionary<EbicsOrderType, IEbicsOrderTypeConfiguration> OrderTypeConfigurations { get; }

        /// <summary>
        /// The bank signing service configuration.
        /// </summary>
        IEbicsBankSigningService BankSigningService { get; }
    }
}
