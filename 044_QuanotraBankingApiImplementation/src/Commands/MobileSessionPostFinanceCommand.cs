/*
 * Carries the second step of a PostFinance Mobile ID login: the contract id and the Mobile ID
 * session that MobileLoginPostFinanceCommandRunner dispatched in a MobileSessionEvent.
 */
using Quanotra.Banking.Transmission.PostFinance;
using System;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	using Quanotra.Banking.Api.Commands;
	using Quanotra.Banking.Api.Responses;
	using Quanotra.Banking.Base;
	using Quanotra.Banking.Base.Config;
	using Quanotra.Banking.Engine;

	/// <summary>
	/// This class implements the MobileSessionPostFinanceCommand.
	/// </summary>
	internal sealed class MobileSessionPostFinanceCommand : Command
	{
		public MobileSessionPostFinanceCommand
		(
			Guid identification,
			IUserConfig userConfig, 
			IContext context, 
			Guid contractId, 
			IMobileIdSession session
		)
			: base(identification, userConfig, context, CommandType.MobileSessionPostFinance)
		{
			this.ContractId = contractId;
			this.Session = session;
		}
		
		/// <summary>
		/// Check the content of the command and raises exceptions if needed
		/// </summary>
		public override void Check()
		{
			base.Check ();
			
			// A session is required because MobileSessionPostFinanceCommandRunner passes it
			// straight to MobileIdLoginPhase2.
			if (this.Session == null)
			{
				throw new ArgumentNullException ("Session");
			}
		}

		public Guid ContractId
		{
			get;
		}

		public IMobileIdSession Session
		{
			get;
		}
	}
}
