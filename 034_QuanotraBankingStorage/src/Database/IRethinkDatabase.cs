/*
 * Defines a disposable RethinkDB handle: R builds queries, Run executes them, and the snapshot
 * methods save and recover state for a user configuration and folder.
 */
using Quanotra.Banking.Base.Config;
using RethinkDb.Driver;
using RethinkDb.Driver.Ast;
using System;

namespace Quanotra.Banking.Storage.Database
{
    /// <summary>
    /// RethinkDB base type.
    /// </summary>
    public interface IRethinkDatabase : IDisposable
    {
        RethinkDB R
        {
            get;
        }

        /// <summary>
        /// Results come back as object, so callers must cast them.
        /// </summary>
        object Run(ReqlAst reql, object ops = null);

        void TakeSnapshot(IUserConfig config, string folder);

        void RecoverLastSnapshot(IUserConfig config, string folder, string dbName);

        int GetPort();
    }
}
