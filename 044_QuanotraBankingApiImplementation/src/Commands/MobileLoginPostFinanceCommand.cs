using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Engine;
using System;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	/// <summary>
	/// This class implements the MobileLoginPostFinanceCommand.
	/// </summary>
	internal sealed class MobileLoginPostFinanceCommand : Command
	{
		public MobileLoginPostFinanceCommand
		(
			Guid identification, 
			IUserConfig userConfig, 
			IContext context, 
			Guid contractId, 
			string password, 
			bool? savePassword
		)
			: base(identification, userConfig, context, CommandType.MobileLoginPostFinance)
		{
			this.ContractId = contractId;
			this.Password = password;
			this.SavePassword = savePassword;
		}
		
		/// <summary>
		/// Check the content of the command and raises exceptions if needed
		/// </summary>
		public override void Check()
		{
			base.Check ();
		}

		public Guid ContractId
		{
			get;
		}

		public string Password
		{
			get;
		}

		/// <summary>
		/// Null is treated as false by the runner, so nothing is remembered.
		/// </summary>
		public bool? SavePassword
		{
			get;
		}
	}
}
