/*
 * Keeps certificates in a LiteDB-backed database, each with a SHA-256 checksum so that reads can
 * detect altered data. Load must run first: it creates a unique index on Identification and
 * reopens the database. Writes close the database, reopen it with different flags, change the
 * Certificates collection, then close and reopen it again. Reads run against whatever state the
 * last load left. Most failures are logged rather than thrown, so callers see null or no effect
 * instead of an exception. Save and Restore move the whole database file under a fixed name.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage;

namespace Quanotra.Banking.Engine.Implementation.Ebics
{
    internal class CertificatesManager
    {
        private readonly Storage.Database.ILiteDatabase Database;

        /// <summary>
        /// Used only for logging in Load; the other methods log with the config passed to them.
        /// </summary>
        private readonly IUserConfig Config;

        public CertificatesManager(IUserConfig config, bool logDatabase)
        {
            Config = config;

            var fileSystem = InterfaceProvider
                .Provide<Storage.File.IFileSystem>();

            // The database lives under the combined path "Model"/"Certificates" of the injected
            // file system.
            Database = InterfaceProvider
                .Provide<IStorageFactory>()
                .CreateLiteDb(
                    config,
                    fileSystem.CombinePath("Model", "Certificates"),
                    null,
                    logDatabase
                );
        }

        public void Load()
        {
            try
            {
                // The unique index is created during a first load, and the database is then closed
                // and loaded again with the second flag set.
                Database.Load(false, false);
                // The true argument makes the index unique, so a second certificate with the same
                // Identification cannot be inserted.
                Collection.EnsureIndex(nameof(Certificate.Identification), true);
                Database.Dispose();
                Database.Load(false, true);
            }
            catch (Exception ex)
            {
                InterfaceProvider
                    .Provide<Storage.Log.ILogger>()
                    .WriteLine(
                        Config,
                        "Engine::Certificates - Cannot load certificates manager: {0}",
                        ex.GetFullMessage()
                    );
            }
        }

        public void Dispose()
        {
            Database.Dispose();
        }

        /// <summary>
        /// Emits save progress as doubles. When certificates are not part of the requested content,
        /// it reports a single 1 and completes at once.
        /// </summary>
        public IObservable<double> Save(IUserConfig config, string folder, Model.Save.ISaveContent saveContent)
        {
            return Observable.Create<double>(
                observer =>
                {
                    try
                    {
                        const string name = "Model_Certificates_Database.db";

                        if (saveContent.Content.Contains(Model.Save.SaveContentKind.EbicsCertificates))
                        {
                            // Progress, completion and errors from SaveTo pass straight to this
                            // observer.
                            Database
                                .SaveTo(
                                    config,
                                    folder,
                                    name
                                )
                                .Subscribe(observer);
                        }
                        else
                        {
                            observer.OnNext(1);
                            observer.OnCompleted();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions raised while starting the save reach subscribers through
                        // OnError instead of being thrown from Subscribe.
                        observer.OnError(ex);
                    }

                    return Disposable.Empty;
                }
            );
        }

        public IObservable<double> Restore(IUserConfig config, string folder, int storeVersion)
        {
            // Must match the file name that Save writes, or Restore will not find the saved
            // database.
            const string name = "Model_Certificates_Database.db";

            return Database.RestoreFrom(
                config,
                folder,
                name,
                false
            );
        }

        public void SetCertificate(IUserConfig config, Guid identification, byte[] data)
        {
            try
            {
                // The hash of the bytes is stored next to them. GetCertificate recomputes it to
                // check the stored data.
                var checksum = InterfaceProvider
                    .Provide<Base.Crypto.IHashEncoder>()
                    .EncodeWithSha256(data);

                var certificate = new Certificate
                {
                    Identification = identification,
                    Data = data,
                    Checksum = checksum
                };

                // The database is reopened with the first flag set before the insert and reopened
                // again afterwards, the same pattern RemoveCertificate uses.
                Database.Dispose();
                Database.Load(true, false);
                // Once Load has created the unique index, inserting an existing identification
                // throws. The catch below logs it, and the stored certificate stays unchanged.
                Collection.Insert(certificate);
                Database.Dispose();
                Database.Load(true, true);
            }
            catch (Exception ex)
            {
                InterfaceProvider
                    .Provide<Storage.Log.ILogger>()
                    .WriteLine(
                        config,
                        "Engine::Certificates - Cannot set certificate with id {0}: {1}",
                        identification,
                        ex.GetFullMessage()
                    );
            }
        }

        /// <summary>
        /// Returns null in three cases: the identifier is not found, the recomputed SHA-256 differs
        /// from the stored checksum, or an exception occurs. Callers must therefore handle null.
        /// </summary>
        public byte[] GetCertificate(IUserConfig config, Guid identification)
        {
            try
            {
                var hasher = InterfaceProvider
                    .Provide<Base.Crypto.IHashEncoder>();

                var certificate = Collection
                    .FindOne(
                        LiteDB.Query.EQ(
                            nameof(Certificate.Identification),
                            identification
                        )
                    );

                if (certificate == null)
                {
                    InterfaceProvider
                        .Provide<Storage.Log.ILogger>()
                        .WriteLine(
                            config,
                            "Engine::Certificates - Cannot find certificate with id {0}",
                            identification
                        );

                    return null;
                }

                // The checksum is compared as a string, so it must be produced by the same encoder
                // that SetCertificate uses.
                if (hasher.EncodeWithSha256(certificate.Data) != certificate.Checksum)
                {
                    InterfaceProvider
                        .Provide<Storage.Log.ILogger>()
                        .WriteLine(
                            config,
                            "Engine::Certificates - Checksum missmatch for certificate with id {0}",
                            identification
                        );

                    return null;
                }

                return certificate.Data;
            }
            catch (Exception ex)
            {
                InterfaceProvider
                    .Provide<Storage.Log.ILogger>()
                    .WriteLine(
                        config,
                        "Engine::Certificates - Cannot get certificate with id {0}: {1}",
                        identification,
                        ex.GetFullMessage()
                    );

                return null;
            }
        }

        public void RemoveCertificate(IUserConfig config, Guid identification)
        {
            try
            {
                Database.Dispose();
                Database.Load(true, false);
                // Deletes every record with this identification. If nothing matches, nothing is
                // deleted and nothing is logged.
                Collection.DeleteMany(
                    LiteDB.Query.EQ(
                            nameof(Certificate.Identification),
                            identification
                    )
                );
                Database.Dispose();
                Database.Load(true, true);
            }
            catch (Exception ex)
            {
                InterfaceProvider
                    .Provide<Storage.Log.ILogger>()
                    .WriteLine(
                        config,
                        "Engine::Certificates - Cannot remove certificate with id {0}: {1}",
                        identification,
                        ex.GetFullMessage()
                    );
            }
            
        }

        /// <summary>
        /// The collection is fetched from the current database instance on every access, so it
        /// always reflects the most recent reload.
        /// </summary>
        private LiteDB.ILiteCollection<Certificate> Collection
        {
            get
            {
                return Database.Db.GetCollection<Certificate>("Certificates");
            }
        }
    }
}
