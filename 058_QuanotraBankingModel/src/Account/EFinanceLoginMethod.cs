namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// Method used to login into PostFinance E-Finance tool.
    /// </summary>
    public enum EFinanceLoginMethod
    {
        /// <summary>
        /// Login using PostFinance Id.
        /// </summary>
        PostFinanceId,

        /// <summary>
        /// Login using Mobile Id.
        /// </summary>
        MobileId,

        /// <summary>
        /// Login using PostFinance App.
        /// </summary>
        PostFinanceApp
    }
}
