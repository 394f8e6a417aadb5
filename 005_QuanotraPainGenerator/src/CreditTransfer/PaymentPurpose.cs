namespace Quanotra.Pain.Generator.CreditTransfer
{

    // Code list in pain 001 "ExternalCategoryPurpose1Code"
    public enum PaymentPurpose
    {
        /// <summary>
        /// Written as both category purpose and purpose code.
        /// </summary>
        Salary,
        Pension
    }

}
