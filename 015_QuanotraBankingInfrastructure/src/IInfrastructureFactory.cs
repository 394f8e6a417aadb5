/*
 * Builds an IInfrastructure from a user config and a status-text callback.
 */
using System;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Infrastructure;

public interface IInfrastructureFactory
{
    IInfrastructure Create(IUserConfig config, Action<string> setStatusFunc);
}
