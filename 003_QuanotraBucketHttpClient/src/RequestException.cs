/*
 * An exception holding a message plus either a file name or an HTTP status code, depending on
 * which constructor is used, with the other left at its default, and a CustomMessage flag that
 * defaults to true.
 */
using System;
using System.Net;

namespace Quanotra.Bucket.HttpClient
{
    public class RequestException : Exception
    {
        /// <summary>
        /// Exception's constructor
        /// </summary>
        public RequestException(string message, string fileName, bool customMessage = true) : base(message)
        {
            FileName = fileName;
            CustomMessage = customMessage;
        }

        public RequestException(string message, HttpStatusCode statusCode, bool customMessage = true) : base(message)
        {
            StatusCode = statusCode;
            CustomMessage = customMessage;
        }

        public HttpStatusCode StatusCode { get; set; }
        public string FileName { get; set; }
        public bool CustomMessage { get; set; }
    }
}
