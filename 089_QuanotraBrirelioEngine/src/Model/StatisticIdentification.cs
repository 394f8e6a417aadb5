/*
 * Identification for the Statistic domain that carries only credentials, with no institution
 * child. Its version comes from the credentials rather than from an info object, and its block tag
 * is DataBlockAckasReceiverIdentification.
 */
namespace Quanotra.Brirelio.Engine.Model
{
	public class StatisticIdentification : ReceiverIdentification, IOfficeIdentification
	{
		public StatisticIdentification(Credentials credentials)
			: base (credentials.Version, SdcTag.DataBlockAckasReceiverIdentification, credentials)
		{
		}

		public StatisticIdentification(System.Xml.Linq.XElement element)
			: base (element)
		{
		}

		public StatisticIdentification(System.Xml.Linq.XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.Statistic;
			}
		}

		protected override System.Collections.Generic.IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.DataBlockAckasReceiverIdentification;
			}
		}
	}
}
