namespace Quanotra.Pain.Generator.CreditTransfer
{
    using Quanotra.Pain.Generator.Tools;

    /// <summary>
    /// Clearing system of a bank code, written as ClrSysId/Cd (e.g. "CHBCC" for Swiss clearing
    /// numbers).
    /// </summary>
    public sealed class BankCodeType
    {
        public BankCodeType(SwiftString1To35 code)
        {
            this.code = code;
        }

        public SwiftString1To35 Code
        {
            get
            {
                return this.code;
            }
        }

        private readonly SwiftString1To35 code;
    }
}
