/*
 * A value type pairing a user Guid with a persona id. It is serialized through
 * UserPersonaIdConverter and written as "uid.<base64url>" with ".personaId" appended when the
 * persona id is non-zero. Parse reads that form back, and null or empty text parses to Empty, the
 * value ToString prints as an empty string. Ordering is by UserId first and then by PersonaId.
 */
using Quanotra.Auth.JsonConverters;
using System;
using System.Globalization;
using System.Text.Json.Serialization;

namespace Quanotra.Auth
{
	[JsonConverter(typeof(UserPersonaIdConverter))]
	public readonly struct UserPersonaId : IEquatable<UserPersonaId>, IComparable<UserPersonaId>
	{
		/// <summary>
		/// The default value: an empty Guid with persona 0. IsEmpty looks only at UserId.
		/// </summary>
		public static readonly UserPersonaId Empty;

		public UserPersonaId(Guid userId)
			: this(userId, 0)
		{ }

		public UserPersonaId(UserPersonaId userId)
			: this(userId.UserId, userId.PersonaId)
		{ }

		/// <summary>
		/// Keeps the user and replaces the persona id.
		/// </summary>
		public UserPersonaId(UserPersonaId userId, int personaId)
			: this(userId.UserId, personaId)
		{ }

		public UserPersonaId(Guid userId, int personaId)
		{
			this.UserId = userId;
			this.PersonaId = personaId;
		}

		public UserPersonaId(string userId)
			: this(UserPersonaId.Parse(userId))
		{ }

		public UserPersonaId GetBaseUserPersonaId()
		{
			return new UserPersonaId(this.UserId);
		}

		public Guid UserId
		{
			get;
		}

		public int PersonaId
		{
			get;
		}

		public bool IsValid()
		{
			return !this.IsEmpty();
		}

		public bool IsEmpty()
		{
			return this.UserId == Guid.Empty;
		}

		public bool IsBaseUserPersonaId()
		{
			return this.PersonaId == 0;
		}

		public bool HasPersonaId()
		{
			// Stricter than the inverse of IsBaseUserPersonaId: a persona id of -1 is neither a
			// base id nor counted as having a persona.
			return this.PersonaId > 0;
		}

		public static Guid ParseUserId(string text)
		{
			return UserPersonaId.Parse(text).UserId;
		}

		public static UserPersonaId Parse(string text)
		{
			// Null or empty text gives Empty, matching ToString, which prints Empty as an empty
			// string.
			if (string.IsNullOrEmpty(text))
			{
				return UserPersonaId.Empty;
			}

			if (!text.StartsWith("uid.", StringComparison.Ordinal))
			{
				throw new FormatException();
			}

			// Searching from index 4 skips the prefix's own dot. In "uid.X.3" it finds the dot
			// before 3.
			var separator = text.IndexOf(".", startIndex: 4, StringComparison.Ordinal);

			if (separator < 0)
			{
				return new UserPersonaId(UserIdentityExtensions.FromSubject(text));
			}

			// FromSubject strips the persona suffix itself, so the full text is passed.
			var userId = UserIdentityExtensions.FromSubject(text);
			// A suffix that is not an integer, as in "uid.X.a" or a trailing dot, makes int.Parse
			// throw FormatException.
			var persId = int.Parse(text.AsSpan(separator + 1), NumberStyles.Integer, CultureInfo.InvariantCulture);
			return new UserPersonaId(userId, persId);
		}

		public static UserPersonaId Create()
		{
			return new UserPersonaId(Guid.NewGuid());
		}

		public string ToSubject()
		{
			return this.ToString();
		}

		public string ToUserSubject()
		{
			return this.UserId.ToSubject();
		}

		public string ToPersonaId()
		{
			return this.PersonaId.ToString(CultureInfo.InvariantCulture);
		}

		public override string ToString()
		{
			if (this.IsEmpty())
			{
				return string.Empty;
			}

			// With persona 0 the string equals ToUserSubject. With 4, ".4" is appended.
			if (this.PersonaId == 0)
			{
				return this.UserId.ToSubject();
			}

			var uid = this.UserId.ToSubject();
			var pid = this.PersonaId.ToString(CultureInfo.InvariantCulture);

			return uid + "." + pid;
		}

		public bool Equals(UserPersonaId other)
		{
			return this.UserId == other.UserId
				&& this.PersonaId == other.PersonaId;
		}

		public override bool Equals(object obj)
		{
			if (obj is UserPersonaId)
			{
				var other = (UserPersonaId) obj;
				return this.Equals(other);
			}

			return false;
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(this.UserId, this.PersonaId);
		}

		public int CompareTo(UserPersonaId other)
		{
			// For the same user, PersonaId decides the order. For different users, Guid order
			// decides regardless of PersonaId.
			if (this.UserId == other.UserId)
			{
				if (this.PersonaId < other.PersonaId)
				{
					return -1;
				}
				if (this.PersonaId > other.PersonaId)
				{
					return 1;
				}
				return 0;
			}
			else
			{
				return this.UserId.CompareTo(other.UserId);
			}
		}

		public static bool operator ==(UserPersonaId a, UserPersonaId b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(UserPersonaId a, UserPersonaId b)
		{
			return !(a == b);
		}

		public static bool operator <(UserPersonaId left, UserPersonaId right)
		{
			return left.CompareTo(right) < 0;
		}

		public static bool operator <=(UserPersonaId left, UserPersonaId right)
		{
			return left.CompareTo(right) <= 0;
		}

		public static bool operator >(UserPersonaId left, UserPersonaId right)
		{
			return left.CompareTo(right) > 0;
		}

		public static bool operator >=(UserPersonaId left, UserPersonaId right)
		{
			return left.CompareTo(right) >= 0;
		}
	}
}
