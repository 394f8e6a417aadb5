/*
 * Holds what is needed to create a Clx contract: contract and bank ids, the contract number and
 * the platform. Check runs the inherited validation and then demands a contract number that is not
 * null, empty or whitespace. The Guids and the platform are not checked.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Creates a contract for Clx.
    /// </summary>
    internal sealed class CreateClxContractCommand : Command
    {
        public CreateClxContractCommand(Guid identification, IUserConfig userConfig, IContext context, Guid contractId, Guid bankId, string contractNumber, PlatformType platform) :
            base(identification, userConfig, context, CommandType.CreateClxContract)
        {
            this.ContractId = contractId;
            this.BankId = bankId;
            this.ContractNumber = contractNumber;
            this.Platform = platform;
        }

        public override void Check()
        {
            base.Check();

            // A blank value is reported as ArgumentNullException even when it is not null, so a
            // number of "  " fails here.
            if (string.IsNullOrWhiteSpace(this.ContractNumber))
            {
                throw new ArgumentNullException(nameof(this.ContractNumber));
            }
        }

        public Guid ContractId { get; }

        public Guid BankId { get; }

        public string ContractNumber { get; }

        public PlatformType Platform { get; }
    }
}
