namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The possible field names for a matching leaf
    /// </summary>
    public enum RuleMatcherFieldName
    {
        /// <summary>
        /// The other party name
        /// </summary>
        OtherPartyName,
        /// <summary>
        /// The other party bank account (BIC/IBAN)
        /// </summary>
        OtherPartyAccount,
        /// <summary>
        /// The transaction communication
        /// </summary>
        Communication,
        /// <summary>
        /// The transaction additional info
        /// </summary>
        AdditionalInformation,
        /// <summary>
        /// The transaction amount
        /// </summary>
        Amount,
        /// <summary>
        /// The transaction currency
        /// </summary>
        Currency,
        /// <summary>
        /// The transaction is a credit or debit
        /// </summary>
        IsCredit,
        /// <summary>
        /// The transaction reference number
        /// </summary>
        ReferenceNumber
    }
}
