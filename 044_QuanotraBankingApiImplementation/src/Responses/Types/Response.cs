using Quanotra.Banking.Api.Responses.Types;
using System;

namespace Quanotra.Banking.Api.Implementation.Responses.Types
{
    /// <summary>
    /// Generic representation of an API response.
    /// </summary>
    /// <seealso cref="Quanotra.Banking.Api.Responses.Types.IResponse"/>
    internal class Response 
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Response"/> class.
        /// </summary>
        /// <param name="commandId">The related command id.</param>
        /// <param name="type">The type of the response.</param>
        /// <param name="instanceId">The optional Instance Id</param>
        public Response(Guid commandId, ResponseType type, Guid? instanceId)
        {
            // The base class does not implement IResponse; each subclass does, and each adds its
            // own WithInstanceId.
            CommandId = commandId;
            Type      = type;
            InstanceId = instanceId;
        }

        /// <summary>
        /// Gets the identification of the command which originated this response.
        /// </summary>
        /// <value>The command identification.</value>
        public Guid CommandId { get; }

        /// <summary>
        /// Gets the type of the response.
        /// </summary>
        /// <value>The type of the response.</value>
        public ResponseType Type { get; }

        /// <summary>
        /// The optional Instance Id
        /// </summary>
        public Guid? InstanceId { get; }
    }
}
