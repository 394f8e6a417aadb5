/*
 * Three enums list reason codes for entry, mutation and withdrawal categories; members have no
 * explicit values, so reordering them changes their numeric values.
 */
namespace Quanotra.Brirelio.Model
{
	public enum DeclarationCategoryReasonEntry
	{
		EntryCompany,
		CantonChange,
		Others
	}

	public enum DeclarationCategoryReasonMutation
	{
		Civilstate,
		PartnerWork,
		Sideline,
		PartnerWorkIT,
		Residence,
		ChildrenDeduction,
		ChurchTax,
		ActivityRate,
		Others
	}

	public enum DeclarationCategoryReasonWithdrawal
	{
		WithdrawalCompany,
		Naturalization,
		Settled_C,
		Temporary,
		CantonChange,
		Others
	}


}
