using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace Quanotra.Banking.Base.Extensions
{
	public static class ProgressionExtensions
	{
		public static IObservable<double> AggregateProgressions(
			this IEnumerable<IObservable<double>> progressions,
			double startOffset,
			double endOffset = 1)
		{
			int count = progressions.Count();
			// Splits the span evenly. For example, start 0.2, end 1 and 4 progressions give a step
			// of 0.2 each.
			double step = (endOffset - startOffset) / (double)count;
			return AggregateProgressionRanges(progressions, startOffset, Enumerable.Repeat(step, count));
		}

		public static IObservable<double> AggregateProgressions(
			this IEnumerable<IObservable<double>> progressions,
			double startOffset,
			IEnumerable<double> intermediateProgressions)
		{
			// Each value is the absolute end point of one progression. For example, start 0 with
			// ends 0.3 and 1 gives ranges 0.3 and 0.7.
			if (progressions.Count() != intermediateProgressions.Count())
			{
				throw new ArgumentException("There must be the same number of progression observables and intermediate values");
			}
			var progressionRanges = new List<double>();
			if (progressions.Any())
			{
				progressionRanges.Add(intermediateProgressions.First() - startOffset);
				if (progressions.Count() > 1)
				{
					for (int i = 1; i < intermediateProgressions.Count(); i++)
					{
						progressionRanges.Add(
							intermediateProgressions.ElementAt(i)
							- intermediateProgressions.ElementAt(i - 1));
					}
				}
			}
			return AggregateProgressionRanges(progressions, startOffset, progressionRanges);
		}

		public static IObservable<double> AggregateProgressionRanges(
			this IEnumerable<IObservable<double>> progressions,
			double startOffset,
			IEnumerable<double> progressionRanges)
		{
			if (progressions.Count() != progressionRanges.Count())
			{
				throw new ArgumentException("There must be the same number of progression observables and ranges");
			}
			var obsProgressionRanges = progressionRanges.ToObservable();
			// The offsets are the running sums of the ranges, starting at startOffset. SkipLast
			// drops the final total, which is the end point and not the start of any child.
			var rangeOffsets = Observable.Return(startOffset).Concat(obsProgressionRanges
					.Scan(startOffset, (accumulator, range) => accumulator + range)
					.SkipLast(1));
			var childRanges = progressions.ToObservable().Zip(
				rangeOffsets, (progression, offset) => new Tuple<IObservable<double>, double>(progression, offset))
				.Zip(obsProgressionRanges, (tuple, range) => new Tuple<IObservable<double>, double, double>(tuple.Item1, tuple.Item2, range));
			// Concat subscribes to the children one after another. A child that never completes
			// therefore stalls every child after it. A child value p in 0..1 maps to offset + p *
			// range.
			return childRanges.Select(tuple => tuple.Item1
				.Select(value => tuple.Item2 + (value * tuple.Item3))).Concat();
		}

		public static Action<double> ToProgress(this IObserver<double> observer)
			=> (double p) => observer.OnNext(p);

		/// <summary>
		/// Returns an Action from an other action with two parameters:
		/// - a start value of the progress
		/// - a range of progress.
		/// </summary>
		/// <param name="progress"></param>
		/// <param name="startOffset">The start offset of the progression</param>
		/// <param name="endOffset">The end offset of the progression</param>
		/// <returns></returns>
		public static Action<double> PartialProgress(this Action<double> progress, double startOffset, double endOffset)
		{
			var pRange = endOffset - startOffset;
			return (double p) => progress(startOffset + p * pRange);
		}

		/// <summary>
		/// Action executed by a loop
		/// </summary>
		/// <param name="progress"></param>
		/// <param name="index"></param>
		/// <param name="total"></param>
		public static void LoopProgress(this Action<double> progress, int index, int total)
		{
			// Reports the index + 1 item as done. For example, index 0 of 4 reports 0.25.
			progress?.Invoke((double)(index + 1) / (double)total);
		}

		/// <summary>
		/// Executes sequentially an action on a list of items and return back the consumed progress at each step.
		/// The range of the work is computed according to the number of items to process.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="source"></param>
		/// <param name="progress">The progress action to execute</param>
		/// <param name="action">Action to execute with the item as parameter</param>
		public static void Progress<T>(this IEnumerable<T> source, Action<double> progress, Action<T> action)
		{
			var enumerable = source.ToList();
			var totalItems = enumerable.Count();

			int index = 0;
			foreach (var item in enumerable)
			{
				action(item);
				index++;
				progress?.Invoke((double)index / (double)totalItems);
			}
		}

		/// <summary>
		/// Executes sequentially an action on a list of items and return back the consumed progress at each step.
		/// The range of the work is computed according to the number of items to process.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="source"></param>
		/// <param name="progress">The progress action to execute</param>
		/// <param name="action">Action to execute with the item as result parameter</param>
		public static IEnumerable<R> Progress<T, R>(this IEnumerable<T> source, Action<double> progress, Func<T, R> action)
		{
			var enumerable = source.ToList();
			var totalItems = enumerable.Count();

			int index = 0;
			foreach (var item in enumerable)
			{
				// This is lazy: nothing runs until the result is enumerated, and progress for an
				// item is reported only after the caller asks for the next item.
				yield return action(item);
				index++;
				progress?.Invoke((double)index / (double)totalItems);
			}
		}

		/// <summary>
		/// Executes sequentially an action on a list of items and return back the consumed progress at each step.
		/// The range of the work is computed according to the number of items to process.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="source"></param>
		/// <param name="action">Action to execute with the item as parameter and a consumed progress</param>
		public static void Progress<T>(this IEnumerable<T> source, Action<T, double, double> action)
		{
			var enumerable = source.ToList();
			var totalItems = (double)enumerable.Count();
			// An empty source gives Infinity here, but the loop body then never runs.
			var deltaProgress = (1 / totalItems);

			int index = 0;
			foreach (var item in enumerable)
			{
				// Each call receives the item's start fraction and its share. For example, with 4
				// items, item 2 gets 0.5 and 0.25.
				action(item, index * deltaProgress, deltaProgress);
				index++;
			}
		}
	}

}
