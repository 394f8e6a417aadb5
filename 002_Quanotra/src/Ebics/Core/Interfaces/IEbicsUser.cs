/*
 * A user's identity together with three X.509 certificates and their RSA keys for A005, X002 and
 * E002. Certificates and private keys are settable, while the public keys are get-only.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Quanotra.Ebics.Core.Client;

namespace Quanotra.Ebics.Core.Interfaces
{
    public interface IEbicsUser
    {
        X509Certificate2 A005Certificate
        {
            get; set;
        }

        X509Certificate2 X002Certificate
        {
            get; set;
        }

        X509Certificate2 E002Certificate
        {
            get; set;
        }

        RSAParameters A005PrivateKey
        {
            get; set;
        }

        RSAParameters E002PrivateKey
        {
            get; set;
        }

        RSAParameters X002PrivateKey
        {
            get; set;
        }

        RSAParameters A005PublicKey
        {
            get;
        }

        RSAParameters E002PublicKey
        {
            get;
        }

        RSAParameters X002PublicKey
        {
            get;
        }

        string UserId
        {
            get;
        }

        string Description
        {
            get;
        }

        string Name
        {
            get;
        }

        string SecurityMedium
        {
            get;
        }

        PasswordCallback PasswordCallback
        {
            get;
        }

        /// <summary>
        /// Authenticate and Sign receive a digest rather than the message, so the hashing is done
        /// before these calls.
        /// </summary>
        byte[] Authenticate(byte[] digest);
        byte[] Decrypt(byte[] encryptedKey, byte[] transactionKey);
        byte[] Sign(byte[] digest);
    }
}
