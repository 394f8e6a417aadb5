/*
 * Holds the Lpp enumerations for invalid contribution kinds, contribution validity, employee
 * categories and mutation kinds.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
    public enum LppInvalidContributionKind
    {
        LppCodeUnknown,
        LppCodeMissing,
        NoContributionsAvailable
    }

    public enum LppContributionType
    {
        Valid,
        Invalid
    }

    public enum LppEmployeeCategory
    {
        Identified,
        Unknown,
        Missing,
    }

    public enum LppMutationKind
    {
        MappingFrom,
        ManualMutationRequiredFrom,
        AutomaticMutationPossibleFrom,
        AutomaticMutationProcessedFrom
    }
}
