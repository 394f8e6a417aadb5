using System;

namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The type of supported e-banking macros.
    /// </summary>
    [Flags]
    public enum UploadableFiles
    {
        /// <summary>
        /// DTA files
        /// </summary>
        Dta = 0x4,

        /// <summary>
        /// Pain.001 files
        /// </summary>
        Pain001 = 0x1,

        /// <summary>
        /// Pain.008 files
        /// </summary>
        Pain008 = 0x2,
    }
}
