using System;

using System.Collections.Generic;
using System.Linq;

namespace Quanotra
{
	/// <summary>
	/// This static class provides helper functions around LINQ.
	/// </summary>
	public static class LinqExtensions
	{
		#region Generic LINQ Helpers

		/// <summary>
		/// Transforms a single value into a <see cref="IEnumerable{T}"/> that yields
		/// exactly one element.
		/// </summary>
		/// <typeparam name="T">The type of the input value or of the generated sequence.</typeparam>
		/// <param name="source">The input value.</param>
		/// <returns>
		/// A <see cref="IEnumerable{T}"/> that yields exactly one element.
		/// </returns>
		public static IEnumerable<T> ToEnumerable<T>(this T source)
		{
			// Iterator method: nothing runs until the sequence is enumerated, and each enumeration
			// yields the value again.
			yield return source;
		}

		/// <summary>
		/// Transforms a list of values into a <see cref="IEnumerable{T}"/> that yields
		/// all arguments.
		/// </summary>
		/// <typeparam name="T">The type of the input values or of the generated sequence.</typeparam>
		/// <param name="first">The first input value.</param>
		/// <param name="others">The additional input values.</param>
		/// <returns>
		/// A <see cref="IEnumerable{T}"/> that yields the input elements.
		/// </returns>
		public static IEnumerable<T> ToEnumerable<T>(this T first, params T[] others)
		{
			yield return first;
			// others must not be null; a call with only one argument binds to the single-value
			// overload instead.
			for (int i = 0, count = others.Length; i < count; i++)
			{
				yield return others[i];
			}
		}

		/// <summary>
		/// Limits the items of <paramref name="source"/> returned to those that pass the
		/// <paramref name="predicate"/> test, but also returns the first element that
		/// failed the test.
		/// </summary>
		/// <typeparam name="T">The type of the elements in the <paramref name="source"/> sequence.</typeparam>
		/// <param name="source">A sequence to select elements from.</param>
		/// <param name="predicate">The predicate to use as a test for the elements.</param>
		/// <returns>
		/// A sequence of those elements from <paramref name="source"/> that meet the
		/// <paramref name="predicate"/> test, plus the first element that failed the test.
		/// </returns>
		public static IEnumerable<T> TakeWhileInclusive<T>(
			this IEnumerable<T>    source,
			Func<T, bool>          predicate)
		{
			// A null source yields an empty sequence rather than throwing, because this runs
			// lazily on first MoveNext.
			if (source == null)
			{
				yield break;
			}

			// A null predicate passes every element, so the whole source is returned.
			predicate = predicate ?? (x => true);

			foreach (var item in source)
			{
				// Yielding before testing is what includes the first failing element, e.g.
				// predicate x < 3 over 1,2,5,1 yields 1,2,5.
				yield return item;
				if (!predicate(item))
				{
					break;
				}
			}
		}

		/// <summary>
		/// Filters out any null element.
		/// </summary>
		public static IEnumerable<T> NonNull<T>(this IEnumerable<T> source)
		{
			// ReferenceEquals avoids user equality operators; for non-nullable value types no
			// element is ever removed.
			return source.Where (x => !object.ReferenceEquals (x, null));
		}

		public static T[] ToArraySlim<T>(this IEnumerable<T> source)
		{
			var asArray = source as T[];
			// Returns the same array instance when source already is one, so callers may share and
			// mutate it.
			return asArray ?? source.ToArray ();
		}

		public static List<T> ToListSlim<T>(this IEnumerable<T> source)
		{
			var asList = source as List<T>;
			// Returns the same list instance when source already is one; changes made by the
			// caller affect the source.
			return asList ?? source.ToList ();
		}

		/// <summary>
		/// Runs eagerly, unlike Select: every action has executed before this returns, and the
		/// source is returned unchanged, so a lazy source will be enumerated again by later
		/// callers.
		/// </summary>
		public static IEnumerable<T> Do<T>(this IEnumerable<T> source, Action<T> action)
		{
			// For perf
			var asList = source as IList<T>;
			if (asList != null)
			{
				for (int i = 0, count = asList.Count; i < count; i++)
				{
					action (asList[i]);
				}
			}
			else
			{
				foreach (var item in source)
				{
					action (item);
				}
			}

			return source;
		}

		/// <summary>
		/// Index of an item in a sequence.
		/// </summary>
		public static int? IndexOf<T>(this IEnumerable<T> source, T element)
		{
			return source.IndexOf (element, EqualityComparer<T>.Default);
		}

		public static int? IndexOf<T>(this IEnumerable<T> source, T element, IEqualityComparer<T> comparer)
		{
			var index = 0;

			foreach (var item in source)
			{
				if (comparer.Equals (item, element))
				{
					// Zero-based position of the first match only; null, not -1, means no match.
					return index;
				}

				index++;
			}

			return null;
		}

		public static string Join(this IEnumerable<string> strings)
		{
			// String.Join treats null elements as empty strings.
			return String.Join (String.Empty, strings);
		}

		public static string Join(this IEnumerable<string> strings, string separator)
		{
			return String.Join (separator, strings);
		}

		#endregion

	}
}
