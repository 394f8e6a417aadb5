/*
 * Tracks open caller endpoints from a queue of request and shutdown signals and reports when none
 * remain open. Signals are folded into a dictionary keyed by the host part of each URL, and
 * OnAppShutdown emits one value and completes once no entry is Opened.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Reactive.Linq;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Utils;

namespace Quanotra.Banking.Shell.Backend
{
	public enum EndpointSignal
	{
		Request,
		Shutdown,
	}

	public enum EndpointState
	{
		Opened,
		Closed,
	}

	internal class EndpointManager : IDisposable
	{
		#region Private Members

		private readonly IDispatchQueue<Tuple<string, EndpointSignal>> Signals;
		private readonly Regex UrlPattern = new Regex(@"^http://([0-9|:|\.]+?)/.*$");

		#endregion

		#region Public Constructors

		public EndpointManager()
		{
			this.Signals = InterfaceProvider.Provide<IDispatchQueueFactory>().Create<Tuple<string, EndpointSignal>>();
		}

		#endregion

		#region Public Methods

		public void Dispose()
		{
			this.Signals.Dispose();
		}

		public async Task SignalRequest(string endpoint)
		{
			await this.Signals.Feed(Tuple.Create(endpoint, EndpointSignal.Request));
		}

		public async Task SignalShutdown(string endpoint)
		{
			await this.Signals.Feed(Tuple.Create(endpoint, EndpointSignal.Shutdown));
		}

		public IObservable<Unit> OnAppShutdown()
		{
			return Observable.Create<Unit>(observer =>
			{
				return this.Signals.Get()
					.Scan(new ConcurrentDictionary<string, EndpointState>(), (dict, request) =>
					{
						switch (request.Item2)
						{
							case EndpointSignal.Request:
								// TryAdd marks a key Opened only the first time it is seen, and
								// TryUpdate below closes a key only if it is currently Opened.
								dict.TryAdd(this.ExtractKeyFromUrl(request.Item1), EndpointState.Opened);
								break;

							case EndpointSignal.Shutdown:
								dict.TryUpdate(this.ExtractKeyFromUrl(request.Item1), EndpointState.Closed, EndpointState.Opened);
								break;
						}

						return dict;
					})
					.TakeWhile(dict => dict.Any(e => e.Value == EndpointState.Opened))
					.Subscribe(
						dict => { },
						ex => observer.OnError(ex),
						() =>
						{
							observer.OnNext(Unit.Default);
							observer.OnCompleted();
						});
			});
		}

		#endregion

		#region Private Methods

		private string ExtractKeyFromUrl(string url)
		{
			return this.UrlPattern.Match(url).Groups[1].Value;
		}

		#endregion
	}
}
