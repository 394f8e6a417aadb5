/*
 * EnsureCorrectVersion returns nothing, while Migrate reports progress through an observable
 * double sequence.
 */
using System;
using Quanotra.Banking.Base.Config;

namespace Quanotra.Banking.Infrastructure;

public interface IMigrationService
{
    void EnsureCorrectVersion(IUserConfig config);

    IObservable<double> Migrate(IUserConfig config);
}
