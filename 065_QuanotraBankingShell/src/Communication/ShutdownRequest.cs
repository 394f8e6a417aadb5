/*
 * Immutable holder for a single URL, set once through the constructor and exposed read-only as
 * Url.
 */
using System;
using Quanotra.Banking.Base;
using Quanotra.Banking.Shell.Backend;
using Quanotra.Banking.Base.Json;

using Newtonsoft.Json;



namespace Quanotra.Banking.Shell.Communication
{
    internal class ShutdownRequest
    {
        public ShutdownRequest(string url)
        {
            this.Url = url;
        }
        
        public String Url { get; }
    }
}
