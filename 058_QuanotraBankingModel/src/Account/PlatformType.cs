namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The type of a financial institution's platform used to transmit financial data.
    /// </summary>
    public enum PlatformType
    {
        /// <summary>
        /// A platform reserved for Ebics standard certification tests.
        /// </summary>
        IsoTest,

        /// <summary>
        /// A production platform dedicated to real transactions.
        /// </summary>
        Production,

        /// <summary>
        /// An integration platform dedicated to SAP certification tests.
        /// </summary>
        Integration
    }
}
