using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.Security;
using Quanotra.Banking.Api.Commands.Internals;
using System.Threading.Tasks;

namespace Quanotra.Banking.Api.Implementation
{
    /// <summary>
    /// Internal store for passwords.
    /// </summary>
    internal class PasswordsStore : IPasswordsStore
    {
        // Encrypted store for sensitive elements.
        private readonly IEncryptedStore Store;

        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordsStore"/> class.
        /// </summary>
        public PasswordsStore()
        {
            // We must use a specific, separate encrypted store for storing the passwords, as otherwise
            // we could create a conflict with identities stored in other API elements [i.e. FileKeyStore].
            Store = InterfaceProvider.Provide<IEncryptedStoreFactory>().Create("passwords");
        }

        /// <summary>
        /// Asynchronously store the specified password for the specified identity.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="identity">The identity to store the password for.</param>
        /// <param name="password">The password.</param>
        /// <returns>True if the password could be stored.</returns>
        public async Task<bool> SetPassword(IUserConfig config, string identity, string password)
        {
            // Set the new current password
            return await Store.SetKey(config, identity, password);
        }

        /// <summary>
        /// The identity string is used directly as the store key, so the same identity must be
        /// passed to SetPassword, RemovePassword, IdentityExists and GetIdentity.
        /// </summary>
        public async Task<bool> RemovePassword(IUserConfig config, string identity)
        {
            return await Store.RemoveKey(config, identity);
        }

        public async Task<bool> IdentityExists(IUserConfig config, string identity)
        {
            return await Store.KeyExists(config, identity);
        }

        public async Task<string> GetIdentity(IUserConfig config, string identity)
        {
            return await Store.GetKey(config, identity);
        }
    }
}
