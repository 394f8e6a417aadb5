/*
 * Small enumerations used across the model, for sex, success, quality level, fault and
 * declaration-category reasons.
 */
namespace Quanotra.Brirelio.Engine.Model
{
	#region Sex enumerations

	public enum Sex
	{
		F,
		M,
	}

	#endregion
	
	#region SuccessCode enumerations
	public enum SuccessCode
	{
		Accepted = 0,
		AcceptedWithWarning = 1,
	}
	
	#endregion
	
	#region QualityLevel enumerations
	public enum QualityLevel
	{
		Validity = 0,
		Plausibility = 1,
		Acceptance = 2,
		Comment = 3,
	}
	
	#endregion
	
	#region FaultCode enumerations

	public enum FaultCode
	{
		NotAccepted = 0,
		NotPlausible = 1,
		NotValid = 2,
	}

	#endregion
	
	#region DeclarationCategoryReason enumerations

	/// <summary>
	/// The three reason enumerations number their members independently, so CantonChange is 1 here
	/// but 4 in the withdrawal reasons; the values cannot be compared across them.
	/// </summary>
	public enum DeclarationCategoryReasonEntry
	{
		EntryCompany = 0,
		CantonChange = 1,
		Others = 2,
	}

	public enum DeclarationCategoryReasonMutation
	{
		Civilstate = 0,
		PartnerWork = 1,
		Sideline = 2,
		PartnerWorkIT = 3,
		Residence = 4,
		ChildrenDeduction = 5,
		ChurchTax = 6,
		ActivityRate = 7,
		Others = 8,
	}

	public enum DeclarationCategoryReasonWithdrawal
	{
		WithdrawalCompany = 0,
		Naturalization = 1,
		Settled_C = 2,
		Temporary = 3,
		CantonChange = 4,
		Others = 5,
	}

	#endregion
}
