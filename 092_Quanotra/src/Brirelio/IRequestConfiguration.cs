/*
 * Read-only request settings: the software identity in IUserAgent and per-request values in
 * IRequestConfiguration, where the transmission date and test flag may be unset.
 */
using System;

namespace Quanotra.Brirelio
{
	public interface IUserAgent
	{
		String Producer { get; }
		String Name { get; }
		String AgentVersion { get; }
		String Certificate { get; }
		String ElmSalaryStandardVersion { get; }
	}
	
	public interface IRequestConfiguration: IUserAgent
	{
		DateTime? TransmissionDate { get; }
		String RequestId { get; }
		Boolean? TestCase { get; }
		String LanguageCode { get; }
		String MonitoringId { get; }
		String CompanyName { get; }
	}
}
