/*
 * Holds the database handle passed in at construction; the handle is set once and cannot be
 * replaced.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.Database;



namespace Quanotra.Banking.Engine
{
    internal class EngineContext
    {
        public EngineContext(ILiteDatabase database)
        {
            this.Database = database;
        }

        public ILiteDatabase Database { get; }
    }
}
