namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Specifies the API a concrete ZAS salary declaration must offer.
	/// </summary>
	public interface IAhvAvsInfo : IInsuranceInfo, IInstitutionInfo, IReceiverInfo
	{
		/// <summary>
		/// The three AK-CC numbers together identify the AHV-AVS account.
		/// </summary>
		string AkCcBranchNumber
		{
			get;
		}

		string AkCcCustomerNumber
		{
			get;
		}

		string AkCcSubNumber
		{
			get;
		}
		
		
	}
}
