using Quanotra.Banking.Base.Exceptions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Banking.Base.Extensions
{
	public static class RxExtensions
	{
		/// <summary>
		/// Mirrors the source unchanged once the delay has passed, or immediately when the delay is
		/// zero. If the token is cancelled first, the sequence fails with TaskCanceledException and
		/// the source is never subscribed.
		/// </summary>
		public static IObservable<T> DelayWithCancellation<T>(this IObservable<T> source,
			TimeSpan delay, CancellationToken token)
		{
			return Observable.Create<T>(observer =>
			{
				try
				{
					if (delay == TimeSpan.Zero)
					{
						return (source as IObservable<T>).Subscribe(observer);
					}
					else
					{
						var t1 = FailAfterTimeout<T>(delay);
						var t2 = FailIfCanceled<T>(token);
						// The timer and the cancellation stream both end with an error only.
						// Whichever fires first ends the merge, so the race decides the outcome.
						var merged = t1.MergeUntilAnyCompletes(t2);
						var handledSource = merged.Catch<T, Exception>(ex =>
						{
							// Only the timeout counts as "delay elapsed". Any other error, such as
							// cancellation, is passed on unchanged.
							if (ex is TimeoutException)
							{
								return (source as IObservable<T>);
							}
							else
							{
								return Observable.Throw<T>(ex);
							}
						});
						return handledSource.Subscribe(observer);
					}
				}
				catch (Exception ex)
				{
					// Only errors raised while wiring up the subscription reach this point. Errors
					// from the source travel through the subscription instead.
					observer.OnError(ex);
				}
				return Disposable.Empty;
			});
		}

		/// <summary>
		/// Emits 1, 2, 3, and so on, the first after delay ms and then one every interval ms. The
		/// indexed Select turns each timer tick into a counter that starts at 1.
		/// </summary>
		public static IObservable<int> Ticks(int delay = 0, int interval = 1000)
		{
			var timer = Observable.Timer(
				TimeSpan.FromMilliseconds(delay),
				TimeSpan.FromMilliseconds(interval));

			return timer.Select((t, i) => i + 1);
		}

		public static IObservable<T> MergeUntilAnyCompletes<T>(
			this IObservable<T> first, params IObservable<T>[] sources)
		{
			var observables = new List<IObservable<T>> { first }.Concat(sources);
			// Materialize turns errors and completions into ordinary notifications. After
			// Dematerialize, the first completion or error from any source therefore ends the
			// whole merge, rather than the merge waiting for every source.
			return observables.Select(source => source.Materialize()).ToList().Merge().Dematerialize();
		}

		/// <summary>
		/// Runs onCompleted before forwarding completion. If the callback throws, the observer gets
		/// OnError instead of OnCompleted.
		/// </summary>
		public static IObservable<T> OnCompleted<T>(this IObservable<T> source, Action onCompleted)
		{
			return Observable.Create<T>(observer =>
				source.Subscribe(
					observer.OnNext,
					observer.OnError,
					() =>
					{
						try
						{
							onCompleted();
							observer.OnCompleted();
						}
						catch (Exception ex)
						{
							observer.OnError(ex);
						}
					}
			));
		}

		/// <summary>
		/// Rate Limits events. That is, the input observable is propagated as is but no more than a single item will be propagated in a given duration.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="source"></param>
		/// <param name="delay"></param>
		/// <returns></returns>
		public static IObservable<T> ThrottleEx<T>(this IObservable<T> source, TimeSpan delay)
		{
			// Passes the first item, then drops items until the delay elapses, and Repeat starts a
			// new window. The outer TakeUntil ends the result when the shared source completes;
			// without it Repeat would resubscribe forever.
			return source.Publish(o =>
				o.Take(1).Concat(o.IgnoreElements().TakeUntil(Observable.Return(default(T)).Delay(delay))).Repeat()
					.TakeUntil(o.IgnoreElements().Concat(Observable.Return(default(T)))));
		}

		/// <summary>
		/// Stores the latest item from other observable seq into a tuple with each items on the source observable seq. Note that this extension method uses publish/refcount combination to share a source to subscribe multiple times to the source. Please keep that in mind because publish artificially creates a hot observable from source.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <typeparam name="L"></typeparam>
		/// <param name="source"></param>
		/// <param name="other"></param>
		/// <returns></returns>
		public static IObservable<Tuple<T, L>> WithLatestValueFrom<T, L>(this IObservable<T> source, IObservable<L> other)
		{
			// The first pair waits for both streams, as CombineLatest does, so a source item that
			// arrives before other has produced anything is still paired. Later items use
			// WithLatestFrom, so a new value from other never emits by itself.
			return source.Publish(s =>
							other.Publish(
								l => Observable.Merge(
									s.CombineLatest(l, (_s, _l) => new Tuple<T, L>(_s, _l)).Take(1),
										s.Skip(1).WithLatestFrom(l, (_s, _l) => new Tuple<T, L>(_s, _l))

								)
							)
						);
		}

		/// <summary>
		/// Wait for all tasks in sequence to complete before progressing.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="observable"></param>
		/// <returns></returns>
		public static IObservable<T> WhenAll<T>(this IObservable<T> observable) where T : Task
		{
			if (observable == null)
			{
				throw new ArgumentNullException("observable");
			}

			// When a subscription occurs we create some state to track the progress
			// of the Tasks coming in from the observable.
			return new AnonymousObservable<T>(observer =>
			{
				if (observer == null)
				{
					throw new ArgumentNullException("observer");
				}

				// Send OnCompleted
				// We start with a delegate that, when called for the first time, calls
				// OnCompleted on the observer. However, if an OnError event occurs then
				// we can change the delegate so that OnCompleted is not sent.
				Action sendDone = observer.OnCompleted;

				// Pending count tracks the number of outstanding Tasks.
				// It starts at 1 and is decremented when OnCompleted is
				// called on the observable so that we don't send results
				// before all the tasks have a chance to be listed in the pending count.
				int pendingCount = 1;

				// When called this method decrements the pendingCount and possibly
				// calls the sendDone delegate to OnCompleted on the observer.
				Action markOnePendingCompleted = () =>
				{
					if (Interlocked.Decrement(ref pendingCount) == 0)
					{
						// When pendingCount reaches 0, send the delegate.
						// This will be OnCompleted or OnError depending on whether an
						// error has occured and which delegate is in place.
						sendDone();
					}
				};

				return observable.Subscribe(
					task =>
					{
						if (task == null)
						{
							// send null to the observer for a null task
							observer.OnNext(null);
						}
						else
						{
							// Increment the pendingCount for the new task
							// so that we won't send OnCompleted before the task finishes.
							Interlocked.Increment(ref pendingCount);

							// ExecuteSynchronously forwards the task, whether it ran to
							// completion, faulted or was cancelled, before the pending count
							// drops. Because of this ordering, OnCompleted can never come before
							// the last OnNext.
							task.ContinueWith(x => observer.OnNext(task), TaskContinuationOptions.ExecuteSynchronously)
								.ContinueWith(x =>
															// When the task completes, mark it as pending completion.
															// If we haven't received OnCompleted from the observable this
															// won't cause OnCompleted or OnError to be sent to the observer
															// because all pending tasks are not complete yet and pendingCount
															// will not have reached 0 yet.
															markOnePendingCompleted(), TaskContinuationOptions.ExecuteSynchronously);
						}
					},
					ex =>
					{
						// If an error occurs before all observable tasks have finished,
						// make sendDone send an error so that the observer doesn't get
						// an OnComplete call after it has already seen an OnError call.
						sendDone = () => observer.OnError(ex);

						// The source's own error also holds back one count, so OnError is sent
						// only after the tasks still in flight have finished.
						markOnePendingCompleted();
					},
					// When the observable sends OnCompleted mark it as one outstanding task
					// so that it will get marked complete before OnCompleted can be sent
					// because pendingCount will start at 1 until the observable sends
					// OnCompleted.
					markOnePendingCompleted);
			});
		}

		/// <summary>
		/// Run subscription tasks in multiple threads.
		/// Uses a BlockingCollection instance to provide a thread-safe means to schedule
		/// action work to be done. 
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="source"></param>
		/// <param name="count">how many threads, 5 by default</param>
		/// <returns>observable with values from the source observable</returns>
		public static IObservable<T> AsParallel<T>(this IObservable<T> source, int count = 5)
		{
			// Items run on whichever of the count workers is free. OnNext calls can therefore
			// overlap and arrive out of source order.
			return Observable.Create<T>(o =>
			{
				var task = new BlockingCollection<Action>();
				var tasks = new System.Threading.Tasks.Task[count];

				// initialize the threads
				for (int i = 0; i < count; i++)
				{
					// The workers start on subscribe, and each subscription uses its own
					// collection. Once CompleteAdding runs, that collection accepts no further
					// additions, so a later item of that subscription cannot be queued.
					tasks[i] = System.Threading.Tasks.Task.Factory.StartNew(
						() =>
						{
							foreach (var taskItem in task.GetConsumingEnumerable())
							{
								taskItem();
							}
						});
				}

				// add the work to the blocking collection
				var subscription = source.Subscribe(x => task.Add(() => o.OnNext(x)), ex => { task.CompleteAdding(); o.OnError(ex); }, () =>
				{
					try
					{
						task.CompleteAdding();
						// wait for all subscriptions to finish
						System.Threading.Tasks.Task.WaitAll(tasks);
						o.OnCompleted();
					}
					catch (Exception ex)
					{
						o.OnError(ex);
					}
				});

				// Disposing ends the source subscription and disposes the collection; the worker
				// tasks are not stopped directly.
				return () => { subscription.Dispose(); task.Dispose(); };
			});
		}

		/// <summary>
		/// Throw if a certain amount of time has elapsed
		/// </summary>
		public static IObservable<T> FailAfterTimeout<T>(this TimeSpan delay)
		{
			// DelaySubscription holds back the error, so the stream fails with TimeoutException
			// exactly delay after it is subscribed.
			return Observable.Throw<T>(new TimeoutException()).DelaySubscription<T>(delay);
		}

		/// <summary>
		/// Throw if the task is cancelled
		/// </summary>
		public static IObservable<T> FailIfCanceled<T>(this CancellationToken token)
		{
			return Observable.Create<T>(observer =>
			{
				try
				{
					// If the token is already cancelled, Register runs the callback at once,
					// during subscription. The registration is never disposed.
					token.Register(() => observer.OnError(new TaskCanceledException()));
				}
				catch (Exception ex)
				{
					observer.OnError(ex);
				}
				return Disposable.Empty;
			});
		}

	}
}
