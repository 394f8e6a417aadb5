/*
 * Maps each salary-declaration service type element to its tag text, using the same per-version
 * scheme as SdcTag. Most renames here drop a Deferred part at V4. The Sync members keep the plain
 * names only up to V3.
 */
using Quanotra.ComponentModel;

namespace Quanotra.Brirelio
{
    [RTag ("..3:(-)")]
    [RTag ("3:http:://www.brirelio.ch/schema/sd/20090803/SalaryDeclarationServiceTypes")]
    [RTag ("4:http:://www.brirelio.ch/schema/sd/20130514/SalaryDeclarationServiceTypes")]
    public enum SdstTag
    {
        [RTag ("AdditionResult")]
        AdditionResult,

        [RTag ("CheckInteroperability")]
        CheckInteroperability,

        [RTag ("CheckInteroperabilityResponse")]
        CheckInteroperabilityResponse,

        /// <summary>
        /// V4 calls this DeclareSalary, while V2 and V3 call it DeclareSalaryDeferred. The text
        /// DeclareSalary therefore maps to this member in V4 but to DeclareSalarySync before it.
        /// </summary>
        [RTag ("4..:DeclareSalary")]
        [RTag ("..4:DeclareSalaryDeferred")]
        DeclareSalary,

        [RTag ("..4:DeclareSalaryDeferredResponse")]
        [RTag ("4..:DeclareSalaryResponse")]
        DeclareSalaryResponse,

        /// <summary>
        /// Has no 4.. tag, since from V4 its name DeclareSalary belongs to the member above.
        /// </summary>
        [RTag ("..4:DeclareSalary")]
        DeclareSalarySync,

        [RTag ("..4:DeclareSalaryResponse")]
        DeclareSalarySyncResponse,

        [RTag ("FirstOperand")]
        FirstOperand,

        [RTag ("FirstOperandIsCorrect")]
        FirstOperandIsCorrect,

        /// <summary>
        /// Renamed at V4 from GetContributionsFromDeclareSalary.
        /// </summary>
        [RTag ("4..:GetResultFromDeclareSalary")]
        [RTag ("..4:GetContributionsFromDeclareSalary")]
        GetResultFromDeclareSalary,

        [RTag ("..4:GetContributionsFromDeclareSalaryResponse")]
        [RTag ("4..:GetResultFromDeclareSalaryResponse")]
        GetResultFromDeclareSalaryResponse,

        /// <summary>
        /// No prefix, so this keeps one name in every version.
        /// </summary>
        [RTag ("GetResultFromSynchronizeContract")]
        GetResultFromSynchronizeContract,

        [RTag ("GetResultFromSynchronizeContractResponse")]
        GetResultFromSynchronizeContractResponse,

        [RTag ("4..:GetStatusFromDeclareSalary")]
        [RTag ("..4:GetStatusFromDeclareSalaryDeferred")]
        GetStatusFromDeclareSalary,

        [RTag ("4..:GetStatusFromDeclareSalaryResponse")]
        [RTag ("..4:GetStatusFromDeclareSalaryDeferredResponse")]
        GetStatusFromDeclareSalaryResponse,

        /// <summary>
        /// V2 and V3 add a Deferred part that V4 drops.
        /// </summary>
        [RTag ("..4:GetStatusFromSynchronizeContractDeferred")]
        [RTag ("4..:GetStatusFromSynchronizeContract")]
        GetStatusFromSynchronizeContract,

        [RTag ("4..:GetStatusFromSynchronizeContractResponse")]
        [RTag ("..4:GetStatusFromSynchronizeContractDeferredResponse")]
        GetStatusFromSynchronizeContractResponse,

        [RTag ("MonitoringID")]
        MonitoringId,

        [RTag ("Ping")]
        Ping,

        [RTag ("PingResponse")]
        PingResponse,

        [RTag ("SalaryDeclarationFault")]
        SalaryDeclarationFault,

        [RTag ("SecondOperand")]
        SecondOperand,

        [RTag ("SubtractionResult")]
        SubtractionResult,

        /// <summary>
        /// Same swap as DeclareSalary: in V4 the text SynchronizeContract names this member, while
        /// V2 and V3 give it to SynchronizeContractSync.
        /// </summary>
        [RTag ("4..:SynchronizeContract")]
        [RTag ("..4:SynchronizeContractDeferred")]
        SynchronizeContract,

        [RTag ("4..:SynchronizeContractResponse")]
        [RTag ("..4:SynchronizeContractDeferredResponse")]
        SynchronizeContractResponse,

        /// <summary>
        /// Named only up to V3; its name moves to SynchronizeContract at V4.
        /// </summary>
        [RTag ("..4:SynchronizeContract")]
        SynchronizeContractSync,

        [RTag ("..4:SynchronizeContractResponse")]
        SynchronizeContractSyncResponse,

        [RTag ("SystemDateTime")]
        SystemDateTime,

        [RTag ("UmlautString")]
        UmlautString,

        /// <summary>
        /// Like every member here, its integer value follows declaration order.
        /// </summary>
        [RTag ("UmlautStringIsCorrect")]
        UmlautStringIsCorrect,
    }
}
