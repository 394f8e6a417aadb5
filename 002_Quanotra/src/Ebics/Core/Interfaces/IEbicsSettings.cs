namespace Quanotra.Ebics.Core.Interfaces
{
    /// <summary>
    /// Holds settings that should be provided by the underlying hosting system.
    /// </summary>
    public interface IEbicsSettings
    {
        /// <summary>
        /// Version strings and the revision pick the protocol variant; Compression turns request
        /// compression on or off.
        /// </summary>
        string              CountryCode { get; }
        string              AuthenticationVersion { get; }
        string              EncryptionVersion { get; }
        int                 Revision { get; }
        string              Version { get; }
        string              SignatureVersion { get; }
        EbicsCompression    Compression { get; }
    }
}
