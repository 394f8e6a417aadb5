/*
 * An immutable user record: a Guid id, an optimistic lock version, credentials, personae kept
 * sorted by Id, common claims and LastPersonaId. LastPersonaId never falls below the highest
 * persona Id. The constructor enforces both rules and rejects persona ids that repeat or are not
 * positive. Each With method returns this when nothing changes and otherwise builds a new instance
 * through that constructor, so the rules hold for every copy.
 */
using Quanotra.Net.Utilities;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Quanotra.Auth
{
	public sealed class UserIdentity : IEquatable<UserIdentity>
	{
		private readonly ImmutableList<UserCredential> credentials;
		private readonly ImmutableList<UserPersona> personae;

		public UserIdentity(
			Guid id,
			OptimisticLockVersion version,
			IEnumerable<UserCredential> credentials = null,
			IEnumerable<UserPersona> personae = null,
			ScopedClaims commonClaims = null,
			int lastPersonaId = 0
			)
		{
			this.Id = id;
			this.Version = version;
			this.credentials = credentials is null ? ImmutableList<UserCredential>.Empty : credentials.ToImmutableList();
			// Sorting by Id lets the loop below find duplicates by comparing neighbours.
			this.personae = personae is null ? ImmutableList<UserPersona>.Empty : personae.OrderBy(x => x.Id).ToImmutableList();
			this.CommonClaims = commonClaims ?? ScopedClaims.Empty;
			// Take lastPersonaId 3 with personae 2 and 5: the result is 5. With no personae it
			// stays 3.
			this.LastPersonaId = Math.Max(lastPersonaId, this.Personae.Count == 0 ? 0 : this.Personae.Select(x => x.Id).Max());

			// Starting at 0 with a strict comparison rejects any id of 0 or below and any
			// duplicate. Ids 1, 2, 2 fail on the second 2.
			var id0 = 0;

			foreach (var p in this.Personae)
			{
				if (p.Id <= id0)
				{
					throw new ArgumentException("Invalid personae provided", nameof(personae));
				}
				id0 = p.Id;
			}
		}

		public Guid Id
		{
			get;
		}

		public OptimisticLockVersion Version
		{
			get;
		}

		public IReadOnlyList<UserCredential> Credentials => this.credentials;

		public IReadOnlyList<UserPersona> Personae => this.personae;

		public ScopedClaims CommonClaims
		{
			get;
		}

		public int LastPersonaId
		{
			get;
		}

		public UserIdentity WithVersion(OptimisticLockVersion version)
		{
			if (this.Version == version)
			{
				return this;
			}

			return new UserIdentity(this.Id, version, this.credentials, this.personae, this.CommonClaims, this.LastPersonaId);
		}

		public UserIdentity WithCredentials(IEnumerable<UserCredential> credentialCollection)
		{
			var newCredentials = credentialCollection is null ? ImmutableList<UserCredential>.Empty : credentialCollection.ToImmutableList();

			// ToImmutableList returns the same instance when it is given an ImmutableList, so
			// passing the current Credentials back returns this.
			if (ReferenceEquals(this.credentials, newCredentials))
			{
				return this;
			}

			return new UserIdentity(this.Id, this.Version, newCredentials, this.personae, this.CommonClaims, this.LastPersonaId);
		}

		public UserIdentity WithPersonae(IEnumerable<UserPersona> personaCollection)
		{
			var newPersonae = personaCollection is null ? ImmutableList<UserPersona>.Empty : personaCollection.ToImmutableList();
			var newLastId = Math.Max(this.LastPersonaId, newPersonae.Count == 0 ? 0 : newPersonae.Select(x => x.Id).Max());

			// Returns this only when the very same list comes back and the high-water mark has not
			// moved.
			if (ReferenceEquals(this.personae, newPersonae) && this.LastPersonaId == newLastId)
			{
				return this;
			}

			// The constructor raises LastPersonaId to the highest new persona Id itself, so
			// passing the old value still produces newLastId.
			return new UserIdentity(this.Id, this.Version, this.Credentials, newPersonae, this.CommonClaims, this.LastPersonaId);
		}

		public UserIdentity WithCommonClaims(ScopedClaims claims)
		{
			if (this.CommonClaims == claims)
			{
				return this;
			}
			return new UserIdentity(this.Id, this.Version, this.Credentials, this.Personae, claims, this.LastPersonaId);
		}

		public override int GetHashCode()
		{
			// Only Id is hashed, which agrees with Equals because equal identities need equal Ids.
			return this.Id.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return obj is UserIdentity other
				&& this.Equals(other);
		}

		public bool Equals(UserIdentity other)
		{
			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// Version is ignored, so two versions with the same content compare equal. Credentials
			// and personae must match in the same order.
			return other != null
				&& this.Id == other.Id
				&& this.LastPersonaId == other.LastPersonaId
				&& this.Credentials.SequenceEqual(other.Credentials)
				&& this.Personae.SequenceEqual(other.Personae)
				&& this.CommonClaims.Equals(other.CommonClaims);
		}
	}
}
