/*
 * Order type passed to IEbicsClient.Send and Fetch, with members Json and Text.
 */
namespace Quanotra.Ebics.Core.Letters
{
	public enum OrderType
	{
		Json,
		Text
	}
}
