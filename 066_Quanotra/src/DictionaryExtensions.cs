using System;
using System.Collections.Generic;

namespace Quanotra
{
	public static class DictionaryExtensions
	{
		/// <summary>
		/// The value stored under <paramref name="key"/>, or the factory's value, which is not stored.
		/// </summary>
		public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key, Func<TKey, TValue> factory)
		{
			TValue value;
			return source.TryGetValue (key, out value) ? value : factory (key);
		}

		/// <summary>
		/// The value stored under <paramref name="key"/>; when there is none, the factory's value is
		/// stored and returned. Callers on several threads are served one at a time.
		/// </summary>
		public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key, Func<TKey, TValue> factory)
		{
			TValue value;

			lock (source)
			{
				if (source.TryGetValue (key, out value) == false)
				{
					value = factory (key);
					source.Add (key, value);
				}
			}

			return value;
		}
	}
}
