/*
 * Receiver info contract adding four strings: insurance id, company name, customer identity,
 * contract identity.
 */
namespace Quanotra.Brirelio.Model
{
	public interface ICommonInsuranceInfo : IInsuranceInfo, IInstitutionInfo, IReceiverInfo
	{
		string InsuranceId
		{
			get;
		}

		string InsuranceCompanyName
		{
			get;
		}

		string CustomerIdentity
		{
			get;
		}

		string ContractIdentity
		{
			get;
		}
	}
}
