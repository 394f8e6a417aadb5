/*
 * Wraps the identifiers of the BVRs to restore in a RestoreBvrs command; Check runs the inherited
 * validation and then rejects a null id sequence.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Restores BVRs.
    /// </summary>
    internal sealed class RestoreBvrsCommand : Command
    {
        public RestoreBvrsCommand(Guid identification, IUserConfig userConfig, IContext context, IEnumerable<string> bvrsIds) :
            base(identification, userConfig, context, CommandType.RestoreBvrs)
        {
            this.BvrsIds = bvrsIds;
        }

        public override void Check()
        {
            base.Check();

            // Only null is refused: an empty sequence is valid, and the ids themselves are not
            // checked.
            if (this.BvrsIds is null)
            {
                throw new ArgumentNullException(nameof(this.BvrsIds));
            }
        }

        public IEnumerable<string> BvrsIds { get; }
    }
}
