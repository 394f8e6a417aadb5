/*
 * Order attribute passed to IEbicsClient.Send, with members Json and Text.
 */
namespace Quanotra.Ebics.Core.Letters
{
	public enum OrderAttribute
	{
		Json,
		Text
	}
}
