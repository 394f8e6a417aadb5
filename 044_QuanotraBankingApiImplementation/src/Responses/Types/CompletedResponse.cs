using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Api.Responses.Types;
using System;

namespace Quanotra.Banking.Api.Implementation.Responses.Types
{
    /// <summary>
    /// Generic representation of an API response.
    /// </summary>
    /// <seealso cref="Quanotra.Banking.Api.Responses.Types.ICompletedResponse"/>
    internal class CompletedResponse : Response, ICompletedResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CompletedResponse"/> class.
        /// </summary>
        /// <param name="commandId">The related command id.</param>
        /// <param name="instanceId">The optional Instance Id</param>
        public CompletedResponse(Guid commandId, Guid? instanceId=null) : base(commandId, ResponseType.Completed, instanceId)
        {
        }

        /// <summary>
        /// Returns a new response, because the instance id cannot be changed after construction.
        /// </summary>
        public IResponse WithInstanceId(Guid? instanceId)
        {
            return new CompletedResponse(CommandId, instanceId);
        }
    }
}
