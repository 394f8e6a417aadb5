/*
 * Factory contract that builds IComptaAccount values from a number, label and date range, and also
 * implements IJsonSerializable<IComptaAccount>.
 */
using Quanotra.Banking.Base.Json;
using System;

namespace Quanotra.Banking.Model.Account.Factories
{
    public interface IComptaAccountFactory : IJsonSerializable<IComptaAccount>
    {
        IComptaAccount Create(string no, string label, DateTime startDate, DateTime endDate);
    }
}
