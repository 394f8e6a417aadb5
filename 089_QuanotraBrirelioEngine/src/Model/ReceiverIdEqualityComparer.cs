/*
 * Supplies two equality rules for ReceiverId. Default treats a missing institution on either side
 * as a wildcard within the same domain. Strict requires the institutions to match exactly, null
 * included.
 */
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	public class ReceiverIdEqualityComparer : IEqualityComparer<ReceiverId>
	{
		public bool Equals(ReceiverId x, ReceiverId y)
		{
			if (object.ReferenceEquals (x, y))
			{
				return true;
			}
			if (object.ReferenceEquals (x, null) || object.ReferenceEquals (y, null))
			{
				return false;
			}
			if (x.DomainId != y.DomainId)
			{
				return false;
			}
			return (x.InstitutionId == null) || (y.InstitutionId == null) || (x.InstitutionId == y.InstitutionId);
		}

		public int GetHashCode(ReceiverId source)
		{
			// The institution is left out of the hash so that ids Default calls equal share a
			// hash bucket even when only one has an institution.
			return source.DomainId.GetHashCode ();
		}

		/// <summary>
		/// Nested and private, so it is reachable only through the Strict field.
		/// </summary>
		class StrictComparer : IEqualityComparer<ReceiverId>
		{
			public bool Equals(ReceiverId x, ReceiverId y)
			{
				if (object.ReferenceEquals (x, y))
				{
					return true;
				}
				if (object.ReferenceEquals (x, null) || object.ReferenceEquals (y, null))
				{
					return false;
				}
				return (x.DomainId == y.DomainId) && (x.InstitutionId == y.InstitutionId);
			}

			public int GetHashCode(ReceiverId source)
			{
				if (source.InstitutionId == null)
				{
					return source.DomainId.GetHashCode ();
				}
				// Ids that Strict calls equal share domain and institution, so they always get the
				// same hash; the XOR only spreads them over more buckets.
				return source.DomainId.GetHashCode () ^ source.InstitutionId.GetHashCode ();
			}
		}

		public static readonly IEqualityComparer<ReceiverId> Default = new ReceiverIdEqualityComparer ();
		public static readonly IEqualityComparer<ReceiverId> Strict = new StrictComparer ();
	}
}
