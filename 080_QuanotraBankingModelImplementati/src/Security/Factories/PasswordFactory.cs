/*
 * Creates IPassword values by handing the given hash string and salt bytes to the Password
 * constructor without checks.
 */
using Quanotra.Banking.Model.Security;
using Quanotra.Banking.Model.Security.Factories;
using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Implementation.Security.Factories
{
	internal class PasswordFactory : Factory<IPassword, Password>, IPasswordFactory, IJsonSerializable<IPassword>
	{
		public IPassword Create(string hash, byte[] salt)
		{
			return new Password(hash, salt);
		}
	}
}
