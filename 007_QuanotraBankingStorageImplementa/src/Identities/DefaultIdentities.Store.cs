/*
 * Keeps a map from identity to password in memory and persists it as an encrypted JSON file in the
 * user data directory. Each public method first calls CheckLoad, which fills the Identities field
 * from the file or, when no file exists, starts an empty map, writes it and passes its path to the
 * encrypter. Changes go through Save, which serializes the whole map, encrypts the bytes and
 * rewrites the file. Public methods catch every exception, log it through ILogger with the given
 * config, and return false or null instead of throwing.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Identities;
using Quanotra.Banking.Storage.Log;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quanotra.Banking.Storage.Implementation.Identities
{
    class DefaultIdentitiesStore : IIdentitiesStore
    {
        /// <summary>
        /// Null until CheckLoad succeeds, and reset to null when Load fails, so the next call tries
        /// loading again. Keys use the default ordinal, case-sensitive string comparer.
        /// </summary>
        Dictionary<string, string> Identities;

        /// <summary>
        /// One instance both encrypts on Save and decrypts on Load for the lifetime of this store.
        /// </summary>
        readonly ISessionEncrypter Encrypter;

        public DefaultIdentitiesStore()
        {
            var ef = InterfaceProvider.Provide<ISessionEncrypterFactory>();

            this.Encrypter = ef.Create();
        }

        /// <summary>
        /// Sets the identity password entry
        /// </summary>
        /// <param name="config">User application configuration</param>
        /// <param name="identity">Identity</param>
        /// <param name="password">Password</param>
        /// <returns>True on success</returns>
        public async Task<bool> SetPassword(IUserConfig config, string identity, string password)
        {
            try
            {
                await CheckLoad(config);

                // An existing entry is overwritten, so setting the same identity twice keeps only
                // the last password. A null identity throws here and the method returns false.
                if (Identities.ContainsKey(identity))
                {
                    Identities[identity] = password;
                }
                else
                {
                    Identities.Add(identity, password);
                }

                // Rewrites the whole file after each change; if this throws, the in-memory map
                // already holds the new value while the method reports false.
                await Save(config);
                return true;
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::Identities - Cannot set password in identities store");
                InterfaceProvider.Provide<ILogger>().WriteLine(config, ex);
                return false;
            }
        }


        /// <summary>
        /// Removes the identity password entry
        /// </summary>
        /// <param name="config">User application configuration</param>
        /// <param name="identity">Identity</param>
        /// <returns>True on success</returns>
        public async Task<bool> RemovePassword(IUserConfig config, string identity)
        {
            try
            {
                await CheckLoad(config);

                // Removing an unknown identity skips the write and still returns true.
                if (Identities.ContainsKey(identity))
                {
                    Identities.Remove(identity);

                    await Save(config);
                }

                return true;
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::Identities - Cannot remove password in identities store");
                InterfaceProvider.Provide<ILogger>().WriteLine(config, ex);
                return false;
            }
        }


        /// <summary>
        /// Checks if the identity exists in the store
        /// </summary>
        /// <param name="config">User application configuration</param>
        /// <param name="identity">Identity</param>
        /// <returns>True if exists</returns>
        public async Task<bool> IdentityExists(IUserConfig config, string identity)
        {
            try
            {
                await CheckLoad(config);

                // A failed load also ends in false, so callers cannot tell an error from a missing
                // identity.
                return Identities.ContainsKey(identity);
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::Identities - Cannot check if identity in identities store exists");
                InterfaceProvider.Provide<ILogger>().WriteLine(config, ex);
                return false;
            }
        }


        /// <summary>
        /// Gets deciphered password by identity
        /// </summary>
        /// <param name="config">User application configuration</param>
        /// <param name="identity">Identity</param>
        /// <returns>Password or null</returns>
        public async Task<string> GetIdentity(IUserConfig config, string identity)
        {
            try
            {
                await CheckLoad(config);

                // Calls CheckLoad a second time, which does nothing once the map is loaded; if
                // IdentityExists fails it returns false and this method returns null.
                if (await IdentityExists(config, identity))
                {
                    // The value is returned as stored in the map; decryption is applied to the
                    // whole file in Load, not to single entries.
                    string decipheredpassword = Identities[identity];

                    return decipheredpassword;
                }

                return null;
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteLine(config, "Storage::Identities - Cannot get password in identities store");
                InterfaceProvider.Provide<ILogger>().WriteLine(config, ex);
                return null;
            }
        }

        async Task CheckLoad(IUserConfig config)
        {
            if (this.Identities == null)
            {
                // Only the file's existence is checked here, so an existing file that cannot be
                // read or decrypted makes Load throw to the caller.
                if (InterfaceProvider.Provide<IFileSystem>().FileExists(config, GetStorePath()))
                {
                    await Load(config);
                }
                else
                {
                    Identities = new Dictionary<string, string>();

                    // Save writes the empty map to disk before EncryptPath receives that path.
                    await Save(config);
                    await Encrypter.EncryptPath(GetStorePath());
                }
            }
        }

        async Task Load(IUserConfig config)
        {
            try
            {
                byte[] ciphered = InterfaceProvider.Provide<IFileReader>().ReadBytes(config, GetStorePath());
                var idsJson = Encrypter.DecryptBytes(ciphered).ToUTF8String();

                // A file that decrypts to empty or whitespace text gives an empty map instead of a
                // parse error.
                if (string.IsNullOrWhiteSpace(idsJson))
                {
                    Identities = new Dictionary<string, string>();
                }
                else
                {
                    Identities = JsonConvert.DeserializeObject<Dictionary<string, string>>(idsJson);
                }
            }
            catch (Exception)
            {
                // Any read, decrypt or parse failure leaves the store unloaded and is passed on, so
                // callers report failure and the file is kept for a later load.
                Identities = null;
                throw;
            }
        }

        async Task Save(IUserConfig config)
        {
            var ids = InterfaceProvider.Provide<IFileWriter>();
            // The map becomes one JSON object, for example {"id1":"pw1"}, which is UTF-8 encoded
            // and encrypted as a whole.
            string idsJson = JsonConvert.SerializeObject(this.Identities);
            byte[] bytes = this.Encrypter.EncryptBytes(idsJson.ToUTF8Bytes());
            ids.Write(config, GetStorePath(), bytes);
        }

        string GetStorePath()
        {
            var fs = InterfaceProvider.Provide<IFileSystem>();
            // Recomputed on each call; the file name is fixed, so there is one store per user data
            // directory.
            var path = fs.CombinePath(fs.GetUserDataPath(), "identities-store");

            return path;
        }
    }
}
