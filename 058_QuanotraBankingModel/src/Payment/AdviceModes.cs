/*
 * Defines four advice modes with fixed integer codes zero through three.
 */
namespace Quanotra.Banking.Model.Payment
{
    public enum AdviceModes
    {
        NoAdvice = 0,
        SingleAdvice = 1,
        CollectiveAdviceWithNoDetails = 2,
        CollectiveAdviceWithDetails = 3
    }
}
