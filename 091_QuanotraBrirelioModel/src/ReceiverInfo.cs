using System;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Base for receiver data held as XML; the version decides which comment form is valid.
	/// </summary>
	public abstract class ReceiverInfo : SdModel, IReceiverInfo
	{
		public ReceiverInfo(BrirelioVersion version, SdTag tag) : base(version, tag)
		{ }

		public ReceiverInfo(XElement element) : base(element)
		{ }

		public ReceiverInfo(XElement element, BrirelioVersion version) : base(element, version)
		{ }

		public virtual string InstanceName
		{
			get { return ReceiverId.InstanceName; }
		}

		public INotifications Comment
		{
			get
			{
				// Before V5_0 only the plain Comments string exists, so the structured form
				// throws.
				if (Version < BrirelioVersion.V5_0)
				{
					throw PropertyNotAvailableException(SdTag.SD_TG_CO_COMPANYCOMMENT);
				}
				else
				{
					return GetNotifications(SdTag.SD_TG_CO_COMPANYCOMMENT);
				}
			}
		}

		public string Comments
		{
			get
			{
				// From V5_0 the same tag holds notifications, so the plain string is only read
				// before it.
				if (Version < BrirelioVersion.V5_0)
				{
					return (string)Element(SdTag.SD_TG_CO_COMPANYCOMMENT);
				}
				else
				{
					throw PropertyNotAvailableException(SdTag.SD_TG_CO_COMPANYCOMMENT);
				}
			}
		}

		/// <summary>
		/// Built anew on each read from DomainId.
		/// </summary>
		public virtual ReceiverId ReceiverId
		{
			get { return new ReceiverId(DomainId); }
		}

		public override string ToString()
		{
			return string.Format("{0}, {1}", this.GetType(), this.InstanceName);
		}

		public abstract DomainId DomainId
		{
			get;
		}
	}
}
