/*
 * Receives dispatched commands, queries, aborts, pings, shutdowns and announces, and Start merges
 * the outgoing streams into one subscription whose failure or completion exits the program. An
 * EndpointManager tracks which caller endpoints are open, and a one-shot timer closes the launcher
 * if no request restarts it within the timeout. Senders report unreachable endpoints through
 * OnEndpointUnavailable, which closes them in the manager and removes them from the service.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

using Quanotra.Banking.Api;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Shell.Communication;
using Quanotra.Banking.Shell.Communication.Announce;
using Quanotra.Banking.Shell.Config;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Shell.Backend
{
	internal class BackendServer : IDisposable
	{
		/// <summary>
		/// The timeout is in seconds, and InitTimer treats -1 and 0 as special cases.
		/// </summary>
		public BackendServer(Guid instanceId, string commandUrl, string queryUrl, string queryAbortUrl, int timeout)
		{
			var serviceFactory = InterfaceProvider.Provide<IServiceFactory>();
			this.Service = serviceFactory.Create(instanceId, ProgramOptions.Instance.Shared, ProgramOptions.Instance.SecurityInfo, commandUrl, queryUrl, queryAbortUrl);

			this.EndpointManager = new EndpointManager();
			this.ResponseSender  = new ResponseSender(this.OnEndpointUnavailable);
			this.ResultSender    = new ResultSender(this.OnEndpointUnavailable);
			this.AnnounceQueue   = new AnnounceQueue(instanceId);
			this.CommandQueue    = new CommandQueue();
			this.StatusQueue     = new StatusQueue();

			this.InitTimer(timeout);
		}

		public void Start()
		{
			// An error in any merged stream logs a crash and exits the program, and normal
			// completion of the combined stream also exits.
			this.SendResponses()
				.Merge(this.SendResults())
				.Merge(this.AnnounceQueue.SendAnnounceMessages())
				.Merge(this.SendCommands())
				.Merge(this.AbortedQueries())
				.WhenAll()
				.Subscribe(
					task => { },
					ex =>
					{
						InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Error in server lifetime");
						this.Exit();
					},
					() =>
					{
						this.Exit();
					});

			// This completes once every endpoint seen so far is closed, and it then closes the
			// launcher independently of the timer path.
			this.EndpointManager.OnAppShutdown()
				.Subscribe(
					endpoints => { },
					ex =>
					{
						InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Error in endpoint manager");
					},
					() =>
					{
						InterfaceProvider.Provide<ILogger>().WriteGlobal("All endpoints have been closed. Closing...");
						ServerLauncher.Instance.Close();
					});
		}

		public void Dispose()
		{
			this.StatusQueue.Dispose();
			this.AnnounceQueue.Dispose();
			this.CommandQueue.Dispose();
			this.Service.Terminate();
		}

		public void RestartTimer()
		{
			// The due time is reset and a period of -1 keeps the timer one-shot; when
			// DisposeTimeout is -1 the timer never fires.
			this.DisposeTimer.Change(this.DisposeTimeout, -1);
		}

		public async Task DispatchCommand(ICommand command)
		{
			// Redirected commands neither extend the server lifetime nor register their caller's
			// URL as an open endpoint, while all others do both before being queued.
			if (command.Context == null ||
				!command.Context.Redirected.ToValue())
			{
				this.RestartTimer();

				await this.EndpointManager.SignalRequest(command.UserConfig.Url);
			}

			await this.CommandQueue.Send(command);
		}

		public async Task DispatchQuery(IQuery query)
		{
			// Queries extend the lifetime but, unlike commands, do not register an endpoint.
			if (query.Context == null ||
				!query.Context.Redirected.ToValue())
			{
				this.RestartTimer();
			}

			await this.Service.SendQuery(query);
		}

		public async Task DispatchAbortQuery(IQueryAbort queryAbort)
		{
			if (queryAbort.Context == null ||
				!queryAbort.Context.Redirected.ToValue())
			{
				this.RestartTimer();
			}

			await this.Service.AbortQuery(queryAbort);
		}

		public async Task Shutdown(ShutdownRequest shutdown)
		{
			// This marks the caller's endpoint closed, and when it was the last open one,
			// OnAppShutdown completes and the launcher closes.
			this.RestartTimer();

			await this.EndpointManager.SignalShutdown(shutdown.Url);
		}

		public async Task Ping(PingRequest ping)
		{
			this.RestartTimer();

			await this.EndpointManager.SignalRequest(ping.Url);

			await Task.FromResult(true);
		}

		public async Task Announce(AnnounceRequest announce)
		{
			this.RestartTimer();

			await this.AnnounceQueue.Send(announce);
		}

		private void Exit()
		{
			// The finally block runs the program exit even when disposing the manager or the
			// service throws.
			try
			{
				this.EndpointManager.Dispose();
				this.Service.Dispose();
			}
			catch (Exception ex)
			{
				InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Error during exiting");
			}
			finally
			{
				ProgramLifetimeManager.Instance.Exit();
			}
		}

		private IObservable<Task<string>> SendResponses() =>
			this.Service.GetResponses()
				.Select(responses => responses.ForEachAsync(response => this.ResponseSender.Send(response))
												.ContinueWith(task => "Issuer"));

		private IObservable<Task<string>> SendResults() =>
			Observable.Return(
				this.Service.GetResults()
				.WithLatestValueFrom(this.StatusQueue.GetStatuses())
				.ForEachAsync(result =>
				{
					// Results whose paired status is "Disposed" are dropped instead of sent.
					if (result.Item2 != "Disposed")
					{
						this.ResultSender.Send(result.Item1);
					}
				})
				.ContinueWith(task => "Results"));

		private IObservable<Task<string>> SendCommands() =>
			Observable.Return(
				this.CommandQueue.GetCommands()
				.ForEachAsync(command => this.Service.SendCommand(command).Wait())
				.ContinueWith(task => "Commands"));

		private IObservable<Task> AbortedQueries() =>
			Observable.Return(
				this.Service.GetAbortedQueries()
				.ForEachAsync(unit => { })
				.ContinueWith(task => "QueryAborts"));

		private void InitTimer(int timeout)
		{
			if (this.DisposeTimer == null)
			{
				// For example, -1 takes the configured ShutdownTimeout, 0 gives -1 so the timer
				// never expires, and 30 gives 30000 ms.
				if (timeout == -1)
				{
					this.DisposeTimeout = ServerConfigManager.Instance.DefaultConfig.ShutdownTimeout;
				}
				else if (timeout == 0)
				{
					this.DisposeTimeout = -1;
				}
				else
				{
					this.DisposeTimeout = timeout * 1000;
				}

				this.DisposeTimer = new Timer(this.OnTimeoutExpired, null, this.DisposeTimeout, -1);
			}
		}

		private void OnTimeoutExpired(object state)
		{
			InterfaceProvider.Provide<ILogger>().WriteGlobal("The server lifetime has expired. Closing...");

			ServerLauncher.Instance.Close();
		}

		private void OnEndpointUnavailable(string url)
		{
			// The callback returns void, so both asynchronous calls are awaited by blocking.
			this.EndpointManager.SignalShutdown(url).Wait();
			this.Service.RemoveEndpoint(url).Wait();
		}

		private Timer DisposeTimer;

		private readonly IService                   Service;
		private readonly ResponseSender             ResponseSender;
		private readonly ResultSender               ResultSender;
		private readonly EndpointManager            EndpointManager;
		private readonly AnnounceQueue              AnnounceQueue;
		private readonly CommandQueue               CommandQueue;
		private readonly StatusQueue                StatusQueue;

		private int DisposeTimeout;
	}
}
