using System.Security.Cryptography;

namespace Quanotra.Ebics.Core.Certificates
{
    /// <summary>
    /// Holds the RSA public and private parameters of one generated key.
    /// </summary>
    public class KeyPair
    {
        public KeyPair(RSAParameters publicKey, RSAParameters privateKey)
        {
            PublicKey = publicKey;
            PrivateKey = privateKey;
        }

        public RSAParameters PublicKey { get; }
        public RSAParameters PrivateKey { get; }
    }
}
