namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// This is the higher-level interface for all institution users. Specifics are handled in
	/// actual users.
	/// </summary>
	public interface IInstitutionInstance : IInstitutionInfo
	{
		/// <summary>
		/// The key that links an instance to its institution.
		/// </summary>
		string InstitutionId
		{
			get;
		}
	}
}
