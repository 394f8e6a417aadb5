/*
 * Holds a model LiteTransaction and a views LiteTransaction together so a command can use both and
 * end them with one Dispose call.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Storage.Log;
using Quanotra.Banking.Storage.Database;
using System;

namespace Quanotra.Banking.Infrastructure.Implementation
{
    internal class CommandTransaction :
        ICommandTransaction
    {
        public CommandTransaction(LiteTransaction modelTransaction, LiteTransaction viewsTransaction)
        {
            this.ModelTransaction = modelTransaction;
            this.ViewsTransaction = viewsTransaction;
        }

        public LiteTransaction ModelTransaction { get; }

        public LiteTransaction ViewsTransaction { get; }

        public void Dispose()
        {
            // The model transaction is disposed first. If its Dispose throws, the views
            // transaction is not disposed. The exception is logged as a crash and never reaches
            // the caller.
            try
            {
                this.ModelTransaction.Dispose();
                this.ViewsTransaction.Dispose();
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Could not dispose command transaction");
            }
        }
    }
}
