/*
 * Declares asynchronous storage of update subscription states per product and per user
 * configuration. Callers can set, remove, test for and read a state.
 */
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Base.Config;
using Quanotra.Cid;
using System;
using System.Threading.Tasks;

namespace Quanotra.Banking.Api.Commands.Internals
{
    /// <summary>
    /// Subscription states kept per product in the encrypted store.
    /// </summary>
    internal interface ILicensesStore
    {
        Task<bool> SetSubscriptionState(IUserConfig config, CresusProductKind product, UpdatesSubscriptionState state);
        Task<bool> RemoveSubscriptionState(IUserConfig config, CresusProductKind product);
        Task<bool> SubscriptionStateExists(IUserConfig config, CresusProductKind product);
        /// <summary>
        /// The read returns the stored state paired with a DateTime in one tuple.
        /// </summary>
        Task<Tuple<UpdatesSubscriptionState, DateTime>> GetSubscriptionState(IUserConfig config, CresusProductKind product);
    }
}
