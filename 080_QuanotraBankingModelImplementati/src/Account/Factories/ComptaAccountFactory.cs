/*
 * Builds IComptaAccount values through Create, which passes its four arguments unchanged to the
 * ComptaAccount constructor, the concrete type named in the Factory base.
 */
using Quanotra.Banking.Model.Account;
using System;
using Quanotra.Banking.Model.Account.Factories;
using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Implementation.Account.Factories
{
	internal class ComptaAccountFactory : Factory<IComptaAccount, ComptaAccount>, IComptaAccountFactory, IJsonSerializable<IComptaAccount>
	{
		public IComptaAccount Create(string no, string label, DateTime startDate, DateTime endDate)
		{
			return new ComptaAccount(no, label, startDate, endDate);
		}
	}
}
