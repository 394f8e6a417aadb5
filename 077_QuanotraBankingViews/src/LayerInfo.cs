/*
 * Exposes the fixed string code "Views" through a static read-only field.
 */
namespace Quanotra.Banking.Views
{
	public static class LayerInfo
	{
		public static readonly string Code = "Views";
	}
}
