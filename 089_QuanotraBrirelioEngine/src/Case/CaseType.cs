/*
 * Named kinds of case, in a fixed declaration order.
 */
namespace Quanotra.Brirelio.Engine.Case
{
	public enum CaseType
	{
		EivDeclarationCase,
		OneWayPivDeclarationCase,
		TwoWayPivDeclarationCase,
		TwoWayPivSynchronizationCase
	}
}
