/*
 * Runs a local RethinkDB server as a child process and owns the driver connection to it. Init
 * either launches a fresh server on a random port offset or, when pid/port lock files point to a
 * rethinkdb process that cannot be killed, attaches to it; it then rewrites the lock files. Run
 * sends queries and, if the connection is shutting down, restarts the server and retries once.
 * Snapshots copy each server data file, zipped, into a "rethink.snapshot" folder. Restoring stops
 * the server, unzips the files back and restarts it.
 */
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;
using RethinkDb.Driver;
using RethinkDb.Driver.Ast;
using RethinkDb.Driver.Net;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Core;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage.Exceptions;
using Newtonsoft.Json.Linq;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Base.Utils.Archive;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.Database;

namespace Quanotra.Banking.Storage.Implementation.Database
{
  internal class RethinkDatabase : IRethinkDatabase
  {
    /// <summary>
    /// Passing -1 to Init means no port is forced, so a fresh server gets a random offset.
    /// </summary>
    public RethinkDatabase(IUserConfig config, string path)
    {
      this.Config = config;
      this.DbPath = path;
      this.Init(-1);
    }

    /// <summary>
    /// Every query in this class is built from the driver's shared static R instance.
    /// </summary>
    public RethinkDB R
    {
      get { return RethinkDB.R; }
    }

    /// <summary>
    /// The DbList query goes through Run first, so a connection that was shutting down is rebuilt
    /// before Port is read. The value returned is the driver port, which is the base offset plus
    /// one.
    /// </summary>
    public int GetPort()
    {
      this.Run(this.R.DbList());

      return this.Port;
    }

    /// <summary>
    /// Only the driver's "connection is shutting down" message triggers recovery. Every other
    /// exception is rethrown unchanged. The query is retried once, and a second failure propagates
    /// to the caller.
    /// </summary>
    public object Run(ReqlAst reql, object ops = null)
    {
      try
      {
        return reql.Run(this.Connection, ops);
      }
      catch (Exception e)
      {
        if (e.Message.Contains("Threads may not SendQuery because the connection is shutting down."))
        {
          Quanotra.Banking.Base.InterfaceProvider.Provide<ILogger>().WriteLine(Config, "Rethinkdb is not available anymore, trying to reinitialize it");

          // Dispose kills the old process and deletes its lock files. Init(this.Port) then passes
          // the stored port as the mandatory value, so no random offset is drawn.
          this.Dispose();
          this.Init(this.Port);

          // Blocks until each user database is ready for reads so the retried query does not fail
          // on a database that is still loading. The "test" and "rethinkdb" databases are skipped.
          foreach (var db in this.R.DbList().Run(this.Connection))
          {
            if (db.Value != "test" && db.Value != "rethinkdb")
            {
              this.R.Db(db.Value).Wait_().OptArg("wait_for", "ready_for_reads").Run(this.Connection);
            }
          }

          return reql.Run(this.Connection, ops);
        }

        throw;
      }
    }

    /// <summary>
    /// Runs while the server keeps writing. FileShare.ReadWrite on the input stream lets a file
    /// open in the server still be read.
    /// </summary>
    public void TakeSnapshot(IUserConfig config, string folder)
    {
      var archiver = InterfaceProvider.Provide<IArchiverFactory>().Create(ArchiveFormats.Zip);
      var fs = InterfaceProvider.Provide<IFileSystem>();

      var snapshotPath = fs.CombinePath(folder, "rethink.snapshot");

      if (!fs.FolderExists(config, snapshotPath))
      {
        fs.CreateFolder(config, snapshotPath);
      }

      var names = fs.GetFiles(config, this.DbPath, true);

      foreach (var name in names)
      {
        // "running" and "running-port" are the pid and port lock files from
        // GetLockFilePath/GetPortFilePath. Leaving them out means a restore cannot bring back a
        // stale pid.
        if (name != "log_file" && name != "dirlock" && name != "running" && name != "running-port")
        {
          var inputPath = fs.CombinePath(this.DbPath, name);
          var outputPath = fs.CombinePath(snapshotPath, name);

          // Any older snapshot of the same file is deleted first, so each file in the snapshot
          // reflects only the latest run.
          if (fs.FileExists(config, outputPath))
          {
            fs.DeleteFile(config, outputPath);
          }

          using (var inputStream = new System.IO.FileStream(fs.GetRealPath(config, inputPath), System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
          using (var outputStream = new System.IO.FileStream(fs.GetRealPath(config, outputPath), System.IO.FileMode.Create))
          {
            archiver.ArchiveStream(inputStream, outputStream);
          }
        }
      }
    }

    /// <summary>
    /// When no snapshot folder exists, the tables of dbName are emptied but kept, instead of
    /// restoring files. The check only asks whether the folder exists, not whether it holds files.
    /// </summary>
    public void RecoverLastSnapshot(IUserConfig config, string folder, string dbName)
    {
      var archiver = InterfaceProvider.Provide<IArchiverFactory>().Create(ArchiveFormats.Zip);
      var fs = InterfaceProvider.Provide<IFileSystem>();

      var snapshotPath = fs.CombinePath(folder, "rethink.snapshot");

      if (this.SnapshotExists(config, snapshotPath))
      {
        // The server is stopped before any files are touched, so no data file is open for writing
        // while it is overwritten. Init(this.Port) below then restarts it on the stored port
        // value.
        this.Dispose();

        var names = fs.GetFiles(config, snapshotPath, true);

        foreach (var name in names)
        {
          var outputPath = fs.CombinePath(this.DbPath, name);
          var inputPath = fs.CombinePath(snapshotPath, name);

          using (var inputStream = new System.IO.FileStream(fs.GetRealPath(config, inputPath), System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
          using (var outputStream = new System.IO.FileStream(fs.GetRealPath(config, outputPath), System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite))
          {
            archiver.UnarchiveStream(inputStream, outputStream);
          }
        }

        this.Init(this.Port);
      }
      else
      {
        var tables = (JArray) this.Run(this.R.Db(dbName).TableList());

        foreach (var table in tables)
        {
          var name = table.Value<string>();

          //Delete all datas in that table
          this.Run(this.R.Db(dbName).Table(name).Delete());
        }
      }
    }

    /// <summary>
    /// Errors are logged, not thrown. The fields are not cleared, so Init must run again before the
    /// instance is used.
    /// </summary>
    public void Dispose()
    {
      try
      {
        if (this.Connection != null)
          this.Connection.Dispose();
        
        if (this.Process != null)
        {
          this.Process.Kill();
          this.Process.Dispose();

          // Lock files are removed only when a process was known. Otherwise the next
          // EnsureOnlyProcess would find a pid that no longer runs.
          this.DeleteLockFiles();
        }
      }
      catch (Exception e)
      {
        InterfaceProvider.Provide<ILogger>().WriteCrash(e, "Could not dispose database.");
      }
    }

    /// <summary>
    /// Whichever branch runs, the lock files are rewritten with the current process id and Port. A
    /// later instance reads them back through EnsureOnlyProcess.
    /// </summary>
    private void Init(int port = -1)
    {
      var existing = this.EnsureOnlyProcess();

      if (existing == null)
      {
        // LaunchProcessAndConnect also sets Port. ConnectToExternalProcess does the same in the
        // other branch.
        var setup = this.LaunchProcessAndConnect(this.DbPath, port);

        this.Process = setup.Item1;
        this.Connection = setup.Item2;
      }
      else
      {
        this.Connection = this.ConnectToExternalProcess(existing.Item1, existing.Item2);
        this.Process = existing.Item1;
      }

      this.CreateLockFiles(this.Process.Id, this.Port);
    }

    /// <summary>
    /// Retries only when the launched process has already exited. A process that is still running
    /// but unreachable is killed and the exception rethrown. With MaxTries 6 there are at most
    /// seven launches, and each launch's Connect makes up to six attempts of its own.
    /// </summary>
    private Tuple<Process, Connection> LaunchProcessAndConnect(string path, int mandatoryPort = -1)
    {
      var rand = new Random();
      Process process = null;
      Connection connection = null;
      var baseOffset = 0;
      var try_number = 0;

      while (true)
      {
        // Random.Next excludes its upper bound, so the offset lies in [20000, 59999]. For example,
        // offset 31000 gives driver port 31001, HTTP port 31002 and cluster port 31003. A
        // mandatory port is reused unchanged on every retry.
        baseOffset = mandatoryPort == -1 ? rand.Next(LowOffset, HighOffset) : mandatoryPort;
        process = this.LaunchProcess(path, baseOffset);

        try
        {
          var port = baseOffset + RethinkDatabase.DriverPortOffset;

          Quanotra.Banking.Base.InterfaceProvider.Provide<ILogger>().WriteLine(this.Config, $"Storage::Rethink - trying connecting on {port}");
          connection = this.Connect(port, process);

          Port = port;

          return new Tuple<Process, Connection>(process, connection);
        }
        catch (DatabaseException e)
        {
          Quanotra.Banking.Base.InterfaceProvider.Provide<ILogger>().WriteLine(this.Config, "Exception during rethinkdb load");
          Quanotra.Banking.Base.InterfaceProvider.Provide<ILogger>().WriteLine(this.Config, e.GetFullMessage());
          Quanotra.Banking.Base.InterfaceProvider.Provide<ILogger>().WriteLine(this.Config, e.StackTrace);

          try_number++;
          if (try_number > MaxTries)
          {
            throw;
          }

          // An exited process is disposed and the loop launches again, with a new random offset
          // when none is mandatory.
          if (this.HasProcessExited(path, process))
          {
            Quanotra.Banking.Base.InterfaceProvider.Provide<ILogger>().WriteLine(this.Config, "Process has exited");
            process.Dispose();
          }
          else
          {
            Quanotra.Banking.Base.InterfaceProvider.Provide<ILogger>().WriteLine(this.Config, "Process hasn't exited. Killing it");
            process.Kill();
            process.Dispose();

            // On macOS the original exception is replaced by a RethinkDbException about a slow
            // start.
            if (InterfaceProvider.Provide<IPlatform>().IsRunningOnMacOS())
            {
              throw new RethinkDbException("RethinkDb is taking too long to start");
            }
            
            throw;
          }
        }
      }
    }

    /// <summary>
    /// Connects to a server found through the lock files. The port passed in is the one stored
    /// there, and it becomes Port only after the connection succeeds.
    /// </summary>
    private Connection ConnectToExternalProcess(Process process, int port)
    {
      try
      {
        Quanotra.Banking.Base.InterfaceProvider.Provide<ILogger>().WriteLine(this.Config, $"Storage::Rethink - trying connecting on external {port}");
        var connection = this.Connect(port, process);

        this.Port = port;

        return connection;
      }
      catch (DatabaseException e)
      {
        Quanotra.Banking.Base.InterfaceProvider.Provide<ILogger>().WriteLine(this.Config, "Exception during external rethinkdb connection");
        Quanotra.Banking.Base.InterfaceProvider.Provide<ILogger>().WriteLine(this.Config, e.GetFullMessage());
        Quanotra.Banking.Base.InterfaceProvider.Provide<ILogger>().WriteLine(this.Config, e.StackTrace);

        throw;
      }
    }

    private Process LaunchProcess(string path, int baseOffset)
    {
      var processPath = this.GetProcessPath();

      // if we are using a binary file, ensure that it is executable, in case the unzip algorithm removed the permission
      this.EnsureProcessExecutable(processPath);

      var process = new Process();

      var si = process.StartInfo;

      si.CreateNoWindow = true;
      // stderr is redirected so HasProcessExited can log the server's error output after a failed
      // start.
      si.RedirectStandardError = true;
      si.UseShellExecute = false;
      si.FileName = processPath;
      si.Arguments = this.GenerateProcessArgs(path, baseOffset);

      process.Start();
      // Gives the server up to 500 ms to start. The wait ends early if the process exits, for
      // example on a startup error, which the caller then detects.
      process.WaitForExit(500);

      return process;
    }

    private bool HasProcessExited(string path, Process process)
    {
      if (!process.HasExited)
      {
        return false;
      }

      // log the error output. It may contain an error message and gives useful information to the developer
      var error = process.StandardError.ReadToEnd();

      Quanotra.Banking.Base.InterfaceProvider.Provide<ILogger>().WriteLine(this.Config, "Error message from rethinkdb in stderr");
      Quanotra.Banking.Base.InterfaceProvider.Provide<ILogger>().WriteLine(this.Config, error);

      return true;
    }

    /// <summary>
    /// Makes up to MaxTries attempts against 127.0.0.1. After the nth failure it waits n seconds,
    /// so the pauses add up to at most 1+2+…+6 = 21 s. WaitForExit returns early if the server
    /// dies. If every attempt fails, the last error is wrapped in a DatabaseException, which is the
    /// type LaunchProcessAndConnect catches.
    /// </summary>
    private Connection Connect(int port, Process process)
    {
      var try_number = 0;
      Connection result = null;
      Exception exception = null;

      while (try_number < MaxTries)
      {
        try
        {
          result = R.Connection()
                  .Hostname("127.0.0.1")
                  .Port(port)
                  .Timeout(20)
                  .Connect();
        }
        catch (Exception e)
        {
          exception = e;

          try_number++;
          Quanotra.Banking.Base.InterfaceProvider.Provide<ILogger>().WriteLine(this.Config, "Cannot connect to database, trying another time");
          process.WaitForExit(try_number * 1000);
          continue;
        }

        break;
      }

      if (result != null)
      {
        return result;
      }

      throw new DatabaseException("Could not connect to database", exception);
    }

    /// <summary>
    /// The driver, HTTP and cluster ports are given as small offsets that --port-offset shifts by
    /// baseOffset. The server binds to loopback only, and the HTTP admin and update check are
    /// switched off.
    /// </summary>
    private string GenerateProcessArgs(string path, int baseOffset)
    {
      return new string[] {
        "--directory"       , path,
        "--port-offset"     , baseOffset.ToString(),
        "--driver-port"     , RethinkDatabase.DriverPortOffset.ToString(),
        "--http-port"       , RethinkDatabase.AdminPortOffset.ToString(),
        "--cluster-port"    , RethinkDatabase.ClusterPortOffset.ToString(),
        "--no-http-admin"   ,
        "--no-update-check" ,
        "--no-default-bind" ,
        "--bind"            , "127.0.0.1"
      }.JoinArgs();
    }

    /// <summary>
    /// The debug location is checked on disk. The release path from GetResourcePath is returned
    /// without that check, so a missing binary only shows up when Process.Start fails.
    /// </summary>
    private string GetProcessPath()
    {
      var fs = InterfaceProvider.Provide<IFileSystem>();
      var relativeRethinkDbPathRelativeToLocalProcess = this.GetPlatformProcessPath();

      // We're first testing if 'rethinkdb' is not at the EXE location, suffixed by "Resources". This happens when debugging,
      // since the DLLs are not in the same directory as the EXE.
      var exePath = Quanotra.Banking.Storage.Implementation.File.SystemPaths.GetProgramFolderPath();
      var debugPath = fs.CombinePath(exePath, "Resources", relativeRethinkDbPathRelativeToLocalProcess);
        
      if (System.IO.File.Exists(debugPath))
      {
        return debugPath;
      }

      System.Console.WriteLine($"Could not find rethinkdb at {debugPath}");

      var releasePath = this.GetResourcePath(relativeRethinkDbPathRelativeToLocalProcess);

      System.Console.WriteLine($"Trying to find rethinkdb at {releasePath}");
        
      return releasePath;
    }

    /// <summary>
    /// Returns null whenever a fresh server should be launched: no pid file, an unreadable or dead
    /// pid, a pid now used by a non-rethinkdb program, or an old server that was killed
    /// successfully. Only a rethinkdb process that cannot be killed is returned, together with its
    /// stored port, for reuse.
    /// </summary>
    private Tuple<Process, int> EnsureOnlyProcess()
    {
      if (!this.LockFilesExist())
      {
        return null;
      }

      Quanotra.Banking.Base.InterfaceProvider.Provide<ILogger>().WriteLine(this.Config, "lock files exist");

      Process process = null;
      var pids = this.ReadLockFiles();

      try
      {
        // GetProcessById throws for a pid that is not running, including the -1 that ReadLockFiles
        // returns for unreadable files. The catch below handles that case.
        process = Process.GetProcessById(pids.Item1);

        if (!process.ProcessName.Contains("rethinkdb"))
        {
          Quanotra.Banking.Base.InterfaceProvider.Provide<ILogger>().WriteLine(this.Config, "process no more active");
          this.DeleteLockFiles();
          return null;
        }
      }
      catch (Exception e)
      {
        Quanotra.Banking.Base.InterfaceProvider.Provide<ILogger>().WriteLine(this.Config, "process no more active");
        this.DeleteLockFiles();
        return null;
      }

      try
      {
        process.Kill();
        this.DeleteLockFiles();
        return null;
      }
      catch (Exception e)
      {
        Quanotra.Banking.Base.InterfaceProvider.Provide<ILogger>().WriteLine(this.Config, "cannot kill existing process");
        return new Tuple<Process, int>(process, pids.Item2);
      }
    }

    private void CreateLockFiles(int pid, int port)
    {
      var fs = InterfaceProvider.Provide<IFileSystem>();
      var writer = InterfaceProvider.Provide<IFileWriter>();

      var pidFile = this.GetLockFilePath();
      var portFile = this.GetPortFilePath();

      fs.CreateFile(this.Config, pidFile);
      writer.Write(this.Config, pidFile, pid.ToString().ToUTF8Bytes());

      fs.CreateFile(this.Config, portFile);
      writer.Write(this.Config, portFile, port.ToString().ToUTF8Bytes());
    }

    /// <summary>
    /// Reads the pid from "running" and the port from "running-port", with -1 when the port file is
    /// absent. If parsing fails, the pid file is read as a single "pid;port" line instead, so
    /// "1234;28016" gives (1234, 28016). Text that fits neither form gives (-1, -1).
    /// </summary>
    private Tuple<int, int> ReadLockFiles()
    {
      var fs = InterfaceProvider.Provide<IFileSystem>();
      var reader = InterfaceProvider.Provide<IFileReader>();

      var pidFile = this.GetLockFilePath();
      var portFile = this.GetPortFilePath();

      try
      {
        var pid = int.Parse(reader.ReadBytes(this.Config, pidFile).ToUTF8String(), CultureInfo.InvariantCulture);
        var port = fs.FileExists(this.Config, portFile) ? int.Parse(reader.ReadBytes(this.Config, portFile).ToUTF8String(), CultureInfo.InvariantCulture) : -1;
        return new Tuple<int, int>(pid, port);
      }
      catch (FormatException)
      {
        try
        {
          var lines = reader.ReadBytes(this.Config, pidFile).ToUTF8String().Split(';');
          var pid = int.Parse(lines[0], CultureInfo.InvariantCulture);
          var port = int.Parse(lines[1], CultureInfo.InvariantCulture);
          return new Tuple<int, int>(pid, port);
        }
        catch (FormatException)
        {
          return new Tuple<int, int>(-1, -1);
        }
        catch (IndexOutOfRangeException)
        {
          return new Tuple<int, int>(-1, -1);
        }
      }
    }

    private void DeleteLockFiles()
    {
      var fs = InterfaceProvider.Provide<IFileSystem>();

      var pidFile = this.GetLockFilePath();
      var portFile = this.GetPortFilePath();

      if (fs.FileExists(this.Config, pidFile))
      {
        fs.DeleteFile(this.Config, pidFile);
      }

      if (fs.FileExists(this.Config, portFile))
      {
        fs.DeleteFile(this.Config, portFile);
      }
    }

    /// <summary>
    /// Only the pid file decides. A missing port file is handled later when ReadLockFiles returns
    /// -1 for the port.
    /// </summary>
    private bool LockFilesExist()
    {
      var fs = InterfaceProvider.Provide<IFileSystem>();

      var pidFile = this.GetLockFilePath();
      var portFile = this.GetPortFilePath();

      return fs.FileExists(this.Config, pidFile);
    }

    private string GetLockFilePath()
    {
      var fs = InterfaceProvider.Provide<IFileSystem>();;
      return fs.CombinePath(this.DbPath, "running");
    }

    private string GetPortFilePath()
    {
      var fs = InterfaceProvider.Provide<IFileSystem>();;
      return fs.CombinePath(this.DbPath, "running-port");
    }

    private string GetPlatformProcessPath()
    {
      var fs = InterfaceProvider.Provide<IFileSystem>();

      var platform = InterfaceProvider.Provide<IPlatform>();

      // The returned relative path is resolved by GetProcessPath. Any platform other than Windows,
      // macOS or Linux throws.
      switch (platform.GetPlatform())
      {
        case Platforms.Windows:
          return fs.CombinePath("Win32", "rethinkdb.exe");

        case Platforms.MacOS:
          return fs.CombinePath("OSX", "rethinkdb.bin");

        case Platforms.Linux:
          return fs.CombinePath("Ubuntu", "rethinkdb.bin");

        default:
          throw new NotImplementedException("RethinkDb is not supported on this platform so far");
      }
    }

    /// <summary>
    /// Only on macOS: chmod 775 runs synchronously, so the binary is executable before
    /// LaunchProcess starts it.
    /// </summary>
    private void EnsureProcessExecutable(string path)
    {
      if (InterfaceProvider.Provide<IPlatform>().GetPlatform() == Platforms.MacOS)
      {
        var process = new Process();

        var si = process.StartInfo;

        si.CreateNoWindow = true;
        si.UseShellExecute = false;
        si.FileName = "chmod";
        si.Arguments = new string[] { "775", path }.JoinArgs();

        process.Start();
        process.WaitForExit();
      }
    }

    private bool SnapshotExists(IUserConfig config, string folder)
    {
      var fs = InterfaceProvider.Provide<IFileSystem>();;
      return fs.FolderExists(config, folder);
    }

    /// <summary>
    /// These three offsets are added to the random base offset, so one base value fixes all three
    /// server ports.
    /// </summary>
    private const int DriverPortOffset = 1;

    private const int AdminPortOffset = 2;

    private const int ClusterPortOffset = 3;

    /// <summary>
    /// LowOffset and HighOffset bound the random base offset used when no port is forced.
    /// </summary>
    private const int LowOffset = 20000;

    private const int HighOffset = 60000;

    /// <summary>
    /// Bounds both the relaunch loop in LaunchProcessAndConnect and the connect attempts in
    /// Connect.
    /// </summary>
    private const int MaxTries = 6;

    /// <summary>
    /// Holds the driver port (base offset plus DriverPortOffset), not the base offset. This is the
    /// value written to the port lock file and returned by GetPort.
    /// </summary>
    private int Port;

    private RethinkDb.Driver.Net.Connection Connection;

    /// <summary>
    /// Either a process launched here or one found through the lock files. Dispose kills it in both
    /// cases.
    /// </summary>
    private Process Process;

    private readonly IUserConfig Config;

    private readonly string DbPath;
  }
}
