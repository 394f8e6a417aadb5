/*
 * Groups warning and info notification lists behind two properties.
 */
namespace Quanotra.Brirelio.Model
{
	public interface INotificationsGroup
	{
		INotifications Warning
		{
			get;
		}
		
		INotifications Info
		{
			get;
		}
	}
}
