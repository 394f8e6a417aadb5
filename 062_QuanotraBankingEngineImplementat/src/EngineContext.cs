/*
 * Bundles the user configuration, the model database and the two load flags that
 * EngineProvider.Load builds once and hands to every engine it creates; all four values are fixed
 * at construction.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.Database;

namespace Quanotra.Banking.Engine.Implementation
{
    /// <summary>
    /// Holds generic context information for an engine
    /// </summary>
    internal class EngineContext
    {
        public IUserConfig Config { get; }
        public ILiteDatabase Database { get; }
        public bool ShouldExist { get; }
        public bool LogOperations { get; }

        public EngineContext(IUserConfig config, ILiteDatabase database, bool shouldExist, bool logOperations)
        {
            this.Config = config;
            this.Database = database;
            this.ShouldExist = shouldExist;
            this.LogOperations = logOperations;
        }
    }
}
