/*
 * Chooses between two private BvgLpp identification layouts by version. From V4 on, the
 * institution is a nested OwisInstitution child read through BvgLppConsumer. Below V4, insurance
 * id and contract identity are written straight into the identification element through
 * BvgLppConsumerV3. Both layouts use DataBlockBvgLppReceiverIdentification as the block tag.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public static class BvgLppIdentification
	{
		public static IBvgLppIdentification Create(Credentials credentials, CommonInsuranceInfo info)
		{
			var version = info.Version;

			if (version >= BrirelioVersion.V4)
			{
				return new V4(credentials, info);
			}
			else
			{
				return new V3(credentials, info);
			}
		}

		public static IBvgLppIdentification Create(XElement element)
		{
			// The version is taken from the element through the Version extension, then the same
			// V4 threshold applies.
			return Create(element, element.Version());
		}

		public static IBvgLppIdentification Create(XElement element, BrirelioVersion version)
		{
			if (version >= BrirelioVersion.V4)
			{
				return new V4(element, version);
			}
			else
			{
				return new V3(element, version);
			}
		}


		private class V3 : ReceiverIdentification, IBvgLppIdentification
		{
			public V3(Credentials credentials, CommonInsuranceInfo info)
				: base (info.Version, SdcTag.DataBlockBvgLppReceiverIdentification, credentials)
			{
				// Passes this block's own Root, not a child, so the insurance fields land in the
				// same element as the key and password.
				this.institution = new BvgLppConsumerV3(this.Root, info);
			}

			public V3(XElement element, BrirelioVersion version)
				: base (element, version)
			{
				this.institution = new BvgLppConsumerV3(element, version);
			}

			public IBvgLppConsumer Institution
			{
				get
				{
					return this.institution;
				}
			}

			public override DomainId DomainId
			{
				get
				{
					return DomainId.BvgLpp;
				}
			}

			protected override IEnumerable<SdcTag> AllowedSdcRootTags
			{
				get
				{
					yield return SdcTag.DataBlockBvgLppReceiverIdentification;
				}
			}


			/// <summary>
			/// Built once per constructor and kept, whereas V4 creates a new consumer wrapper on
			/// each read.
			/// </summary>
			private readonly IBvgLppConsumer institution;
		}

		private class V4 : ReceiverIdentification, IBvgLppIdentification
		{
			public V4(Credentials credentials, CommonInsuranceInfo info)
				: base (info.Version, SdcTag.DataBlockBvgLppReceiverIdentification, credentials)
			{
				this.Institution = new BvgLppConsumer (SdTag.OwisInstitution, info);
			}

			public V4(XElement element, BrirelioVersion version)
				: base (element, version)
			{
			}

			public IBvgLppConsumer Institution
			{
				get
				{
					var element = this.Element (SdTag.OwisInstitution);
					if (element != null)
					{
						return new BvgLppConsumer (element, this.Version);
					}

					return null;
				}
				private set
				{
					// The as cast stores null for any IBvgLppConsumer that is not a
					// BvgLppConsumer.
					this.SetElement (SdTag.OwisInstitution, value as BvgLppConsumer);
				}
			}

			public override DomainId DomainId
			{
				get
				{
					return DomainId.BvgLpp;
				}
			}

			protected override IEnumerable<SdcTag> AllowedSdcRootTags
			{
				get
				{
					yield return SdcTag.DataBlockBvgLppReceiverIdentification;
				}
			}
		}
	}
}
