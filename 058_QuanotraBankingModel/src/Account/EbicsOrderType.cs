namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// An official EBICS order type.
    /// </summary>
    public enum EbicsOrderType
    {
        /// <summary>
        /// Perform a payment credit transfer in DTA format.
        /// The result is an Account Statement (camt.053.x).
        /// </summary>
        Dta_CreditTransfer,

        /// <summary>
        /// Perform a payment credit transfer in pain.001.x format.
        /// The result is a Payment Status Report (pain.002.x).
        /// </summary>
        Pain001_CreditTransfer,

        /// <summary>
        /// Perform a direct debit submission in pain.008.x format.
        /// The result is a Senders report (pain.002.x).
        /// </summary>
        Pain008_CreditTransfer,

        /// <summary>
        /// Eexecute the H005 order type to download the 
        /// Payment Status Report (pain.002.x).
        /// </summary>
        Pain002_StatusReport,

        /// <summary>
        /// Execute the C53 order type to download the 
        /// Account Report (camt.052.x).
        /// </summary>
        Camt052_AccountReport,

        /// <summary>
        /// Execute the C53 order type to download the 
        /// Account Statement (camt.053.x).
        /// </summary>
        Camt053_Statement,

        /// <summary>
        /// Execute the C54 order type to download the 
        /// Direct Debit Notifications (camt.054.x).
        /// </summary>
        Camt054_Notification,

        /// <summary>
        /// Execute the Z01 order type to download the 
        /// Debit and Credit Notifications (pain.002.x) 
        /// in V11 format.
        /// </summary>
        V11_Bvr,

        /// <summary>
        /// Send and download financial confirmation vouchers.
        /// </summary>
        PDF_EDocument,

        /// <summary>
        /// Execute the Z01 order type to download several
        /// kind EBICS files in the same archive.
        /// Depecrated, throws an exception.
        /// </summary>
        Archive_AllPaymentResults,

        /// <summary>
        /// Verification of payee (VOP): an extension order type, kept apart in
        /// AdditionalSupportedOrderTypes.
        /// </summary>
        VOP,

        /// <summary>
        /// The YCW extension order type, kept apart in AdditionalSupportedOrderTypes.
        /// </summary>
        YCW
    }

    /// <summary>
    /// Does the bank suport a specific EBICS order type?
    /// </summary>
    public enum EbicsOrderTypeBankSupport
    {
        /// <summary>
        /// Not supported to send nor receive.
        /// </summary>
        No,

        /// <summary>
        /// Is supported.
        /// </summary>
        Yes,

        /// <summary>
        /// Option is optional.
        /// </summary>
        Optional
    }
}
