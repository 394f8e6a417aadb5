/*
 * Carries a sequence of payment ids and one IBAN account Guid for the ModifyPaymentsIbanAccount
 * command type.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class ModifyPaymentsIbanAccountCommand : Command
    {
        public ModifyPaymentsIbanAccountCommand(Guid identification, IUserConfig userConfig, IContext context, IEnumerable<string> paymentsIdentifications, Guid ibanAccountId)
            : base(identification, userConfig, context, CommandType.ModifyPaymentsIbanAccount)
        {
            this.PaymentsIdentifications = paymentsIdentifications;
            this.IbanAccountId = ibanAccountId;
        }

        public IEnumerable<string> PaymentsIdentifications { get; }
        public Guid IbanAccountId { get; }

        /// <summary>
        /// Rejects a null id sequence after the base checks. An empty sequence, and Guid.Empty for
        /// IbanAccountId, are not rejected.
        /// </summary>
        public override void Check()
        {
            base.Check();
            if (this.PaymentsIdentifications is null)
            {
                throw new ArgumentNullException(nameof(this.PaymentsIdentifications));
            }
        }
    }
}
