/*
 * Builds an IEngineProvider for one IUserConfig; onEvent defaults to null and logDatabase to
 * false.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.EventStore.Events;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Engine
{
    public interface IEngineProviderFactory
    {
        IEngineProvider Create(IUserConfig config, Action<IDomainEvent, string, Dictionary<string, string>> onEvent = null, bool logDatabase = false);
    }
}
