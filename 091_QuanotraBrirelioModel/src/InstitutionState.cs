/*
 * Matches a receiver element to a configured institution. ReceiverId combines DomainId with the
 * InstitutionIdRef attribute, and the Institutions overload looks up the institution by that id.
 * The IInstitution overload then checks the pairing and the Success credentials before it builds a
 * domain-specific identification. CreateIdentifications only passes states whose Success is
 * present.
 */
using System;

using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Receiver identified by domain plus the InstitutionIdRef attribute, so it can be matched to a configured
	/// institution.
	/// </summary>
	public abstract class InstitutionState : ReceiverState, IInstitutionState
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
			// When the lookup finds no configured institution for this receiver, the method
			// returns null instead of throwing.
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
				throw new System.ArgumentNullException("institution");
			}
			if (this.ReceiverId != institution.ReceiverId)
			{
				throw new System.ArgumentException("this and institution should match");
			}
			// Every domain needs Success and its Credentials, so a state that is processing,
			// ignored or in error throws here rather than returning null.
			var s = this.Success;
			if (s == null)
			{
				throw new System.ArgumentNullException("this.Success");
			}
			var credentials = s.Credentials;
			if (credentials == null)
			{
				throw new System.ArgumentNullException("this.Success.Credentials");
			}
			// BvgLpp is handled in every version, while the other domains are built only from V4;
			// before V4 any other domain yields null. Each as-cast gives null when the institution
			// is of another info type, and that null is passed on to the identification.
			if (this.DomainId == DomainId.BvgLpp)
			{
				return BvgLppIdentification.Create(credentials, institution as CommonInsuranceInfo);
			}
			if (this.Version >= BrirelioVersion.V4)
			{
				if (this.DomainId == DomainId.KtgAmc)
				{
					return new KtgAmcIdentification(credentials, institution as CommonInsuranceInfo);
				}
				if (this.DomainId == DomainId.UvgLaa)
				{
					return new UvgLaaIdentification(credentials, institution as CommonInsuranceInfo);
				}
				if (this.DomainId == DomainId.UvgzLaac)
				{
					return new UvgzLaacIdentification(credentials, institution as CommonInsuranceInfo);
				}
				if (this.DomainId == DomainId.AhvAvs)
				{
					return new AhvAvsIdentification(credentials, institution as AhvAvsInfo);
				}
				if (this.DomainId == DomainId.FakCaf)
				{
					return new FakCafIdentification(credentials, institution as FakCafInfo);
				}
				if (this.DomainId == DomainId.TaxAtSource)
				{
					return new TaxAtSourceIdentification(credentials, institution as TaxAtSourceInfo);
				}
				throw new System.NotImplementedException();
			}
			return null;
		}

		public override ReceiverId ReceiverId
		{
			get
			{
				// InstitutionIdRef may be missing, which gives a null institution part in the id.
				return new ReceiverId(this.DomainId, this.InstitutionIdRef);
			}
		}

		private string InstitutionIdRef
		{
			get
			{
				return (string)this.Attribute(SdAttribute.InstitutionIdRef);
			}
		}
	}
}
