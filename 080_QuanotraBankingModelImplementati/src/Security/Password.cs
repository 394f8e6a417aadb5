/*
 * Keeps a hash and salt as given; Salt returns the caller's own array, not a copy.
 */
using Quanotra.Banking.Model.Security;

namespace Quanotra.Banking.Model.Implementation.Security
{
	internal class Password : IPassword
	{
		public Password(string hash, byte[] salt)
		{
			this.Hash = hash;
			this.Salt = salt;
		}

		public string Hash { get; }

		public byte[] Salt { get; }
	}
}
