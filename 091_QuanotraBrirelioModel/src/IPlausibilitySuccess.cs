/*
 * Successful plausibility status carrying success notifications and completion login information.
 */
namespace Quanotra.Brirelio.Model
{
	public interface IPlausibilitySuccess : IPlausibilityStatus, ISuccess, ICompletionLoginInformation
	{
		SuccessNotifications Notifications
		{
			get;
		}
	}
}
