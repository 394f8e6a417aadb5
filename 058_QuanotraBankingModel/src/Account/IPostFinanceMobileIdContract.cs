/*
 * Declares the same two read-only strings as IPostFinanceEFinanceContract, but as a separate
 * interface type.
 */
namespace Quanotra.Banking.Model.Account
{
    public interface IPostFinanceMobileIdContract : ITransmissionContract
    {
        string EFinanceNumber { get; }

        string UserId { get; }
    }
}
