/*
 * Base for the Tax and Statistic office receivers, which keep the domain-only ReceiverId and are
 * listed after all institutions.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public abstract class OfficeState : ReceiverState, IOfficeState
	{
		public OfficeState(XElement element)
			: base(element)
		{
		}

		public OfficeState(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}
	}
}
