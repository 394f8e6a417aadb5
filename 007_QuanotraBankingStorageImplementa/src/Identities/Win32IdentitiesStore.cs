/*
 * Keeps each user's identity-to-password map in one encrypted file under the user data path. Every
 * public method first calls CheckLoad. It either decrypts and deserializes the existing file, or
 * creates an empty map and writes it. While the map is non-null it is not read from disk again, so
 * it stays the working copy for this instance. Save serializes the map to JSON, encrypts it with
 * the session encrypter made in the constructor, and overwrites the whole file after each change.
 * Any failure in the public methods is rethrown as IdentitiesStoreException.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.Identities;
using System.Threading.Tasks;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base;
using Quanotra.Banking.Storage.Implementation.File;
using Quanotra.Banking.Storage.Exceptions;
using Quanotra.Banking.Storage.Log;

using Newtonsoft.Json;

namespace Quanotra.Banking.Storage.Implementation.Identities
{
    internal class Win32IdentitiesStore : IIdentitiesStore 
    {
        public Win32IdentitiesStore()
        {
            // One encrypter per store instance; Load, Save and the first-time setup all depend on
            // it.
            ISessionEncrypterFactory factory = InterfaceProvider.Provide<ISessionEncrypterFactory> ();

            this.Encrypter = factory.Create ();
        }

        public async Task<bool> SetPassword(IUserConfig config, string identity, string password)
        {
            try
            {
                await this.CheckLoad (config);

                // Replaces the password of an existing identity or adds a new entry. The whole map
                // is saved afterwards, so the method either returns true or throws.
                if (this.Identities.ContainsKey (identity))
                {
                    this.Identities[identity] = password;
                }
                else
                {
                    this.Identities.Add (identity, password);
                }

                await this.Save (config);

                return true;
            }
            catch (Exception e)
            {
                throw new IdentitiesStoreException ("Cannot set password in identities store", e);
            }
        }

        public async Task<bool> RemovePassword(IUserConfig config, string identity)
        {
            try
            {
                await this.CheckLoad (config);

                // Removing an unknown identity is not an error: nothing is written and true is
                // still returned.
                if (this.Identities.ContainsKey(identity))
                {
                    this.Identities.Remove(identity);

                    await this.Save (config);
                }

                return true;
            }
            catch (Exception e)
            {
                throw new IdentitiesStoreException ("Cannot remove password in identities store", e);
            }
        }

        public async Task<bool> IdentityExists(IUserConfig config, string identity)
        {
            try
            {
                await this.CheckLoad (config);

                return this.Identities.ContainsKey (identity);
            }
            catch (Exception e)
            {
                throw new IdentitiesStoreException ("Cannot check if identity in identities store exists", e);
            }
        }

        public async Task<string> GetIdentity(IUserConfig config, string identity)
        {
            try
            {
                await this.CheckLoad (config);

                // IdentityExists runs CheckLoad again, which does nothing once the map is loaded.
                // A missing identity yields null instead of an exception.
                if (await this.IdentityExists (config, identity))
                {
                    return this.Identities[identity];
                }

                return null;
            }
            catch (Exception e)
            {
                throw new IdentitiesStoreException ("Cannot get identity in identities store", e);
            }
        }

        private async Task CheckLoad(IUserConfig config)
        {
            IFileSystem fileSystem = InterfaceProvider.Provide<IFileSystem> ();

            // Only a call that finds the map null reaches the file system; later calls return at
            // once.
            if (this.Identities == null)
            {
                if (fileSystem.FileExists (config, this.GetStorePath()))
                {
                    await this.Load (config);
                }
                else
                {
                    // A missing file means a fresh store. An empty map is written first, and
                    // EncryptPath is then applied to the path of that newly written file.
                    this.Identities = new Dictionary<string, string>();

                    await this.Save (config);

                    await this.Encrypter.EncryptPath (this.GetStorePath());
                }
            }
        }

        private async Task Load(IUserConfig config)
        {
            IFileReader fileReader = InterfaceProvider.Provide<IFileReader>();
            
            // The bytes are decrypted before being read as UTF-8 JSON, which is Save's steps in
            // reverse order.
            var bytes = fileReader.ReadBytes (config, this.GetStorePath());
            var decrypted = this.Encrypter.DecryptBytes(bytes);
            var json = decrypted.ToUTF8String ();

            this.Identities = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
        }


        private async Task Save(IUserConfig config)
        {
            IFileWriter fileWriter = InterfaceProvider.Provide<IFileWriter>();
            
            // The map becomes a JSON object keyed by identity, e.g. {"id1":"pw1"}. It is then
            // encrypted as UTF-8 bytes and overwrites the file.
            var json = JsonConvert.SerializeObject(this.Identities);
            var bytes = this.Encrypter.EncryptBytes (json.ToUTF8Bytes ());

            fileWriter.Write (config, this.GetStorePath (), bytes);
        }

        private string GetStorePath()
        {
            IFileSystem fileSystem = InterfaceProvider.Provide<IFileSystem> ();
            
            // The path ignores config: every call gives the same "identities-store" file under the
            // user data folder.
            return fileSystem.CombinePath(fileSystem.GetUserDataPath(), "identities-store");
        }
        
        /// <summary>
        /// Null until CheckLoad first runs; holds identity to password pairs.
        /// </summary>
        private Dictionary<string, string> Identities;
        private readonly ISessionEncrypter Encrypter;
    }
}
