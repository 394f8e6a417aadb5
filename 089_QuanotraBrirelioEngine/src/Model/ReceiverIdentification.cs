/*
 * Base for receiver identification blocks. Building constructors write the credentials' key under
 * OwisUser and the password under BvgLppPassword. Subclasses supply DomainId and usually an
 * institution child, and ReceiverId is derived from DomainId alone.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public abstract class ReceiverIdentification : SdModel, IReceiverIdentification
	{
		protected ReceiverIdentification(BrirelioVersion version, SdcTag tag, Credentials credentials)
			: this (version, tag, credentials.Key, credentials.Password)
		{
		}

		protected ReceiverIdentification(BrirelioVersion version, SdcTag tag, string key, string password)
			: base (version, tag)
		{
			this.Key = key;
			this.Password = password;
		}

		protected ReceiverIdentification(XElement element)
			: base (element)
		{
		}

		protected ReceiverIdentification(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}


		public abstract DomainId DomainId
		{
			get;
		}

		public string Key
		{
			get { return (string) this.Element (SdTag.OwisUser); }
			private set { this.SetValue (SdTag.OwisUser, value); }
		}

		public string Password
		{
			get { return (string) this.Element (SdTag.BvgLppPassword); }
			private set { this.SetValue (SdTag.BvgLppPassword, value); }
		}

		public ReceiverId ReceiverId
		{
			// A new ReceiverId built only from the domain on each read.
			get { return new ReceiverId (this.DomainId); }
		}

		/// <summary>
		/// The order is user, password, institution; subclass constructors add the institution only
		/// after this base constructor has stored the credentials.
		/// </summary>
		protected override IEnumerable<SdTag> OrderedSdTags
		{
			get
			{
				yield return SdTag.OwisUser;
				yield return SdTag.BvgLppPassword;
				yield return SdTag.OwisInstitution;
			}
		}
	}
}
