/*
 * Builds a ready-to-use SyncEngine. It wraps the environment's store in a SettingsSynchronizer,
 * loads saved settings only when a store exists, then calls Configure so the bucket agent and
 * processor factory exist before the engine is returned.
 */
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Mandate.Store;
using Quanotra.Sync.Client.Cresus.Settings;
using Quanotra.Sync.Client.Environment;
using System;
using System.Threading.Tasks;

namespace Quanotra.Sync.Client.Cresus
{
    public class SyncEngineCreator
    {
        public static async Task<SyncEngine> Create(SyncEnvironment environment)
        {
            var store = environment.Store;
            var syncroniser = new SettingsSynchronizer(store);
            if (store != null)
            {
                await syncroniser.Load();
            }

            // Configuration may be null, and then the mandate name passed on is null.
            var factory = new SyncEngine(syncroniser,
                environment.Resolver, environment.UserMail, environment.Type, environment.Configuration?.Name);
            factory.Configure();

            return factory;
        }
    }
}
