/*
 * Declares a key-value store whose writes carry a source endpoint and user data, and whose reads
 * can be limited to public entries. Changes to a key are observable until the token is cancelled,
 * each emitted as a tuple. The store can be saved, restored and cleared, and separate calls
 * control notification.
 */
using Quanotra.Banking.Base.Config;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Quanotra.Banking.Storage.LocalStorage
{
  public interface ILocalStorage : IDisposable
  {
    void Load(bool shouldExist);

    void Set(string sourceEndpoint, Dictionary<string, string> userData, string key, string value, bool isPublic);
    void Remove(string sourceEndpoint, Dictionary<string, string> userData, string key);
    string Get(string key, bool onlyPublic);
    IObservable<Tuple<string, Dictionary<string, string>, string, string>> Changes(string key, CancellationToken token);

    IObservable<double> SaveTo(IUserConfig config, string folder, string name);
    IObservable<double> RestoreFrom(IUserConfig config, string folder, string name, bool clearIfNotFound = true);
    IObservable<double> Clear(IUserConfig config);

    void AvoidNotify();
    void EnsureNotify();
    void ReleaseChanges();
    void AbortChanges();
    void NotifyAll(string sourceEndpoint, Dictionary<string, string> userData);
  }

  /// <summary>
  /// Adds reset and explicit begin, commit and rollback to the local storage contract.
  /// </summary>
  public interface ITransactableLocalStorage : ILocalStorage, IDisposable
  {
    void Reset();
    void BeginTransaction();
    void Commit();
    void Rollback();
  }
}
