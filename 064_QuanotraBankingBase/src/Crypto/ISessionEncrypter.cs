using System.Threading.Tasks;

namespace Quanotra.Banking.Base.Crypto
{
    /// <summary>
    /// Encrypts data for the current user session only.
    /// </summary>
    public interface ISessionEncrypter
    {
        byte[] EncryptBytes(byte[] plainBytes);
        byte[] DecryptBytes(byte[] encryptedBytes);
        Task EncryptPath(string path);
    }
}
