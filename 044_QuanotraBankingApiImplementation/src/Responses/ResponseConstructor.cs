/*
 * Static helpers that wrap each response type in an ApiResponse addressed to the user
 * configuration's Url. Event, error and completed responses are blocking by default, but callers
 * can pass false. Dispose and retry responses are always blocking. Helpers that take a command use
 * its Identification as the response id and its UserConfig.Url as the target, so that
 * configuration must not be null.
 */
using Quanotra.Banking.Api.Commands;
using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Api.Implementation.Responses.Types;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Exceptions;
using Quanotra.Banking.Base.Extensions;
using System;

namespace Quanotra.Banking.Api.Implementation.Responses
{
    internal sealed class ResponseConstructor
    {
        public static IApiResponse GenerateEvent(IUserConfig config, Guid commandId, IEvent evt, bool blocking = true)
        {
            var response = new Implementation.Responses.Types.EventResponse(commandId, evt);
            return new ApiResponse(config.Url, blocking, response);
        }

        public static IApiResponse GenerateError(ICommand command, Exception ex, bool blocking = true)
        {
            var message = ex.GetFullMessage();
            // Only a BankingException supplies its own ErrorCode. Every other exception type gets
            // the code "Unknown", while the message still comes from the full exception.
            var code = ex is BankingException ? (ex as BankingException).ErrorCode : "Unknown";
            var response = new Implementation.Responses.Types.ErrorResponse(command.Identification, code, message);
            return new ApiResponse(command.UserConfig.Url, blocking, response);
        }

        public static IApiResponse GenerateCompleted(IUserConfig config, Guid commandId, bool blocking = true)
        {
            var response = new Implementation.Responses.Types.CompletedResponse(commandId);
            return new ApiResponse(config.Url, blocking, response);
        }

        public static IApiResponse GenerateDispose(ICommand command)
        {
            var response = new Implementation.Responses.Types.DisposeResponse(command.Identification);
            return new ApiResponse(command.UserConfig.Url, true, response);
        }

        public static IApiResponse GenerateRetry(ICommand command, Exception ex)
        {
            // The retry response keeps the exception object itself rather than a code and message
            // pair.
            var response = new Implementation.Responses.Types.RetryResponse(command.Identification, ex);
            return new ApiResponse(command.UserConfig.Url, true, response);
        }
    }
}
