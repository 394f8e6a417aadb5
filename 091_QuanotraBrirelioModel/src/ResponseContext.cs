using Quanotra. Brirelio.Extensions;
using System;
using System.Collections. Generic;
using System.Xml.Linq;

namespace Quanotra. Brirelio. Model
{
	/// <summary>
	/// Response header read from the server; it has no setters, and all values are read from the
	/// received XML.
	/// </summary>
	public class ResponseContext : MessageContext<ResponseContext>, ICompletionLoginInformation
	{
		public ResponseContext(XElement element) : base(element)
		{
		}

		public ResponseContext(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		public string InstitutionName
		{
			get { return (string) Element(SdcTag.SdcInstitutionName); }
		}

		public string DeclarationId
		{
			get { return (string) Element(SdcTag.SdcDeclarationId); }
		}

		public string ResponseId
		{
			get { return (string) Element(SdcTag.SdcResponseId); }
		}

		/// <summary>
		/// Same version split as the request: SubstitutionV3 before V050200, SubstitutionV4 from
		/// then on.
		/// </summary>
		public ISubstitution CreateSubstitution()
		{
			if (Version < BrirelioVersion.V050200)
				return new SubstitutionV3(this);
			return new SubstitutionV4(this);
		}

		public override ResponseContext Clone()
		{
			return new ResponseContext(CloneRoot());
		}

		/// <summary>
		/// Null when the response carries no completion element.
		/// </summary>
		public AccessInformation Completion {
			get
			{
				var element =  Element(SdcTag.SdcCompletion);
				if (element != null)
					return new AccessInformation(element, Version);
				return null;
			}
		}

		public Credentials Credentials
		{
			get
			{
				var element = Element(SdcTag.SdcCredentials);
				if (element!= null)
					return new Credentials(element, Version);
				return null;
			}
		}

		/// <summary>
		/// Expected child order of the response context, used when elements are placed or checked.
		/// </summary>
		protected override IEnumerable<SdcTag> OrderedSdcTags
		{
			get
			{
				yield return SdcTag.SdcUserAgent;
				yield return SdcTag.SdcInstitutionName;
				yield return SdcTag.SdcDateTimeTransmission;
				yield return SdcTag.SdcDeclarationId;
				yield return SdcTag.SdcResponseId;
				yield return SdcTag.SdcMessageId;
				yield return SdcTag.SdcCredentials;
				yield return SdcTag.SdcCompletion;
				yield return SdcTag.SdcTestCase;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.SdcResponseContext; }
		}
	}
}
