using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Account.Factories
{
    /// <summary>
    /// The IAccountingPlanTemplateConfigurationFactory interface
    /// </summary>
    public interface IAccountingPlanTemplateConfigurationFactory : IJsonSerializable<IAccountingPlanTemplateConfiguration>
    {
        /// <summary>
        /// Create a new IAccountingPlanTemplateConfiguration instance
        /// </summary>
        /// <param name="vatHandled">Indicates if the vat codes are handled in this template</param>
        /// <param name="analyticHandled">Indicates if the analytic codes are handled in this template</param>
        /// <param name="isTdfn">Indicates if the template is a TDFN</param>
        /// <returns>An instance of IAccountingPlanTemplateConfiguration</returns>
        IAccountingPlanTemplateConfiguration Create(bool vatHandled, bool analyticHandled, bool isTdfn);
    }
}
