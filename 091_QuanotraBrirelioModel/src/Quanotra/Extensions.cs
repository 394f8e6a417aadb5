/*
 * Classifies a plausibility status by its interface type. A status counts as pending while it is
 * processing or delayed, and a null source matches none of these checks.
 */
namespace Quanotra
{
	public static class Extensions
	{
		public static bool Pending(this Quanotra.Brirelio.Model.IPlausibilityStatus source)
		{
			return source is Quanotra.Brirelio.Model.IProcessing || source is Quanotra.Brirelio.Model.IDelayed;
		}

		public static bool Success(this Quanotra.Brirelio.Model.IPlausibilityStatus source)
		{
			return source is Quanotra.Brirelio.Model.ISuccess;
		}

		public static bool Ignored(this Quanotra.Brirelio.Model.IPlausibilityStatus source)
		{
			return source is Quanotra.Brirelio.Model.IIgnored;
		}
	}
}
