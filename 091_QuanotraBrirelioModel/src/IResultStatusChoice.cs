/*
 * Offers one property per result status kind, five kinds in all, plus a general Status property.
 */
namespace Quanotra.Brirelio.Model
{
	public interface IResultStatusChoice
	{
		ICompletionReleaseIsMissing CompletionReleaseIsMissing
		{
			get;
		}
		
		IResultProcessing Processing
		{
			get;
		}
		
		IResultSuccess Success
		{
			get;
		}
		
		IResultError Error
		{
			get;
		}

		IResultNotSupported NotSupported
		{
			get;
		}

		IResultStatus Status
		{
			get;
		}
	}
}
