/*
 * Declares a contract that takes string arguments plus install and uninstall callbacks, returning
 * a boolean result.
 */
using System;

namespace Quanotra.Banking.Base.Core
{
    public interface IUpdater
    {
        bool Handle(string[] args, Action install, Action uninstall);
    }
}
