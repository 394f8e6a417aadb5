using Quanotra.Brirelio.Base;

using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public sealed class AhvAvsIdentification : ReceiverIdentification, IInsuranceIdentification
	{
		/// <summary>
		/// Wraps the credentials and a copy of the info, nested under the AHV/AVS institution tag.
		/// </summary>
		public AhvAvsIdentification(Credentials credentials, AhvAvsInfo info) : base(info.Version, SdcTag.SDC_TG_RE_AHVAVSINSTITUTION, credentials)
		{
			this.Institution = new AhvAvsConsumer(SdTag.SD_TG_CO_AHVAVSINSTITUTION, info);
		}

		public AhvAvsIdentification(XElement element) : base(element)
		{ }
		
		public AhvAvsIdentification(XElement element, BrirelioVersion version) : base(element, version)
		{ }

		public AhvAvsConsumer Institution
		{
			get
			{
				// Parsed anew on each read, so changing the result does not write back; null when
				// absent.
				var institution = Element(SdTag.SD_TG_CO_AHVAVSINSTITUTION);
				if (institution != null)
				{
					return new AhvAvsConsumer(institution, this.Version);
				}
				else
				{
					return null;
				}
			}
			private set { SetElement(SdTag.SD_TG_CO_AHVAVSINSTITUTION, value); }
		}

		public override DomainId DomainId
		{
			get { return DomainId.AhvAvs; }
		}

		protected override System.Collections.Generic.IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.SDC_TG_RE_AHVAVSINSTITUTION; }
		}
	}
}
