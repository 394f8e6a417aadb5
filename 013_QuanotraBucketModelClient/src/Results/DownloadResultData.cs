/*
 * Extends DownloadResult with the downloaded bytes; its constructor passes no reason, so Reason
 * keeps the base default.
 */
using Quanotra.Bucket.ModelCommon.Results;

namespace Quanotra.Bucket.ModelClient.Results
{
	public class DownloadResultData : DownloadResult
	{
		public DownloadResultData(string itemName, byte[] itemData, long sequenceId, ResultCode resultCode) : base(itemName, sequenceId, resultCode)
		{
			ItemData = itemData;
		}

		public byte[] ItemData { get; }
	}
}
