/*
 * Exposes the read-only challenge string that the first login step returns.
 */
namespace Quanotra.Banking.Transmission.PostFinance
{
    public interface IPostFinanceLoginChallenge
    {
        string Challenge
        {
            get;
        }
    }
}
