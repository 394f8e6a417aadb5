namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Specifies the API a concrete FakCaf salary declaration must offer.
	/// </summary>
	public interface IFakCafInfo : IInsuranceInfo, IInstitutionInfo, IReceiverInfo
	{
		/// <summary>
		/// Together these identify the FAK-CAF account.
		/// </summary>
		string FakCafBranchNumber
		{
			get;
		}

		string FakCafCustomerNumber
		{
			get;
		}

		string FakCafSubNumber
		{
			get;
		}
		
		
	}
}
