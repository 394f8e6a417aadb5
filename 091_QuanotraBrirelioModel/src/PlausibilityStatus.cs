/*
 * Defines the status wrappers that ReceiverState creates. The delayed and error wrappers read
 * their element with the reply version. The ignored and processing wrappers carry no data and only
 * mark which status element is present.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class PlausibilityDelayed : Delayed, IPlausibilityDelayed
	{
		public PlausibilityDelayed(XElement element)
			: base(element)
		{
		}

		public PlausibilityDelayed(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}
	}

	public class PlausibilityError : Error, IPlausibilityError
	{
		public PlausibilityError(XElement element)
			: base(element)
		{
		}

		public PlausibilityError(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}
	}

	public class PlausibilityIgnored : Ignored, IPlausibilityIgnored
	{
		public PlausibilityIgnored()
		{
		}
	}

	public class PlausibilityProcessing : Processing, IPlausibilityProcessing
	{
		public PlausibilityProcessing()
		{
		}
	}
}
