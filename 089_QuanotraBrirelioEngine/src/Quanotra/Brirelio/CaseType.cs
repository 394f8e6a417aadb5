/*
 * Enumerates case kinds; UnknownCase is zero and thus the default value.
 */
namespace Quanotra.Brirelio
{
	public enum CaseType
	{
		UnknownCase = 0,
		EivDeclarationCase,
		PivDeclarationCase,
		PivDeclarationCaseOneWay,
		PivDeclarationCaseTwoWay,
		PivSynchronizationCase,
	}
}
