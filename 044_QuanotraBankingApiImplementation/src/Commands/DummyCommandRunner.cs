/*
 * Simulates command work: after a random pause it reads comma-separated flags from the payload
 * and, for each flag present, emits an event, throws, fails through a broken stream, waits or
 * reports chunked progress. Flags are handled in a fixed order, so "error" throws before any wait
 * or progress step runs.
 */
namespace Quanotra.Banking.Api.Implementation.Commands
{
	using Quanotra.Banking.Api.Responses;
	using Quanotra.Banking.Api.Responses.Enumerations;
	using System;
	using System.Linq;
	using System.Reactive.Linq;
	using System.Threading.Tasks;

	/// <summary>
	/// Run the DummyCommand.
	/// </summary>
	internal class DummyCommandRunner : CommandRunner<DummyCommand>
	{
		public override void Run()
		{
			var random = new Random();
			// Next(1, 10) yields 1 to 9, so the pause is 100 to 900 ms.
			Task.Delay(random.Next(1, 10) * 100).Wait();

			if (this.Command.Payload != null)
			{
				// Split does not trim, so a flag written with a space, such as " error", matches
				// nothing.
				var actions = this.Command.Payload.Split(',');
				if (actions.Contains("event"))
				{
					this.Completion.DispatchProgressionEvent(1, OperationType.Command);
				}

				if (actions.Contains("error"))
				{
					throw new Exception("Dummy exception");
				}

				if (actions.Contains("streamerror"))
				{
					// The stream emits 0 to 9 and then fails, so Wait rethrows that failure
					// wrapped in an AggregateException.
					this.BrokenStream().ForEachAsync(i => { }).Wait();
				}

				if (actions.Contains("waitlong"))
				{
					Task.Delay(100000).Wait();
				}
				else if (actions.Contains("wait"))
				{
					var seriesRandom = random.Next(0, 100);
					for (var i = 0; i < 10; i++)
					{
						Task.Delay(1000).Wait();
						Console.WriteLine("{0}: {1}", seriesRandom, i);
					}
				}

				if (actions.Contains("progress"))
				{
					this.Completion.SetTotalOperations(100);
					Enumerable.Range(1, 100).ChunkifyAndDispatchProgression(
						this.Completion,
						chunk =>
						{
							Task.Delay(500).Wait();
						},
						this.Token,
						1);
				}
			}
		}

		private IObservable<int> BrokenStream()
		{
			return Observable.Create<int>(observer =>
			{
				for (var i = 0; i < 10; i++)
				{
					observer.OnNext(i);
				}

				observer.OnError(new Exception("Dummy exception"));

				return System.Reactive.Disposables.Disposable.Empty;
			});
		}
	}
}
