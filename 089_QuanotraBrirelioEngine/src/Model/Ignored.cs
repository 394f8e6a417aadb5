/*
 * Status with no state of its own; Extensions.Ignored reports true for it through IIgnored.
 */
namespace Quanotra.Brirelio.Engine.Model
{
	public class Ignored : True, IIgnored
	{
		public Ignored()
			: base ()
		{
		}
	}
}
