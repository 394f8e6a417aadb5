/*
 * Base for AhvAvs receiver models that keep three AkCc numbers as string child elements, read with
 * a cast that yields null when a tag is absent. The tag-and-info constructor builds a fresh model
 * under the given tag with the source's version and copies the numbers across; InstanceName is the
 * branch number.
 */
using System;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public abstract class AhvAvsInfo : ReceiverInfo, IAhvAvsInfo
	{
		/// <summary>
		/// The private setters are the only write path, so apart from wrapping an element, copying
		/// is how these numbers get set.
		/// </summary>
		public AhvAvsInfo(SdTag tag, AhvAvsInfo info) : base(info.Version, tag)
		{
			this.AkCcBranchNumber = info.AkCcBranchNumber;
			this.AkCcCustomerNumber = info.AkCcCustomerNumber;
			this.AkCcSubNumber = info.AkCcSubNumber;
		}
		
		public AhvAvsInfo(XElement element) : base(element)
		{ }

		public AhvAvsInfo(XElement element, BrirelioVersion version) : base(element, version)
		{ }

		public string AkCcBranchNumber
		{
			get { return (string)Element(SdTag.AkCcBranchNumber); }
			private set { SetValue(SdTag.AkCcBranchNumber, value); }
		}

		public string AkCcCustomerNumber
		{
			get { return (string)Element(SdTag.AkCcCustomerNumber); }
			private set { SetValue(SdTag.AkCcCustomerNumber, value); }
		}

		public string AkCcSubNumber
		{
			get { return (string)Element(SdTag.AkCcSubNumber); }
			private set { SetValue(SdTag.AkCcSubNumber, value); }
		}

		public override string InstanceName
		{
			get { return this.AkCcBranchNumber; }
		}

		public override DomainId DomainId
		{
			get { return DomainId.AhvAvs; }
		}

		/// <summary>
		/// Child tag order is the three numbers, then Comment, which ReceiverInfo reads as text up
		/// to V4 and as notifications after it.
		/// </summary>
		protected override System.Collections.Generic.IEnumerable<SdTag> OrderedSdTags
		{
			get
			{
				yield return SdTag.AkCcBranchNumber;
				yield return SdTag.AkCcCustomerNumber;
				yield return SdTag.AkCcSubNumber;
				yield return SdTag.Comment;
			}
		}
	}
}
