/*
 * Builds LiteDB databases and local storages, filling in default folder and file names when none
 * are given. The file-based creators resolve the folder through SystemPaths and create it if it is
 * missing before building the storage. Failures are wrapped in DatabaseException or
 * LocalStorageException, so callers see one exception type per kind of storage.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Storage.Exceptions;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Implementation.Database;
using Quanotra.Banking.Storage.Implementation.File;
using Quanotra.Banking.Storage.Implementation.LocalStorage;

using System;

namespace Quanotra.Banking.Storage.Implementation
{
	/// <summary>
	/// The StorageFactory creates database and local storage instances
	/// in the requested folders, creating the folders when needed.
	/// </summary>
	internal class StorageFactory : IStorageFactory
	{
		public StorageFactory()
		{
			// These LiteDB mapper settings are process-wide and are set again by each factory
			// instance. Empty strings stay empty instead of becoming null, and non-public members
			// are included in mapping.
			LiteDB.BsonMapper.Global.EmptyStringToNull = false;
			LiteDB.BsonMapper.Global.IncludeNonPublic = true;
		}

		public ILiteDatabase CreateLiteDb(IUserConfig config, string folder = null, string name = null, bool logOperations = false)
		{
			try
			{
				var fileSystem = InterfaceProvider.Provide<IFileSystem>();
				
				// Without arguments, the database goes in the "Lite" folder as "Database.db".
				var realFolder = SystemPaths.GetRealPath(config, folder ?? "Lite");

				if (!fileSystem.FolderExists(config, realFolder))
				{
					fileSystem.CreateFolder(config, realFolder);
				}

				var filePath = SystemPaths.CombinePath(realFolder, name ?? "Database.db");

				var litedb = new LiteDatabase(config, filePath, logOperations);

				return litedb;
			}
			catch (DatabaseException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw new DatabaseException("Could not initialize the database", e);
			}
		}

		public Quanotra.Banking.Storage.LocalStorage.ITransactableLocalStorage CreateTransactableLocalStorage(IUserConfig config, string folder = null, string name = null)
		{
			try
			{
				var fileSystem = InterfaceProvider.Provide<IFileSystem>();

				var realFolder = SystemPaths.GetRealPath(config, folder ?? "LocalStorage");

				if (!fileSystem.FolderExists(config, realFolder))
				{
					fileSystem.CreateFolder(config, realFolder);
				}

				var filePath = SystemPaths.CombinePath(realFolder, name ?? "LocalStorage.json");

				var transactableLocalStorage = new TransactableLocalStorage(config, filePath);

				return transactableLocalStorage;
			}
			catch (Exception e)
			{
				throw new LocalStorageException("Could not initialize the local storage", e);
			}
		}

		public Quanotra.Banking.Storage.LocalStorage.IDatabaseLocalStorage CreateDatabaseLocalStorage(IUserConfig config, Func<ILiteDatabase> getDatabaseFunc, string folder = null, string name = null)
		{
			try
			{
				// Unlike the other creators, no folder is resolved or created here. The folder and
				// name defaults are passed to DatabaseLocalStorage together with the database
				// getter.
				var databaseLocalStorage = new DatabaseLocalStorage(config, getDatabaseFunc, folder ?? "LocalStorage", name ?? "LocalStorage.json");

				return databaseLocalStorage;
			}
			catch (Exception e)
			{
				throw new LocalStorageException("Could not initialize the database local storage", e);
			}
		}
	}
}
