using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Api.Responses.Types;
using System;

namespace Quanotra.Banking.Api.Implementation.Responses.Types
{
    /// <summary>
    /// Generic representation of an API response.
    /// </summary>
    /// <seealso cref="Quanotra.Banking.Api.Responses.Types.IErrorResponse"/>
    internal class ErrorResponse : Response, IErrorResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorResponse"/> class.
        /// </summary>
        /// <param name="commandId">The related command id.</param>
        /// <param name="code">The error code.</param>
        /// <param name="message">The error message.</param>
        /// <param name="instanceId">The optional Instance Id</param>
        public ErrorResponse(Guid commandId, string code, string message, Guid? instanceId=null) : base(commandId, ResponseType.Error, instanceId)
        {
            Code = code;
            Message = message;
        }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        /// <value>The error code.</value>
        public string Code { get; }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public string Message { get; }

        /// <summary>
        /// The code and message are carried over unchanged, and only the instance id is replaced.
        /// </summary>
        public IResponse WithInstanceId(Guid? instanceId)
        {
            return new ErrorResponse(CommandId, Code, Message, instanceId);
        }
    }
}
