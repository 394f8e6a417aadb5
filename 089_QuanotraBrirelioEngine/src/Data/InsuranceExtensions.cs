/*
 * Maps the domain of a model insurance onto the matching end-receiver insurance kind, checking one
 * domain at a time.
 */
using System;
using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Engine.Data
{
	public static class InsuranceExtensions
	{
		/// <summary>
		/// The kind of end receiver for the insurance's domain; Suva counts as UVG-LAA.
		/// </summary>
		public static EndReceiverInsuranceKind ToEndReceiverInsuranceKind(this Quanotra.Brirelio.Model.Insurance source)
		{
			// A null source fails here, when DomainId is read.
			var domainId = source.DomainId;

			if (domainId == DomainId.AhvAvs)
			{
				return EndReceiverInsuranceKind.AHVAVS;
			}
			if (domainId == DomainId.BvgLpp)
			{
				return EndReceiverInsuranceKind.BVGLPP;
			}
			if (domainId == DomainId.FakCaf)
			{
				return EndReceiverInsuranceKind.FAKCAF;
			}
			if (domainId == DomainId.KtgAmc)
			{
				return EndReceiverInsuranceKind.KTGAMC;
			}
			if (domainId == DomainId.UvgLaa || domainId == DomainId.UvgLaaSuva)
			{
				return EndReceiverInsuranceKind.UVGLAA;
			}
			if (domainId == DomainId.UvgzLaac)
			{
				return EndReceiverInsuranceKind.UVGZLAAC;
			}
			// Any domain not matched above throws NotSupportedException, with the domain's
			// ToString text as its message.
			throw new NotSupportedException (domainId.ToString ());
		}
	}
}
