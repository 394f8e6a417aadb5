/*
 * Holds the items from a multi-item download, keyed by decomposed name and exposed as streams,
 * together with the bucket sequence id.
 */
using System.Collections.Generic;
using System.IO;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Bucket.ModelClient.Results
{
	public class DownloadItemsResult
	{
		/// <summary>
		/// The dictionary reference is stored as given, not copied.
		/// </summary>
		public DownloadItemsResult(Dictionary<ItemNameDecomposed, Stream> items, long bucketSequenceId)
		{
			Items = items;
			BucketSequenceId = bucketSequenceId;
		}

		public Dictionary<ItemNameDecomposed, Stream> Items { get; }
		public long BucketSequenceId { get; }
	}
}
