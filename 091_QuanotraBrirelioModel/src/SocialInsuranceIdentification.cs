
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// This is the SocialInsuranceIdentification element.
	/// </summary>
	public partial class SocialInsuranceIdentification : SdModel
	{
		public SocialInsuranceIdentification(XElement element)
			: base (element)
		{
		}

		public SocialInsuranceIdentification(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public string AhvAvsNumber
		{
			get
			{
				// From V4 on this always returns null, even if an AhvAvsNumber element is present
				// here.
				if (this.Version < BrirelioVersion.V4)
				{
					// For Brirelio 4.0, we only want the value in its new location:
					//   Salaire-dÃ©tail > Versement > Assurance > SvaAhvAvsAlv > NumÃ©ro AVS
					// See also getter for SalaryGroupTemplate.AhvAvsNumber.
					//
					// For earlier versions, we still need to support reading the AHV/AVS number from
					// this location too. But for version 4, there is no need to look here (and it
					// would also be wrong).

					var ahvAvsNumberElement = this.Element (SdTag.AhvAvsNumber);
					// A direct AhvAvsNumber child takes precedence over the nested
					// SvAsAhvAvsNumber element.
					if (ahvAvsNumberElement != null)
						return (string) ahvAvsNumberElement;

					var idCsal = this.SvAsAhvAvsNumber;
					if (idCsal != null)
						return idCsal.AhvAvsNumber;
				}

				return null;
			}
		}

		public string SvAsNumber
		{
			get
			{
				// Unlike AhvAvsNumber, the direct element is read in every version. Only the
				// nested fallback is limited to versions before V4.
				var e = this.Element (SdTag.SvAsNumber);
				if (e != null)
				{
					return (string) e;
				}
				var i = this.SvAsAhvAvsNumber;
				if (i != null)
				{
					return i.SvAsNumber;
				}
				return null;
			}
		}

		public bool Unknown
		{
			get
			{
				// Presence alone marks the person as unknown. The element's content is ignored.
				return this.Element (SdTag.Unknown) != null;
			}
		}

		public override void AssertValid()
		{
		}

		#region Helpers

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.SocialInsuranceIdentification;
			}
		}

		/// <summary>
		/// Null from V4 on, so both fallbacks that read through it are inert there.
		/// </summary>
		private SvAsAhvAvsNumber SvAsAhvAvsNumber
		{
			get
			{
				if (this.Version < BrirelioVersion.V4)
				{
					// Note: This may be null in (recent?) MuBa data sets.
					var e = this.Element (SdTag.SvAsAhvAvsNumber);
					return e == null ? null : new SvAsAhvAvsNumber (e, this.Version);
				}
				return null;
			}
		}

		#endregion
	}
}
