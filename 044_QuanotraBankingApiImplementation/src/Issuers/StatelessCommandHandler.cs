/*
 * Runs stateless commands. Feed puts commands on a dispatch queue, and GetResponses turns that
 * queue into a response stream by running each command through a CommandProcessor. Each command's
 * run is wrapped so that a failure, whether thrown while starting or reported by the processor,
 * becomes an error response followed by normal completion rather than an error on the shared
 * stream. The start and end of each command are logged around it, and logging failures are caught
 * and logged as crashes so they do not stop the command.
 */
using System;
using System.Threading.Tasks;
using Quanotra.Banking.Api.Commands;
using System.Reactive.Linq;
using Quanotra.Banking.Api.Implementation.Commands;
using Quanotra.Banking.Base;
using Quanotra.Banking.Api.Implementation.Responses;
using System.Reactive.Disposables;
using Quanotra.Banking.Storage.Log;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Base.Crypto;

namespace Quanotra.Banking.Api.Implementation.Issuers
{
    /// <summary>
    /// Componant taking care of the transmission of stateless command.
    /// </summary>
    internal sealed class StatelessCommandHandler : IDisposable
    {
        public StatelessCommandHandler(ISecurityInfo securityInfo)
        {
            this.SecurityInfo = securityInfo;
            this.CommandQueue = InterfaceProvider.Provide<IDispatchQueueFactory>().Create<ICommand>();
        }

        public void Dispose()
        {
            this.CommandQueue.Dispose();
        }

        public async Task Feed(ICommand command)
        {
            await this.CommandQueue.Feed(command);
        }

        /// <summary>
        /// SelectMany subscribes to each command's run as it arrives, so commands run concurrently
        /// and their responses may interleave.
        /// </summary>
        public IObservable<IApiResponse> GetResponses()
        {
            // No backpressure for stateless commands
            return this.CommandQueue
                .Get()
                .SelectMany(command => this.ProcessCommand(command));
        }

        private IObservable<IApiResponse> ProcessCommand(ICommand command)
        {
            return Observable.Create<IApiResponse>(observer =>
            {
                try
                {
                    this.LogBegin(command);

                    // Returning the processor subscription lets disposal of the outer subscription
                    // stop the run. Disposable.Empty below is reached only when setup threw.
                    return new CommandProcessor()
                        .Process(null, command, false, this.SecurityInfo, 0)
                        .Subscribe(response => { observer.OnNext(response); }, ex =>
                         {
                             // A processor error ends as an error response plus OnCompleted, so
                             // one failing command does not end the merged stream for the others.
                             HandleException(ex, command, observer);

                             this.LogEnd(command);

                             observer.OnCompleted();
                             
                         }, () =>
                         {
                             this.LogEnd(command);

                             observer.OnCompleted();
                         });
                }
                catch (Exception ex)
                {
                    HandleException(ex, command, observer);

                    this.LogEnd(command);

                    observer.OnCompleted();
                }

                return Disposable.Empty;
            });
        }

        private void HandleException(Exception ex, ICommand command, IObserver<IApiResponse> observer)
        {
            this.LogException(command, ex);

            // The error goes out as a normal response through OnNext, not through OnError.
            observer.OnNext(ResponseConstructor.GenerateError(command, ex, true));  
        }

        private void LogException(ICommand command, Exception ex)
        {
            try
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Api::Issuer - An exception has been thrown during the execution of the stateless command {0}", command.Type);
            }
            catch(Exception e)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(e, "A serious problem occurred handling the stateless command");
            }
        }

        private void LogBegin(ICommand command)
        {
            try
            {
                var version = InterfaceProvider.Provide<IServiceFactory>().GetCompleteApiVersion();
                var logger = InterfaceProvider.Provide<ILogger>();
                logger.WriteGlobal("Api::Issuer - [====== VERSION: {0} ======]", version);
                // Only the first 8 characters of the id in D format are logged, followed by -...;
                // a null UserConfig throws here and is caught below.
                logger.WriteGlobal("Api::Issuer - [====== START OF {0} STATELESS COMMAND ({1}) FROM {2} ======]", command.Type, command.Identification.ToString("D").Substring(0, 8) + "-...", command.UserConfig.Url);
            }
            catch (Exception e)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(e, "could not begin log of stateless command");
            }
        }

        private void LogEnd(ICommand command)
        {
            try
            {
                InterfaceProvider.Provide<ILogger>().WriteGlobal("Api::Issuer - [------ END OF {0} STATELESS COMMAND ({1}) ------]", command.Type, command.Identification.ToString("D").Substring(0, 8) + "-...");
            }
            catch (Exception e)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(e, "could not end log of stateless command");
            }
        }

        #region Tests

        /// <summary>
        /// Skips the dispatch queue so tests can feed commands from any observable through the same
        /// processing.
        /// </summary>
        public IObservable<IApiResponse> GetTestResponses(IObservable<ICommand> commandsSource)
        {
            return commandsSource.SelectMany(command => this.ProcessCommand(command));
        }

        #endregion

        /// <summary>
        /// Created from the provided IDispatchQueueFactory in the constructor and disposed with
        /// this handler.
        /// </summary>
        private readonly IDispatchQueue<ICommand> CommandQueue;
        private readonly ISecurityInfo SecurityInfo;
    }
}
