/*
 * Runs a command through a reactive pipeline and reports its progress as API responses. Process
 * picks the stateless or stateful path when subscribed to. Both paths go through
 * ProcessWithPartialHandling, which either commits a partial run directly or finds a runner by
 * naming convention. Async runners stream their own responses and are committed on completion.
 * Sync runners run inside a recovery transaction: they commit on success or on a BankingException,
 * and roll back otherwise. After success the stateful path also runs a backup and forwards its
 * progress events. Configuration keys can inject test errors or delays, optionally limited to
 * certain retry counts.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Api.Implementation.Responses;
using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Exceptions;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Infrastructure;
using Quanotra.Banking.Infrastructure.Exceptions;
using Quanotra.Banking.Storage;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class CommandProcessor
    {
        public CommandProcessor()
        {
        }


        /// <summary>
        /// Nothing happens until subscription; then IsStateless chooses the path. runPartially
        /// reaches only the stateful path, because the stateless path always passes false.
        /// </summary>
        public IObservable<IApiResponse> Process(
            IInfrastructure infrastructure,
            ICommand command,
            bool runPartially,
            ISecurityInfo securityInfo,
            int retryCount)
        {
            return Observable.Create<IApiResponse>(observer => command.IsStateless()
                ? this.ProcesStatelessCommand(infrastructure, command, securityInfo, retryCount).Subscribe(observer)
                : this.ProcessStatefullCommand(infrastructure, command, runPartially, securityInfo, retryCount).Subscribe(observer));
        }

        /// <summary>
        /// Forwards runner responses and errors unchanged. It appends one completed response only
        /// when the inner sequence completes, so a failed run ends with OnError and no completed
        /// response. No backup is taken.
        /// </summary>
        private IObservable<IApiResponse> ProcesStatelessCommand(
            IInfrastructure infrastructure,
            ICommand command,
            ISecurityInfo securityInfo,
            int retryCount)
        {
            return Observable.Create<IApiResponse>(observer =>
                this.ProcessWithPartialHandling(infrastructure, command, false, securityInfo, retryCount)
                    .Subscribe(
                        value => observer.OnNext(value),
                        ex => observer.OnError(ex),
                        () =>
                        {
                            observer.OnNext(ResponseConstructor.GenerateCompleted(command.UserConfig, command.Identification, true));

                            observer.OnCompleted();
                        }));
        }

        
        /// <summary>
        /// After the command completes without error, it starts a backup with the recovery service.
        /// Each backup progress value is relayed as an event response. The completed response is
        /// sent only after the backup sequence itself completes.
        /// </summary>
        private IObservable<IApiResponse> ProcessStatefullCommand(
            IInfrastructure infrastructure,
            ICommand command,
            bool runPartially,
            ISecurityInfo securityInfo,
            int retryCount)
        {
            return Observable.Create<IApiResponse>(observer =>
                this.ProcessWithPartialHandling(infrastructure, command, runPartially, securityInfo, retryCount)
                    .Subscribe(
                        value => observer.OnNext(value),
                        ex => observer.OnError(ex),
                        () =>
                        {
                            try
                            {
                                // The try block catches only exceptions thrown while starting
                                // Backup. Errors raised inside the returned sequence arrive
                                // through the onError handler below instead.
                                var responses = infrastructure.RecoveryService.Backup(command.UserConfig, false);

                                // Each value from the backup sequence is wrapped in a
                                // CompletionPercentageEvent tagged OperationType.Backup. These
                                // events are built with false as the last argument, while the
                                // final completed response uses true.
                                responses.Select(value => ResponseConstructor.GenerateEvent(command.UserConfig, command.Identification, new CompletionPercentageEvent(value, OperationType.Backup), false))
                                    .Subscribe(resp => observer.OnNext(resp), ex => observer.OnError(ex), () =>
                                     {
                                         observer.OnNext(ResponseConstructor.GenerateCompleted(command.UserConfig, command.Identification, true));

                                         observer.OnCompleted();
                                     });
                            }
                            catch (Exception ex)
                            {
                                observer.OnError(ex);
                            }
                        }));
        }
        /// <summary>
        /// Has two modes. In partial mode no runner is created: the recovery service is committed
        /// directly and the sequence completes. In normal mode the command is checked and then
        /// handed to FromRunner.
        /// </summary>
        private IObservable<IApiResponse> ProcessWithPartialHandling(IInfrastructure infrastructure, ICommand command, bool runPartially, ISecurityInfo securityInfo, int retryCount)
        {
            return Observable.Create<IApiResponse>(observer =>
            {
                try
                {
                    if (runPartially && command.IsStateless())
                    {
                        observer.OnError(new ArgumentException("Stateless commands cannot be run partially"));
                    }

                    if (runPartially)
                    {
                        InterfaceProvider
                            .Provide<ILogger>()
                            .WriteLine(
                                command.UserConfig,
                                "Api::CommandProcessor - Running command partially");

                        // No transaction object is passed here, unlike the sync path, which passes
                        // the one it began. The third argument is the configured after-commit test
                        // error, or null when none is configured.
                        infrastructure.RecoveryService.Commit(command.UserConfig, null, this.GenerateAfterCommitCustomError(command, retryCount));

                        observer.OnCompleted();
                    }
                    else
                    {
                        (command as Command).Check();

                        // Returning the inner subscription lets disposal reach the runner. The
                        // other branches signal synchronously and fall through to
                        // Disposable.Empty.
                        return this.FromRunner(command, infrastructure, securityInfo, retryCount)
                            .Subscribe(observer);
                    }
                }
                catch (Exception ex)
                {
                    observer.OnError(ex);
                }

                // Reached after a partial commit has completed or after an exception has been
                // reported through OnError.
                return Disposable.Empty;
            });
        }

        /// <summary>
        /// Resolves the runner type from a name built as the ICommandRunner namespace, then the
        /// command type's name, then "CommandRunner". For example, a command type RemoveBankAccount
        /// resolves to "&lt;namespace&gt;.RemoveBankAccountCommandRunner". The runner class needs a
        /// parameterless constructor.
        /// </summary>
        private IObservable<IApiResponse> FromRunner(ICommand command, IInfrastructure infrastructure, ISecurityInfo securityInfo, int retryCount)
        {
            return Observable.Create<IApiResponse>(observer =>
            {
                ICommandRunner<ICommand> runner = null;

                try
                {
                    // Type.GetType returns null for an unknown name, and CreateInstance then
                    // throws. That exception, a failed cast, or a failed construction all land in
                    // the catch and are reported as an unsupported command type.
                    runner = (ICommandRunner<ICommand>)Activator.CreateInstance(
                        Type.GetType(string.Format(
                                        CultureInfo.InvariantCulture,
                                        "{0}.{1}CommandRunner",
                                        typeof(ICommandRunner<ICommand>).Namespace,
                                        command.Type.ToString())));
                }
                catch (Exception)
                {
                    observer.OnError(
                        new ArgumentException(string.Format(
                                                    CultureInfo.InvariantCulture,
                                                    "The command type {0} is not supported",
                                                    command.Type)));

                    return Disposable.Empty;
                }

                // Reached only when a runner instance was created.
                return this.StartRun(runner, command, infrastructure, securityInfo, retryCount).Subscribe(observer);
            });
        }

        /// <summary>
        /// Async commands get a context without an observer and publish through RunAsync. Sync
        /// commands receive the observer in SetContext and emit their responses themselves. In the
        /// sync case the task's own result is ignored; only its completion or failure is forwarded.
        /// </summary>
        private IObservable<IApiResponse> StartRun(ICommandRunner<ICommand> runner, ICommand command, IInfrastructure infrastructure, ISecurityInfo securityInfo, int retryCount)
        {
            return Observable.Create<IApiResponse>(observer =>
            {
                if (command.IsAsync())
                {
                    // Passes a null observer because responses flow back through the RunAsync
                    // sequence. CancellationToken.None means disposing the subscription cannot
                    // cancel the runner through the token.
                    runner.SetContext(command, infrastructure, null, securityInfo, CancellationToken.None);

                    return runner.RunAsync()
                        .Subscribe(
                            value => observer.OnNext(value),
                            ex => observer.OnError(ex),
                            () =>
                            {
                                try
                                {
                                    // The test error is checked before committing, so an injected
                                    // error skips the commit and reaches OnError.
                                    this.ThrowCustomError(command, retryCount);

                                    if (!command.IsStateless())
                                    {
                                        // Stateless async commands are never committed.
                                        infrastructure.RecoveryService.Commit(command.UserConfig, null, this.GenerateAfterCommitCustomError(command, retryCount));
                                    }

                                    observer.OnCompleted();
                                }
                                catch (Exception e)
                                {
                                    observer.OnError(e);
                                }
                            });
                }
                else
                {
                    // FromAsync hands over a token that is cancelled when the subscription is
                    // disposed. A faulted task is forwarded to OnError; a completed task is
                    // forwarded to OnCompleted.
                    return Observable.FromAsync(
                            ct =>
                            {
                                runner.SetContext(command, infrastructure, observer, securityInfo, ct);

                                return this.RunSyncCommand(runner, command, infrastructure, retryCount);
                            })
                        .Subscribe(
                            value => { },
                            ex => observer.OnError(ex),
                            () => { observer.OnCompleted(); });
                }
            });
        }

        /// <summary>
        /// Runs the sync command with a layer of transactionnality upon it
        /// </summary>
        /// <param name="runner">The runner that runs the sync downloadable command</param>
        /// <param name="command">The command to run</param>
        /// <param name="infrastructure">The infrastructure to use to commit or rollback the command</param>
        /// <param name="retryCount">Index of the current count in the command retry context</param>
        /// <returns>A task handling the operation</returns>
        private async System.Threading.Tasks.Task RunSyncCommand(ICommandRunner<ICommand> runner, ICommand command, IInfrastructure infrastructure, int retryCount)
        {
            // Stateless commands run without a transaction or a commit. Only the injected test
            // error can still fail them after Run.
            if (command.IsStateless())
            {
                runner.Run();

                this.ThrowCustomError(command, retryCount);
            }
            else
            {
                ICommandTransaction commandTransaction = null;

                try
                {
                    // If BeginTransaction throws, commandTransaction stays null, so the rollback
                    // below receives null and the finally block skips Dispose.
                    commandTransaction = infrastructure.RecoveryService.BeginTransaction();

                    runner.Run();

                    // Error thrown for testing purpose
                    this.ThrowCustomError(command, retryCount);

                    // The transaction is committed only if both Run and the test-error check
                    // return normally. The third argument carries the after-commit test error, if
                    // one is configured.
                    infrastructure.RecoveryService.Commit(command.UserConfig, commandTransaction, this.GenerateAfterCommitCustomError(command, retryCount));
                }
                catch (Exception ex)
                {
                    // Known banking errors still commit the transaction, and this commit passes no
                    // after-commit error. Any other exception rolls back instead. In both cases
                    // the original exception is rethrown.
                    if (ex is BankingException)
                    {
                        try
                        {
                            InterfaceProvider
                                .Provide<ILogger>()
                                .WriteLine(
                                    command.UserConfig,
                                    "Api::CommandProcessor - Known error during command, still commit");

                            // Commit anyway, not a real crash
                            infrastructure.RecoveryService.Commit(command.UserConfig, commandTransaction);
                        }
                        catch (Exception e)
                        {
                            // A failed commit is logged as a crash and swallowed, so the exception
                            // rethrown below is still the original one.
                            InterfaceProvider
                                .Provide<ILogger>()
                                .WriteCrash(
                                    e,
                                    "could not commit command");
                        }
                    }
                    else
                    {
                        try
                        {
                            // The rollback flag is false when IsExceptionWithCondition matches an
                            // AfterEventStoreCommitException, and true otherwise.
                            InterfaceProvider
                                .Provide<ILogger>()
                                .WriteLine(
                                    command.UserConfig,
                                    "Api::CommandProcessor - Unknown error during command, rollback");

                            // rollback if crash or if after commit crash (to avoid repetition of shell output in api server)
                            infrastructure.RecoveryService.Rollback(command.UserConfig, commandTransaction, !ex.IsExceptionWithCondition(_ex => _ex is AfterEventStoreCommitException));
                        }
                        catch (Exception e)
                        {
                            // A failed rollback is logged and swallowed in the same way as a
                            // failed commit.
                            InterfaceProvider
                                .Provide<ILogger>()
                                .WriteCrash(
                                    e,
                                    "could not rollback command");
                        }
                    }

                    // Rethrows with the original stack trace. FromAsync turns it into OnError for
                    // subscribers.
                    throw;
                }
                finally
                {
                    // Runs after the commit or rollback attempt, whether the command succeeded or
                    // failed.
                    if (commandTransaction != null)
                    {
                        commandTransaction.Dispose();
                    }
                }
            }

            await System.Threading.Tasks.Task.FromResult(true);
        }

        /// <summary>
        /// Compares the command type name with test configuration keys in a fixed order, and the
        /// first match wins. If one type is configured under two keys, the earlier check decides.
        /// Errors are thrown directly, while the delay key only blocks the thread.
        /// </summary>
        private void ThrowCustomError(ICommand command, int retryCount)
        {
            IConfiguration configuration = InterfaceProvider
                .Provide<IConfiguration>();
            
            string commandType = command.Type.ToString();

            if (configuration.GetString("TestShellUnknownErrorCommandName") == commandType)
            {
                throw new Exception("Test unknown error");
            }
            
            if (
                configuration.GetString("TestShellRetryingErrorCommandName") == commandType 
                && CanRetryErrorBeThrown(configuration, retryCount))
            {
                throw new System.IO.FileNotFoundException("Test retrying error exception");
            }

            if (configuration.GetString("TestShellDisposingErrorCommandName") == commandType)
            {
                throw new IssuerLockedException("Test disposing error exception");
            }

            if (configuration.GetString("TestShellKnownErrorCommandName") == commandType)
            {
                throw new CommandOperationException("Test known error", CommandOperationException.Errors.TestError);
            }

            if (configuration.GetString("TestShellDelayCommandName") == commandType)
            {
                // For example, a configured value of 500 blocks the calling thread for 500 ms
                // before the command commits. A missing, zero or negative value causes no delay.
                var delay = configuration.GetInt("TestShellDelayCommandDelay");

                if (delay.HasValue && delay.Value > 0)
                {
                    InterfaceProvider.Provide<ILogger>().WriteLine(command.UserConfig, "Api::Issuer - Delaying command completion of {0} ms", delay);

                    System.Threading.Thread.Sleep(delay.Value);
                }
            }
        }

        /// <summary>
        /// Builds the exception instead of throwing it, so callers can pass it to Commit. The
        /// retrying error is checked first. The method returns null when no key matches the command
        /// type.
        /// </summary>
        private Exception GenerateAfterCommitCustomError(ICommand command, int retryCount)
        {
            IConfiguration configuration = InterfaceProvider
                .Provide<IConfiguration>();

            string commandType = command.Type.ToString();
            
            if (
                configuration.GetString("TestShellAfterCommitRetryingErrorCommandName") == commandType
                && CanRetryErrorBeThrown(configuration, retryCount))
            {
                return new System.IO.FileNotFoundException("Test after commit retrying error exception");
            }

            if (configuration.GetString("TestShellAfterCommitDisposingErrorCommandName") == commandType)
            {
                return new IssuerLockedException("Test after commit disposing error exception");
            }

            return null;
        }

        /// <summary>
        /// Worked example: if the indexes parse to {1,2,5}, retryCount 3 returns false and
        /// retryCount 2 returns true.
        /// </summary>
        private bool CanRetryErrorBeThrown(IConfiguration configuration, int retryCount)
        {
            // The TestShellRetryingErrorCommandIndexes can
            // contain a list of indexes (e.g. (1,2,5)). These indexes
            // are the retry counts in which an error will be thrown
            // If absent or wrong, any retry will fail
            string indexes = configuration.GetString("TestShellRetryingErrorCommandIndexes");

            if (!string.IsNullOrWhiteSpace(indexes))
            {
                try
                {
                    var indexesList = indexes.ParseAsPageNumbers();

                    // A parsed list that is empty falls through to true, the same as an
                    // unparseable string, which is swallowed by the catch.
                    if (indexesList.Any() && !indexesList.Contains(retryCount))
                    {
                        return false;
                    }
                }
                catch (Exception)
                {
                }
            }

            return true;
        }
    }
}
