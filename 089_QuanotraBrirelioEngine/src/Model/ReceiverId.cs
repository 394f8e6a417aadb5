/*
 * Identifies a receiver as a domain plus an optional institution id, and derives display, instance
 * and path strings from them. Equality and hashing are delegated to
 * ReceiverIdEqualityComparer.Default, where a receiver without an institution matches any receiver
 * of the same domain.
 */
namespace Quanotra.Brirelio.Model
{
	using System.Text.RegularExpressions;

	public class ReceiverId : System.IEquatable<ReceiverId>
	{
		private readonly DomainId domainId;
		private readonly string institutionId;

		public static bool operator== (ReceiverId id1, ReceiverId id2)
		{
			return object.Equals (id1, id2);
		}

		public static bool operator!= (ReceiverId id1, ReceiverId id2)
		{
			return !object.Equals (id1, id2);
		}

		public ReceiverId(DomainId domainId)
		{
			this.domainId = domainId;
		}


		/// <summary>
		/// An empty institutionId is rejected like null, so InstitutionId is either null (from the
		/// one-argument constructor) or non-empty.
		/// </summary>
		public ReceiverId(DomainId domainId, string institutionId)
		{
			if (string.IsNullOrEmpty (institutionId))
			{
				throw new System.ArgumentNullException ("institutionId");
			}

			this.domainId = domainId;
			this.institutionId = institutionId;
		}

		public DomainId DomainId
		{
			get
			{
				return this.domainId;
			}
		}

		public string InstitutionId
		{
			get
			{
				return this.institutionId;
			}
		}

		public string DisplayName
		{
			get
			{
				if (this.institutionId == null)
				{
					return this.domainId.ToString ();
				}
				else
				{
					return string.Format ("{0}[{1}]", this.domainId, this.institutionId);
				}
			}
		}

		public string InstanceName
		{
			get
			{
				if (this.institutionId == null)
				{
					return string.Empty;
				}
				return this.institutionId;
			}
		}

		/// <summary>
		/// Example: BvgLpp with institution "Fund A.B" lowercases to "fund a.b", each run of other
		/// characters becomes one underscore, giving "BvgLpp_fund_a_b"; the domain part is
		/// lowercased only when there is no institution.
		/// </summary>
		public string ToPathPart()
		{
			if (this.institutionId == null)
			{
				return this.domainId.ToString().ToLower ();
			}

			return string.Format ("{0}_{1}", this.domainId, Regex.Replace(this.institutionId.ToLower (), "[^a-z0-9]{1,}", "_"));
		}

		public override int GetHashCode()
		{
			return ReceiverIdEqualityComparer.Default.GetHashCode (this);
		}

		public override string ToString()
		{
			return this.DisplayName;
		}

		public sealed override bool Equals(object obj)
		{
			return this.Equals (obj as ReceiverId);
		}

		/// <summary>
		/// Under the lenient comparer, AhvAvs alone equals both AhvAvs[a] and AhvAvs[b], yet those
		/// two differ from each other.
		/// </summary>
		public bool Equals(ReceiverId other)
		{
			return ReceiverIdEqualityComparer.Default.Equals(this, other);
		}
	}
}
