using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Api.Responses.Types;
using System;

namespace Quanotra.Banking.Api.Implementation.Responses.Types
{
    /// <summary>
    /// Generic representation of an API response.
    /// </summary>
    /// <seealso cref="Quanotra.Banking.Api.Responses.Types.IRetryResponse"/>
    internal class RetryResponse : Response, IRetryResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RetryResponse"/> class.
        /// </summary>
        /// <param name="commandId">The related command id.</param>
        /// <param name="exception">The caught exception.</param>
        /// <param name="instanceId">The optional Instance Id</param>
        public RetryResponse(Guid commandId, Exception exception, Guid? instanceId=null) : base(commandId, ResponseType.Retry, instanceId)
        {
            Exception = exception;
        }

        /// <summary>
        /// Gets the caught exception.
        /// </summary>
        /// <value>The caught exception.</value>
        public Exception Exception { get; }

        /// <summary>
        /// The copy refers to the same exception object as the original.
        /// </summary>
        public IResponse WithInstanceId(Guid? instanceId)
        {
            return new RetryResponse(CommandId, Exception, instanceId);
        }
    }
}
