/*
 * Holds the enumerations for results: quality levels, fault and response codes, and the states of
 * plausibility and salary results.
 */
namespace Quanotra.Brirelio3.Engine.Data
{
    public enum QualityLevel
    {
        /// <summary>
        /// Validity comes first, so it is the default value of a QualityLevel field.
        /// </summary>
        Validity,
        Plausibility,
        Acceptance
    }

    public enum FaultCode
    {
        NotAccepted,

        NotPlausible,

        NotValid
    }

    public enum ResponseCode
    {
        Accepted,

        AcceptedWithWarning
    }

    public enum PlausibilityResultType
    {
        Delayed,

        Error,

        Ignored,

        Processing,

        Success
    }

    public enum SalaryResultType
    {
        Processing,

        Error,

        Success,

        DataReleaseMissing
    }
}
