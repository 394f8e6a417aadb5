/*
 * Middleware that writes trace lines tagged with the request path on entry, just before response
 * headers go out, and after the response completes, then hands the request on unchanged.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace Quanotra.Banking.Shell.Backend
{
    public class DebuggingMiddleware
    {
        private readonly RequestDelegate _next;

       
        
        public DebuggingMiddleware(RequestDelegate next)
        {
            Trace.WriteLine("DebuggingMiddleware created");
            _next = next;
        }

        public async Task Invoke(HttpContext httpContext)
        {
            var pathString = httpContext.Request.Path;
            Trace.WriteLine($"{pathString.Value}: Invoked");

            // Registered before calling the next delegate, because OnStarting callbacks can't be
            // added once the response has started.
            httpContext.Response.OnStarting(() =>
            {
                Trace.WriteLine($"{httpContext.Request.Path.Value}: OnStarting");
                return Task.CompletedTask;
            });

            httpContext.Response.OnCompleted(() =>
            {
                Trace.WriteLine($"{httpContext.Request.Path.Value}: OnCompleted");
                return Task.CompletedTask;
            });

            await _next(httpContext);
        }
    }
}
