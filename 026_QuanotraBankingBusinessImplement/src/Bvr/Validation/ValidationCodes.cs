namespace Quanotra.Banking.Business.Implementation.Bvr.Validation
{
    /// <summary>
    /// BVR checks: no BVR account for the client number, or a reference without the account's prefix.
    /// </summary>
    public enum ValidationWarningCodes
    {
        MissingBvrAccount,
        ReferencePrefix
    }
}
