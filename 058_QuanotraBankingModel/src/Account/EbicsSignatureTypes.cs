using System;

namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The types of supported EBICS signatures.
    /// </summary>
    [Flags]
    public enum EbicsSignatureTypes
    {
        /// <summary>
        /// Authenticated by the user only.
        /// </summary>
        Individual = 0x0,

        /// <summary>
        /// Authenticated by two users.
        /// </summary>
        Distributed = 0x1,

        /// <summary>
        /// Authenticated by three users.
        /// </summary>
        Transport = 0x2
    }
}
