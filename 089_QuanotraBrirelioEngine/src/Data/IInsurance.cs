namespace Quanotra.Brirelio.Engine.Data
{
	/// <summary>
	/// The insurance data kept with a case, read from the model's insurance instance.
	/// </summary>
	public interface IInsurance
	{
		string InstitutionId
		{
			get;
		}
	}
}
