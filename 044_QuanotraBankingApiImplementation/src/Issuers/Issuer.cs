/*
 * Runs one issuer's commands strictly one after another and turns each into a stream of API
 * responses. Commands enter through Feed into a dispatch queue, and GetResponses drains it with
 * Concat. Commands are refused until the issuer is opened, and each accepted command goes to a
 * lazily created IssuerCommandHandler, which is dropped when a dispose or retry is requested.
 * Retries repeat with growing delays, and Feed or Dispose can cancel them through a shared
 * CancellationTokenSource. Status strings flow through a BehaviorSubject to GetStatuses.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Banking.Api;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Infrastructure;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Api.Implementation.Issuers
{
	internal sealed class Issuer : IDisposable
	{
		/// <summary>
		/// Created on the first attempt that needs it and set back to null after a dispose or
		/// retry, so the next attempt builds a fresh handler.
		/// </summary>
		private IssuerCommandHandler CommandHandler { get; set; }
		
		/// <summary>
		/// Token source for the command now being handled; Feed and Dispose cancel it to stop a
		/// pending retry delay, and it is disposed and cleared when that command's stream ends.
		/// </summary>
		private CancellationTokenSource RetryCancellationSource { get; set; }
		/// <summary>
		/// Read by HandleIssuerOpenedRetriesCancellationAndGetResponses; set by LoadIssuer or
		/// RestoreData and cleared by UnloadIssuer.
		/// </summary>
		private bool                    IssuerOpened         { get; set; }
		
		private readonly IDispatchQueue<ICommand> CommandQueue;
		/// <summary>
		/// Holds queries whose results need a retry; the constructor's subscription turns them into
		/// commands on CommandQueue.
		/// </summary>
		private readonly IDispatchQueue<IQuery>   RetryingFromQueriesQueue;

		private readonly Urls                       Urls;
		private readonly bool                       Shared;
		private readonly ISecurityInfo              SecurityInfo;
		private readonly BehaviorSubject<string>    StatusSubject;
		private readonly EndpointManager            EndpointManager;
		private readonly BroadcastManager           BroadcastManager;

		public Issuer(string identification, Urls urls, bool shared, ISecurityInfo securityInfo)
		{
			this.Identification = identification;
			this.Urls = urls;
			this.Shared = shared;
			this.SecurityInfo = securityInfo;

			this.CommandQueue = InterfaceProvider.Provide<IDispatchQueueFactory>().Create<ICommand>();
			this.RetryingFromQueriesQueue = InterfaceProvider.Provide<IDispatchQueueFactory>().Create<IQuery>();
			
			this.StatusSubject = new BehaviorSubject<string>("Initial");
			this.EndpointManager = new EndpointManager(identification);
			this.BroadcastManager = new BroadcastManager();
			this.IssuerOpened = false;
			
			// Throttle emits only the last query of a burst, after one second with no newer one,
			// so several failing queries start a single DetectStoreAvailableCommand. The async
			// lambda runs as a fire-and-forget callback, hence its own try/catch that logs any
			// failure.
			this
				.RetryingFromQueriesQueue
				.Get()
				.Throttle(TimeSpan.FromSeconds(1))
				.Subscribe(
					async (query) =>
					{
						try
						{
							InterfaceProvider.Provide<ILogger>().WriteGlobal("Initiating retrying procedure for issuer {0} (query {1})", query.Issuer, query.QueryId);
							
							var configFactory = InterfaceProvider.Provide<IUserConfigFactory>();
							var command = new Commands.DetectStoreAvailableCommand(query.QueryId, configFactory.Create(this.Identification, query.ResultUrl, query.DataPath), query.Context);
							await this.CommandQueue.Feed(command);
						}
						catch (Exception ex)
						{
							InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "could not initiate retrying mechanism");
						}
					});
		}

		public async Task Feed(ICommand command)
		{
			try
			{
				// A real command cancels the retry loop of the command currently being handled;
				// CommandIgnored commands leave it running.
				if (command.Type != Api.Commands.CommandType.CommandIgnored)
				{
					this.RetryCancellationSource?.Cancel();
				}
			}
			catch (Exception ex)
			{
				InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "could not cancel command retry");
			}
			
			await this.BroadcastManager.SignalCommand(command);
			await this.CommandQueue.Feed(command);
		}

        /// <summary>
        /// Cancels a pending retry before the queues and managers are disposed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                this.RetryCancellationSource?.Cancel();
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "could not cancel command retry");
            }

            this.RetryingFromQueriesQueue.Dispose();
            this.CommandQueue.Dispose();
            this.BroadcastManager.Dispose();
            this.EndpointManager.Dispose();
        }

        public void InitiateRetryingFromQuery(IQuery query)
		{
			// Blocks until the query is queued; the retry itself starts from the throttled
			// subscription set up in the constructor.
			this.RetryingFromQueriesQueue.Feed(query).RunSync();
		}

		public IObservable<IApiResponse> GetResponses()
		{
			// Concat subscribes to a command's response stream only after the previous one
			// completes, which keeps commands in order. When the queue completes, the status
			// stream is completed and the handler disposed, but only if a handler exists.
			return this.CommandQueue
				.Get()
				.Select(command => this.HandleIssuerOpenedRetriesCancellationAndGetResponses(command))
				.Concat()
				.BroadcastProgressionEvents(this.BroadcastManager)
				.OnCompleted(() =>
				{
					    InterfaceProvider.Provide<ILogger>().WriteGlobal("Shutting down issuer {0}", this.Identification);

					if (this.CommandHandler != null)
					{
						this.StatusSubject?.OnNext("Disposed");
						this.StatusSubject?.OnCompleted();
						this.CommandHandler?.Dispose();
						this.CommandHandler = null;
					}
				});
		}

        /// <summary>
        /// The trailing Where drops every response of a CommandIgnored command, including the
        /// not-opened error reply, so nothing from such a command reaches the caller.
        /// </summary>
        private IObservable<IApiResponse> HandleIssuerOpenedRetriesCancellationAndGetResponses(ICommand command)
        {
			return Observable
				.Create<IApiResponse>(
					observer =>
					{
						try
						{
							// Until LoadIssuer or RestoreData has passed, every other
							// command gets an error reply instead of reaching the handler;
							// UnloadIssuer makes this apply again.
							if (this.IssuerOpened || command.Type == CommandType.LoadIssuer || command.Type == CommandType.RestoreData)
							{
								// The flag changes before the command is handled, so LoadIssuer
								// marks the issuer opened whatever its outcome.
								if (command.Type == CommandType.LoadIssuer ||
										command.Type == CommandType.RestoreData)
								{
									this.IssuerOpened = true;
								}

								if (command.Type == CommandType.UnloadIssuer)
								{
									this.IssuerOpened = false;
								}

								return this
									.HandleRetriesCancellationAndGetResponses(command)
									.Subscribe(observer);
							}
							else
							{
								var errorMessage = $"Ignoring command {command.Type} ({command.Identification}) because the issuer has not been opened yet, please call LoadIssuer or RestoreData and try again.";
							    InterfaceProvider.Provide<ILogger>().WriteGlobal(errorMessage);

								return Observable
									.Return(Implementation.Responses.ResponseConstructor.GenerateError(command, new Api.Exceptions.CommandOperationException(errorMessage, CommandOperationException.Errors.CommandIgnored), true))
									.Subscribe(observer);
							}
						}
						catch (Exception e)
						{
							observer.OnError(e);
						}

						// Reached only after an exception; the other paths return the inner
						// subscription so that disposing it stops the work.
						return Disposable.Empty;
					})
				.Where(_ => command.Type != Api.Commands.CommandType.CommandIgnored);
		}

		private IObservable<IApiResponse> HandleRetriesCancellationAndGetResponses(ICommand command)
		{
			return Observable
				.Create<IApiResponse>(
					observer =>
					{
						try
						{
							// Each command gets a fresh source that replaces the field. The
							// terminal handlers below dispose and clear it before forwarding
							// OnError or OnCompleted, and the finally blocks still notify the
							// observer if disposal throws.
							this.RetryCancellationSource = new CancellationTokenSource();
							return this
								.HandleRetriesAndGetResponses(command, this.RetryCancellationSource.Token)
								.Subscribe(
									response => observer.OnNext(response),
									ex =>
									{
										try
										{
											this.RetryCancellationSource?.Dispose();
											this.RetryCancellationSource = null;
                                        }
                                        catch (Exception ex2)
                                        {
                                            InterfaceProvider.Provide<ILogger>().WriteCrash(ex2, "could not dispose retry cancellation source");
                                        }
										finally
										{
											observer.OnError(ex);
										}
									},
									() =>
									{
										try
										{
											this.RetryCancellationSource?.Dispose();
											this.RetryCancellationSource = null;
                                        }
                                        catch (Exception ex)
                                        {
                                            InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "could not dispose retry cancellation source");
                                        }
										finally
										{
											observer.OnCompleted();
										}

									});

						}
						catch (Exception e)
						{
							observer.OnError(e);
						}

						return Disposable.Empty;
					});
		}

        /// <summary>
        /// Retry ceiling in seconds: another retry is scheduled only while the current delay is
        /// below it.
        /// </summary>
        private static int MaxRetryTimeout = 20;

		/// <summary>
		/// Each attempt is a new GetResponses call, and a CommandRetryException schedules the next
		/// one with a longer delay. Starting from 0, the delays go 2, 6, 14 and 30 seconds via (d +
		/// 1) * 2. At 30 the check fails and an error reply carrying the exception passed from the
		/// previous level ends the command, so there are at most four retries. A CommandIgnored
		/// command always gets 2, stays below the ceiling and keeps retrying every 2 seconds until
		/// cancelled.
		/// </summary>
		private IObservable<IApiResponse> HandleRetriesAndGetResponses(ICommand command, CancellationToken token, int retryTimeout = 0, bool runPartialCommand = false, int retryCount = 0, Exception originalRetryException = null)
		{
			return Observable
				.Create<IApiResponse>(
					observer =>
					{
						try
						{

							return this
								.GetResponses(command, true, retryTimeout, runPartialCommand, retryCount, token)
								.Catch<IApiResponse, Exception>(
									ex =>
									{
										if (ex is CommandRetryException)
										{
											if (retryTimeout < Issuer.MaxRetryTimeout)
											{
												var cex = ex as CommandRetryException;

                                                int nextTimeout = command.Type == CommandType.CommandIgnored ? 2 : (retryTimeout + 1) * 2;

                                                // Once an attempt runs partially, later ones stay
                                                // partial; the switch happens when the retry's inner
                                                // exception meets the AfterEventStoreCommitException
                                                // condition.
                                                bool nextIsPartial = runPartialCommand ||
                                                    cex
                                                        .OriginalException
                                                        .InnerException
                                                        .IsExceptionWithCondition(
                                                            _ex => _ex is Quanotra.Banking.Infrastructure.Exceptions.AfterEventStoreCommitException);
												
												// Progress is nextTimeout * 100 / 20, for example 10
												// before the first retry and 30 before the second.
												return Observable
													.Return(Implementation.Responses.ResponseConstructor.GenerateEvent(command.UserConfig, command.Identification, new Implementation.Responses.CompletionPercentageEvent((nextTimeout * 100d) / Issuer.MaxRetryTimeout, Api.Responses.Enumerations.OperationType.Retry), false))
													.Concat(this.HandleRetriesAndGetResponses(command, token, nextTimeout, nextIsPartial, retryCount + 1, cex.OriginalException));
											}
											else
											{
												return Observable.Return(Implementation.Responses.ResponseConstructor.GenerateError(command, originalRetryException, true));
											}
										}
										else if (ex is TaskCanceledException)
										{
											// A cancelled delay becomes a CommandCanceled error reply
											// rather than a stream error, so the command queue
											// keeps running.
											return Observable.Return(Implementation.Responses.ResponseConstructor.GenerateError(command, new CommandOperationException("Command has been canceled", CommandOperationException.Errors.CommandCanceled), true));
										}

										// Any other error ends the stream, and
										// HandleRetriesCancellationAndGetResponses then clears the
										// token source.
										return Observable.Throw<IApiResponse>(ex);
									})
								.Subscribe(observer);
						}
						catch (Exception e)
						{
							observer.OnError(e);
						}

						return Disposable.Empty;
					});
		}
		
		/// <summary>
		/// Makes one attempt at a command. Dispose and Retry responses from the handler are only
		/// recorded and never forwarded. On completion, either flag disposes and nulls the handler,
		/// then a retry becomes a CommandRetryException for the caller's Catch; otherwise the
		/// stream completes. The whole attempt is wrapped in DelayWithCancellation with delay
		/// seconds (zero for the first try) and the token.
		/// </summary>
		private IObservable<IApiResponse> GetResponses(ICommand command, bool canRetry, int delay, bool runPartialCommand, int retryCount, CancellationToken token)
		{
			return Observable
				.Create<IApiResponse>(
					observer =>
					{
						try
						{
							if (this.CommandHandler == null)
							{
							    InterfaceProvider.Provide<ILogger>().WriteGlobal("Creating issuer {0} during command {1} ({2})", command.UserConfig.Issuer, command.Type, command.UserConfig.Url);
								
								// The callback forwards the handler's status strings into
								// StatusSubject for GetStatuses.
								this.CommandHandler = new IssuerCommandHandler(command.UserConfig, this.Urls, this.Shared, this.SecurityInfo, (newStatus) => this.StatusSubject?.OnNext(newStatus));
							}

							// The issuer is flushed when its last endpoint has left.
							var shouldDispose = this.EndpointManager.SignalCommand(command);
							var shouldRetry = false;
							Exception retryException = null;
							return this
								.CommandHandler
								.Handle(command, canRetry, runPartialCommand, retryCount)
								.Subscribe(
									response =>
									{
										if (response.Response.Type == Api.Responses.Types.ResponseType.Dispose)
										{
											shouldDispose = true;
											return;
										}
										else if (response.Response.Type == Api.Responses.Types.ResponseType.Retry)
										{
											shouldRetry = true;
											retryException = (response.Response as Implementation.Responses.Types.RetryResponse).Exception;
											return;
										}

										observer.OnNext(response);
									},
									ex =>
									{
										observer.OnError(ex);
									},
									() =>
									{
										try
										{
											if ((shouldDispose || shouldRetry) && this.CommandHandler != null)
											{
												// Retrying is published even when a dispose was
												// requested as well.
												this.StatusSubject?.OnNext(shouldRetry ? "Retrying" : "Disposed");
												InterfaceProvider.Provide<ILogger>().WriteGlobal(shouldDispose ? "Issuer {0} must be disposed during command {1} ({2})" : "Issuer {0} must be disposed and command {1} ({2}) retried", this.Identification, command.Type, command.UserConfig.Url);
												
												this.CommandHandler?.Dispose();
												this.CommandHandler = null;
											}

											if (shouldRetry)
											{
												observer.OnError(new CommandRetryException(retryException));
											}
											else
											{
												observer.OnCompleted();
											}
										}
										catch (Exception ex)
										{
											observer.OnError(ex);
										}
									});
						}
						catch (Exception e)
						{
							observer.OnError(e);
						}

						return Disposable.Empty;
					})
				.DelayWithCancellation(delay == 0 ? TimeSpan.Zero : TimeSpan.FromSeconds(delay), token);
		}

		public string Identification { get; }

		/// <summary>
		/// Each subscriber first receives the subject's current status, because BehaviorSubject
		/// replays it; DistinctUntilChanged drops repeated values.
		/// </summary>
		public IObservable<string> GetStatuses()
		{
			return Observable
				.Create<string>(observer => this.StatusSubject.Subscribe(observer))
				.DistinctUntilChanged();
		}

		public string GetLatestStatus()
		{
			// Blocks until one status arrives, which is immediate while the subject holds a value.
			return this.GetStatuses().Take(1).Wait();
		}

		/// <summary>
		/// These three return null before any handler exists and after it has been disposed.
		/// </summary>
		public IInfrastructure Infrastructure => this.CommandHandler?.Infrastructure;

		public string DataPath => this.CommandHandler?.DataPath;

		public Redirection Redirection => this.CommandHandler?.Redirection;

		/// <summary>
		/// Runs commands through the retry logic only: no opened-issuer gate, no cancellable token
		/// and no broadcasting. The callback sees the handler before disposal, and unlike
		/// GetResponses the status subject is not completed.
		/// </summary>
		public IObservable<IApiResponse> GetTestResponses(IObservable<ICommand> commandsSource, Action<IssuerCommandHandler> onCompletedAction)
		{
			return commandsSource
				.Select(command => this.HandleRetriesAndGetResponses(command, CancellationToken.None))
				.Concat()
				.OnCompleted(() =>
				{
					onCompletedAction?.Invoke(this.CommandHandler);

					InterfaceProvider.Provide<ILogger>().WriteGlobal("Shutting down issuer {0}", this.Identification);

					if (this.CommandHandler != null)
					{
						this.StatusSubject?.OnNext("Disposed");
						this.CommandHandler?.Dispose();
						this.CommandHandler = null;
					}
				});
		}
	}
}
