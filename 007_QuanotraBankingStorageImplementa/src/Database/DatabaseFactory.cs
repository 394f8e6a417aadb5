/*
 * Builds a user's storage engines: a RethinkDB-backed database in a "Rethink" folder and a LiteDB
 * file in a "Lite" folder. Each path is resolved through SystemPaths and logged before the engine
 * is created. The constructor changes process-wide settings on the shared Converter.Serializer and
 * on the global BsonMapper, so they affect every later use of those objects, not only the
 * databases built here. Unexpected failures in either create method are wrapped in
 * DatabaseException, while errors that already have a storage type pass through unchanged.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Storage.Exceptions;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Implementation.File;
using Quanotra.Banking.Storage.Log;

using LiteDB;

using Newtonsoft.Json.Converters;

using RethinkDb.Driver.Net;

using System;
using System.Globalization;

namespace Quanotra.Banking.Storage.Implementation.Database
{
    using Base;

    internal class DatabaseFactory : IDatabaseFactory
    {
        public DatabaseFactory()
        {
            // Null members are left out when writing, numbers and dates are formatted with the
            // invariant culture, and enums are written as their names instead of numbers.
            Converter.Serializer.NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore;
            Converter.Serializer.Culture = CultureInfo.InvariantCulture;
            Converter.Serializer.Converters.Add(new StringEnumConverter());

            // Empty strings stay empty instead of being stored as null in LiteDB documents, and
            // non-public members are mapped as well.
            BsonMapper.Global.EmptyStringToNull = false;
            BsonMapper.Global.IncludeNonPublic = true;
        }

        public IRethinkDatabase CreateRethinkDb(IUserConfig config, string folder = null)
        {
            try
            {
                // A null folder falls back to the default folder name "Rethink".
                var fullPath = SystemPaths.GetRealPath (config, folder ?? "Rethink");

                InterfaceProvider.Provide<ILogger> ().WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::Database - Creating Rethink database located at {0}", fullPath));

                return new RethinkDatabase (config, fullPath);
            }
            catch (DatabaseException)
            {
                // These are rethrown unchanged so callers see the original exception type and not
                // a wrapped one.
                throw;
            }
            catch(RethinkDbException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Any other failure, including one from path resolution or logging, becomes a
                // DatabaseException with the original error as its inner exception.
                throw new DatabaseException ("Could not initialize the database", e);
            }
        }

        public ILiteDatabase CreateLiteDb(IUserConfig config, string folder = null)
        {
            try
            {
                IFileSystem fileSystem = InterfaceProvider.Provide<IFileSystem> ();
                var folderFullPath = SystemPaths.GetRealPath (config, folder ?? "Lite");

                // LiteDatabase opens the file or creates it, so only the containing folder has to
                // be prepared here.
                if (!fileSystem.FolderExists (config, folderFullPath))
                {
                    fileSystem.CreateFolder (config, folderFullPath);
                }

                // For example, a null folder gives the real path of "Lite" followed by
                // Database.db.
                var filePath = SystemPaths.CombinePath (folderFullPath, "Database.db");

                InterfaceProvider.Provide<ILogger> ().WriteLine (config, string.Format (CultureInfo.InvariantCulture, "Storage::Database - Creating Lite database located at {0}", filePath));

                return new LiteDatabase (filePath);
            }
            catch (DatabaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new DatabaseException ("Could not initialize the database", e);
            }
        }
    }
}
