/*
 * Insurance info contracts, each adding its own identifying number strings to IInsuranceInfo;
 * ICommonInsuranceInfo instead names the insurer and carries customer and contract identities.
 */
using System;
using Quanotra.Brirelio;

namespace Quanotra.Brirelio.Engine.Model
{
	public interface IAhvAvsInfo : IInsuranceInfo
	{
		String AkCcBranchNumber { get; }
		String AkCcCustomerNumber { get; }
		String AkCcSubNumber { get; }
	}
	
	public interface IFakCafInfo : IInsuranceInfo
	{
		String FakCafBranchNumber { get; }
		String FakCafCustomerNumber { get; }
		String FakCafSubNumber { get; }
	}
	
	public interface ISuvaInfo : IInsuranceInfo
	{
		String SuvaCustomerNumber { get; }
		String SuvaSubNumber { get; }
	}
	
	public interface ICommonInsuranceInfo : IInsuranceInfo
	{
		String InsuranceId { get; }
		String InsuranceCompanyName { get; }
		
		String CustomerIdentity { get; }
		String ContractIdentity { get; }
	}
}
