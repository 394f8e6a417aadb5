using System;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Utils.Archive;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.EventStore.Implementation.Events;
using Quanotra.Banking.Storage.File;
using Microsoft.Data.Sqlite;
using NEventStore;
using NEventStore.Persistence.Sql.SqlDialects;
using Newtonsoft.Json;

namespace Quanotra.Banking.EventStore.Implementation.ES
{
  internal static class SQLiteRestoreExtensions
  {
    /// <summary>
    /// Tells whether the given event store is technically empty or is just storing reset settings
    /// (like reseted resolved constants, and removed accounting plan templates)
    /// </summary>
    public static bool IsEventStoreEmpty(IUserConfig config, string evtStorePath)
    {
      var streamInfo = SQLiteEventStoreExtensions.GetBankingStreamInfo(config, evtStorePath);

      // With no snapshots, no revisions and zero checkpoint offset, we can consider
      // the event store as being empty since no events have been written to disk
      if ((streamInfo.LastEventSequenceNumber == null)
        && (!streamInfo.LastRevision.HasValue)
        && (streamInfo.StreamId == "")
        && (streamInfo.CheckpointOffset == 0))
      {
        return true;
      }

      // Checkpoint offset being non-null (non-zero), we can consider
      // the event store to be non-empty (there are entities)
      if (streamInfo.CheckpointOffset > 0)
      {
        return false;
      }

      var cs = string.Format(CultureInfo.InvariantCulture, "Data Source={0}", evtStorePath);

      using (var store = Wireup
          .Init()
          .UsingSqlPersistence(SqliteFactory.Instance, cs)
          .WithDialect(new SqliteDialect())
          .InitializeStorageEngine()
          .UsingCustomSerialization(new NEventStore.Serialization.JsonSerializer())
          .Build())
      {
        // Reaching this point means the checkpoint offset is zero but some stream info exists, so
        // every committed event is read from the start to decide.
        foreach (var commit in store.Advanced.GetFrom(0))
        {
          foreach (var evt in commit.Events)
          {
            var evtStub = JsonConvert.DeserializeObject<DomainEventStub>(evt.Body as string);
            // Only accounting plan template, reconciliation and "SettingSet" events count as
            // settings; the first event of any other type makes the store non-empty.
            if (
                    !evtStub.Type.StartsWith("AccountingPlanTemplates")
                 && !evtStub.Type.StartsWith("Reconciliation")
                 && !evtStub.Type.Equals("SettingSet")
               )
            {
              return false;
            }
          }

        }

        // Every event was a settings event, or there were no commits at all.
        return true;
      }
    }

    /// <summary>
    /// Matches backup names such as "EventStore.original.20240131235959.zip"; the 14 captured
    /// digits are the backup time as yyyyMMddHHmmss, and the ".zip" suffix is optional.
    /// </summary>
    private static readonly Regex OriginalEventStorePattern = new Regex(@"^EventStore\.original\.([0-9]{14})(\.zip)?$");
    /// <summary>
    /// Backups whose timestamp is older than this many days are purged by
    /// EnsureConsistentRestoredDatabase.
    /// </summary>
    private static readonly int OriginalKeepDays = 150;

    /// <summary>
    /// Zips the current store into Restorations, then replaces the store with a copy of
    /// saveEvtStorePath.
    /// </summary>
    public static void RestoreDatabase(IUserConfig config, string evtStoreFolder, string evtStorePath, string saveEvtStorePath)
    {
      var fileSystem = InterfaceProvider.Provide<IFileSystem>();
      var archiver = InterfaceProvider.Provide<IArchiverFactory>().Create(ArchiveFormats.Zip);

      var restorationFolder = fileSystem.CombinePath(evtStoreFolder, "Restorations");

      var restorationFile = evtStorePath + ".restored";
      // The timestamp uses local time in the same yyyyMMddHHmmss layout that the purge pattern
      // parses.
      var originalFile = fileSystem.CombinePath(restorationFolder, "EventStore.original." + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".zip");
      var originalFileTmp = originalFile + ".tmp";

      if (!fileSystem.FolderExists(config, restorationFolder))
      {
        fileSystem.CreateFolder(config, restorationFolder);
      }

      if (fileSystem.FileExists(config, originalFileTmp))
      {
        fileSystem.DeleteFile(config, originalFileTmp);
      }
      
      if (fileSystem.FileExists(config, originalFile))
      {
        fileSystem.DeleteFile(config, originalFile);
      }

      // The zip is written to a ".tmp" name and renamed only once it is complete, so an
      // interrupted archive never carries a name the purge would keep; leftover ".tmp" files are
      // always purged.
      archiver.ArchiveFile(fileSystem.GetRealPath(config, evtStorePath), fileSystem.GetRealPath(config, originalFileTmp));
      fileSystem.MoveFile(config, originalFileTmp, originalFile);

      if (fileSystem.FileExists(config, restorationFile))
      {
        fileSystem.DeleteFile(config, restorationFile);
      }

      // The saved store is copied next to the live store rather than moved, so the source stays
      // untouched and the final step is a rename within one folder.
      fileSystem.CopyFile(config, saveEvtStorePath, restorationFile);
      
      try
      {
        fileSystem.MoveFile(config, restorationFile, evtStorePath);
      }
      catch (System.Exception)
      {
        // On Linux filename are case sensitive. If database has been created and referenced with lowercase
        // over many years. Then after restore user will get a message that the database cannot be reached
        // because we cannot overwrite a file with capital letters with a file with lowercase letters.
        // Reproducible on Linux with MMB 6.0.8 update and it's micro-services
        fileSystem.DeleteFile(config, evtStorePath);

        // Let's try one more time. This time it should work once the file as been deleted
        fileSystem.MoveFile(config, restorationFile, evtStorePath);
      }
    }

    /// <summary>
    /// Finishes an interrupted restore and purges stale backups. Call this before the database is
    /// opened.
    /// </summary>
    public static void EnsureConsistentRestoredDatabase(IUserConfig config, string dbPath)
    {
      // If initial database is there and we are in restoration mode then move the restored
      // file to the main database file.
      // If we are not replacing the initial database then delete the restored file
      var fileSystem = InterfaceProvider.Provide<IFileSystem>();
      var restorationFile = dbPath + ".restored";
      var restorationFolder = fileSystem.CombinePath(fileSystem.GetDirectoryName(dbPath), "Restorations");

      // A ".restored" file with no main database means the restore stopped between deleting and
      // moving, so the copy becomes the database.
      if (!fileSystem.FileExists(config, dbPath) && fileSystem.FileExists(config, restorationFile))
      {
        fileSystem.MoveFile(config, restorationFile, dbPath);
      }

      // If the main database exists, a leftover ".restored" file is discarded and the existing
      // database wins.
      if (fileSystem.FileExists(config, restorationFile))
      {
        fileSystem.DeleteFile(config, restorationFile);
      }

      // The cutoff uses the same 14-digit layout, so comparing the numbers compares the dates: 150
      // days before 20240601120000 gives 20240103120000.
      var lastOriginalDate = long.Parse(DateTime.Now.
        Subtract(TimeSpan.FromDays(OriginalKeepDays)).
        ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture));
      // This assumes GetFiles returns bare file names, because the pattern is anchored at
      // "EventStore" and each name is recombined with the folder before deletion.
      var filesToRemove = fileSystem.GetFiles(config, restorationFolder, true).
        Where((fileName) =>
        {
          if (fileName.EndsWith(".tmp"))
          {
            return true;
          }

          // Original EventStore file can be kept for ever if it's not too old
          bool remove;
          var match = OriginalEventStorePattern.Match(fileName);

          if (match.Success)
          {
            try
            {
              remove = long.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture)
                < lastOriginalDate
              ;
            }
            catch (System.Exception)
            {
              // A timestamp that fails to parse counts as expired.
              remove = true;
            }
          }
          else
          {
            // Any file that does not match the backup pattern is deleted as well.
            return true;
          }

          return remove;
        }).
        ToList();

      foreach (var fileName in filesToRemove)
      {
        fileSystem.DeleteFile(config, fileSystem.CombinePath(restorationFolder, fileName));
      }
    }
  }
}
