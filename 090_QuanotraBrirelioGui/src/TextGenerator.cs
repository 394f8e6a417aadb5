/*
 * Extension methods that turn check results, model enums and case state into localized text from
 * the Texts resources. Check results put errors first: a ping problem hides the interoperability
 * result. Each enum mapping handles a fixed set of values and throws NotSupportedException for any
 * other. Receiver names come from a per-domain format string filled with an optional instance
 * name.
 */
using System;
using Quanotra.Brirelio.Engine.Data;
using Quanotra.Brirelio.Engine.Check;
using Quanotra.Brirelio.Engine.Case;
using Quanotra.Brirelio.Model;
using Quanotra.Brirelio.Gui.Resources;
using System.Collections.Generic;
using Sex = Quanotra.Brirelio.Engine.Data.Sex;
using CivilStatus = Quanotra.Brirelio.Engine.Data.CivilStatus;

namespace Quanotra.Brirelio.Gui
{
	public static class TextGenerator
	{
        #region Check


		/// <summary>
		/// An exception during the check takes precedence over the success flag and adds the
		/// error's message under a generic heading.
		/// </summary>
		public static string GetResultMessage(this PingCheck source)
		{
			if (source.ErrorOccured)
			{
				return source.GetErrorOccuredMessage();
			}
			else
			{
				return source.IsSuccess.GetSuccessOrErrorText();
			}
		}

		static string GetResultMessage(this InteroperabilityCheck source)
		{
			if (source.ErrorOccured)
			{
				return source.GetErrorOccuredMessage();
			}
			else
			{
				return source.IsSuccess.GetSuccessOrErrorText();
			}
		}


		/// <summary>
		/// The interoperability result is reported only when the ping neither failed nor raised an
		/// error. Otherwise the ping's message is returned and the interoperability check is not
		/// read.
		/// </summary>
		public static string GetResultMessage(PingCheck ping, InteroperabilityCheck interoperability)
		{
			if (ping.ErrorOccured || !ping.IsSuccess)
			{
				return ping.GetResultMessage();
			}
			else
			{
				return interoperability.GetResultMessage();
			}
		}

		static string GetErrorOccuredMessage(this PingCheck source)
		{
			return Texts.ErrorServiceNotReachable + "\n\n" + source.Error.Message;
		}


		static string GetErrorOccuredMessage(this InteroperabilityCheck source)
		{
			return Texts.ErrorServiceNotInteroperable + "\n\n" + source.Error.Message;
		}

		/// <summary>
		/// The sign of Time minus ResultTime picks the message, and the span is always passed as a
		/// positive value. Example: Time 10:00:00 and ResultTime 10:00:30 give -30 s, so
		/// ErrorClockSlow is formatted with 30 s.
		/// </summary>
		public static string GetRequestExpiredErrorMessage(this AbstractCheck check)
		{
			TimeSpan delay = check.Time - check.ResultTime;

			if (delay < TimeSpan.Zero)
			{
				return string.Format(Texts.ErrorClockSlow, -delay);
			}
			else
			{
				return string.Format(Texts.ErrorClockFast, delay);
			}
		}

		public static string GetSuccessOrErrorText(this bool boolean)
		{
			return boolean ? Texts.Success : Texts.Error;
		}


		public static string YesOrNoText(this bool boolean)
		{
			return boolean ? Texts.Yes : Texts.No;
		}

        #endregion

        #region Model
        /// <summary>
        /// The domain lookup throws KeyNotFoundException for a domain missing from domainTexts. A
        /// non-blank instance name X becomes "(X)" in the format placeholder, and a blank one is
        /// inserted as-is. Trim removes the whitespace left around an empty placeholder.
        /// </summary>
        public static string DisplayName(this Receiver receiver)
        {
            var domainText = domainTexts[receiver.DomainId];
            var instanceName = receiver.InstanceName;
            if (!string.IsNullOrWhiteSpace(instanceName))
            {
                instanceName = '(' + instanceName + ')';
            }
            var text = string.Format(domainText, instanceName);
            return text.Trim();
        }

        public static string GetLevelText(this QualityLevel level)
		{
			switch (level)
			{
                case QualityLevel.Acceptance:
					return Texts.Acceptance;

				case QualityLevel.Plausibility:
					return Texts.Plausibility;

				case QualityLevel.Validity:
					return Texts.Validity;

				default:
				     throw new NotSupportedException();
			}
		}

		
		/// <summary>
		/// Synchronization cases use the TwoWaySynchronizationCase text key, not one named after
		/// the enum member.
		/// </summary>
		public static string GetCaseTypeString(this CaseType caseType)
		{
			switch(caseType)
			{
				case CaseType.EivDeclarationCase:
					return Texts.EivDeclarationCase;

				case CaseType.OneWayPivDeclarationCase:
					return Texts.OneWayPivDeclarationCase;

				case CaseType.TwoWayPivDeclarationCase:
					return Texts.TwoWayPivDeclarationCase;

				case CaseType.TwoWayPivSynchronizationCase:
					return Texts.TwoWaySynchronizationCase;
                 default:
				    throw new NotSupportedException();
			}
		}



		public static string GetFaultCodeString(this FaultCode code)
		{
			switch(code)
			{
				case FaultCode.NotAccepted:
					return Texts.DataNotAccepted;

				case FaultCode.NotPlausible:
					return Texts.DataNotPlausible;

				case FaultCode.NotValid:
					return Texts.DataNotValid;

				default:
                    throw new NotSupportedException();
			}
		}

        public static string GetMutationTypeString(this LppMutationKind mutation)
		{
			switch(mutation)
			{
				case LppMutationKind.MappingFrom:
					return Texts.Transcription;
				
				case LppMutationKind.AutomaticMutationPossibleFrom:
					return Texts.AutomaticMutationPossible;
				
				case LppMutationKind.ManualMutationRequiredFrom:
					return Texts.ManualMutationRequired;
				
				case LppMutationKind.AutomaticMutationProcessedFrom:
					return Texts.AutomaticMutationProcessed;
				default:
				         throw new NotSupportedException();
			}			
		}

		public static string GetInvalidLppContributionString(this LppInvalidContributionKind kind)
		{
			switch(kind)
			{
				case LppInvalidContributionKind.LppCodeUnknown:
					return Texts.CodeUnknown;

				case LppInvalidContributionKind.LppCodeMissing:
					return Texts.CodeMissing;

				case LppInvalidContributionKind.NoContributionsAvailable:
					return Texts.NoContributionsAvailable;
                default:
				        throw new NotSupportedException();
			}		
		}

		public static string GetCivilStatusString(this CivilStatus status)
		{
			switch(status)
			{		
			case CivilStatus.Unknown:
				return Texts.Unknown;
			case CivilStatus.Single:
				return Texts.Single;
			case CivilStatus.Married:
				return Texts.Married;
			case CivilStatus.Widowed:
				return Texts.Windowed;
			case CivilStatus.Divorced:
				return Texts.Divorced;
			case CivilStatus.Separated:
                return Texts.Separated;
			case CivilStatus.RegisteredPartnership:
				return Texts.RegisteredPartnership;
			case CivilStatus.PartnershipDissolvedByLaw:
				return Texts.PartnershipDissolvedByLaw;
			case CivilStatus.PartnershipDissolvedByDeath:
				return Texts.PartnershipDissolvedByDeath;
			case CivilStatus.PartnershipDissolvedByDeclarationOfLost:
				return Texts.PartnershipDissolvedByDeclarationOfLost;
            default:
                    throw new NotSupportedException();
			}		
		}

		public static string GetSexString(this Sex sex)
		{
			switch(sex)
			{
				case Sex.F: 
					return Texts.Female;

				case Sex.M: 
					return Texts.Male;
				default:
					   throw new NotSupportedException();
			}		
		}


		public static string GetEmployeeCategoryString(this LppEmployeeCategory category)
		{
			switch(category)
			{
				case LppEmployeeCategory.Identified: 
					return Texts.EmployeeIdentified;

				case LppEmployeeCategory.Missing: 
					return Texts.EmployeeMissing;

				case LppEmployeeCategory.Unknown: 
					return Texts.EmployeeUnknown;
                default:
                    throw new NotSupportedException();
			}		
		}

		/// <summary>
		/// The EIV case labels its id as a request id, and the three PIV types label it as a
		/// declaration id.
		/// </summary>
		public static string GetBrirelioIdLabel(this AbstractCase useCase)
		{
				switch (useCase.Type)
				{
					
					case CaseType.EivDeclarationCase:
						return Texts.BrirelioRequestId;

					case CaseType.OneWayPivDeclarationCase:
					case CaseType.TwoWayPivDeclarationCase:
					case CaseType.TwoWayPivSynchronizationCase:
						return Texts.BrirelioDeclarationId;
                    default:
					      throw new NotSupportedException();
				}			
		}

		/// <summary>
		/// Checks run in priority order: error first, then substitution, then the current state. A
		/// case in error therefore never shows its state text.
		/// </summary>
		public static string GetStateText(this CaseChangedEventArgs args)
		{
			if (args.IsError)
			{
				return Texts.Error;
			}

			if (args.IsSubstituted)
			{
				return Texts.Substituted;
			}

			switch (args.CurrentState)
			{
				// The initial state has no text and throws like an unknown value, so callers must
				// only ask once the case has left it.
				case CaseState.InitialState:
					throw new NotSupportedException();

				case CaseState.EivFileGenerated:
					return Texts.EIVFileGenerated;

				// Uploaded and processing share one text, so the user does not see the two apart.
				case CaseState.DataUploaded:
				case CaseState.DataProcessing:
					return Texts.DataProcessing;

				case CaseState.DataSent:
					return Texts.DataSent;

				case CaseState.DataReleased:
					return Texts.DataReleased;

				case CaseState.DataDownloaded:
					return Texts.DataDownloaded;

				case CaseState.DataIntegrated:
					return Texts.DataIntegrated;

				case CaseState.FinalState:
					return Texts.Ended;
                default:
				      throw new NotSupportedException();
			}		
		}

		/// <summary>
		/// Wraps the case in event args with a null second argument so both overloads share one
		/// mapping.
		/// </summary>
		public static string GetStateText(this AbstractCase useCase)
		{
			return new CaseChangedEventArgs(useCase, null).GetStateText();
		}

		/// <summary>
		/// Holds one format string per domain, each expected to contain the placeholder that
		/// DisplayName fills with the instance name.
		/// </summary>
		private static readonly Dictionary<DomainId, string> domainTexts = new Dictionary<DomainId, string>
        {
			{ DomainId.AhvAvs,      Texts.AVS },
			{ DomainId.BvgLpp,      Texts.LPP },
			{ DomainId.FakCaf,      Texts.CAF },
			{ DomainId.KtgAmc,      Texts.AMC },
			{ DomainId.UvgLaa,      Texts.LAA },
			{ DomainId.UvgzLaac,    Texts.LAAC },
			{ DomainId.TaxAtSource, Texts.IS },
			{ DomainId.Tax,         Texts.ACI },
			{ DomainId.Statistic,   Texts.OFS },
		};

        private static string GetDomainFormatString(this DomainId domainId)
        {
            return domainTexts[domainId];
        }

        #endregion
    }
}
