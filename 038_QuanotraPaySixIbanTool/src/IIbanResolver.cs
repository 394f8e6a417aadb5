namespace Quanotra.Pay.SixIbanTool
{
    /// <summary>
    /// Converts accounts to IBANs and looks banks up; BankRegistry is the implementation.
    /// </summary>
    public interface IIbanResolver
    {
        IbanResolution Resolve(string account, string complement);

        IBankEntry ResolveBankByPC(string bankPC);

        IbanResolution GetBankUpdates(string iid, int formatVersion);
    }
}
