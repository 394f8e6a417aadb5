/*
 * Persists a product's subscription state as five string entries in an encrypted store opened
 * under the name "licenses". Each entry's key is the product's string form followed by a fixed
 * suffix, for example "LicenseKey". Set, remove and exists walk the five keys in the same order
 * and stop at the first call that returns false. Reading loads all five and returns null unless
 * every value is non-blank. The stored check date is the write time plus ExpiringCheckRange days,
 * and it is returned next to the state on read.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage.Security;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Cid;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Quanotra.Banking.Api.Commands.Internals;

namespace Quanotra.Banking.Api.Implementation
{
    /// <summary>
    /// Internal store for subscription keys and state.
    /// </summary>
    internal class LicensesStore : ILicensesStore
    {
        // Encrypted store for sensitive elements.
        private readonly IEncryptedStore Store;
        // The keys for storing.
        private readonly string LicenseKey = "LicenseKey";
        /// <summary>
        /// Key suffixes, each combined with the product prefix, so every product gets its own five
        /// entries.
        /// </summary>
        private readonly string Activated = "Activated";
        private readonly string IsEvaluation = "IsEvaluation";
        private readonly string ExpiringDate = "ExpiringDate";
        // Local control of license expiring state
        private readonly string ExpiringCheckDate = "ExpiringCheckDate";
        /// <summary>
        /// Days added to DateTime.Now when the check date is written: a write on day N stores a
        /// check date of day N+7.
        /// </summary>
        private readonly int ExpiringCheckRange = 7;

        /// <summary>
        /// Initializes a new instance of the <see cref="LicensesStore"/> class.
        /// </summary>
        public LicensesStore()
        {
            // We must use a specific, separate encrypted store for storing the licenses, as otherwise
            // we could create a conflict with identities stored in other API elements [i.e. FileKeyStore].
            Store = InterfaceProvider.Provide<IEncryptedStoreFactory>().Create("licenses");

        }

        /// <summary>
        /// Stores the specified key and state for the subscription.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="product">The related product.</param>
        /// <param name="state">The state to store.</param>
        /// <returns>True if the subscription state's key and infos could be stored.</returns>
        public async Task<bool> SetSubscriptionState(IUserConfig config, CresusProductKind product, UpdatesSubscriptionState state)
        {
            // Set the new key and state
            var success = await Store.SetKey(config, $"{product}{LicenseKey}", state.LicenseKey);
            // Each later write runs only if every earlier one succeeded. A failure partway leaves
            // the earlier entries written, and the method returns false.
            if (success)
            {
                // bool.ToString writes "True" or "False", the text that bool.Parse accepts in
                // GetSubscriptionState.
                success = await Store.SetKey(config, $"{product}{Activated}", state.Activated.ToString(CultureInfo.InvariantCulture));
            }
            if (success)
            {
                success = await Store.SetKey(config, $"{product}{IsEvaluation}", state.IsEvaluation.ToString(CultureInfo.InvariantCulture));
            }
            if (success)
            {
                // Stored as text through Print and turned back into a date by AsDate when read.
                success = await Store.SetKey(config, $"{product}{ExpiringDate}", state.ExpiringDate.Print());
            }
            if (success)
            {
                // The check date comes from local time at the moment of writing, not from the
                // state's own expiring date.
                success = await Store.SetKey(config, $"{product}{ExpiringCheckDate}", DateTime.Now.AddDays(ExpiringCheckRange).Print());
            }

            return success;
        }

        /// <summary>
        /// Removes the five entries in the same order as they are set. After the first RemoveKey
        /// that returns false, the remaining keys are left untouched and false is returned.
        /// </summary>
        public async Task<bool> RemoveSubscriptionState(IUserConfig config, CresusProductKind product)
        {
            var result = await Store.RemoveKey(config, $"{product}{LicenseKey}");
            if (result)
            {
                result = await Store.RemoveKey(config, $"{product}{Activated}");
            }
            if (result)
            {
                result = await Store.RemoveKey(config, $"{product}{IsEvaluation}");
            }
            if (result)
            {
                result = await Store.RemoveKey(config, $"{product}{ExpiringDate}");
            }
            if (result)
            {
                result = await Store.RemoveKey(config, $"{product}{ExpiringCheckDate}");
            }
            return result;
        }

        /// <summary>
        /// True only when all five keys exist. It stops checking at the first missing one.
        /// </summary>
        public async Task<bool> SubscriptionStateExists(IUserConfig config, CresusProductKind product)
        {
            var result = await Store.KeyExists(config, $"{product}{LicenseKey}");
            if (result)
            {
                result = await Store.KeyExists(config, $"{product}{Activated}");
            }
            if (result)
            {
                result = await Store.KeyExists(config, $"{product}{IsEvaluation}");
            }
            if (result)
            {
                result = await Store.KeyExists(config, $"{product}{ExpiringDate}");
            }
            if (result)
            {
                result = await Store.KeyExists(config, $"{product}{ExpiringCheckDate}");
            }
            return result;
        }

        /// <summary>
        /// Item1 is the rebuilt state and Item2 is the stored check date.
        /// </summary>
        public async Task<Tuple<UpdatesSubscriptionState, DateTime>> GetSubscriptionState(IUserConfig config, CresusProductKind product)
        {
            var licenseKey = await Store.GetKey(config, $"{product}{LicenseKey}");
            var activated = await Store.GetKey(config, $"{product}{Activated}");
            var isEvaluation = await Store.GetKey(config, $"{product}{IsEvaluation}");
            var expiringDate = await Store.GetKey(config, $"{product}{ExpiringDate}");
            var checkDate = await Store.GetKey(config, $"{product}{ExpiringCheckDate}");

            // If any single value is null, empty or whitespace, no partial state is built.
            if (!string.IsNullOrWhiteSpace(licenseKey)
                && !string.IsNullOrWhiteSpace(activated)
                && !string.IsNullOrWhiteSpace(isEvaluation)
                && !string.IsNullOrWhiteSpace(expiringDate)
                && !string.IsNullOrWhiteSpace(checkDate))
            {
                // bool.Parse throws on text other than "true" or "false" in any casing. The error
                // code is always set to None here.
                return new Tuple<UpdatesSubscriptionState, DateTime>(
                    new UpdatesSubscriptionState(licenseKey, bool.Parse(activated), bool.Parse(isEvaluation), expiringDate.AsDate(), SubscriptionErrorCode.None), checkDate.AsDate()
                    );
            }
            // Callers must handle null, which means at least one entry is missing or blank.
            return null;
        }
    }
}
