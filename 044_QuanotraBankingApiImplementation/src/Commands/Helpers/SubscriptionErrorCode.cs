namespace Quanotra.Banking.Api.Implementation.Commands.Helpers
{
    /// <summary>
    /// Why a subscription state could not be established.
    /// </summary>
    internal enum SubscriptionErrorCode
    {
        None,
        MissingLicense,
        UnavailableInternetConnection,
    }
}
