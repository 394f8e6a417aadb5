/*
 * Creates an Infrastructure for a config and status callback; creating it locks that data path.
 */
using System;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Infrastructure.Implementation
{
    internal class InfrastructureFactory : IInfrastructureFactory
    {
        public IInfrastructure Create(IUserConfig config, Action<string> setStatusFunc)
        {
            return new Infrastructure(config, setStatusFunc);
        }
    }
}
