namespace Quanotra.Configuration.Model
{
	/// <summary>
	/// Client configuration sent to the server with each request.
	/// </summary>
	public interface IConfiguration
	{
		AuthType Auth { get; }

		string Serialize();
	}
}
