namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Specifies the API a concrete SUVA salary declaration must offer.
	/// </summary>
	public interface ISuvaInfo : IInsuranceInfo, IInstitutionInfo, IReceiverInfo
	{
		/// <summary>
		/// The customer number and sub number together identify the SUVA account.
		/// </summary>
		string SuvaCustomerNumber
		{
			get;
		}

		string SuvaSubNumber
		{
			get;
		}
	}
}
