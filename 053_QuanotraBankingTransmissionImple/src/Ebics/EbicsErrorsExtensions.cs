/*
 * Turns exceptions raised during an EBICS exchange into the program's transmission, login and
 * operation exceptions. Handle on Exception dispatches by type. EBICS errors are mapped by their
 * return code, or by their HTTP message text when there is no code. An AggregateException is
 * unwrapped to its first inner exception and handled again, and HTTP failures and cancellations
 * become TransmissionException. Nearly every path ends in a throw; return code 090005 is only
 * logged, so a caller must expect Handle to return normally in that case.
 */
using System.Net.Http;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Storage.Log;
using Quanotra.Banking.Transmission.Communication;
using Quanotra.Banking.Transmission.Exceptions;
using Quanotra.Ebics.Core.Exceptions;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Quanotra.Banking.Transmission.Implementation.Ebics
{
    static class EbicsErrorsExtensions
    {
        /// <summary>
        /// Called with a caught exception and rethrows a mapped one. Example: an AggregateException
        /// holding an EbicsException with code 091003 ends as EbicsOperationException with
        /// UnknownUser.
        /// </summary>
        public static void Handle(this Exception ex, IUserConfig config)
        {
            if (ex is EbicsException)
            {
                (ex as EbicsException).Handle(config);
            }
            else if (ex is AggregateException)
            {
                (ex as AggregateException).Handle(config);
            }
            else if (ex is HttpRequestException)
            {
                throw new TransmissionException("No internet connection", TransmissionException.Errors.MissingConnection, ex);
            }
            else if (ex is TaskCanceledException)
            {
                throw new TransmissionException("Request expired", TransmissionException.Errors.RequestExpired, ex);
            }
            else
            {
                throw ex;
            }
        }

        static private void Handle(this EbicsException ex, IUserConfig config)
        {
            // Without a return code the error came from the HTTP exchange, so only the message
            // text can tell Forbidden and ServiceUnavailable apart. Anything else surfaces as the
            // inner exception if there is one, otherwise as the EBICS exception itself.
            if (ex.ReturnCode == null)
            {
                if (ex.IsWrongHttpCode("Forbidden"))
                {
                    throw new EbicsOperationException("IP address is unauthorized", EbicsOperationException.Errors.UnauthorizedIPAddress);
                }
                if (ex.IsWrongHttpCode("ServiceUnavailable"))
                {
                    throw new EbicsOperationException("The server is currently unavailable, please try again later", EbicsOperationException.Errors.ServerCurrentlyUnavailable);
                }
                if (ex.InnerException != null)
                {
                    throw ex.InnerException;
                }
                throw ex;
            }

            switch (ex.ReturnCode.Code)
            {
                // Only 061001 becomes a LoginException that keeps the EBICS exception as inner;
                // the other mapped codes throw without it.
                case "061001":
                    throw new LoginException("The signature is invalid", ex);
                case "061099":
                    throw new EbicsOperationException("The server encountered an internal error", EbicsOperationException.Errors.InternalServerError);
                case "091002":
                case "091004":
                    throw new EbicsOperationException("Invalid user or user state", EbicsOperationException.Errors.InvalidUserOrState);
                case "091003":
                    throw new EbicsOperationException("Unknown user", EbicsOperationException.Errors.UnknownUser);
                case "091103":
                    throw new EbicsOperationException("The server and client clocks do not match", EbicsOperationException.Errors.ClientServerClockMissmatch);
                case "091116":
                    throw new EbicsOperationException("The server is currently busy, please try again later", EbicsOperationException.Errors.ServerCurrentlyBusy);
                case "091120":
                    throw new EbicsOperationException("Unknown partner", EbicsOperationException.Errors.UnknownPartner);
                case "090003":
                case "090006":
                case "091005":
                case "091006":
                    throw new UnauthorizedOperationException("Unauthorized operation");
                case "090005":
                    // Treated as an empty result rather than an error: it is logged and Handle
                    // returns normally.
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Tranmission::EbicsErrors - No data is available");
                    return;
                default:
                    // Unmapped codes are logged with their symbolic name and code, and thrown as
                    // InvalidCode with the same message.
                    string message = string.Format(CultureInfo.InvariantCulture, "Received Ebics error code {0} ({1})", ex.ReturnCode.SymbolicName, ex.ReturnCode.Code);
                    InterfaceProvider.Provide<ILogger>().WriteLine(config, "Tranmission::EbicsErrors - {0}", message);
                    throw new EbicsOperationException(message, EbicsOperationException.Errors.InvalidCode, ex);
            }
        }

        static private void Handle(this AggregateException ex, IUserConfig config)
        {
            // Only the first inner exception is handled and the rest are ignored. With none at all
            // nothing is thrown, so Handle returns; a nested AggregateException goes through the
            // same dispatch again.
            if (ex.InnerExceptions.Count() > 0)
            {
                ex.InnerExceptions.First().Handle(config);
            }
        }

        /// <summary>
        /// Compares the whole message exactly in either language, e.g. "Wrong returned HTTP code:
        /// $Forbidden"; any other wording returns false.
        /// </summary>
        static private bool IsWrongHttpCode(this EbicsException ex, string httpCode)
        {
            // Server retourn code is en-US or fr-CH depending on config
            return (ex.Message == "Wrong returned HTTP code: $" + httpCode) || (ex.Message == "Code de retour HTTP erroné: $" + httpCode);
        }
    }
}
