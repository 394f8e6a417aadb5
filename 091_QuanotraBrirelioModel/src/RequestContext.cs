/*
 * Builds, edits and derives the request context sent with a declaration: user agent, company name,
 * transmission date, request id, language, test case, monitoring id and, through V4, a partial
 * declaration. The Modify methods change this instance and return it. The With methods return this
 * instance when nothing changes, or a clone that carries the new values. User agent, date, request
 * id and test case go through the MessageContext base, and this class adds the remaining fields on
 * top.
 */
using System;
using System.Collections. Generic;
using System.Xml.Linq;

namespace Quanotra. Brirelio. Model
{
	public class RequestContext : MessageContext<RequestContext>
	{
		/// <summary>
		/// Starts from an empty RequestContext root, then fills it from the configuration; because
		/// nothing exists yet, Modify takes both the user agent and the company name from the
		/// configuration.
		/// </summary>
		public RequestContext(IRequestConfiguration configuration, BrirelioVersion version) : this(version)
		{
			Modify(configuration);
		}

		public RequestContext(BrirelioVersion version) : base(version, SdcTag.RequestContext)
		{
		}

		public RequestContext(XElement element) : base(element)
		{
		}

		public RequestContext(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		public CompanyName CompanyName
		{
			get
			{
				var element = Element(SdcTag.CompanyName);
				if (element!= null)
					return new CompanyName(element, Version);
				return null;
			}
			set
			{
				SetElement(SdcTag.CompanyName, value);
			}
		}

		public string LanguageCode {
			get { return (string) Element(SdcTag.LanguageCode); }
			set { SetValue(SdcTag.LanguageCode, value); }
		}

		public string MonitoringId {
			get { return (string) Element(SdcTag.MonitoringId); }
			set { SetValue(SdcTag.MonitoringId, value); }
		}

		/// <summary>
		/// Only versions up to V4 carry a partial declaration; newer versions throw on read.
		/// </summary>
		public PartialDeclaration PartialDeclaration
		{
			get
			{
				// Reading on versions after V4 throws instead of returning null, so callers must
				// check the version first.
				if (Version >= (BrirelioVersion.V4 + 1))
					throw PropertyNotAvailableException(SdcTag.PartialDeclaration);

				var element = Element(SdcTag.PartialDeclaration);
				if (element != null)
					return new PartialDeclaration(element, Version);
				return null;
			}
			private set { SetElement(SdcTag.PartialDeclaration, value); }
		}

		/// <summary>
		/// Versions up to V4 use SubstitutionV3, all later ones SubstitutionV4.
		/// </summary>
		public ISubstitution CreateSubstitution()
		{
			if (Version < (BrirelioVersion.V4 + 1))
				return new SubstitutionV3(this);
			return new SubstitutionV4(this);
		}


		public CompanyName UpdateCompanyName(IRequestConfiguration requestConfig)
		{
			var name = CompanyName;
			if (name == null)
			{
				// No company name yet: one is built from the configuration and stored, and the
				// assignment's value is returned.
				return CompanyName = new CompanyName(Version, requestConfig);
			}
			// Otherwise the existing name's own Modify result is returned.
			return name.Modify(requestConfig);
		}

		public override RequestContext Clone()
		{
			return new RequestContext(CloneRoot());
		}

		public RequestContext Modify(IRequestConfiguration configuration, PartialDeclaration partialDeclaration = null)
		{
			// An existing user agent and company name are kept; only a missing one is taken from
			// the configuration, which also serves as the user agent. Every other field is
			// overwritten from the configuration.
			return 
				Modify((IUserAgent) UserAgent ?? configuration, 
				CompanyName ?? new CompanyName (Version, configuration),
				configuration.TransmissionDate,
				configuration.RequestId,
				configuration.LanguageCode,
				configuration.TestCase,
				configuration.MonitoringId,
				partialDeclaration);
		}

		public RequestContext Modify(
			IUserAgent userAgent = null,
			CompanyName companyName = null,
			DateTime? transmissionDate = null,
			string requestId = null,
			string languageCode = null, 
			bool? testCase = null,
			string monitoringId = null,
			PartialDeclaration partialDeclaration = null)
		{
			// The base handles user agent, transmission date, request id and test case; the fields
			// below belong to this class.
			Modify(userAgent, transmissionDate, requestId, testCase);

			// Each field is assigned unconditionally, so any omitted argument writes null over the
			// current value.
			CompanyName = companyName;
			LanguageCode = languageCode;
			MonitoringId = monitoringId;
			PartialDeclaration = partialDeclaration;
			return this;
		}

		public RequestContext With(IRequestConfiguration configuration, RequestContext requestContext, PartialDeclaration partialDeclaration = null)
		{
			// Takes user agent, company name, language, test case and monitoring id from the given
			// context, and transmission date and request id from the configuration. The given
			// context needs a user agent and a company name, because Clone is called on both
			// without a null check.
			return With(
				requestContext.UserAgent.Clone(),
				requestContext.CompanyName.Clone(),
				configuration.TransmissionDate,
				configuration.RequestId,
				requestContext.LanguageCode,
				requestContext.TestCase,
				requestContext.MonitoringId,
				partialDeclaration);
		}

		public RequestContext With(IRequestConfiguration configuration, PartialDeclaration partialDeclaration = null)
		{
			// The configuration is passed as the user agent. The company name merges
			// configuration.CompanyName onto the current name, or onto a new empty one when none
			// exists.
			return With(
				configuration,
				EnsureCompanyName().With(configuration.CompanyName),
				configuration.TransmissionDate,
				configuration.RequestId,
				configuration.LanguageCode,
				configuration.TestCase,
				configuration.MonitoringId,
				partialDeclaration);
		}

		public RequestContext With(
			IUserAgent userAgent = null,
			CompanyName companyName = null,
			DateTime? transmissionDate = null,
			string requestId = null,
			string languageCode = null,
			bool? testCase = null,
			string monitoringId = null,
			PartialDeclaration partialDeclaration = null)
		{
			var requestContext = With(userAgent, transmissionDate, requestId, testCase);

			// A different instance means the base has already cloned, so the remaining fields are
			// written onto that clone directly.
			if (requestContext != this)
			{
				requestContext.CompanyName = companyName;
				requestContext.LanguageCode = languageCode;
				requestContext.MonitoringId = monitoringId;
				requestContext.PartialDeclaration = partialDeclaration;
				return requestContext;
			}

			// The base made no clone, so the private overload decides whether these four fields
			// need one.
			return requestContext.With(
				companyName,
				languageCode,
				monitoringId,
				partialDeclaration);
		}

		public RequestContext Update(IRequestConfiguration configuration)
		{
			// Only the transmission date and request id come from the configuration; null goes to
			// the base four-argument With for user agent and test case.
			return With(
				null,
				configuration.TransmissionDate,
				configuration.RequestId,
				null);
		}

		public override void AssertValid()
		{
			var version = Version;
		}

		protected override IEnumerable<SdcTag> OrderedSdcTags
		{
			get
			{
				yield return SdcTag.UserAgent;
				yield return SdcTag.CompanyName;
				yield return SdcTag.TransmissionDate;
				yield return SdcTag.RequestId;
				yield return SdcTag.LanguageCode;
				yield return SdcTag.TestCase;
				yield return SdcTag.MonitoringId;
				yield return SdcTag.PartialDeclaration;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.RequestContext; }
		}

		/// <summary>
		/// The fallback name is created for the current version and isn't stored on this context.
		/// </summary>
		private CompanyName EnsureCompanyName()
		{
			return CompanyName ?? new CompanyName (Version);
		}

		private RequestContext With(
			CompanyName companyName,
			string languageCode,
			string monitoringId,
			PartialDeclaration partialDeclaration)
		{
			// This instance is cloned only if at least one of the four values would change, and
			// every field is then written onto the clone.
			if (WillCauseChange(CompanyName, companyName) ||
				WillCauseChange(LanguageCode, languageCode) ||
				WillCauseChange(MonitoringId, monitoringId) ||
				WillCauseChange(Version < BrirelioVersion.V4 + 1 ? PartialDeclaration : null, partialDeclaration))
			{
				var requestContext = Clone();

				requestContext.CompanyName = companyName;
				requestContext.LanguageCode = languageCode;
				requestContext.MonitoringId = monitoringId;
				requestContext.PartialDeclaration = partialDeclaration;
				return requestContext;
			}
			return this;
		}
	}
}
