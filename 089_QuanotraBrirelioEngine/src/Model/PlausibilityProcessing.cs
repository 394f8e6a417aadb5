/*
 * Processing status additionally typed as IPlausibilityProcessing, adding no members of its own.
 */
namespace Quanotra.Brirelio.Engine.Model
{
	public class PlausibilityProcessing : Processing, IPlausibilityProcessing
	{
		public PlausibilityProcessing()
		{
		}
	}
}
