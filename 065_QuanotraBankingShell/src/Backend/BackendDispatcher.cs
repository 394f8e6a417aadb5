/*
 * Connects the shell's incoming requests to a banking service and relays the service's output back
 * to a parent instance. Commands pass through a CommandQueue and are forwarded to the service one
 * at a time, while queries and query aborts go straight to the service. Start merges four
 * pipelines (responses, results, commands and aborted queries) into one stream; when that stream
 * errors or completes, the service is disposed and the program exits. A StatusQueue carries the
 * shutdown signal and a status value that suppresses result delivery while it reads "Disposed".
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

using Quanotra.Banking.Api;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Api.Results;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Model;
using Quanotra.Banking.Shell.Communication;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Shell.Backend
{
    internal class BackendDispatcher : IDisposable
    {
        private readonly IService Service;
        private readonly ResponseSender ResponseSender;
        private readonly ResultSender ResultSender;
        private readonly CommandQueue CommandQueue;
        private readonly StatusQueue StatusQueue;

        /// <summary>
        /// The service comes from the factory registered with InterfaceProvider and is built from
        /// the shared options, the security info and the three endpoint URLs. Both senders target
        /// the parent instance id, which may be null.
        /// </summary>
        public BackendDispatcher
        (
            Guid instanceId,
            Guid? parentInstanceId,
            String commandUrl,
            String queryUrl,
            String queryAbortUrl
        )
        {
            IServiceFactory serviceFactory = InterfaceProvider.Provide<IServiceFactory>();
            
            this.Service = serviceFactory.Create(instanceId,
                                                 ProgramOptions.Instance.Shared,
                                                 ProgramOptions.Instance.SecurityInfo,
                                                 commandUrl,
                                                 queryUrl,
                                                 queryAbortUrl);
            
            this.ResponseSender = new ResponseSender(parentInstanceId);
            this.ResultSender = new ResultSender(parentInstanceId);

            this.CommandQueue = new CommandQueue();
            this.StatusQueue = new StatusQueue();
        }

        #region Public methods

        public void Start()
        {
            // The merged tasks go through WhenAll. An error is written as a crash before Exit
            // runs, and normal completion also calls Exit, so the program ends when the stream
            // ends either way.
            Observable.Merge(Observable.Merge(SendResponses(), SendResults()), SendCommands(), AbortedQueries())
                .WhenAll()
                .Subscribe
                    ( task => {},
                      ex =>
                    {
                        InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Error in server lifetime");
                        Exit();
                    },
                      () => Exit()
                    );
            
            // Shutdown() signals this same StatusQueue, and the handler registered here disposes
            // the ServerLauncher singleton.
            this.StatusQueue.OnShutdown(() =>
                                        {
                                            ServerLauncher.Instance.Dispose();
                                        });
        }
        
        /// <summary>
        /// Closes both queues before terminating the service. Unlike Exit, this does not tell the
        /// program to exit.
        /// </summary>
        public void Dispose()
        {
            this.StatusQueue.Dispose();
            this.CommandQueue.Dispose();
            this.Service.Terminate();
        }

        /// <summary>
        /// Waits only until the command is fed into the queue, not until the service has processed
        /// it. SendCommands drains the queue separately.
        /// </summary>
        public async Task DispatchCommand(ICommand command)
        {
            await this.CommandQueue.Send(command);
        }

        /// <summary>
        /// Queries and aborts go straight to the service and are not serialized with queued
        /// commands.
        /// </summary>
        public async Task DispatchQuery(IQuery query)
        {
            await this.Service.SendQuery(query);
        }
        
        public async Task DispatchAbortQuery(IQueryAbort queryAbort)
        {
            await this.Service.AbortQuery(queryAbort);
        }

        public async Task Shutdown()
        {
            await this.StatusQueue.SignalShutdown();
        }

        /// <summary>
        /// Returns true when context is null or carries no InstanceId. Only a present id that
        /// differs from ownInstanceId logs the mismatch, asks the program lifetime manager to exit
        /// and returns false.
        /// </summary>
        public static bool IsAuthorized(IContext context, Guid ownInstanceId)
        {
            if (context != null)
            {
                var contextInstanceId = context.InstanceId;
                if (contextInstanceId.HasValue)
                {
                    if (contextInstanceId.Value != ownInstanceId)
                    {
                        InterfaceProvider.Provide<ILogger>().WriteGlobal("Communication problem between Banking components. Shell InstanceID is {0} but received {1}. Exiting...", ownInstanceId, contextInstanceId.Value);
                        ProgramLifetimeManager.Instance.Exit();
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The finally block makes the program lifetime manager exit even when disposing the
        /// service throws. That exception is only logged.
        /// </summary>
        private void Exit()
        {
            try
            {
                this.Service.Dispose();
            }
            catch (Exception e)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(e, "Error during exiting");
            }
            finally
            {
                ProgramLifetimeManager.Instance.Exit();
            }
        }
        
        /// <summary>
        /// Each element from GetResponses is itself a stream, and it becomes one task that sends
        /// every response through ResponseSender. ContinueWith yields the label "Issuer" whether
        /// the loop finished or faulted.
        /// </summary>
        private IObservable<Task<String>> SendResponses()
        {
            return Service.GetResponses().Select(responses => responses.ForEachAsync(response => this.ResponseSender.Send(response))
                                                                        .ContinueWith(task => "Issuer"));
        }

        /// <summary>
        /// Each result is paired with a status string from StatusQueue, and results that arrive
        /// while the status is "Disposed" are dropped. ResultSender.Send returns only after a
        /// successful send, so a slow parent holds up every later result.
        /// </summary>
        private IObservable<Task<String>> SendResults()
        {
            return Observable.Return(Service.GetResults().WithLatestValueFrom(this.StatusQueue.GetStatuses())
                                            .ForEachAsync(result =>
                                                          {
                                                              var (queryResult, state) = result;
                                                              if (state == "Disposed") return;
                                                              ResultSender.Send(queryResult);
                                                          })
                                            .ContinueWith(task => "Results"));
        }
        
        /// <summary>
        /// Waiting on each SendCommand inside the loop means the next command is taken only after
        /// the service finishes the current one, which keeps commands in order.
        /// </summary>
        private IObservable<Task<String>> SendCommands()
        {
            return Observable.Return(CommandQueue.GetCommands()
                                                 .ForEachAsync(command  => this.Service.SendCommand(command).Wait())
                                                 .ContinueWith(task => "Commands"));
        }

        /// <summary>
        /// Aborted queries are only drained. The stream is still subscribed so that its end,
        /// labelled "QueryAborts", counts toward the server lifetime.
        /// </summary>
        private IObservable<Task> AbortedQueries()
        {
            return Observable.Return(Service.GetAbortedQueries()
                                            .ForEachAsync(unit => { })
                                            .ContinueWith(task => "QueryAborts"));
        }

        #endregion
    }
}
