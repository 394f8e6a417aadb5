/*
 * Response of type Warning carrying a warning code and message tied to a command id; the base is
 * given null as its third argument, and both properties are set once.
 */
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Api.Responses.Types;
using System;

namespace Quanotra.Banking.Api.Implementation.Responses.Types
{
    internal class WarningResponse :
        Response,
        IWarningResponse
    {
        public WarningResponse(Guid commandId, Api.Responses.Enumerations.WarningCode code, string message)
            : base(commandId, ResponseType.Warning, null)
        {
            this.Code = code;
            this.Message = message;
        }

        public Api.Responses.Enumerations.WarningCode Code { get; }

        public string Message { get; }
    }
}
