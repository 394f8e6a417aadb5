/*
 * Holds the "EventStore" layer code that the exceptions here pass to BankingException.
 */
namespace Quanotra.Banking.EventStore
{
    public static class LayerInfo
    {
		public static readonly string Code = "EventStore";
    }
}
