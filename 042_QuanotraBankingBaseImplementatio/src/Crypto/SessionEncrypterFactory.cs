/*
 * Supplies session encrypters, and each call returns a new DPAPI-based
 * ProtectedDataSessionEncrypter.
 */
using Quanotra.Banking.Base.Crypto;

namespace Quanotra.Banking.Base.Implementation.Crypto
{
    internal class SessionEncrypterFactory : ISessionEncrypterFactory
    {
        public ISessionEncrypter Create()
        {
            return new ProtectedDataSessionEncrypter();
        }
    }
}
