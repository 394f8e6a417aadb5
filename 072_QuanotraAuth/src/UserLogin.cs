/*
 * Holds the result of resolving a login: the identity, the credential that matched, the selected
 * persona (null if none was chosen) and the personae the login may switch between.
 */
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Quanotra.Auth
{
	public sealed class UserLogin
	{
		private readonly ImmutableList<UserPersona> personae;

		/// <summary>
		/// This form makes the selectable personae just the given persona, or an empty list when it
		/// is null.
		/// </summary>
		public UserLogin(
			UserIdentity identity,
			UserCredential credential,
			UserPersona persona)
			: this(identity, credential, persona, persona is null ? ImmutableList<UserPersona>.Empty : ImmutableList<UserPersona>.Empty.Add(persona))
		{ }

		public UserLogin(
			UserIdentity identity,
			UserCredential credential,
			UserPersona persona,
			IEnumerable<UserPersona> personae)
		{
			this.Identity = identity;
			this.Credential = credential;
			this.Persona = persona;
			this.personae = personae is null ? ImmutableList<UserPersona>.Empty : personae.ToImmutableList();
		}

		public UserIdentity Identity
		{
			get;
		}

		public UserCredential Credential
		{
			get;
		}

		public UserPersona Persona
		{
			get;
		}

		public IReadOnlyList<UserPersona> Personae => this.personae;
	}
}
