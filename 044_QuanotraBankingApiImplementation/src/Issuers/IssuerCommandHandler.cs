/*
 * Routes each command for one issuer through a reactive pipeline: DisposeIssuer is answered at
 * once, commands that Redirection accepts end there, and the rest run locally. A local run builds
 * the infrastructure and checks its data path on first use, then loads, migrates when needed,
 * recovers and processes the command, all in that order. A DeleteApplicationData command first
 * restores from an archive file when one exists. Errors from local processing are logged,
 * classified and turned into retry, dispose or error responses, so callers see the sequence
 * complete. Disposing and retrying errors set an error flag, and Dispose then leaves Redirection
 * alone.
 */
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Api.Implementation.Commands;
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Exceptions;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Infrastructure;
using Quanotra.Banking.Storage.File;
using System;
using System.Globalization;
using System.Reactive.Linq;

namespace Quanotra.Banking.Api.Implementation.Issuers
{
  internal sealed class IssuerCommandHandler : IDisposable
  {
    public IssuerCommandHandler(
      IUserConfig config,
      Urls urls,
      bool shared,
      ISecurityInfo securityInfo,
      Action<string> setStatusFunc)
    {
      this.Config = config;
      this.Shared = shared;
      this.SecurityInfo = securityInfo;
      this.SetStatusFunc = setStatusFunc;

      this.Config = config;
      this.IsErrorState = false;
      this.FileSystemCaseSensitivity = CaseSensitivity.Unknown;
      // Identification and DataPath read Config, so this must come after Config is assigned; with
      // a null config both are passed as null.
      this.Redirection = new Redirection(this.Identification, this.DataPath, urls, shared, securityInfo);
    }

    /// <summary>
    /// Stays null until the first command that is neither DisposeIssuer nor redirected reaches
    /// EnsureValidInfrastructure, which creates it once and keeps it for later commands.
    /// </summary>
    public IInfrastructure Infrastructure { get; private set; }
    public String Identification => this.Config?.Issuer;
    public String DataPath => this.Config?.DataPath;
    public Redirection Redirection { get; }

    /// <summary>
    /// Failures anywhere in disposal, including a null Config in the first log call, are written as
    /// a crash log and not rethrown.
    /// </summary>
    public void Dispose()
    {
      try
      {
        InterfaceProvider.Provide<Storage.Log.ILogger>().WriteGlobal("Disposing issuer {0}", this.Config.Issuer);
        InterfaceProvider.Provide<Storage.Log.ILogger>().WriteLine(this.Config, "Disposing issuer");
        this.Infrastructure?.Dispose();

        // After GenerateDisposingError or GenerateRetryingError has set the error flag,
        // Redirection is not disposed here.
        if (!this.IsErrorState)
        {
          this.Redirection.Dispose();
        }
      }
      catch (Exception e)
      {
        InterfaceProvider.Provide<Storage.Log.ILogger>().WriteCrash(e, "Error: could not dispose issuer {0}", this.Identification);
      }
    }

    /// <summary>
    /// Wraps the redirection-and-process pipeline with start and end log entries; nothing runs
    /// until the returned sequence is subscribed.
    /// </summary>
    public IObservable<IApiResponse> Handle(
      ICommand command,
      Boolean canRetry,
      Boolean runPartialCommand,
      Int32 retryCount)
    {
      return Observable.Create<IApiResponse>(observer =>
      {
        try
        {
          this.LogBegin(command);

          // The inner subscription is returned, so disposing the outer one also stops the inner
          // chain. LogEnd runs only on completion, not when the sequence ends in an error.
          return this.HandleRedirectionAndProcess(command, canRetry, runPartialCommand, retryCount)
            .Subscribe(response =>
              {
                observer.OnNext(response);
              },
              ex =>
              {
                observer.OnError(ex);
              },
              () =>
              {
                this.LogEnd(command);
                observer.OnCompleted();
              });
        }
        catch (Exception e)
        {
          observer.OnError(e);
        }

        // Reached only when LogBegin or the inner subscribe throws, after the error has already
        // been passed to the observer.
        return System.Reactive.Disposables.Disposable.Empty;
      });
    }

    /// <summary>
    /// A DisposeIssuer command is answered here without touching storage. Errors from local processing
    /// become responses, so this sequence completes and does not fault.
    /// </summary>
    private IObservable<IApiResponse> HandleRedirectionAndProcess(
      ICommand command,
      Boolean canRetry,
      Boolean runPartialCommand,
      Int32 retryCount)
    {
      return Observable.Create<IApiResponse>(observer =>
      {
        try
        {
          // A DisposeIssuer command yields a dispose response followed by a completed response, even
          // when no infrastructure was ever created.
          if (command.Type == CommandType.DisposeIssuer)
          {
            observer.OnNext(ResponseConstructor.GenerateDispose(command));
            observer.OnNext(ResponseConstructor.GenerateCompleted(command.UserConfig, command.Identification, true));
            observer.OnCompleted();
          }
          else if (this.Redirection.TryRedirectCommand(command))
          {
            observer.OnCompleted();
          }
          else
          {
            // Local errors do not reach the caller as OnError; they are turned into responses and
            // the sequence is then completed.
            return this.ProcessAsMasterAndHandleAutomaticRestore(command, runPartialCommand, retryCount)
              .Subscribe(apiResponse =>
                {
                  observer.OnNext(apiResponse);
                },
                ex =>
                {
                  // HandleException has already emitted its retry, dispose or error responses, so
                  // completing here gives consumers a normal end after them.
                  this.HandleException(ex, command, canRetry, observer);
                  observer.OnCompleted();
                },
                () =>
                {
                  observer.OnCompleted();
                });
          }
        }
        catch (Exception e)
        {
          this.HandleException(e, command, canRetry, observer);
          observer.OnCompleted();
        }

        return System.Reactive.Disposables.Disposable.Empty;
      });
    }

    /// <summary>
    /// When the command is DeleteApplicationData, its data path is not blank and the archive file
    /// exists, the archive is restored first and then the command runs; otherwise only the command
    /// runs.
    /// </summary>
    private IObservable<IApiResponse> ProcessAsMasterAndHandleAutomaticRestore(
      ICommand command,
      Boolean runPartialCommand,
      Int32 retryCount)
    {
      return Observable.Create<IApiResponse>(observer =>
      {
        try
        {
          var fileSystem = InterfaceProvider.Provide<IFileSystem>();

          if (command.Type == CommandType.DeleteApplicationData)
          {
            if (!String.IsNullOrWhiteSpace(command.UserConfig.DataPath))
            {
              // The archive is the issuer name plus ".bk1" inside the data path, so issuer "abc"
              // maps to the file "abc.bk1" there.
              var archivePath = fileSystem.CombinePath(command.UserConfig.DataPath, command.UserConfig.Issuer + ".bk1");

              if (fileSystem.FileExists(command.UserConfig, archivePath))
              {
                // Concat subscribes to the command pipeline only after the restore completes, and
                // an error in the restore stops the sequence before the command runs.
                return Observable.Concat(
                  this.ProcessRestore(command, archivePath),
                  this.ProcessAsMaster(command, runPartialCommand, retryCount))
                  .Subscribe(observer);
              }
            }
          }

          return this.ProcessAsMaster(command, runPartialCommand, retryCount).Subscribe(observer);
        }
        catch (Exception e)
        {
          observer.OnError(e);
        }

        return System.Reactive.Disposables.Disposable.Empty;
      });
    }

    private IObservable<IApiResponse> ProcessRestore(
      ICommand command,
      String archivePath)
    {
      return Observable.Create<IApiResponse>(observer =>
      {
        try
        {
          var fileSystem = InterfaceProvider.Provide<IFileSystem>();
          // The restore keeps the original command's identification, config and context so its
          // responses and logs belong to the same request.
          var restoreCommand = new RestoreDataCommand(command.Identification, command.UserConfig, command.Context, archivePath, false, false);

          // The restore goes through the full master pipeline, with no partial run and a retry
          // count of zero.
          return this.ProcessAsMaster(restoreCommand, false, 0).Subscribe(observer);
        }
        catch (Exception e)
        {
          observer.OnError(e);
        }

        return System.Reactive.Disposables.Disposable.Empty;
      });
    }

    /// <summary>
    /// Runs the steps load, migrate, recover and process one after another in a single sequence
    /// that fails on the first error.
    /// </summary>
    private IObservable<IApiResponse> ProcessAsMaster(
      ICommand command,
      Boolean runPartialCommand,
      Int32 retryCount)
    {
      return Observable.Create<IApiResponse>(observer =>
      {
        try
        {
          // This must come before the Concat arguments are built, because Load reads
          // Infrastructure while its argument is evaluated and would fail on a null
          // Infrastructure.
          var shouldAutomigrate = this.EnsureValidInfrastructure(command);

          return Observable.Concat(
            this.Load(command),
            this.TryMigrate(command, shouldAutomigrate),
            this.EnsureConsistentState(command),
            this.ProcessCommand(command, runPartialCommand, retryCount))
            .Subscribe(observer);
        }
        catch (Exception e)
        {
          observer.OnError(e);
        }

        return System.Reactive.Disposables.Disposable.Empty;
      });
    }

    private IObservable<IApiResponse> Load(ICommand command)
    {
      return this.Infrastructure
        .LoadingService
        .Load(command.UserConfig)
        .Select(value =>
          ResponseConstructor.GenerateEvent(
            command.UserConfig,
            command.Identification,
            new CompletionPercentageEvent(value, OperationType.Loading),
            false));
    }

    private IObservable<IApiResponse> TryMigrate(
      ICommand command,
      Boolean shouldAutomigrate)
    {
      return Observable.Create<IApiResponse>(observer =>
      {
        try
        {
          // An explicit Migrate command always migrates, and any other command migrates only when
          // the version check flagged an automigration.
          if (command.Type == CommandType.Migrate || shouldAutomigrate)
          {
            return this.Infrastructure
              .MigrationService
              .Migrate(command.UserConfig)
              .Select(value =>
                ResponseConstructor.GenerateEvent(
                  command.UserConfig,
                  command.Identification,
                  new CompletionPercentageEvent(value, OperationType.Migration),
                  false))
              .Subscribe(observer);
          }
          else
          {
            return Observable.Empty<IApiResponse>().Subscribe(observer);
          }
        }
        catch (Exception e)
        {
          observer.OnError(e);
        }

        return System.Reactive.Disposables.Disposable.Empty;
      }); 
    }

    /// <summary>
    /// Initialize and RestoreData skip recovery, because they replace the data set rather than repair
    /// it.
    /// </summary>
    private IObservable<IApiResponse> EnsureConsistentState(
      ICommand command)
    {
      return Observable.Create<IApiResponse>(observer =>
      {
        try
        {
          if (command.Type == CommandType.Initialize || command.Type == CommandType.RestoreData)
          {
            return Observable.Empty<IApiResponse>().Subscribe(observer);
          }

          // Recovery progress values become Recovery completion events, the same way Load and
          // TryMigrate report their progress.
          var recovery = this.Infrastructure
            .RecoveryService
            .EnsureConsistentState(command.UserConfig)
            .Select(value =>
              ResponseConstructor.GenerateEvent(
                command.UserConfig,
                command.Identification, 
                new CompletionPercentageEvent(value, OperationType.Recovery),
                false));

          return recovery.Subscribe(observer);
        }
        catch (Exception e)
        {
          observer.OnError(e);
        }

        return System.Reactive.Disposables.Disposable.Empty;
      });
    }

    private IObservable<IApiResponse> ProcessCommand(
      ICommand command,
      Boolean runPartially,
      Int32 retryCount)
    {
      // A fresh CommandProcessor is used for each command, so nothing from a previous command
      // carries over through it.
      var processor = new CommandProcessor();

      return processor.Process(this.Infrastructure, command, runPartially, this.SecurityInfo, retryCount);
    }

    /// <summary>
    /// Returns true only when the version check threw AutoMigrationException. Other exceptions from
    /// creation, the path check or the version check propagate to the caller's error handling.
    /// </summary>
    private Boolean EnsureValidInfrastructure(ICommand command)
    {
      var shouldAutomigrate = false;
      var fileSystem        = InterfaceProvider.Provide<IFileSystem>();

      if (this.Infrastructure == null)
      {
        this.Infrastructure = InterfaceProvider
          .Provide<Infrastructure.IInfrastructureFactory>()
          .Create(command.UserConfig, this.SetStatusFunc);

        // Case sensitivity is measured once, from the first command's data path, and reused for
        // every later path comparison; a blank path leaves it Unknown.
        this.FileSystemCaseSensitivity = String.IsNullOrWhiteSpace(command.UserConfig.DataPath)
          ? CaseSensitivity.Unknown
          : fileSystem.IsFileSystemCaseSensitive(command.UserConfig.DataPath) ? CaseSensitivity.Sensitive : CaseSensitivity.Insensitive;
      }
      else if ((command.UserConfig.DataPath != null) && (this.DataPath != null))
      {
        // The command's path is compared with the data path of the handler's own config, not with
        // the first command's path, and the check is skipped when either of them is null.
        var sameLocation = fileSystem.IsPathEqual(this.DataPath, command.UserConfig.DataPath, this.FileSystemCaseSensitivity);

        if (!sameLocation)
        {
          // The DataPathMissmatch error reaches HandleException and, unless it matches one of the
          // storage cases there, comes back as a plain error response.
          throw new CommandOperationException(String.Format(CultureInfo.InvariantCulture, "Are multiple files with same GUID opened? This is not permitted as last datapath ({0}) is different from the original ({1})", this.DataPath, command.UserConfig.DataPath), CommandOperationException.Errors.DataPathMissmatch);
        }
      }      

      // Migrate and RestoreData skip the version check, because they are what bring the data to the
      // right version.
      if (command.Type != CommandType.Migrate && command.Type != CommandType.RestoreData)
      {
        try
        {
          this.Infrastructure
            .MigrationService
            .EnsureCorrectVersion(command.UserConfig);
        }
        catch (Infrastructure.Exceptions.AutoMigrationException ex)
        {
          InterfaceProvider
            .Provide<Storage.Log.ILogger>()
            .WriteLine(command.UserConfig, "Api::Issuer - Automigration warning: {0}", ex.Message);

          // The warning is logged and not rethrown, so the command goes on and TryMigrate runs the
          // migration.
          shouldAutomigrate = true;
        }
      }

      return shouldAutomigrate;
    }

    /// <summary>
    /// The checks run in the written order and the first match decides the response: not found and
    /// Dropbox map to retry, conflicting software, already accessed, access denied and full disk
    /// map to dispose plus error, and anything else is only an error.
    /// </summary>
    private void HandleException(Exception ex, ICommand command, Boolean canRetry, IObserver<IApiResponse> observer)
    {
      this.LogException(command.UserConfig, command, ex);

      if (ex.IsDataNotFound())
      {
        this.GenerateRetryingError(new StorageException("Data could not be found", StorageException.Errors.DataNotFound, ex), command, canRetry, observer);
      }
      else if (ex.IsDropboxDetected(command.UserConfig?.DataPath))
      {
        this.GenerateRetryingError(new StorageException("Dropbox has been detected", StorageException.Errors.DropboxDetected, ex), command, canRetry, observer);
      }
      else if (ex.IsConflictingSoftwareDetected())
      {
        this.GenerateDisposingError(new StorageException("Conflicting software has been detected", StorageException.Errors.ConflictingSoftwareDetected, ex), command, observer);
      }
      else if (ex.IsDataAlreadyAccessed())
      {
        this.GenerateDisposingError(new StorageException("Data has already been accessed", StorageException.Errors.DataAlreadyAccessed, ex), command, observer);
      }
      else if (ex.IsDataCorrupted())
      {
        // Corrupted data gives only an error response, with no dispose, and does not set the error
        // flag.
        observer.OnNext(ResponseConstructor.GenerateError(command, new StorageException("Data is corrupted", StorageException.Errors.DataCorrupted, ex), true));
      }
      else if (ex.IsDataAccessDenied())
      {
        this.GenerateDisposingError(new StorageException("Data access is denied", StorageException.Errors.DataAccessDenied, ex), command, observer);
      }
      else if (ex.IsFullDiskError())
      {
        this.GenerateDisposingError(new StorageException("Disk is full", StorageException.Errors.FullDisk, ex), command, observer);
      }
      else
      {
        // Any unclassified exception is sent as an error response wrapping the original exception
        // unchanged.
        observer.OnNext(ResponseConstructor.GenerateError(command, ex, true));
      }
    }

    /// <summary>
    /// The dispose response is emitted before the error, and the error flag stops Dispose from
    /// disposing Redirection.
    /// </summary>
    private void GenerateDisposingError(BankingException ex, ICommand command, IObserver<IApiResponse> observer)
    {
      this.IsErrorState = true;
      observer.OnNext(ResponseConstructor.GenerateDispose(command));
      observer.OnNext(ResponseConstructor.GenerateError(command, ex, true));
    }

    /// <summary>
    /// With canRetry false a retry is not allowed, so the error falls back to the disposing path
    /// with its dispose and error responses.
    /// </summary>
    private void GenerateRetryingError(BankingException ex, ICommand command, Boolean canRetry, IObserver<IApiResponse> observer)
    {
      if (canRetry)
      {
        this.IsErrorState = true;
        observer.OnNext(ResponseConstructor.GenerateRetry(command, ex));
      }
      else
      {
        this.GenerateDisposingError(ex, command, observer);
      }
    }

    /// <summary>
    /// Logging failures are caught and written as a crash, so they cannot replace the exception
    /// being handled.
    /// </summary>
    private void LogException(IUserConfig config, ICommand command, Exception ex)
    {
      try
      {
        var log = 
          InterfaceProvider.Provide<Storage.Log.ILogger>();
        log.WriteLine(config, "Api::Issuer - An exception has been thrown during the execution of the command {0}", command.Type);
        log.WriteLine(config, ex);
      }
      catch (Exception e)
      {
        InterfaceProvider.Provide<Storage.Log.ILogger>().WriteCrash(e, "A serious problem occurred handling the command");
      }
    }

    private void LogBegin(ICommand command)
    {
      try
      {
        var version = InterfaceProvider.Provide<IServiceFactory>().GetCompleteApiVersion();
        var log     = InterfaceProvider.Provide<Storage.Log.ILogger>();
        log.WriteLine(command.UserConfig, "Api::Issuer - [====== VERSION: {0} ======]", version);
        // Only the first eight characters of the identification's "D" form are logged, followed by
        // "-...".
        log.WriteLine(command.UserConfig, "Api::Issuer - [====== START OF {0} COMMAND ({1}) FROM {2} ======]", command.Type, command.Identification.ToString("D").Substring(0, 8) + "-...", command.UserConfig.Url);

        if (command.Context?.Redirected.ToValue() == true)
        {
          log.WriteLine(command.UserConfig, "Api::Issuer - Command is redirected");
        }
      }
      catch (Exception e)
      {
        InterfaceProvider.Provide<Storage.Log.ILogger>().WriteCrash(e, "could not begin log of command");
      }
    }

    private void LogEnd(ICommand command)
    {
      try
      {
        var log = InterfaceProvider.Provide<Storage.Log.ILogger>();
        log.WriteLine(command.UserConfig, "Api::Issuer - [------ END OF {0} COMMAND ({1}) ------]", command.Type, command.Identification.ToString("D").Substring(0, 8) + "-...");
        // These three empty lines separate one command's log block from the next.
        log.WriteLine(command.UserConfig);
        log.WriteLine(command.UserConfig);
        log.WriteLine(command.UserConfig);
      }
      catch (Exception e)
      {
        InterfaceProvider.Provide<Storage.Log.ILogger>().WriteCrash(e, "could not end log of command");
      }
    }

    private readonly IUserConfig Config;
    private readonly bool Shared;
    private readonly ISecurityInfo SecurityInfo;
    private readonly Action<string> SetStatusFunc;
    /// <summary>
    /// Set by the disposing and retrying error paths and never reset in this class; it decides
    /// whether Dispose releases Redirection.
    /// </summary>
    private bool IsErrorState;
    /// <summary>
    /// Unknown until the first infrastructure creation, and then fixed for the handler's lifetime.
    /// </summary>
    private CaseSensitivity FileSystemCaseSensitivity;
  }
}
