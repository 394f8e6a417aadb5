namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The user accounting plan (based on an accounting plan template).
    /// </summary>
    public interface IAccountingPlan
    {
        /// <summary>
        /// Returns a copy of this accounting plan with a new template
        /// </summary>
        /// <param name="templateId">The template id</param>
        /// <returns>A copy of this instance</returns>
        IAccountingPlan WithTemplateIdentification(string templateId);

        /// <summary>
        /// Gets the accounting plan template identification
        /// </summary>
        string TemplateIdentification { get; }

        /// <summary>
        /// Gets the accounting plan type.
        /// </summary>
        BankAccountType Type { get; }
    }
}
