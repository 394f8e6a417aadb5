using System;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Infrastructure;

public interface IRecoveryService
{
    /// <summary>
    /// Opens a transaction that must end with either Commit or Rollback.
    /// </summary>
    ICommandTransaction BeginTransaction();

    /// <summary>
    /// The optional exception lets tests simulate a failure after the commit.
    /// </summary>
    void Commit(
        IUserConfig config,
        ICommandTransaction transaction,
        Exception testAfterCommitException = null
    );

    /// <summary>
    /// Stops the event store, deletes the working flag, and disposes the infrastructure
    /// object. After this call you need to reload the infrastructure before being able to use
    /// it again.
    /// </summary>
    /// <param name="config">The user config.</param>
    /// <param name="transaction">The command transaction.</param>
    /// <param name="deleteWorkingFlag">
    /// If set to false, does not delete the working flag. This option must be used in any case
    /// where the rollback triggers an exception that makes the app close, in order to avoid
    /// the app restarting in recovery mode, which would only fail by giving the same data as
    /// before which triggered the first rollback exception.
    /// </param>
    void Rollback(
        IUserConfig config,
        ICommandTransaction transaction,
        bool deleteWorkingFlag = false
    );

    /// <summary>
    /// Returns progress while the data is brought back to a consistent state.
    /// </summary>
    IObservable<double> EnsureConsistentState(IUserConfig config);

    /// <summary>
    /// When forceReplayAllEvents is true, every event is replayed.
    /// </summary>
    IObservable<double> Recover(IUserConfig config, bool forceReplayAllEvents);

    /// <summary>
    /// When force is true, the backup is made anyway.
    /// </summary>
    IObservable<double> Backup(IUserConfig config, bool force = false);
}
