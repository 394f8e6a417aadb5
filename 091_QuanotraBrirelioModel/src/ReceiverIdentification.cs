
/*
 * Base for identification models that store a key and password as child elements under an Sdc root
 * tag. Each takes its ReceiverId from the domain its subclass names, and subclasses add the
 * Institution child that comes last in the tag order.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public abstract class ReceiverIdentification : SdModel, IReceiverIdentification
	{
		protected ReceiverIdentification(BrirelioVersion version, SdcTag tag, Credentials credentials) : this(version, tag, credentials.Key, credentials.Password)
		{ }

		protected ReceiverIdentification(BrirelioVersion version, SdcTag tag, string key, string password) : base(version, tag)
		{
			this.Key = key;
			this.Password = password;
		}

		protected ReceiverIdentification(XElement element) : base(element)
		{ }

		protected ReceiverIdentification(XElement element, BrirelioVersion version) : base(element, version)
		{ }

		public string Key
		{
			get { return (string)this.Element(SdTag.Key); }
			private set { this.SetValue(SdTag.Key, value); }
		}

		public string Password
		{
			get { return (string)this.Element(SdTag.Password); }
			private set { this.SetValue(SdTag.Password, value); }
		}

		public ReceiverId ReceiverId
		{
			get { return new ReceiverId(DomainId); }
		}

		/// <summary>
		/// Key and password precede the Institution child that subclasses such as
		/// AhvAvsIdentification set.
		/// </summary>
		protected override System.Collections.Generic.IEnumerable<SdTag> OrderedSdTags
		{
			get
			{
				yield return SdTag.Key;
				yield return SdTag.Password;
				yield return SdTag.Institution;
			}
		}

		public abstract DomainId DomainId
		{
			get;
		}
	}
}
