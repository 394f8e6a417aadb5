using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Api.Responses.Types;
using System;

namespace Quanotra.Banking.Api.Implementation.Responses.Types
{
    /// <summary>
    /// Generic representation of an API response.
    /// </summary>
    /// <seealso cref="Quanotra.Banking.Api.Responses.Types.IDisposeResponse"/>
    internal class DisposeResponse : Response, IDisposeResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DisposeResponse"/> class.
        /// </summary>
        /// <param name="commandId">The related command id.</param>
        /// <param name="instanceId">The optional Instance Id</param>
        public DisposeResponse(Guid commandId, Guid? instanceId=null) : base(commandId, ResponseType.Dispose, instanceId)
        {
        }

        /// <summary>
        /// Returns a copy that differs only in its instance id.
        /// </summary>
        public IResponse WithInstanceId(Guid? instanceId)
        {
            return new DisposeResponse(CommandId, instanceId);
        }
    }
}
