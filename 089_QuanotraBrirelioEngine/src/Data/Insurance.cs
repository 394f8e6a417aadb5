/*
 * Maps model insurance instances onto engine insurance records. The public IInsurance overload
 * checks the runtime type and calls the matching typed overload. That overload copies the fields
 * into a BvgLpp or a CommonInsurance.
 */
using System;
using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public class Insurance
		: CommonInsurance
	{
		public Insurance(string institutionId, string insuranceId, string contractIdentity, string insuranceCompanyName, string customerIdentity)
			: base (institutionId, insuranceId, contractIdentity, insuranceCompanyName, customerIdentity)
		{

		}

		public static IInsurance FromModel(Quanotra.Brirelio.Model.IInsurance source)
		{
			// The order of these checks decides which mapping wins if a source matches both types.
			if (source is BvgLppInstance)
			{
				return Insurance.FromModel(source as BvgLppInstance);
			}

			if (source is CommonInsuranceInstance)
			{
				return Insurance.FromModel(source as CommonInsuranceInstance);
			}

			// Any other instance type, and also a null source, ends here, since `is` is false for
			// null.
			throw new NotImplementedException();
		}

		public static Data.BvgLpp FromModel(Quanotra.Brirelio.Model.BvgLppInstance source)
		{
			return new BvgLpp(source.InstitutionId, source.InsuranceId, source.ContractIdentity, source.InsuranceCompanyName, source.CustomerIdentity, source.PayrollUnit);
		}
		
		private static Data.CommonInsurance FromModel(Quanotra.Brirelio.Model.CommonInsuranceInstance source)
		{
			return new CommonInsurance(source.InstitutionId, source.InsuranceId, source.ContractIdentity, source.InsuranceCompanyName, source.CustomerIdentity);
		}
	}
}
