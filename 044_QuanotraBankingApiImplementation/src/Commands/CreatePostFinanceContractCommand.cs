/*
 * Carries the inputs for creating a PostFinance e-finance contract: the contract and bank ids, the
 * e-finance number, an optional user id and whether mobile login is used.
 * CreatePostFinanceContractCommandRunner reads these values to build and store the contract.
 */
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;
using System;

namespace Quanotra.Banking.Api.Implementation.Commands
{
	/// <summary>
	/// This class implements the CreatePostFinanceContractCommand.
	/// </summary>
	internal sealed class CreatePostFinanceContractCommand : Command
	{
		public CreatePostFinanceContractCommand(Guid identification, IUserConfig userConfig, IContext context, Guid contractId, Guid bankId, string eFinanceNumber, string userId, bool isMobile)
			: base(identification, userConfig, context, CommandType.CreatePostFinanceContract)
		{
			this.ContractId = contractId;
			this.BankId = bankId;
			this.EFinanceNumber = eFinanceNumber;
			this.UserId = userId;
			this.IsMobile = isMobile;
		}

		public override void Check()
		{
			base.Check();

			// Rejects an e-finance number that is null, empty or only whitespace. UserId gets no
			// such check and may be empty.
			if (string.IsNullOrWhiteSpace (this.EFinanceNumber))
			{
				throw new ArgumentNullException ("EFinanceNumber");
			}
		}

		public Guid ContractId
		{
			get;
		}

		public Guid BankId
		{
			get;
		}

		public string EFinanceNumber
		{
			get;
		}

		public string UserId
		{
			get;
		}

		public bool IsMobile
		{
			get;
		}
	}
}
