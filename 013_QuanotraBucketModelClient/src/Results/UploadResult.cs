/*
 * Reports an upload's outcome as a sequence id plus a ResultCode, with no reason text.
 */
using Quanotra.Bucket.ModelCommon.Results;

namespace Quanotra.Bucket.ModelClient.Results
{
	public class UploadResult
	{
		public UploadResult(long sequenceId, ResultCode resultCode)
		{
			SequenceId = sequenceId;
			ResultCode = resultCode;
		}

		public long SequenceId { get; }
		public ResultCode ResultCode { get; }
	}
}
