/*
 * Base response tied to a CommandId; WithInstanceId takes a nullable Guid and returns an
 * IResponse.
 */
using System;

namespace Quanotra.Banking.Api.Responses.Types
{
    public interface IResponse
    {
        IResponse WithInstanceId(Guid? instanceId);
        Guid CommandId { get; }
        ResponseType Type { get; }
        Guid? InstanceId { get; }
    }
}
