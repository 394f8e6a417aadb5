/*
 * Checks whether a user configuration has a store, and removes that store.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.Database;

namespace Quanotra.Banking.Storage.Store
{
    public interface IStoreFactory
    {
        bool Exists(IUserConfig config);

        void Remove(IUserConfig config);
    }
}
