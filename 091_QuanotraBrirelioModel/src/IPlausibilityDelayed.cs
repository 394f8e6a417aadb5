/*
 * Delayed plausibility status that also carries end-user information text.
 */
namespace Quanotra.Brirelio.Model
{
	public interface IPlausibilityDelayed : IPlausibilityStatus, IDelayed
	{
		string EndUserInformation
		{
			get;
		}
	}
}
