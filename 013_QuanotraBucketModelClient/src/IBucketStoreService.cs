/*
 * Declares a store-level service that exposes a root Uri and a CreateBucket call returning an
 * awaitable creation handle.
 */
using System;
using System.Threading;
using Quanotra.Bucket.ModelCommon;

namespace Quanotra.Bucket.ModelClient
{
	public interface IBucketStoreService
	{
		Uri RootUri { get; }
		IBucketCreator CreateBucket(BucketDescription description, CancellationToken ct);
	}
}
