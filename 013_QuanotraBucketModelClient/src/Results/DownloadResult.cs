/*
 * Records the outcome of a single-item download: item name, sequence id, result code and an
 * optional reason.
 */
using Quanotra.Bucket.ModelCommon.Results;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Bucket.ModelClient.Results
{
	public class DownloadResult
	{
		/// <summary>
		/// Reason defaults to an empty string, so it is null only if a caller passes null
		/// explicitly.
		/// </summary>
		public DownloadResult(string itemName, long sequenceId, ResultCode resultCode, string reason = "")
		{
			ItemName = itemName;
			SequenceId = sequenceId;
			ResultCode = resultCode;
			Reason = reason;
		}

		public long SequenceId { get; }
		public string ItemName { get; }
		public ResultCode ResultCode { get; }
		public string Reason { get; }
	}
}
