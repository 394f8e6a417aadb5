using System;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Save;

namespace Quanotra.Banking.Infrastructure;

public interface IBackupService
{
    /// <summary>
    /// Progress is reported as a stream of doubles.
    /// </summary>
    IObservable<double> Save(IUserConfig config, string archivePath, ISaveContent saveContent);

    /// <summary>
    /// Imports data from a save.
    /// </summary>
    /// <param name="config">The user config.</param>
    /// <param name="archivePath">The archive path of the save.</param>
    /// <param name="force">
    /// If set to true, nothing is imported; instead a commit command is generated, which basically
    /// updates the working data path in the config file. Use this option only if you are sure that
    /// all the command bodies are all included in the savecontent, because resulting state from the
    /// applied event commands would not be complete and could also trigger errors afterwards when
    /// trying to commit by throwing away all local data.
    /// </param>
    IObservable<double> Restore(IUserConfig config, string archivePath, bool force);
}
