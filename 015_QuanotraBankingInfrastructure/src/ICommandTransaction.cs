using System;

namespace Quanotra.Banking.Infrastructure;

/// <summary>
/// A command's changes to the model and views databases, opened by IRecoveryService.BeginTransaction
/// and ended by its Commit or Rollback.
/// </summary>
public interface ICommandTransaction : IDisposable
{
}
