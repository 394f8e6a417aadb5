using Quanotra.Brirelio.Net;

namespace Quanotra.Brirelio
{
	/// <summary>
	/// Sends one request text to the distributor (or prepares it offline) and returns the clear
	/// response text.
	/// </summary>
	public interface IBrirelioWebService
	{
		IBrirelioWebServiceContext Context
		{
			get;
		}
		IRequestConfiguration RequestConfiguration
		{
			get;
		}

		string Call(string requestData);
	}
}
