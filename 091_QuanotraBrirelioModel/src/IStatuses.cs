/*
 * Declares marker status interfaces: general outcome branches such as success, processing,
 * delayed, ignored and not supported. Plausibility and result statuses combine their own family
 * with one of these branches or with IError. A value can then be tested either by family or by
 * outcome.
 */
namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The general view of a plausibility or result outcome; each branch has its own interface.
	/// </summary>
	public interface IStatus
	{
	}

	public interface ISuccess : IStatus
	{
	}

	public interface IProcessing : IStatus
	{
	}

	public interface IDelayed : IStatus
	{
	}

	public interface IIgnored : IStatus
	{
	}

	public interface INotSupported : IStatus
	{
	}

	public interface IPlausibilityStatus : IStatus
	{
	}

	public interface IPlausibilityError : IPlausibilityStatus, IError
	{
	}

	public interface IPlausibilityIgnored : IPlausibilityStatus, IIgnored
	{
	}

	public interface IPlausibilityProcessing : IPlausibilityStatus, IProcessing
	{
	}

	public interface IResultSuccess : IResultStatus, ISuccess
	{
	}

	public interface IResultError : IResultStatus, IError
	{
	}

	public interface IResultNotSupported : IResultStatus, INotSupported
	{
	}

	/// <summary>
	/// Unlike the other result statuses, this one is tied to no general outcome branch.
	/// </summary>
	public interface ICompletionReleaseIsMissing : IResultStatus
	{
	}

	/// <summary>
	/// Notifications are a model object that enumerates INotification items.
	/// </summary>
	public interface INotifications : ISdModel, System.Collections.Generic.IEnumerable<INotification>
	{
	}
}
