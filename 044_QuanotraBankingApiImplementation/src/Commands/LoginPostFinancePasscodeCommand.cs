/*
 * Carries the second step of a PostFinance ID login: the contract id, the login challenge that
 * LoginPostFinanceCommandRunner dispatched in a PostFinanceChallengeEvent, and the passcode
 * entered for it.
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
	/// This class implements the LoginPostFinancePasscodeCommand.
	/// </summary>
	internal sealed class LoginPostFinancePasscodeCommand : Command
	{
		public LoginPostFinancePasscodeCommand
		(
			Guid identification,
			IUserConfig userConfig, 
			IContext context, 
			Guid contractId, 
			IPostFinanceIdLoginChallenge challenge, 
			string passcode
		)
			: base(identification, userConfig, context, CommandType.LoginPostFinancePasscode)
		{
			this.ContractId = contractId;
			this.Challenge = challenge;
			this.Passcode = passcode;
		}
		
		/// <summary>
		/// Check the content of the command and raises exceptions if needed
		/// </summary>
		public override void Check()
		{
			base.Check ();
			
			// The challenge is required because LoginPostFinancePasscodeCommandRunner passes it to
			// PostFinanceIdLoginPhase2.
			if (this.Challenge == null)
			{
				throw new ArgumentNullException ("Challenge");
			}

			// IsNullOrEmpty lets a whitespace-only passcode through, unlike the IsNullOrWhiteSpace
			// check used for the e-finance number.
			if (string.IsNullOrEmpty (this.Passcode))
			{
				throw new ArgumentNullException ("Passcode");
			}
		}

		public Guid ContractId
		{
			get;
		}

		public IPostFinanceIdLoginChallenge Challenge
		{
			get;
		}

		public string Passcode
		{
			get;
		}
	}
}
