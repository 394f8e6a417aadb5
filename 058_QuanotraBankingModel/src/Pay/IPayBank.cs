/*
 * Bank record with BIC, Iid, PC, full and short name, and a postal address.
 */
namespace Quanotra.Banking.Model.Pay
{
    public interface IPayBank
    {
        string Bic { get; }

        string Iid { get; }

        string PC { get; }

        string Name { get; }

        string ShortName { get; }

        IPayAddress Address { get; }
    }
}
