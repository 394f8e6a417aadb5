/*
 * Receiver state bound to one institution: its receiver id joins the domain with the
 * InstitutionIdRef attribute, and that id is used to find the institution and build a
 * domain-specific identification from the success credentials.
 */
using System;
using EdXml;
using System.Xml.Linq;
using Quanotra.Brirelio;
using Quanotra;

namespace Quanotra.Brirelio.Engine.Model
{
	public abstract class InstitutionState
		: ReceiverState, IInstitutionState
	{
		public InstitutionState(XElement element)
			: base(element)
		{
		}

		public InstitutionState(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public IInstitutionIdentification CreateIdentification(Institutions institutions)
		{
			// A lookup that finds nothing gives null rather than an exception.
			var institution = institutions[this.ReceiverId];

			if (institution != null)
			{
				return this.CreateIdentification((IInstitution)institution);
			}
			
			return null;
		}

		public IInstitutionIdentification CreateIdentification(IInstitution institution)
		{
			if (institution == null)
			{
				throw new ArgumentNullException("institution");
			}
			// Refuses to build an identification from another receiver's institution.
			if (this.ReceiverId != institution.ReceiverId)
			{
				throw new ArgumentException("this and institution should match");
			}

			var success = this.Success;
			if (success == null)
			{
				throw new ArgumentNullException("this.Success");
			}

			var credentials = success.Credentials;
			if (credentials == null)
			{
				throw new ArgumentNullException("this.Success.Credentials");
			}

			// BvgLpp is checked first, so it works in every version; all other domains need 4.0.3
			// or later.
			if (this.DomainId == DomainId.BvgLpp)
			{
				return BvgLppIdentification.Create(credentials, institution as CommonInsuranceInfo);
			}
			else if (this.Version >= BrirelioVersion.v4_0_3)
			{
				if (this.DomainId == DomainId.KtgAmc)
				{
					// Each branch casts with as, so an institution of the wrong info type reaches
					// the constructor as null.
					return new KtgAmcIdentification(credentials, institution as CommonInsuranceInfo);
				}
				else if (this.DomainId == DomainId.UvgLaa)
				{
					return new UvgLaaIdentification(credentials, institution as CommonInsuranceInfo);
				}
				else if (this.DomainId == DomainId.UvgzLaac)
				{
					return new UvgzLaacIdentification(credentials, institution as CommonInsuranceInfo);
				}
				else if (this.DomainId == DomainId.AhvAvs)
				{
					return new AhvAvsIdentification(credentials, institution as AhvAvsInfo);
				}
				else if (this.DomainId == DomainId.FakCaf)
				{
					return new FakCafIdentification(credentials, institution as FakCafInfo);
				}
				else if (this.DomainId == DomainId.TaxAtSource)
				{
					return new TaxAtSourceIdentification(credentials, institution as TaxAtSourceInfo);
				}
				throw new NotImplementedException();
			}
			// Before 4.0.3 other domains return null, which CreateIdentifications skips.
			return null;
		}

		public override ReceiverId ReceiverId
		{
			get
			{
				return new ReceiverId(this.DomainId, this.InstitutionIdRef);
			}
		}

		private string InstitutionIdRef
		{
			get
			{
				// Null when the attribute is absent.
				return (string)this.Attribute(SdAttribute.InstitutionIdRef);
			}
		}
	}
}
