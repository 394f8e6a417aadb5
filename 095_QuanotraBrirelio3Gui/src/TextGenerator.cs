/*
 * Turns engine values (booleans, enums, end receivers and cases) into display strings taken from
 * Resources.Texts, written as extension methods so UI code can call them on the value itself. The
 * entry points for the base types, GetEndReceiverText on EndReceiver and GetStateText on
 * AbstractCase, read a Type discriminator, downcast, and hand off to the overload for the concrete
 * class. Every switch ends in a default that throws NotImplementedException, so an enum member or
 * state without a text surfaces as an exception when it is displayed rather than as a blank label.
 */
using Quanotra.Brirelio3.Engine.Case;
using Quanotra.Brirelio3.Engine.Data;
using System;

namespace Quanotra.Brirelio3.Gui
{
    public static class TextGenerator
    {
        /// <summary>
        /// False gives the Error text and true the Success text; the Error text is the same one
        /// GetStateText returns for a case whose IsError is set.
        /// </summary>
        public static string GetSuccessOrErrorText(this bool boolean)
        {
            if (boolean == false)
                return Resources.Texts.Error;
            else
                return Resources.Texts.Success;
        }
        
        /// <summary>
        /// False gives the No text, true the Yes text; there is no third outcome.
        /// </summary>
        public static string GetYesOrNoText(this bool boolean)
        {
            if (boolean == false)
                return Resources.Texts.No;
            else
                return Resources.Texts.Yes;
        }

        /// <summary>
        /// Dispatch uses the Type tag, not the runtime class, so the cast assumes the two agree and
        /// throws InvalidCastException if they don't. The cast's static type picks the typed
        /// overload at compile time, so these calls never recurse back into this method.
        /// </summary>
        public static string GetEndReceiverText(this EndReceiver endReceiver)
        {
            switch (endReceiver.Type)
            {
                case EndReceiverType.Insurance:
                    return ((EndReceiverInsurance)endReceiver).GetEndReceiverText();
                case EndReceiverType.CantonalTaxAdministration:
                    return ((EndReceiverCantonalTaxAdministration)endReceiver).GetEndReceiverText();
                case EndReceiverType.SwissFederalStatisticalOffice:
                    return ((EndReceiverSwissFederalStatisticalOffice)endReceiver).GetEndReceiverText();
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Picks the abbreviation for the insurance kind, then appends the name in parentheses when
        /// Name is not null; e.g. kind UVGLAA with Name "X" gives the LAA text followed by " (X)",
        /// while a null Name leaves the bare LAA text.
        /// </summary>
        public static string GetEndReceiverText(this EndReceiverInsurance endReceiver)
        {
            var text = "";
            switch (endReceiver.Kind)
            {
                case EndReceiverInsuranceKind.AHVAVS:
                    text = Resources.Texts.AVS;
                    break;
                case EndReceiverInsuranceKind.BVGLPP:
                    text = Resources.Texts.LPP;
                    break;
                case EndReceiverInsuranceKind.FAKCAF:
                    text = Resources.Texts.CAF;
                    break;
                case EndReceiverInsuranceKind.KTGAMC:
                    text = Resources.Texts.AMC;
                    break;
                case EndReceiverInsuranceKind.UVGLAA:
                    text = Resources.Texts.LAA;
                    break;
                case EndReceiverInsuranceKind.UVGZLAAC:
                    text = Resources.Texts.LAAC;
                    break;
                default:
                    throw new NotImplementedException();
            }
            // Runs only after the switch has set text, because every other path has already
            // thrown.
            if (endReceiver.Name != null)
                text += " (" + endReceiver.Name + ")";
            return text;
        }
        /// <summary>
        /// Canton is nullable: when it has a value, its ToString() result is appended directly
        /// after the ACI text with no space or separator; when it is null the ACI text stands
        /// alone.
        /// </summary>
        public static string GetEndReceiverText(this EndReceiverCantonalTaxAdministration endReceiver)
        {
            var text = Resources.Texts.ACI;
            if (endReceiver.Canton != null)
                text += endReceiver.Canton.Value.ToString();
            return text;
        }
        /// <summary>
        /// The result does not depend on the receiver's contents: every instance yields the OFS
        /// text.
        /// </summary>
        public static string GetEndReceiverText(this EndReceiverSwissFederalStatisticalOffice endReceiver)
        {
            return Resources.Texts.OFS;
        }
        
        /// <summary>
        /// Gives one text for each of the three quality levels; these pair with the three FaultCode
        /// values handled by GetFaultCodeString.
        /// </summary>
        public static string GetLevelText(this QualityLevel level)
        {
            var qLevel = level;
            switch (qLevel)
            {
                case QualityLevel.Acceptance:
                    return Resources.Texts.Acceptance;
                case QualityLevel.Plausibility:
                    return Resources.Texts.Plausibility;
                case QualityLevel.Validity:
                    return Resources.Texts.Validity;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Names the case type itself; TwoWayPivSynchronizationCase is shown with the
        /// TwoWaySynchronizationCase text.
        /// </summary>
        public static string GetCaseTypeString(this CaseType caseType)
        {
            var type = caseType;
            switch (type)
            {
                case CaseType.EivDeclarationCase:
                    return Resources.Texts.EivDeclarationCase;
                case CaseType.OneWayPivDeclarationCase:
                    return Resources.Texts.OneWayPivDeclarationCase;
                case CaseType.TwoWayPivDeclarationCase:
                    return Resources.Texts.TwoWayPivDeclarationCase;
                case CaseType.TwoWayPivSynchronizationCase:
                    return Resources.Texts.TwoWaySynchronizationCase;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Each fault code maps to a "data not …" text matching the quality level that failed.
        /// </summary>
        public static string GetFaultCodeString(this FaultCode code)
        {
            var faultCode = code;
            switch (faultCode)
            {
                case FaultCode.NotAccepted:
                    return Resources.Texts.DataNotAccepted;
                case FaultCode.NotPlausible:
                    return Resources.Texts.DataNotPlausible;
                case FaultCode.NotValid:
                    return Resources.Texts.DataNotValid;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Each …From mutation kind maps to a text; MappingFrom is shown with the Transcription
        /// text rather than a mutation text.
        /// </summary>
        public static string GetMutationTypeString(this LppMutationKind mutation)
        {
            var mutationKind = mutation;
            switch (mutationKind)
            {
                case LppMutationKind.AutomaticMutationPossibleFrom:
                    return Resources.Texts.AutomaticMutationPossible;
                case LppMutationKind.AutomaticMutationProcessedFrom:
                    return Resources.Texts.AutomaticMutationProcessed;
                case LppMutationKind.ManualMutationRequiredFrom:
                    return Resources.Texts.ManualMutationRequired;
                case LppMutationKind.MappingFrom:
                    return Resources.Texts.Transcription;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Two kinds describe a missing or unknown LPP code and one the absence of any
        /// contributions.
        /// </summary>
        public static string GetInvalidLppContributionString(this LppInvalidContributionKind kind)
        {
            var contributionKind = kind;
            switch (contributionKind)
            {
                case LppInvalidContributionKind.LppCodeMissing:
                    return Resources.Texts.CodeMissing;
                case LppInvalidContributionKind.LppCodeUnknown:
                    return Resources.Texts.CodeUnknown;
                case LppInvalidContributionKind.NoContributionsAvailable:
                    return Resources.Texts.NoContributionsAvailable;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Covers ten statuses, Unknown included, so only a value outside the enum reaches the
        /// throwing default; Widowed maps to the Windowed resource.
        /// </summary>
        public static string GetCivilStatusString(this CivilStatus status)
        {
            var civilStatus = status;
            switch (civilStatus)
            {
                case CivilStatus.Divorced:
                    return Resources.Texts.Divorced;
                case CivilStatus.Married:
                    return Resources.Texts.Married;
                case CivilStatus.PartnershipDissolvedByDeath:
                    return Resources.Texts.PartnershipDissolvedByDeath;
                case CivilStatus.PartnershipDissolvedByDeclarationOfLost:
                    return Resources.Texts.PartnershipDissolvedByDeclarationOfLost;
                case CivilStatus.PartnershipDissolvedByLaw:
                    return Resources.Texts.PartnershipDissolvedByLaw;
                case CivilStatus.RegisteredPartnership:
                    return Resources.Texts.RegisteredPartnership;
                case CivilStatus.Separated:
                    return Resources.Texts.Separated;
                case CivilStatus.Single:
                    return Resources.Texts.Single;
                case CivilStatus.Unknown:
                    return Resources.Texts.Unknown;
                case CivilStatus.Widowed:
                    return Resources.Texts.Windowed;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Only F and M have texts; any other value, such as an integer cast to Sex, throws.
        /// </summary>
        public static string GetSexString(this Sex sex)
        {
            var s = sex;
            switch (s)
            {
                case Sex.F:
                    return Resources.Texts.Female;
                case Sex.M:
                    return Resources.Texts.Male;
                default:
                    throw new NotImplementedException();
            }
        }
        /// <summary>
        /// Identified, Missing and Unknown each have their own employee text.
        /// </summary>
        public static string GetEmployeeCategoryString(this LppEmployeeCategory category)
        {
            var cat = category;
            switch (cat)
            {
                case LppEmployeeCategory.Identified:
                    return Resources.Texts.EmployeeIdentified;
                case LppEmployeeCategory.Missing:
                    return Resources.Texts.EmployeeMissing;
                case LppEmployeeCategory.Unknown:
                    return Resources.Texts.EmployeeUnknown;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The label depends only on the case type: EIV declaration cases get the request-id label
        /// and the three PIV case types share the declaration-id label.
        /// </summary>
        public static string GetBrirelioIdLabel(this AbstractCase brirelioCase)
        {
            switch (brirelioCase.Type)
            {
                case CaseType.EivDeclarationCase:
                    return Resources.Texts.BrirelioRequestId;
                case CaseType.OneWayPivDeclarationCase:
                case CaseType.TwoWayPivDeclarationCase:
                case CaseType.TwoWayPivSynchronizationCase:
                    return Resources.Texts.BrirelioDeclarationId;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// IsError is checked first and overrides both the substituted flag and the current state,
        /// so an errored case always reads as Error. Otherwise the same tag-then-cast dispatch used
        /// by GetEndReceiverText routes to one of the private overloads below, which can therefore
        /// be reached from outside only through this check.
        /// </summary>
        public static string GetStateText(this AbstractCase brirelioCase)
        {
            if (brirelioCase.IsError)
                return Resources.Texts.Error;
            else
            {
                switch (brirelioCase.Type)
                {
                    case CaseType.EivDeclarationCase:
                        return ((EivDeclarationCase) brirelioCase).GetStateText();
                    case CaseType.OneWayPivDeclarationCase:
                        return ((OneWayPivDeclarationCase) brirelioCase).GetStateText();
                    case CaseType.TwoWayPivDeclarationCase:
                        return ((TwoWayPivDeclarationCase) brirelioCase).GetStateText();
                    case CaseType.TwoWayPivSynchronizationCase:
                        return ((TwoWayPivSynchronizationCase) brirelioCase).GetStateText();
                    default:
                        throw new NotImplementedException();
                }
            }
        }


        /// <summary>
        /// IsSubstituted overrides the state, so a substituted case reads as Substituted whatever
        /// step it reached. Otherwise only EivFileGenerated and FinalState have texts.
        /// </summary>
        private static string GetStateText(this EivDeclarationCase brirelioCase)
        {
            if (brirelioCase.IsSubstituted)
                return Resources.Texts.Substituted;
            else
            {
                switch (brirelioCase.CurrentState)
                {
                    // InitialState has no text and throws, so callers must not ask for state text
                    // before the case leaves it.
                    case EivDeclarationCase.State.InitialState:
                        throw new NotImplementedException();
                    case EivDeclarationCase.State.EivFileGenerated:
                        return Resources.Texts.EIVFileGenerated;
                    case EivDeclarationCase.State.FinalState:
                        return Resources.Texts.Ended;
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Same order as the EIV overload: substitution first, then state. DataUploaded is shown
        /// with the DataSent text, and InitialState throws just as it does for EIV cases.
        /// </summary>
        private static string GetStateText(this OneWayPivDeclarationCase brirelioCase)
        {
            if (brirelioCase.IsSubstituted)
                return Resources.Texts.Substituted;
            else
            {
                switch (brirelioCase.CurrentState)
                {
                    case OneWayPivDeclarationCase.State.InitialState:
                        throw new NotImplementedException();
                    case OneWayPivDeclarationCase.State.DataUploaded:
                        return Resources.Texts.DataSent;
                    case OneWayPivDeclarationCase.State.DataReleased:
                        return Resources.Texts.DataReleased;
                    case OneWayPivDeclarationCase.State.FinalState:
                        return Resources.Texts.Ended;
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Extends the one-way sequence with DataDownloaded and DataIntegrated; e.g. a case that is
        /// not errored or substituted and sits in DataDownloaded yields the DataDownloaded text.
        /// </summary>
        private static string GetStateText(this TwoWayPivDeclarationCase brirelioCase)
        {
            if (brirelioCase.IsSubstituted)
                return Resources.Texts.Substituted;
            else
            {
                switch (brirelioCase.CurrentState)
                {
                    case TwoWayPivDeclarationCase.State.InitialState:
                        throw new NotImplementedException();
                    case TwoWayPivDeclarationCase.State.DataUploaded:
                        return Resources.Texts.DataSent;
                    case TwoWayPivDeclarationCase.State.DataReleased:
                        return Resources.Texts.DataReleased;
                    case TwoWayPivDeclarationCase.State.DataDownloaded:
                        return Resources.Texts.DataDownloaded;
                    case TwoWayPivDeclarationCase.State.DataIntegrated:
                        return Resources.Texts.DataIntegrated;
                    case TwoWayPivDeclarationCase.State.FinalState:
                        return Resources.Texts.Ended;
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Has no IsSubstituted check, unlike the three declaration overloads, so apart from
        /// IsError in the public GetStateText the current state alone decides the text. It shares
        /// the two-way declaration states, InitialState again throwing.
        /// </summary>
        private static string GetStateText(this TwoWayPivSynchronizationCase brirelioCase)
        {
            switch (brirelioCase.CurrentState)
            {
                case TwoWayPivSynchronizationCase.State.InitialState:
                    throw new NotImplementedException();
                case TwoWayPivSynchronizationCase.State.DataUploaded:
                    return Resources.Texts.DataSent;
                case TwoWayPivSynchronizationCase.State.DataReleased:
                    return Resources.Texts.DataReleased;
                case TwoWayPivSynchronizationCase.State.DataDownloaded:
                    return Resources.Texts.DataDownloaded;
                case TwoWayPivSynchronizationCase.State.DataIntegrated:
                    return Resources.Texts.DataIntegrated;
                case TwoWayPivSynchronizationCase.State.FinalState:
                    return Resources.Texts.Ended;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
