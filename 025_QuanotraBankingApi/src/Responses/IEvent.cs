/*
 * An event with its Identification and its kind as an EventType.
 */
using System;

namespace Quanotra.Banking.Api.Responses
{
    public interface IEvent
    {
        Guid Identification { get; }
        EventType Type { get; }
    }
}
