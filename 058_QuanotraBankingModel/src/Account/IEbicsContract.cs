using System;

namespace Quanotra.Banking.Model.Account
{

    /// <summary>
    /// A contract defining how the software must authenticate and communicate via the EBICS protocol.
    /// </summary>
    public interface IEbicsContract : ITransmissionContract
    {
        /// <summary>
        /// Returns a copy with the flag replaced and leaves this contract unchanged. The copy is
        /// typed as the base contract interface, so callers must cast it back to IEbicsContract to
        /// reach the EBICS members.
        /// </summary>
        ITransmissionContract WithUseBankSigningService(bool useBankSigningService);

        /// <summary>
        /// The EBICS server selected by the user.
        /// </summary>
        Guid EbicsId { get; }

        /// <summary>
        /// Indicates if it's SIX test or production environment.
        /// </summary>
        PlatformType Platform { get; }

        /// <summary>
        /// Gets the useBankSigningService flag.
        /// If True, the bank will sign the uploaded files.
        /// </summary>
        bool? UseBankSigningService { get; }
    }
}
