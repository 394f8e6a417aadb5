/*
 * Declares an asynchronous string key store scoped by user config, and a factory that creates a
 * store for a given name.
 */
using System.Threading.Tasks;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Storage.Security
{
  public interface IEncryptedStore
  {
    Task<bool> SetKey(IUserConfig config, string key, string value);
    Task<bool> RemoveKey(IUserConfig config, string key);
    Task<bool> KeyExists(IUserConfig config, string key);
    Task<string> GetKey(IUserConfig config, string key);
  }

  public interface IEncryptedStoreFactory
  {
    IEncryptedStore Create(string storeName);
  }
}
