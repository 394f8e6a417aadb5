/*
 * Wires an API provider's certificate checks into SignalR client connection options, for both the
 * WebSocket transport and the HTTP message handler.
 */
using Quanotra.Net.Utilities;
using Microsoft.AspNetCore.Http.Connections.Client;
using System;
using System.Net.Http;

namespace Quanotra.Net.Utilities
{
    public static class ApiProviderExtensions
    {
        /// <summary>
        /// Both arguments are required. The provider's callback properties are read when the
        /// lambdas run, not at this call.
        /// </summary>
        public static void ConfigureCertificateValidation(this HttpConnectionOptions options, IApiProvider apiProvider)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }
            if (apiProvider == null)
            {
                throw new ArgumentNullException(nameof(apiProvider));
            }

            // This replaces any WebSocket configuration callback set earlier on these options
            // instead of chaining to it.
            options.WebSocketConfiguration = conf =>
            {
                conf.RemoteCertificateValidationCallback = apiProvider.RemoteCertificateValidationCallback;
            };

            // The handler passed in keeps its settings and gets the certificate check; a new
            // HttpClientHandler is returned only when the handler passed in is not one.
            options.HttpMessageHandlerFactory = handler =>
            {
                if (handler is HttpClientHandler clientHandler)
                {
                    clientHandler.ServerCertificateCustomValidationCallback = apiProvider.ServerCertificateValidationCallback;
                    return clientHandler;
                }
                return new HttpClientHandler()
                {
                    ServerCertificateCustomValidationCallback = apiProvider.ServerCertificateValidationCallback
                };
            };
        }
    }
}
