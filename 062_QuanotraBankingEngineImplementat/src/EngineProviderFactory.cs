/*
 * Creates an EngineProvider for a user configuration; onEvent defaults to null, which drops the
 * events the provider and its settings emit, and database logging defaults to off.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.EventStore.Events;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Engine.Implementation
{
    internal class EngineProviderFactory : IEngineProviderFactory
    {
        public IEngineProvider Create(IUserConfig config, Action<IDomainEvent, string, Dictionary<string, string>>? onEvent = null, bool logDatabase = false)
        {
            return new EngineProvider(config, onEvent, logDatabase);
        }
    }
}
