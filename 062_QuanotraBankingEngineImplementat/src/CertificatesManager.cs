/*
 * Stores certificate bytes in a LiteDB collection keyed by a Guid, with a SHA-256 checksum
 * recorded on insert and checked again on read. The constructor only creates the database handle.
 * Load must run before the other calls, because it loads the database and builds the unique index
 * on Identification. SetCertificate, GetCertificate and RemoveCertificate each catch every
 * exception and log it with the supplied config, so callers see a failure only as a null result or
 * a log line.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage;
using Quanotra.Banking.Storage.Database;
using Quanotra.Banking.Storage.Log;
using LiteDB;
using System;

namespace Quanotra.Banking.Engine.Implementation
{
    /// <summary>The <c>CertificatesManager</c> class manages the certificates.</summary>
    internal class CertificatesManager
    {
        /// <summary>Initializes a new instance of the <see cref="CertificatesManager"/> class.</summary>
        /// <param name="config">The user configuration.</param>
        public CertificatesManager(IUserConfig config)
        {
            var factory = InterfaceProvider.Provide<IStorageFactory>();
            this.Database = factory.CreateLiteDb(config, "Certificates", null, false);
        }

        /// <summary>Loads the manager and ensures the indexes exists.</summary>
        public void Load()
        {
            // If loading or building the index throws, the database is reset and loaded once more;
            // an exception on that second attempt is not caught and reaches the caller.
            try
            {
                var autoRepair = false;
                this.Database.Load(autoRepair);
                // The index is unique, so inserting a second entry with the same Identification
                // throws instead of adding a duplicate.
                this.Collection.EnsureIndex("Identification", true);
            }
            catch (Exception)
            {
                this.Database.Reset();
                var autoRepair = false;
                this.Database.Load(autoRepair);
                this.Collection.EnsureIndex("Identification", true);
            }
        }

        /// <summary>Disposes the instance.</summary>
        public void Dispose()
        {
            this.Database.Dispose();
        }

        /// <summary>Sets the certificate.</summary>
        /// <param name="config">The user configuration.</param>
        /// <param name="identification">The identification.</param>
        /// <param name="data">The data.</param>
        public void SetCertificate(IUserConfig config, Guid identification, byte[] data)
        {
            try
            {
                var hashEncoder = InterfaceProvider.Provide<IHashEncoder>();
                // The checksum covers exactly the bytes stored, so GetCertificate can recompute it
                // from Data alone.
                var checksum = hashEncoder.EncodeWithSha256(data);

                var cert = new Certificate();
                cert.Identification = identification;
                cert.Data = data;
                cert.Checksum = checksum;

                // Insert does not replace an existing entry: with the unique index a repeated id
                // throws, the error is logged below, and the earlier certificate stays stored
                // unchanged.
                this.Collection.Insert(cert);
            }
            catch (Exception e)
            {
                var logger = InterfaceProvider.Provide<ILogger>();
                logger.WriteLine(config, "Engine::Certificates - Cannot set certificate with id {0}: {1}", identification, e.GetFullMessage());
                // Ignore
            }
        }

        /// <summary>Gets the certificate data by identification.</summary>
        /// <param name="config">The configuration.</param>
        /// <param name="identification">The identification.</param>
        /// <returns>The data.</returns>
        public byte[] GetCertificate(IUserConfig config, Guid identification)
        {
            try
            {
                var hashEncoder = InterfaceProvider.Provide<IHashEncoder>();

                // FindOne yields null when no entry matches, which is handled as "not found"
                // rather than as an exception.
                var cert = this.Collection.FindOne(Query.EQ("Identification", identification));

                if (cert == null)
                {
                    var logger = InterfaceProvider.Provide<ILogger>();
                    logger.WriteLine(config, "Engine::Certificates - Cannot find certificate with id {0}", identification);
                    return null;
                }

                // The recomputed hash is compared with the stored string by exact string equality;
                // any difference returns null, so altered data is never handed out.
                if (hashEncoder.EncodeWithSha256(cert.Data) != cert.Checksum)
                {
                    var logger = InterfaceProvider.Provide<ILogger>();
                    logger.WriteLine(config, "Engine::Certificates - Checksum missmatch for certificate with id {0}", identification);
                    return null;
                }

                return cert.Data;
            }
            catch (Exception e)
            {
                var logger = InterfaceProvider.Provide<ILogger>();
                logger.WriteLine(config, "Engine::Certificates - Cannot get certificate with id {0}: {1}", identification, e.GetFullMessage());
                return null;
            }
        }

        /// <summary>Removes the certificate.</summary>
        /// <param name="config">The configuration.</param>
        /// <param name="identification">The identification.</param>
        public void RemoveCertificate(IUserConfig config, Guid identification)
        {
            try
            {
                // Deleting an id that has no entry matches nothing and is not treated as an error,
                // so nothing is logged.
                this.Collection.Delete(Query.EQ("Identification", identification));
            }
            catch (Exception e)
            {
                var logger = InterfaceProvider.Provide<ILogger>();
                logger.WriteLine(config, "Engine::Certificates - Cannot remove certificate with id {0}: {1}", identification, e.GetFullMessage());
                // Ignore
            }
        }

        /// <summary>Gets the collection of certificates.</summary>
        private LiteCollection<Certificate> Collection
        {
            get
            {
                // The collection is looked up on every access and not cached, so it reflects the
                // current database handle, including after a Reset in Load.
                return this.Database.Db.GetCollection<Certificate>("Certificates");
            }
        }

        /// <summary>The database of the certificates.</summary>
        private readonly ILiteDatabase Database;
    }
}
