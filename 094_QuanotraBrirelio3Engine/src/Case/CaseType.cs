/*
 * Names the four case kinds that a case reports through its Type property.
 */
namespace Quanotra.Brirelio3.Engine.Case
{
    public enum CaseType
    {
        EivDeclarationCase,
        OneWayPivDeclarationCase,
        TwoWayPivDeclarationCase,
        TwoWayPivSynchronizationCase,
    }
}
