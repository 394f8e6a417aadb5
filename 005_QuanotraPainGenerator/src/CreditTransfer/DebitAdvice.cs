/*
 * Debit-advice choice that Payment falls back to when no override string is given.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{

    public enum DebitAdvice
    {
        NoAdvice,
        SingleAdvice
    }

}
