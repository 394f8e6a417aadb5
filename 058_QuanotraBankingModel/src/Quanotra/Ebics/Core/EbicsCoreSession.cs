/*
 * Empty sealed session type that the IEbicsClient methods create and take; it has no fields or
 * behaviour.
 */
namespace Quanotra.Ebics.Core
{
	public sealed class EbicsCoreSession
	{
		public EbicsCoreSession
		(
		)
		{
		}
	}
}
