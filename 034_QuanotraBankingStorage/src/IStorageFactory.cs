/*
 * Declares a factory for per-user storage: a LiteDB-backed database, a transactable local storage,
 * and a database local storage that receives its database through a delegate rather than an
 * instance; folder and name are optional.
 */
using System;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Storage.LocalStorage;

namespace Quanotra.Banking.Storage
{
    public interface IStorageFactory
    {
        ILiteDatabase CreateLiteDb(IUserConfig config, string folder = null, string name = null, bool logOperations = false);
        ITransactableLocalStorage CreateTransactableLocalStorage(IUserConfig config, string folder = null, string name = null);
        IDatabaseLocalStorage CreateDatabaseLocalStorage(IUserConfig config, Func<ILiteDatabase> getDatabaseFunc, string folder = null, string name = null);
    }
}
