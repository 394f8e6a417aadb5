/*
 * Shared request pipeline for the HTTP endpoints. It reads the body, decrypting it when a security
 * configuration is set, rejects blank or unparsable input with 400, checks authorization with 401
 * and then awaits the supplied dispatch function. Callers supply the parse, authorize and dispatch
 * steps, so one routine serves commands, queries, aborts, shutdowns and problem simulation. Any
 * later exception becomes a 500 whose body holds the message and stack trace.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Quanotra.Banking.Api;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Shell.Communication;
using Microsoft.AspNetCore.Http;

namespace Quanotra.Banking.Shell.Backend
{
    internal class HttpDispatchHelper
    {
        public static HttpDispatchHelper Instance
        {
            get
            {
                if (HttpDispatchHelper.instance is null)
                {
                    HttpDispatchHelper.instance = new HttpDispatchHelper();
                }

                return HttpDispatchHelper.instance;
            }
        }

        public async Task DispatchRequest<T>(
            string requestName,
            HttpContext context,
            Func<string, T> parseDataFunc,
            Func<T, bool> isAuthorizedFunc,
            Func<T, Task> dispatchFunc)
        {
            // Declared outside the try so the outer catch can log whatever body was read, or an
            // empty string if reading failed first.
            string requestData = "";
            T request = default;

            try
            {
                // Any failure while reading, not only while decrypting, is answered with 400 and
                // the same message.
                try
                {
                    if (ProgramOptions.Instance.SecurityInfo is not null)
                    {
                        using (var ms = new MemoryStream())
                        {
                            // Synchronous copy; it relies on AllowSynchronousIO being on in the
                            // Kestrel options.
                            context.Request.Body.CopyTo(ms);
                            requestData = this.Encrypter.DecryptBytes(ms.ToArray(), ProgramOptions.Instance.SecurityInfo);
                        }
                    }
                    else
                    {
                        requestData = new StreamReader(context.Request.Body).ReadToEnd();
                    }
                }
                catch (Exception)
                {
                    context.Response.StatusCode = 400;
                    await context.Response.WriteAsync("Cannot decrypt request.");
                    return;
                }

                if (string.IsNullOrWhiteSpace(requestData))
                {
                    context.Response.StatusCode = 400;
                    await context.Response.WriteAsync("Request is empty.");
                    return;
                }

                request = parseDataFunc(requestData);

                // The parse delegates mark an unusable body by returning null; an exception they
                // throw goes to the outer catch and gives 500 instead.
                if (request is null)
                {
                    context.Response.StatusCode = 400;
                    await context.Response.WriteAsync("Request could not be parsed.");
                    return;
                }

                // Logging comes after parsing but before authorization, so requests that are
                // parsed and then rejected are recorded too.
                if (ProgramOptions.Instance.LogCommunication)
                {
                    NetworkLogger.Instance.WriteLine("RECEIVED {0}: {1}", requestName.ToUpper(), requestData);
                }

                if (isAuthorizedFunc(request) == false)
                {
                    context.Response.StatusCode = 401;
                    await context.Response.WriteAsync("Unauthorized to send request. The Instance Id is not valid.");
                    return;
                }

                // No status is set on success, so the response keeps ASP.NET Core's default of 200
                // unless dispatchFunc changes it.
                await dispatchFunc(request);
                if (ProgramOptions.Instance.LogCommunication)
                {
                    NetworkLogger.Instance.WriteLine("Sending http code OK");
                }
            }
            catch (Exception ex)
            {
                if (ProgramOptions.Instance.LogCommunication)
                {
                    NetworkLogger.Instance.WriteLine("Could not process the received {0}:", requestName);
                    NetworkLogger.Instance.WriteLine("{0}", requestData);
                    NetworkLogger.Instance.WriteLine("Error:");
                    NetworkLogger.Instance.WriteLine("{0}", ex.GetFullMessage() + Environment.NewLine + ex.StackTrace);
                }

                context.Response.StatusCode = 500;
                await context.Response.WriteAsync(ex.GetFullMessage() + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// The encryption service is resolved once, when the singleton is first created.
        /// </summary>
        private HttpDispatchHelper()
        {
            this.Encrypter = InterfaceProvider.Provide<ISymmetricEncryption>();
        }

        private static HttpDispatchHelper instance;
        private ISymmetricEncryption Encrypter;
    }
}
