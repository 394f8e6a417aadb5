/*
 * Per-receiver plausibility state that can produce the receiver reference for an upload request.
 */
namespace Quanotra.Brirelio.Model
{
	public interface IReceiverState : IPlausibilityStatusChoice, IReceiver
	{
		string InstanceName
		{
			get;
		}
		
		bool HasCompletionLoginInformation
		{
			get;
		}
		IReceiverReference GetReference(UploadRequest request);
    }
}
