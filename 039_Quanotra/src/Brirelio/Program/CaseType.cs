namespace Quanotra.Brirelio.Program
{
	/// <summary>
	/// The -caseType option: what to make of the payroll file; its value is the member name, in
	/// any case.
	/// </summary>
	public enum CaseType
	{
		EivDeclaration,
		PivDeclaration,
		PivSynchronization,
	}
}
