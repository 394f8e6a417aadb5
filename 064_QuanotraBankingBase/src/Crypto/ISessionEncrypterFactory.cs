/*
 * Creates an ISessionEncrypter; Create takes no arguments to configure it.
 */
namespace Quanotra.Banking.Base.Crypto
{
    public interface ISessionEncrypterFactory
    {
        ISessionEncrypter Create();
    }
}
