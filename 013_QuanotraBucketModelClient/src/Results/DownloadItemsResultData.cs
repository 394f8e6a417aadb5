/*
 * Same shape as DownloadItemsResult, but each item's content is held in memory as a byte array,
 * alongside the bucket sequence id.
 */
using System.Collections.Generic;

namespace Quanotra.Bucket.ModelClient.Results
{
	public class DownloadItemsResultData
	{
		public DownloadItemsResultData(Dictionary<ItemNameDecomposed, byte[]> data, long bucketSequenceId)
		{
			Data = data;
			BucketSequenceId = bucketSequenceId;
		}

		public Dictionary<ItemNameDecomposed, byte[]> Data { get; }
		public long BucketSequenceId { get; }
	}
}
