/*
 * Event of type ExpiredSessions that holds the given contract ids. The sequence reference is
 * stored as is, so it is enumerated only when read.
 */
using Quanotra.Banking.Api.Responses;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Api.Implementation.Responses
{
    internal sealed class ExpiredSessionsEvent : Event
    {
        public ExpiredSessionsEvent(IEnumerable<Guid> contractsIds) : base(Api.Responses.EventType.ExpiredSessions)
        {
            ContractsIds = contractsIds;
        }

        public IEnumerable<Guid> ContractsIds { get; }
    }
}
