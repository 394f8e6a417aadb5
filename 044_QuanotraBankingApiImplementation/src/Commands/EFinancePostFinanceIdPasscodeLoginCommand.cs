/*
 * Carries a PostFinanceId passcode login: the contract id, the challenge object and the passcode
 * the user entered. Check runs the inherited validation and then requires a non-null challenge and
 * a non-empty passcode.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Transmission.PostFinance;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Opens a session to execute the next operations in a <see cref="IContext"/> and logs in to PostFinance e-finance (PostFinanceId passcode login).
    /// </summary>
    internal sealed class EFinancePostFinanceIdPasscodeLoginCommand : Command
    {
        public EFinancePostFinanceIdPasscodeLoginCommand(Guid identification, IUserConfig userConfig, IContext context, Guid contractId, IPostFinanceIdLoginChallenge challenge, string passcode) :
            base(identification, userConfig, context, CommandType.EFinancePostFinanceIdPasscodeLogin)
        {
            this.ContractId = contractId;
            this.Challenge = challenge;
            this.Passcode = passcode;
        }

        public override void Check()
        {
            base.Check();

            // Challenge is tested before Passcode, so when both are missing the exception names
            // Challenge.
            if(this.Challenge is null)
            {
                throw new ArgumentNullException(nameof(this.Challenge));
            }

            // Uses IsNullOrEmpty, not the IsNullOrWhiteSpace used by other commands here, so a
            // passcode of spaces such as " " passes.
            if(string.IsNullOrEmpty(this.Passcode))
            {
                throw new ArgumentNullException(nameof(this.Passcode));
            }
        }

        public Guid ContractId { get; }

        /// <summary>
        /// The challenge object is kept as given and is not copied or inspected beyond the null
        /// test.
        /// </summary>
        public IPostFinanceIdLoginChallenge Challenge { get; }

        public string Passcode { get; }
    }
}
