/*
 * An immutable login credential: a login, an optional password, a validity window and an optional
 * policy. The constructor strips milliseconds from all times, uses IssuedAt when NotBefore is
 * empty and UnixSeconds.Infinite when ExpirationTime is empty. The With methods return the same
 * instance when nothing changes and otherwise a copy. IsEnabled checks the window against a clock
 * first and then asks the policy.
 */
using Quanotra.Auth.Policies;
using Quanotra.Net.Utilities;
using System;

namespace Quanotra.Auth
{
	public sealed class UserCredential : IEquatable<UserCredential>
	{
		public UserCredential(
			string login,
			UnixSeconds issuedAt,
			UnixSeconds notBefore = default,
			UnixSeconds expirationTime = default,
			Password password = null,
			IUserCredentialPolicy policy = null
			)
		{
			if (issuedAt.IsEmpty())
			{
				throw new ArgumentException("Empty UnixSeconds provided", nameof(issuedAt));
			}

			this.Login = login;
			this.Password = password;
			this.IssuedAt = issuedAt.StripMilliseconds();
			// An empty notBefore falls back to issuedAt, so the credential is usable from the
			// moment it is issued.
			this.NotBefore = notBefore.IsEmpty() ? issuedAt.StripMilliseconds() : notBefore.StripMilliseconds();
			this.ExpirationTime = expirationTime.IsEmpty() ? UnixSeconds.Infinite : expirationTime.StripMilliseconds();
			this.Policy = policy;
		}

		public string Login
		{
			get;
		}

		public Password Password
		{
			get;
		}

		public UnixSeconds IssuedAt
		{
			get;
		}

		public UnixSeconds NotBefore
		{
			get;
		}

		public UnixSeconds ExpirationTime
		{
			get;
		}

		public IUserCredentialPolicy Policy
		{
			get;
		}

		public bool IsEnabled(IUnixClock clock)
		{
			if (clock is null)
			{
				throw new ArgumentNullException(nameof(clock));
			}

			// The window is half-open. With NotBefore 100 and ExpirationTime 200 the credential is
			// enabled at 100 and 199, but not at 99 or 200.
			if (clock.Now >= this.ExpirationTime || clock.Now < this.NotBefore)
			{
				return false;
			}

			// Without a policy, the time window alone decides.
			if (this.Policy is null)
			{
				return true;
			}

			return this.Policy.IsEnabled();
		}

		public static UserCredential FromLogin(IUnixClock clock, string login, Password password = null)
		{
			return new UserCredential(login, clock?.Now ?? throw new ArgumentNullException(nameof(clock)), password: password);
		}

		public UserCredential WithExpirationTime(UnixSeconds expirationTime)
		{
			// Stripping before the comparison means a value that differs only in milliseconds
			// counts as unchanged and returns this.
			expirationTime = expirationTime.StripMilliseconds();

			if (this.ExpirationTime == expirationTime)
			{
				return this;
			}

			return new UserCredential(this.Login, this.IssuedAt, this.NotBefore, expirationTime, this.Password, this.Policy);
		}

		public UserCredential WithPolicy(IUserCredentialPolicy policy)
		{
			// Policies are compared by reference, the same way Equals compares them.
			if (ReferenceEquals(this.Policy, policy))
			{
				return this;
			}

			return new UserCredential(this.Login, this.IssuedAt, this.NotBefore, this.ExpirationTime, this.Password, policy);
		}

		public UserCredential WithoutPassword()
		{
			if (this.Password is null)
			{
				return this;
			}

			return new UserCredential(this.Login, this.IssuedAt, this.NotBefore, this.ExpirationTime, password: null, this.Policy);
		}

		public override int GetHashCode()
		{
			// Only Login and Password are hashed. Both are among the fields Equals compares, so
			// equal credentials always hash alike.
			return System.HashCode.Combine(this.Login, this.Password);
		}

		public override bool Equals(object obj)
		{
			return obj is UserCredential other
				&& this.Equals(other);
		}

		public bool Equals(UserCredential other)
		{
			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// IssuedAt and NotBefore take no part in equality, and Policy must be the same
			// instance.
			return other != null
				&& this.Login == other.Login
				&& this.ExpirationTime == other.ExpirationTime
				&& this.Password == other.Password
				&& ReferenceEquals(this.Policy, other.Policy);
		}
	}
}
