namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Specifies the API a concrete tax at source salary declaration must offer.
	/// </summary>
	public interface ITaxAtSourceInfo : IInstitutionInfo
	{
		/// <summary>
		/// This is non-nullable here, while the tax office uses a nullable canton.
		/// </summary>
		Canton CantonId
		{
			get;
		}

		string PayrollUnit
		{
			get;
		}

		string CustomerIdentity
		{
			get;
		}
	}
}
