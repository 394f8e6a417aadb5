using System;
using System.Linq;
using System.Threading.Tasks;

namespace Quanotra.Banking.Base.Extensions
{
	public static class TaskExtensions
	{
		/// <summary>
		/// Executes the task synchronously, with proper exception handling.
		/// Should be limited to test cases.
		/// </summary>
		public static T RunSync<T>(this Task<T> task)
		{
			try
			{
				return task.Result;
			}
			catch (AggregateException ae)
			{
				var exceptions = ae.InnerExceptions.Ensure();
				if (exceptions.Count() > 0)
				{
					// Rethrows the first inner exception so callers see the real error type and
					// not AggregateException. Its stack trace is reset at this point.
					throw exceptions.First();
				}
				else if (exceptions.Count() == 0 && ae.InnerException != null)
				{
					throw ae.InnerException;
				}
				else
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Executes the task synchronously, with proper exception handling.
		/// Should be limited to test cases.
		/// </summary>
		public static void RunSync(this Task task)
		{
			try
			{
				task.Wait();
			}
			catch (AggregateException ae)
			{
				var exceptions = ae.InnerExceptions.Ensure();
				if (exceptions.Count() > 0)
				{
					throw exceptions.First();
				}
				else if (exceptions.Count() == 0 && ae.InnerException != null)
				{
					throw ae.InnerException;
				}
				else
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Timeout for running tasks.
		/// If msTimeout is negative, task runs indefinitely.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="task"></param>
		/// <param name="msTimeout"></param>
		/// <returns></returns>
		public static async Task<T> WithTimeout<T>(this Task<T> task, int msTimeout)
		{
			// A zero or negative timeout means wait with no limit.
			if (msTimeout <= 0)
			{
				return await task;
			}
			// The delay is not cancelled when the task wins, and the task keeps running after a
			// timeout.
			var delay = Task.Delay(msTimeout);
			var successfulTask = await Task.WhenAny(task, delay);
			if (successfulTask == task)
			{
				// Task completed within timeout.
				// Call to task again to ensure the task is awaited
				// (and exceptions are bubbled up).
				return await task;
			}
			else if (successfulTask == delay)
			{
				throw new TimeoutException("Task has taken too long");
			}
			else
			{
				throw new Exception("Unexpected Task returned by WhenAny");
			}
		}

		public static async Task WithTimeout(this Task task, int msTimeout)
		{
			if (msTimeout <= 0)
			{
				await task;
				return;
			}
			var delay = Task.Delay(msTimeout);
			var successfulTask = await Task.WhenAny(task, delay);
			if (successfulTask == task)
			{
				// Task completed within timeout.
				// Call to task again to ensure the task is awaited
				// (and exceptions are bubbled up).
				await task;
				return;
			}
			else if (successfulTask == delay)
			{
				throw new TimeoutException("Task has taken too long");
			}
			else
			{
				throw new Exception("Unexpected Task returned by WhenAny");
			}
		}

	}
}
