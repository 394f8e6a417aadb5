/*
 * Settings shared by every engine a factory creates; CreateEngine binds them to one version.
 */
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;

namespace Quanotra.Brirelio
{
	/// <summary>
	/// Mode is paired with a version to pick the endpoint URL and certificates in
	/// BrirelioWebServiceContext.
	/// </summary>
	public enum BrirelioMode
	{
		Test = 0,
		ProdTest = 1,
		Production = 2,
	}

	public enum Language
	{
		[Description ("fr")]
		French = 0,
		[Description ("de")]
		German = 1,
		[Description ("it")]
		Italian = 2,
		[Description ("en")]
		English = 3,
	}

	public interface IBrirelioEngineFactory : IRequestConfiguration, IUserAgent
	{
		BrirelioMode Mode
		{
			get;
		}
		Language Language
		{
			get;
		}

		string NewRequestId();

		IBrirelioEngine CreateEngine(BrirelioVersion version);
	}
}
