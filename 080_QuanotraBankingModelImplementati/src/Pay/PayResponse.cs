/*
 * Carries a pay lookup result as get-only values set once by the constructor: status text and
 * code, a revision number, bank and branch details, a server, a platform and a channel list.
 */
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Pay;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Implementation.Pay
{
	internal class PayResponse : IPayResponse
	{
		public PayResponse(string status, int statusCode, int revision, IPayBank bank,
			IPayBank bankBranch, IEbicsServer ebicsServer, IEBankingPlatform eFinancePlatform, IEnumerable<string> availableChannels)
		{
			this.Status = status;
			this.StatusCode = statusCode;
			this.Revision = revision;

			this.Bank = bank;
			this.BankBranch = bankBranch;

			this.EbicsServer = ebicsServer;
			this.EFinancePlatform = eFinancePlatform;

			this.AvailableChannels = availableChannels;
		}

		public string Status { get; }
		public int StatusCode { get; }
		public int Revision { get; }

		public IPayBank Bank { get; }
		/// <summary>
		/// Uses the same IPayBank type as Bank, so one registered converter serves both properties.
		/// </summary>
		public IPayBank BankBranch { get; }

		public IEbicsServer EbicsServer { get; }
		/// <summary>
		/// Typed as IEBankingPlatform, so the same converter that serves the constructor's
		/// eFinancePlatform argument applies here.
		/// </summary>
		public IEBankingPlatform EFinancePlatform { get; }

		/// <summary>
		/// Returns the exact sequence passed in; no copy is made.
		/// </summary>
		public IEnumerable<string> AvailableChannels { get; }
	}
}
