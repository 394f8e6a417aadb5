/*
 * Stateless status; Extensions.Pending counts it as pending through IProcessing.
 */
namespace Quanotra.Brirelio.Engine.Model
{
	public class Processing : True, IProcessing
	{
		public Processing()
			: base ()
		{
		}
	}
}
