namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The contract specifying how to access an error returned by a sender.
	/// </summary>
	public interface IError : IStatus
	{
		/// <summary>
		/// Text for the end user, kept apart from the technical detail.
		/// </summary>
		string EndUserInformation
		{
			get;
		}
		
		string DetailInformation
		{
			get;
		}
		
		SalaryDeclarationFault FaultInformation
		{
			get;
		}
	}
}
