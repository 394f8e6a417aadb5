using Quanotra.Net.Utilities;

namespace Quanotra.Auth.Policies
{
    /// <summary>
    /// A rule attached to a credential that may disable it; stored in JSON with its runtime type id (UserCredentialPolicyConverter).
    /// </summary>
    public interface IUserCredentialPolicy
    {
        bool IsEnabled();
    }

    public interface IUserCredentialPolicyFactory
    {
        IUserCredentialPolicy Create(IUnixClock unixClock);
    }
}
