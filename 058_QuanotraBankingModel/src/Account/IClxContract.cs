using System;

namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// A contract defining how the software must authenticate and communicate via the CLX API.
    /// </summary>
    public interface IClxContract : ITransmissionContract
    {
        /// <summary>
        /// The contract number provided in the CLX link between the customer' s bank and his
        /// </summary>
        string ContractNumber { get; }

        /// <summary>
        /// The bank selected server.
        /// </summary>
        Guid AccessId { get; }

        /// <summary>
        /// Indicates if it's SAP test or production environment.
        /// </summary>
        PlatformType Platform { get; }
    }
}
