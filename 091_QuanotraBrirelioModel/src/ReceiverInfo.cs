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
				// Up to V4 only the plain Comments string exists, so the structured form
				// throws.
				if (Version < (BrirelioVersion.V4 + 1))
				{
					throw PropertyNotAvailableException(SdTag.Comment);
				}
				else
				{
					return GetNotifications(SdTag.Comment);
				}
			}
		}

		public string Comments
		{
			get
			{
				// After V4 the same tag holds notifications, so the plain string is only read
				// up to V4.
				if (Version < (BrirelioVersion.V4 + 1))
				{
					return (string)Element(SdTag.Comment);
				}
				else
				{
					throw PropertyNotAvailableException(SdTag.Comment);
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
