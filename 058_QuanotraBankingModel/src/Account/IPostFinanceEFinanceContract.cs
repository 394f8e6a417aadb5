/*
 * Extends a transmission contract with a read-only e-finance number and user id, both strings.
 */
namespace Quanotra.Banking.Model.Account
{
    public interface IPostFinanceEFinanceContract : ITransmissionContract
    {
        string EFinanceNumber { get; }

        string UserId { get; }
    }
}
