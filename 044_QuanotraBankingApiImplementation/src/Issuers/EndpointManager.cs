/*
 * Tracks which IP:port endpoints currently use one issuer and tells the caller when none remain.
 * SignalCommand reduces each non-redirected command's URL to an IP:port key and adds or removes it
 * depending on the command type. It returns true once the list is empty, signalling that the
 * issuer can be disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Api.Implementation.Issuers
{
    sealed class EndpointManager
    {
        private readonly List<string> Endpoints;
        private readonly Regex UrlPattern = new Regex(@"^http://([0-9|:|\.]+?)/.*$");
        private readonly string Issuer;

        public EndpointManager(string issuer)
        {
            this.Issuer = issuer;
            this.Endpoints = new List<string>();
        }

        public void Dispose()
        {
            this.Endpoints.Clear();
        }

#pragma warning disable S3776 // Add or subtract endpoints for an issuer.
        public bool SignalCommand(Api.Commands.ICommand command)
        {
            try
            {
                if (command.Context?.Redirected.ToValue() != true)
                {
                    var key = this.ExtractKeyFromUrl(command.UserConfig.Url);

                    // Only the two remove command types drop the key; every other type adds it
                    // once.
                    if (command.Type != Api.Commands.CommandType.RemoveEndpoint && command.Type != Api.Commands.CommandType.RemoveBroadcastEndpoint)
                    {
                        if (!this.Endpoints.Contains(key))
                        {
                            InterfaceProvider.Provide<ILogger>().WriteLine(command.UserConfig, "Adding endpoint {0}", key);
                            this.Endpoints.Add(key);
                        }
                    }
                    else
                    {
                        if (this.Endpoints.Contains(key))
                        {
                            InterfaceProvider.Provide<ILogger>().WriteLine(command.UserConfig, "Removing endpoint {0}", key);
                            this.Endpoints.Remove(key);
                        }
                    }

                    //  If no more endpoints are handling the issuer, flush it.
                    if (!this.Endpoints.Any())
                    {
                        InterfaceProvider.Provide<ILogger>().WriteGlobal("All endpoints have unloaded, disposing issuer {0}", this.Issuer);
                        // True follows any non-redirected command that leaves no key, e.g. the
                        // last endpoint sending RemoveEndpoint. Redirected commands and exceptions
                        // always fall through to false.
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Error handling endpoints for command {0}", command.Type);
            }

            return false;
        }

        private string ExtractKeyFromUrl(string url)
        {
            //  Extract STRING IP:PORT from URL http://IPV4:PORT/root
            return this.UrlPattern.Match(url).Groups[1].Value;
        }
    }
}
