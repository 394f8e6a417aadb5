/*
 * Shared settings for key and certificate creation; the three key usage codes equal the literals
 * X509Generator passes for A005, X002 and E002.
 */
using System.Security.Cryptography;

namespace Quanotra.Ebics.Core.Certificates
{
    public static class X509Constants
    {
        public const int DEFAULT_DURATION   = 365 * 10;
        public const int EBICS_KEY_SIZE     = 2048;

        public const int SIGNATURE_KEY_USAGE = 1;
        public const int AUTHENTICATION_KEY_USAGE = 2;
        public const int ENCRYPTION_KEY_USAGE = 3;

        public const string SIGNATURE_ALGORITHM = "SHA256WithRSAEncryption";
    }
}
