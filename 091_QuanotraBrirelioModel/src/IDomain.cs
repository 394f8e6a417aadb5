/*
 * Anything carrying a DomainId; IReceiver builds on this contract.
 */
namespace Quanotra.Brirelio.Model
{
	public interface IDomain
	{
		DomainId DomainId
		{
			get;
		}
	}
}
