/*
 * Validation error codes with explicit values 0 to 35, each used exactly once; members are listed
 * mostly alphabetically, so every number comes from its assignment, not its position.
 */
namespace Quanotra.Banking.Business.Payment.Validation
{
	public enum ValidationErrorCodes
	{
		AccountIbanXorNumber = 0,
		/// <summary>
		/// Explicit values let members sit in name order without renumbering: 27 here sits between
		/// 0 and 1.
		/// </summary>
		AccountQrIban = 27,
		AccountUnique = 1,
		AddressStreetOrBoxDoesNotExist = 2,
		Amount = 3,
		BankCodeFormat = 4,
		BankFormat = 5,
		BicFormat = 6,
		CodelineFormat = 7,
		CreditorReferenceFormat = 8,
		DebtorFinancialInstitution = 9,
		DoesExist = 10,
		DoesNotExist = 11,
		Equal = 12,
		FinancialInstitutionBankCodeType = 13,
		FinancialInstitutionBankCodeOrBic = 14,
		FinancialInstitutionBankCodeOrBicOrBankName = 28,
		FinancialInstitutionBankOrPost = 15,
		FinancialInstitutionBankOrPostForeign = 16,
		FinancialInstitutionBicOrBankName = 29,
		FinancialInstitutionBvr = 17,
		FinancialInstitutionSwift = 18,
		IbanFormat = 19,
		Invalid = 34,
		LengthDifferent = 20,
		LengthExceeded = 21,
		LengthNotReached = 22,
		MissingPaymentAssetsAccount = 30,
		MissingPaymentIssuedDebitAccount = 31,
		MustBeNumeric = 32,
		MustNotBeNumeric = 33,
		NotEqual = 23,
		PostalAccountFormat = 24,
		ReferenceNumberFormat = 25,
		SwiftFormat = 26,
		/// <summary>
		/// Unknown holds 35, the highest value.
		/// </summary>
		Unknown = 35
	}
}
