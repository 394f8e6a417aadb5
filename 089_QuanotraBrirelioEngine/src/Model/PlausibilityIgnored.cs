/*
 * Ignored status additionally typed as IPlausibilityIgnored; it adds no members.
 */
namespace Quanotra.Brirelio.Engine.Model
{
	public class PlausibilityIgnored : Ignored, IPlausibilityIgnored
	{
		public PlausibilityIgnored()
		{
		}
	}
	
}
