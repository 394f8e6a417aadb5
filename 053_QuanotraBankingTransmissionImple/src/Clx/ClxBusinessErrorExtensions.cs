/*
 * Turns a CLX REST error body into a thrown ClxException with code UnknownBusinessError. The bytes
 * are read as UTF-8, deserialized into ClxRestErrorResponse, and the fields are formatted into one
 * message. The method always throws, so its tuple result is never produced.
 */
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Transmission.Exceptions;
using Newtonsoft.Json;
using System;
using System.Globalization;

namespace Quanotra.Banking.Transmission.Implementation.Clx
{
    internal static class ClxBusinessErrorExtensions
    {

        public static Tuple<ClxLoginSession, byte[]> HandleBusinessError(this ClxLoginSession session, byte[] errorContent)
        {
            var businessError = JsonConvert.DeserializeObject<ClxRestErrorResponse>(errorContent.ToUTF8String());

            // Layout example: message "Denied", developer message "Bad IBAN", code "E1" and no
            // status give "Denied\nBad IBAN (E1, )".
            throw new ClxException(
                    string.Format(CultureInfo.InvariantCulture, "{0}\n{1} ({2}, {3})",
                                    businessError.message,
                                    businessError.developerMessage,
                                    businessError.code,
                                    businessError.status.HasValue ? businessError.status.Value.ToString(CultureInfo.InvariantCulture) : ""),
                    ClxException.Errors.UnknownBusinessError,
                    null);
        }

    }
}
