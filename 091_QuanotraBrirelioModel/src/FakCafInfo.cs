/*
 * Base for FakCaf receiver models holding branch, customer and sub numbers as string child
 * elements, each null when its tag is absent. The tag-and-info constructor copies all three into a
 * new model under another tag with the same version, and InstanceName is the branch number.
 */
using System;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public abstract class FakCafInfo : ReceiverInfo, IFakCafInfo
	{
		/// <summary>
		/// The private setters are the only write path, so apart from wrapping an element, copying
		/// is how these numbers get set.
		/// </summary>
		public FakCafInfo(SdTag tag, FakCafInfo info) : base(info.Version, tag)
		{
			this.FakCafBranchNumber = info.FakCafBranchNumber;
			this.FakCafCustomerNumber = info.FakCafCustomerNumber;
			this.FakCafSubNumber = info.FakCafSubNumber;
		}
		
		public FakCafInfo(XElement element) : base(element)
		{ }
			
		public FakCafInfo(XElement element, BrirelioVersion version) : base(element, version)
		{ }

		public string FakCafBranchNumber
		{
			get { return (string)Element(SdTag.FakCafBranchNumber); }
			private set { SetValue(SdTag.FakCafBranchNumber, value); }
		}

		public string FakCafCustomerNumber
		{
			get { return (string)Element(SdTag.FakCafCustomerNumber); }
			private set { SetValue(SdTag.FakCafCustomerNumber, value); }
		}

		public string FakCafSubNumber
		{
			get { return (string)Element(SdTag.FakCafSubNumber); }
			private set { SetValue(SdTag.FakCafSubNumber, value); }
		}

		public override string InstanceName
		{
			get { return this.FakCafBranchNumber; }
		}

		public override DomainId DomainId
		{
			get { return DomainId.FakCaf; }
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> OrderedSdTags
		{
			get
			{
				yield return SdTag.FakCafBranchNumber;
				yield return SdTag.FakCafCustomerNumber;
				yield return SdTag.FakCafSubNumber;
				yield return SdTag.Comment;
			}
		}
	}
}
