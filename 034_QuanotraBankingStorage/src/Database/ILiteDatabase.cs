/*
 * Declares a LiteDB-backed store contract: loading the database, keeping named files and folders
 * in it, recording an event id, opening transactions, and saving, restoring or clearing its data
 * for a user config. Those long-running operations return an observable stream of double values
 * instead of finishing synchronously.
 */
using Quanotra.Banking.Base.Config;
using LiteDB;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Storage.Database
{
  public interface ILiteDatabase : IDisposable
  {
    /// <summary>
    /// Exposes the underlying LiteDB instance itself, alongside the higher-level members.
    /// </summary>
    LiteDatabase Db { get; }

    void Load(bool shouldExist, bool isReadonly = false);
    void Reset();
    void AddShrinkOperation();
    void Shrink();
    void DeleteTables(params string[] tables);
    /// <summary>
    /// Each file member takes an optional folder that defaults to null; the UTF8 variants pass
    /// strings where the others pass byte arrays.
    /// </summary>
    void UpsertFile(string fileName, byte[] content, string folder = null);
    byte[] GetFile(string fileName, string folder = null);
    string GetUTF8File(string fileName, string folder = null);
    void UpsertUTF8File(string fileName, string content, string folder = null);
    void DeleteFile(string fileName, string folder = null);
    bool FileExists(string fileName, string folder = null);
    IEnumerable<string> ReadFolder(string folder);
    void DeleteFolder(string folder);

    void SetEvtId(string evtId);
    string GetEvtId();

    LiteTransaction BeginTransaction();

    IEnumerable<string> ListTables();

    IObservable<double> SaveTo(IUserConfig config, string folder, string name);
    IObservable<double> RestoreFrom(IUserConfig config, string folder, string name, bool clearIfNotFound = true);
    IObservable<double> ClearTables(IUserConfig config);
    /// <summary>
    /// skipIndexes is a params array, so callers may omit it entirely.
    /// </summary>
    IObservable<double> ClearIndexes(IUserConfig config, params string[] skipIndexes);
    IObservable<double> ClearDatabase(IUserConfig config);
  }
}
