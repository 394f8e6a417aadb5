/*
 * Sends one HTTP POST with HttpWebRequest and returns the whole response body as bytes when the
 * server answers 200 or 202. A 404 becomes a blocked-service EFinanceException, and other network
 * failures and cancellations become TransmissionException. Two cases are retried once by calling
 * PostAsync again: a 302 with a Location header is posted to that address with redirects disabled,
 * and a TLS authentication failure is repeated with TLS 1.2 forced. Forcing TLS 1.2 changes
 * process-wide ServicePointManager settings, which are saved first and restored in finally. One
 * shared instance is reached through Instance.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage.Log;
using Quanotra.Banking.Transmission.Communication;
using Quanotra.Banking.Transmission.Exceptions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Banking.Transmission.Implementation.PostFinance
{
  internal class RequestSubmitter
    {
        /// <summary>
        /// Callers in EFinanceTransmitter pass neither timeout nor the two flags; allowRedirect and
        /// forceTLS_1_2 are changed only by the retry calls below.
        /// </summary>
        public async Task<byte[]> PostAsync(IUserConfig config, string url, string contentType, byte[] postData, CancellationToken token, int timeout = -1, bool allowRedirect = true, bool forceTLS_1_2 = false)
        {
            // These settings apply to the whole process, so they are captured before any change
            // and put back in finally.
            var defaultSecurityProtocol = ServicePointManager.SecurityProtocol;
            var defaultExpect100Continue = System.Net.ServicePointManager.Expect100Continue;
            var defaultDefaultConnectionLimit = ServicePointManager.DefaultConnectionLimit;
            try
            {
                if (forceTLS_1_2)
                {
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    ServicePointManager.DefaultConnectionLimit = 9999;
                }

                Uri uri = new Uri(url);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);

                request.Method = "POST";
                // Each post opens its own connection: an idle kept-alive one may be closed by the
                // server just as it is reused, and the post then fails.
                request.KeepAlive = false;

                // A timeout of zero or less keeps the default; the value applies to the whole
                // request and to each read and write.
                if (timeout > 0)
                {
                    request.Timeout = timeout;
                    request.ReadWriteTimeout = timeout;
                }

                request.ContentType = contentType;
                // The body length is declared up front from postData, which is then written whole
                // to the request stream.
                request.Headers[HttpRequestHeader.ContentLength] = postData.Length.ToString();

                Base.InterfaceProvider.Provide<ILogger>().WriteLine(config, "Transmission::EFinanceSubmitter - Sending post request to url {0}", url);

                // Cancelling the token aborts the request, so a pending write or a pending wait
                // for the response ends with an exception.
                var tokenSub = token.Register(() => { request.Abort(); });
                using (Stream writeStream = await request.GetRequestStreamAsync())
                {
                    await writeStream.WriteAsync(postData, 0, postData.Length);
                }

                using (HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync())
                {
                    // Any other status that reaches here throws InvalidOperationException, which
                    // neither catch block below handles, so it reaches the caller unchanged.
                    if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Accepted)
                    {
                        using (StreamReader readStream = new StreamReader(response.GetResponseStream()))
                        {
                            using (MemoryStream mStream = new MemoryStream())
                            {
                                // Copies the raw bytes from the base stream; the StreamReader
                                // decodes nothing, so the caller chooses the text encoding.
                                readStream.BaseStream.CopyTo(mStream);
                                return mStream.ToArray();
                            }
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "The server rejected the request with status code {0}", response.StatusCode));
                    }
                }
            }
            catch (WebException ex)
            {
                // A ProtocolError carries the server's error response, and its status code selects
                // the case below.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    var response = ex.Response as HttpWebResponse;
                    if (response != null)
                    {
                        if ((response.StatusCode == HttpStatusCode.Found || response.StatusCode == HttpStatusCode.Found) && allowRedirect)
                        {
                            string tryAgainUrl = response.Headers?.Get("Location");
                            if (!string.IsNullOrWhiteSpace(tryAgainUrl))
                            {
                                Base.InterfaceProvider.Provide<ILogger>().WriteLine(config, "Transmission::EFinanceSubmitter - Trying redirect post request");
                                // allowRedirect is false on this call, so a second 302 is not
                                // followed and ends in the rethrow below.
                                return await PostAsync(config, tryAgainUrl, contentType, postData, token, timeout, allowRedirect: false);
                            }
                            else
                            {
                                Base.InterfaceProvider.Provide<ILogger>().WriteLine(config, "Transmission::EFinanceSubmitter - Received Found/Redirect (302) status code, but no Location header found");
                            }
                        }
                        else if (response.StatusCode == HttpStatusCode.NotFound)
                        {
                            throw new EFinanceException("The service is currently unavailable (http code NotFound)", EFinanceException.Errors.ServiceBlocked);
                        }
                    }

                    // Protocol errors not handled above, including a 302 without a Location
                    // header, are rethrown.
                    throw ex;
                }
                else if (ex.InnerException is HttpRequestException && (ex.InnerException as HttpRequestException).InnerException is AuthenticationException)
                {
                    if (!forceTLS_1_2)
                    {
                        Base.InterfaceProvider.Provide<ILogger>().WriteLine(config, "Transmission::EFinanceSubmitter - Trying send request forcing TLS 1.2");
                        // Retries the same URL once with TLS 1.2 forced; if that also fails
                        // authentication, the else branch throws.
                        return await PostAsync(config, url, contentType, postData, token, timeout, allowRedirect, true);
                    }
                    else
                    {
                        throw new EFinanceException("An authentication error occurred while sending the request", EFinanceException.Errors.CommunicationError, ex);
                    }
                }
                else
                {
                    // Every remaining WebException status is reported as a missing connection.
                    throw new TransmissionException("No internet connection", TransmissionException.Errors.MissingConnection, ex);
                }
            }
            catch (TaskCanceledException ex)
            {
                throw new TransmissionException("Request expired", TransmissionException.Errors.RequestExpired, ex);
            }
            finally
            {
                // Only the call that forced TLS 1.2 restores the settings, so a redirect retry
                // made inside it still runs with them forced.
                if (forceTLS_1_2)
                {
                    System.Net.ServicePointManager.Expect100Continue = defaultExpect100Continue;
                    ServicePointManager.SecurityProtocol = defaultSecurityProtocol;
                    ServicePointManager.DefaultConnectionLimit = defaultDefaultConnectionLimit;
                }
            }
        }

        static private RequestSubmitter instance;
        /// <summary>
        /// Created on first read and reused afterward; the constructor is private, so this is the
        /// only way to get an instance.
        /// </summary>
        public static RequestSubmitter Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RequestSubmitter();
                }
                return instance;
            }
        }

        private RequestSubmitter()
        {}
    }
}
