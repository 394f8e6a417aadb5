namespace Quanotra.Banking.Business.Payment.Validation
{
	/// <summary>
	/// Numbers are assigned explicitly; new warnings should take new values instead of renumbering
	/// existing ones.
	/// </summary>
	public enum ValidationWarningCodes
	{
		ShouldExist = 0,
		ShouldNotExist = 1,
		AddressStreetOrBoxShouldExist = 2
	}
}
