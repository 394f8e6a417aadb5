/*
 * Context of a response message, read-only beyond the shared MessageContext fields. It adds
 * institution name, declaration id and response id, optional credentials and completion access
 * information, and a substitution chosen by version.
 */
using System;
using System.Collections. Generic;
using System.Xml.Linq;

namespace Quanotra. Brirelio. Model
{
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
			get { return (string) Element(SdcTag.InstitutionName); }
		}

		public string DeclarationId
		{
			get { return (string) Element(SdcTag.DeclarationId); }
		}

		public string ResponseId
		{
			get { return (string) Element(SdcTag.ResponseId); }
		}

		/// <summary>
		/// Same version split as the request: SubstitutionV3 up to V4, SubstitutionV4 after
		/// it.
		/// </summary>
		public ISubstitution CreateSubstitution()
		{
			if (Version < (BrirelioVersion.V4 + 1))
				return new SubstitutionV3(this);
			return new SubstitutionV4(this);
		}

		public override ResponseContext Clone()
		{
			return new ResponseContext(CloneRoot());
		}

		/// <summary>
		/// Unlike FaultContext.Information, Completion is read on every version; it returns null
		/// only when the element is missing.
		/// </summary>
		public AccessInformation Completion {
			get
			{
				var element =  Element(SdcTag.Completion);
				if (element != null)
					return new AccessInformation(element, Version);
				return null;
			}
		}

		/// <summary>
		/// Credentials are optional and are wrapped with this context's version when present.
		/// </summary>
		public Credentials Credentials
		{
			get
			{
				var element = Element(SdcTag.Credentials);
				if (element!= null)
					return new Credentials(element, Version);
				return null;
			}
		}

		/// <summary>
		/// Lists the response context's child tags in order; this order differs from the request's,
		/// with institution name and declaration id among them.
		/// </summary>
		protected override IEnumerable<SdcTag> OrderedSdcTags
		{
			get
			{
				yield return SdcTag.UserAgent;
				yield return SdcTag.InstitutionName;
				yield return SdcTag.TransmissionDate;
				yield return SdcTag.DeclarationId;
				yield return SdcTag.ResponseId;
				yield return SdcTag.ResponseId;
				yield return SdcTag.Credentials;
				yield return SdcTag.Completion;
				yield return SdcTag.TestCase;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.ResponseContext; }
		}
	}
}
