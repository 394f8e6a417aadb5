/*
 * Warning codes numbered 0 to 11 in declaration order; shared names differ from error codes, e.g.
 * Equal is 6 here, 12 there.
 */
namespace Quanotra.Banking.Business.Payment.Validation
{
	public enum ValidationWarningCodes
	{
		ShouldExist = 0,
		ShouldNotExist = 1,
		AddressStreetOrBoxShouldExist = 2,
		MissingAccountingPlan = 3,
		UndefinedPaymentAssetsAccount = 4,
		UndefinedPaymentIssuedDebitAccount = 5,
		Equal = 6,
		LengthDifferent = 7,
		LengthExceeded = 8,
		LengthNotReached = 9,
		NotEqual = 10,
		Unknown = 11
	}
}
