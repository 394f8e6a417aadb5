/*
 * Reads the ERROR_NUMB and ERROR_MSG values under HEADER in an e-finance reply and throws a
 * matching exception for every status except Ok. The number is parsed into ResponseStatuses, and a
 * missing number or one that fails to parse is also an error. For a blocked service, communication
 * errors, parse failures, a missing status and unsupported statuses, the full reply is logged
 * before the throw. Processing errors, expired sessions and wrong passcodes are thrown without
 * logging.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage.Log;
using Quanotra.Banking.Transmission.Exceptions;
using System;
using System.Globalization;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
    public class ResponseStatusChecker
    {
        /// <summary>
        /// The ERROR_NUMB text is turned into one of these names by ToEnum.
        /// </summary>
        internal enum ResponseStatuses
        {
            Ok,
            Blocked,
            TemporaryBlocked,
            CommunicationError,
            ProcessingError,
            SessionExpired,
            IncorrectPasscode
        }
        
        public void CheckResponseStatus(IUserConfig config, string response)
        {
            var errNo = DataExtractor.Instance.ExtractTextElement(response, "HEADER", "ERROR_NUMB");
            var errMsg = DataExtractor.Instance.ExtractTextElement(response, "HEADER", "ERROR_MSG");
            // A reply without ERROR_NUMB is never taken as success.
            if (errNo != null)
            {
                ResponseStatuses errNoParsed;
                string errMsgParsed;
                try
                {
                    errNoParsed = errNo.ToEnum<ResponseStatuses>();
                    // A missing message becomes empty, so the formatted errors below never print a
                    // null.
                    errMsgParsed = errMsg ?? "";
                }
                catch (Exception ex)
                {
                    LogResponse(config, response);
                    throw new EFinanceException(string.Format(CultureInfo.InvariantCulture, "Problem parsing the status code {0}", errNo), EFinanceException.Errors.InvalidStatusCode, ex);
                }

                switch (errNoParsed)
                {
                    case ResponseStatuses.Ok:
                        return;
                    case ResponseStatuses.Blocked:
                    case ResponseStatuses.TemporaryBlocked:
                        LogResponse(config, response);
                        throw new EFinanceException("The service is currently blocked", EFinanceException.Errors.ServiceBlocked);
                    case ResponseStatuses.CommunicationError:
                        LogResponse(config, response);
                        throw new EFinanceException(string.Format(CultureInfo.InvariantCulture, "An error occurred during the request processing: {0}", errMsgParsed), EFinanceException.Errors.CommunicationError);
                    case ResponseStatuses.ProcessingError:
                        throw new EFinanceException(string.Format(CultureInfo.InvariantCulture, "The user in unauthorized to execute the operation: {0}", errMsgParsed), EFinanceException.Errors.UnauthorizedUser);
                    case ResponseStatuses.SessionExpired:
                        // Expired sessions and wrong passcodes throw their own exception types
                        // rather than EFinanceException.
                        throw new SessionExpiredException("The session has expired");
                    case ResponseStatuses.IncorrectPasscode:
                        throw new LoginException("The passcode is incorrect");
                    default:
                        LogResponse(config, response);
                        throw new EFinanceException(string.Format(CultureInfo.InvariantCulture, "The status code {0} is not supported", errNoParsed), EFinanceException.Errors.UnsupportedStatusCode);
                }
            }
            else
            {
                LogResponse(config, response);
                throw new EFinanceException("Could not find any status code", EFinanceException.Errors.StatusCodeNotFound);
            }
        }

        /// <summary>
        /// Writes a fixed header line, then the full reply as a second log entry.
        /// </summary>
        private void LogResponse(IUserConfig config, string response)
        {
            InterfaceProvider.Provide<ILogger>().WriteLine(config, "Transmission::ResponseStatusChecker - The server underwent an unkown error. The server response is: ");
            InterfaceProvider.Provide<ILogger>().WriteLine(config, response);
        }

        static private ResponseStatusChecker instance;
        /// <summary>
        /// Created on first read and reused; the private constructor leaves this as the only way to
        /// get an instance.
        /// </summary>
        public static ResponseStatusChecker Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ResponseStatusChecker();
                }
                return instance;
            }
        }

        private ResponseStatusChecker()
        {}
    }
}
