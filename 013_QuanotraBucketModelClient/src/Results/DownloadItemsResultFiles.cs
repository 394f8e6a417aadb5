/*
 * Multi-item download result that maps each decomposed item name to a string value, paired with
 * the bucket sequence id.
 */
using System.Collections.Generic;

namespace Quanotra.Bucket.ModelClient.Results
{
	public class DownloadItemsResultFiles
	{
		public DownloadItemsResultFiles(Dictionary<ItemNameDecomposed, string> files, long bucketSequenceId)
		{
			Files = files;
			BucketSequenceId = bucketSequenceId;
		}

		public Dictionary<ItemNameDecomposed, string> Files { get; }
		public long BucketSequenceId { get; }
	}
}
