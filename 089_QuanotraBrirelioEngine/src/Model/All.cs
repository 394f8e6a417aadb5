/*
 * Declares read-only contracts for parsed Brirelio messages. ISdModel exposes the version, the
 * backing XElement and the root tags, and several interfaces extend it. Status contracts are
 * layered by inheritance, so one result object can be seen both through its specific interface and
 * through the shared IStatus base. Choice interfaces offer one accessor per possible outcome plus
 * a general Status accessor.
 */
using System;
using System.Xml.Linq;
using System.ComponentModel;

namespace Quanotra.Brirelio.Engine.Model
{
	public interface ISdModel
	{
		BrirelioVersion Version { get; }
		XElement Root { get; }
		SdTag RootSdTag { get; }
		SdcTag RootSdcTag { get; }
		SdstTag RootSdstTag { get; }
		String ToString(Quanotra.IIndent indent);
	}
	
	public interface INotification: ISdModel
	{
		QualityLevel QualityLevel { get; }
		Decimal DescriptionCode { get; }
		String Description { get; }
	}
	
	public interface INotificationsGroup
	{
		INotifications Warning { get; }
		INotifications Info { get; }
	}

	public interface IPlausibilityDelayed: IPlausibilityStatus, IDelayed, IStatus
	{
		String EndUserInformation { get; }
	}

	public interface IPlausibilityStatusChoice
	{
		IPlausibilityDelayed Delayed { get; }
		IPlausibilityIgnored Ignored { get; }
		IPlausibilityProcessing Processing { get; }
		IPlausibilitySuccess Success { get; }
		IPlausibilityError Error { get; }
		IPlausibilityStatus Status { get; }
	}

	public interface IPlausibilitySuccess: IPlausibilityStatus, ISuccess, IStatus, ICompletionLoginInformation
	{
		SuccessNotifications Notifications { get; }
	}

	public interface ICompletionLoginInformation
	{
		AccessInformation Completion { get; }
		Credentials Credentials { get; }
	}
	
	public interface IUserAgent
	{
		String Producer { get; }
		String Name { get; }
		String AgentVersion { get; }
		String Certificate { get; }
		String ElmSalaryStandardVersion { get; }
	}
	
	public interface IDomain
	{
		DomainId DomainId { get; }
	}
	
	public interface IReceiver: IDomain, ISdModel
	{
		ReceiverId ReceiverId { get; }
	}
	
	public interface IReceiverIdentification: IReceiver
	{
		String Key { get; }
		String Password { get; }
	}
	
	public interface IReceiverInfo: IReceiver
	{
		INotifications Comment { get; }
		String Comments { get; }
		String InstanceName { get; }
	}
	
	public interface IReceiverReference: IReceiver
	{
		/// <summary>
		/// This is the only settable member in this file, so whether the distributor processes a
		/// reference can change after the reference exists.
		/// </summary>
		Boolean ProcessByDistributor { get; set; }
		String InstanceName { get; }
		Boolean IsTwoWayCase { get; }
	}
	
	public interface IReceiverState: IPlausibilityStatusChoice, IReceiver
	{
		String InstanceName { get; }
		Boolean HasCompletionLoginInformation { get; }
		/// <summary>
		/// Derives a receiver reference from this state for the given upload request.
		/// </summary>
		IReceiverReference GetReference(UploadRequest request);
	}
	
	/// <summary>
	/// Equality is declared against any ISdModel, so a substitution may be compared with models of
	/// other kinds.
	/// </summary>
	public interface ISubstitution: ISdModel, IEquatable<ISdModel>
	{
		String PredecessorIdWithAcceptedState { get; }
	}
	
	public interface ICivilStatusAndDate: ISdModel
	{
		CivilStatus Status { get; }
		DateTime? ValidAsOf { get; }
	}
	
	public interface IRequestConfiguration: IUserAgent
	{
		/// <summary>
		/// The nullable date and test flag let a configuration leave these values unset.
		/// </summary>
		DateTime? TransmissionDate { get; }
		String RequestId { get; }
		Boolean? TestCase { get; }
		String LanguageCode { get; }
		String MonitoringId { get; }
		String CompanyName { get; }
	}
	
	public interface IResultStatusChoice
	{
		ICompletionReleaseIsMissing CompletionReleaseIsMissing { get; }
		IResultProcessing Processing { get; }
		IResultSuccess Success { get; }
		IResultError Error { get; }
		IResultNotSupported NotSupported { get; }
		IResultStatus Status { get; }
	}
	
	/// <summary>
	/// Result statuses add the addressee context to IStatus; IResultProcessing extends this with an
	/// optional expected availability time.
	/// </summary>
	public interface IResultStatus: IStatus
	{
		AddresseeContext AddresseeContext { get; }
	}

	public interface IResultProcessing: IResultStatus, IProcessing, IStatus
	{
		DateTime? ExpectedAvailability { get; }
	}
	
	/// <summary>
	/// Errors carry text for the end user, detail text and a structured fault.
	/// </summary>
	public interface IError: IStatus
	{
		String EndUserInformation { get; }
		String DetailInformation { get; }
		SalaryDeclarationFault FaultInformation { get; }
	}
}
