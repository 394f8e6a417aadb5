/*
 * Receiver that is identified by a key and password string pair.
 */
namespace Quanotra.Brirelio.Model
{
	public interface IReceiverIdentification : IReceiver
	{
		string Key
		{
			get;
		}
		
		string Password
		{
			get;
		}
	}
}
