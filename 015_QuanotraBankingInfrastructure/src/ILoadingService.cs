/*
 * Load and Reload for a user config, each reporting progress as observable doubles.
 */
using System;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Infrastructure;

public interface ILoadingService
{
    IObservable<double> Load(IUserConfig config);

    IObservable<double> Reload(IUserConfig config, Exception ex);
}
