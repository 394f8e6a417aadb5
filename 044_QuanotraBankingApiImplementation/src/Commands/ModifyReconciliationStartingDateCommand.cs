/*
 * Carries a starting date for the ModifyReconciliationStartingDate command type.
 */
using System;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal sealed class ModifyReconciliationStartingDateCommand : Command
    {
        public ModifyReconciliationStartingDateCommand(Guid identification, IUserConfig userConfig, IContext context, DateTime startingDate)
            : base(identification, userConfig, context, CommandType.ModifyReconciliationStartingDate)
        {
            this.StartingDate = startingDate;
        }

        public DateTime StartingDate { get; }

        /// <summary>
        /// Only the base checks apply. StartingDate is a non-nullable DateTime, so it is never
        /// null, and default(DateTime) or a date of any Kind passes.
        /// </summary>
        public override void Check()
        {
            base.Check();
        }
    }
}
