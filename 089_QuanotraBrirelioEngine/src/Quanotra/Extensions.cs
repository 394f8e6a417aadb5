/*
 * Classifies plausibility statuses by interface: Pending means processing or delayed, and every
 * check returns false for a null source.
 */
using Quanotra.Brirelio.Engine.Model;

namespace Quanotra
{
	public static class Extensions
	{
		public static bool Pending(this IPlausibilityStatus source)
		{
			return source is IProcessing
				|| source is IDelayed;
		}

		public static bool Success(this IPlausibilityStatus source)
		{
			return source is ISuccess;
		}

		public static bool Ignored(this IPlausibilityStatus source)
		{
			return source is IIgnored;
		}
	}
}
