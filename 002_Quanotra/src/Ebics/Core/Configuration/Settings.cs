namespace Quanotra.Ebics.Core.Configuration
{
    /// <summary>
    /// Key versions used by EBICS 2.4 and 2.5 subscribers.
    /// </summary>
    public static class Settings
    {
        public const string SignatureVersion = "A005";
        public const string AuthenticationVersion = "X002";
        public const string EncryptionVersion = "E002";
    }
}
