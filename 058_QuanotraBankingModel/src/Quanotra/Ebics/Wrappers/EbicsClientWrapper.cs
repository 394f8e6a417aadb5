/*
 * Empty sealed class with only a parameterless constructor and no state.
 */
namespace Quanotra.Ebics.Wrappers
{
	public sealed class EbicsClientWrapper
	{
		public EbicsClientWrapper
		(
		)
		{
		}
	}
}
