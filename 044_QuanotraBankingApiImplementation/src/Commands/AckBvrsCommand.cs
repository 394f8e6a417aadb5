/*
 * Wraps a set of BVR identifiers in an AckBvrs command; Check runs the inherited validation first
 * and then refuses a null id sequence.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    /// <summary>
    /// Acknowledges BVRs.
    /// </summary>
    internal sealed class AckBvrsCommand : Command
    {
        public AckBvrsCommand(Guid identification, IUserConfig userConfig, IContext context, IEnumerable<string> bvrsIds) :
            base(identification, userConfig, context, CommandType.AckBvrs)
        {
            this.BvrsIds = bvrsIds;
        }

        public override void Check()
        {
            base.Check();

            // Only a null sequence fails: an empty sequence passes, and the individual ids, null
            // entries included, are never inspected.
            if (this.BvrsIds is null)
            {
                throw new ArgumentNullException(nameof(this.BvrsIds));
            }
        }

        public IEnumerable<string> BvrsIds { get; }
    }
}
