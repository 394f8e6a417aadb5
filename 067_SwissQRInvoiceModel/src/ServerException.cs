/*
 * An exception with an error code and extra information that can be written as JSON. ToJson
 * includes the messages of the whole inner-exception chain through FullMessage, plus the stack
 * trace, which is null until the exception has been thrown and is then left out by the
 * null-ignoring settings.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SwissQRInvoice.Model
{
    public sealed class ServerException : Exception
    {
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            NullValueHandling = NullValueHandling.Ignore,
            Converters = new List<JsonConverter>
            {
                new StringEnumConverter(),
            },
        };

        public ServerException(string message, string errorCode, string additionalInformation = null, Exception innerException = null)
            : base(message, innerException)
        {
            ErrorCode = errorCode;
            // Null is stored as an empty string, so AdditionalInformation always appears in the
            // JSON.
            AdditionalInformation = additionalInformation ?? "";
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(new
            {
                ErrorCode = ErrorCode,
                AdditionalInformation = AdditionalInformation,
                Message = this.FullMessage(),
                StackTrace = StackTrace,
            }, JsonSettings);
        }

        public string ErrorCode { get; }

        public string AdditionalInformation { get; }

        /// <summary>
        /// Wraps any exception under the code "UnknownError", keeping it as the inner exception so
        /// its messages appear in ToJson.
        /// </summary>
        public static ServerException Unknown(Exception ex)
        {
            return new ServerException("Unknown error", "UnknownError", innerException: ex);
        }
    }
}
