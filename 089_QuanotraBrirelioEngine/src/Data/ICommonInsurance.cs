/*
 * Extends IInsurance with read-only strings for institution, insurance, contract and customer
 * identities and the insurer's company name.
 */
using Quanotra;
using Quanotra.Brirelio.Engine.Data;

namespace Quanotra.Brirelio.Engine.Data
{
    public interface ICommonInsurance : IInsurance
    {
        string							InstitutionId
		{
			get;
		}

		string							InsuranceId
		{
			get;
		}

		string							ContractIdentity
		{
			get;
		}

		string							InsuranceCompanyName
		{
			get;
		}

		string							CustomerIdentity
		{
			get;
		}
    }
}
