/*
 * Event contract carrying a string key, a string value, and an IsPublic flag.
 */
namespace Quanotra.Banking.EventStore.Events
{
	public interface ISettingSet : IDomainEvent
	{
		string						Key
		{
			get;
		}
		
		string						Value
		{
			get;
		}
		
		bool						IsPublic
		{
			get;
		}
	}
}
