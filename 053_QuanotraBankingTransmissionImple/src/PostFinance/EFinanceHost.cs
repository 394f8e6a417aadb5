using System;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
	/// <summary>
	/// Root address of the e-finance server; the QUANOTRA_EFINANCE_URL setting points it at
	/// another server, such as a local one.
	/// </summary>
	internal static class EFinanceHost
	{
		public static string Root => Environment.GetEnvironmentVariable ("QUANOTRA_EFINANCE_URL")?.TrimEnd ('/') ?? "https://www.postfinance.ch";
	}
}
