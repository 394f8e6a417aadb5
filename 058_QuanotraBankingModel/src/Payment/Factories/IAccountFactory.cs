/*
 * Builds an account from either an IBAN or an account number, with JSON conversion.
 */
using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Payment.Factories
{
    public interface IAccountFactory : IJsonSerializable<IAccount>
    {
        IAccount CreateFromIban(string iban);

        IAccount CreateFromNumber(string number);
    }
}
