namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Specifies the API a tax salary declaration must offer.
	/// </summary>
	public interface ITaxInfo : IOfficeInfo
	{
		/// <summary>
		/// Null when no canton is given for the tax office.
		/// </summary>
		Canton? CantonId
		{
			get;
		}
		
	}
}
