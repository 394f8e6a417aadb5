/*
 * Wraps the identifiers of the BVRs to delete in a DeleteBvrs command; Check runs the inherited
 * validation and then rejects a null id sequence.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Deletes BVRs.
    /// </summary>
    internal sealed class DeleteBvrsCommand : Command
    {
        public DeleteBvrsCommand(Guid identification, IUserConfig userConfig, IContext context, IEnumerable<string> bvrsIds) :
            base(identification, userConfig, context, CommandType.DeleteBvrs)
        {
            this.BvrsIds = bvrsIds;
        }

        public override void Check()
        {
            base.Check();

            // Only null fails: an empty sequence passes, and the ids inside are never examined.
            if (this.BvrsIds is null)
            {
                throw new ArgumentNullException(nameof(this.BvrsIds));
            }
        }

        public IEnumerable<string> BvrsIds { get; }
    }
}
