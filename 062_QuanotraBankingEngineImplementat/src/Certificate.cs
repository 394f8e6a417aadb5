using System;

namespace Quanotra.Banking.Engine.Implementation
{
    /// <summary>Represents an entry which stores a certificate.</summary>
    internal class Certificate
    {
        /// <summary>Gets or sets the identification of the certificate.</summary>
        public Guid Identification { get; set; }

        /// <summary>Gets or sets the certificate data.</summary>
        public byte[] Data { get; set; }

        /// <summary>Gets or sets the checksum for this certificate.</summary>
        public string Checksum { get; set; }
    }
}
