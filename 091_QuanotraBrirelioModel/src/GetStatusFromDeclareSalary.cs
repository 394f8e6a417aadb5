using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The <c>GetStatusFromDeclareSalary</c> class implements the service request
	/// for the <c>GetStatusFromDeclareSalary</c> service.
	/// </summary>
	public class GetStatusFromDeclareSalary : UploadStatusRequest
	{
		/// <summary>
		/// This factory method loads a document from the specified location and interprets
		/// it as a <c>GetStatusFromDeclareSalary</c> service request.
		/// </summary>
		/// <param name="uri">The <c>URI</c>.</param>
		/// <returns>The <c>GetStatusFromDeclareSalary</c> instance.</returns>
		public static GetStatusFromDeclareSalary Load(string uri)
		{
			return new GetStatusFromDeclareSalary (XDocument.Load (uri));
		}

		/// <summary>
		/// This factory method loads a document from the specified TextReader and 
		/// interprets it as a <c>GetStatusFromDeclareSalary</c> service request.
		/// </summary>
		/// <param name="textReader">The <c>TextReader</c>.</param>
		/// <returns>The <c>GetStatusFromDeclareSalary</c> instance.</returns>
		public static GetStatusFromDeclareSalary Load(TextReader textReader)
		{
			// The TextReader is read but not disposed here; the caller keeps ownership.
			return new GetStatusFromDeclareSalary (XDocument.Load (textReader));
		}

		/// <summary>
		/// This factory method interprets the specified text message as a 
		/// <c>GetStatusFromDeclareSalary</c> service request.
		/// </summary>
		/// <param name="text">The XML encoded message.</param>
		/// <returns>The <c>GetStatusFromDeclareSalary</c> instance.</returns>
		public static GetStatusFromDeclareSalary Parse(string text)
		{
			return new GetStatusFromDeclareSalary (XDocument.Parse (text));
		}

		/// <summary>
		/// Constructs a request from another request and a <c>DeclareSalaryResponse</c>.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <param name="response">The response.</param>
		public GetStatusFromDeclareSalary(ServiceRequest request, UploadResponse response)
			: this (request.RequestContext.Clone (), response.JobKey)
		{
		}

		/// <summary>
		/// This constructor creates an instance by wrapping up the document element
		/// used as root element of the SOAP body part.
		/// </summary>
		/// <param name="requestContext">The request context.</param>
		/// <param name="jobKey">The job key.</param>
		public GetStatusFromDeclareSalary(RequestContext requestContext, string jobKey)
			: base (SdstTag.GetStatusFromDeclareSalary, requestContext, jobKey)
		{
		}

		/// <summary>
		/// This constructor creates an instance by wrapping up the document element
		/// used as root element of the SOAP body part.
		/// </summary>
		/// <param name="document">The document element.</param>
		public GetStatusFromDeclareSalary(XDocument document)
			: base (document)
		{
		}

		/// <summary>
		/// This constructor creates an instance by wrapping up the document element
		/// used as root element of the SOAP body part.
		/// </summary>
		/// <param name="document">The document element.</param>
		/// <param name="version">The version.</param>
		public GetStatusFromDeclareSalary(XDocument document, BrirelioVersion version)
			: base (document, version)
		{
		}

		///<inheritdoc/>
		public override Func<XDocument, SdService> Factory
		{
			get
			{
				// Documents passed to the factory are read with the single-argument constructor,
				// so no explicit version is carried over.
				return doc => new GetStatusFromDeclareSalary (doc);
			}
		}

		/// <summary>
		/// Returns an equivalent service request with the specified changes.
		/// </summary>
		/// <param name="requestContext">The request context.</param>
		/// <param name="jobKey">The job key.</param>
		/// <returns>The (possibly cloned) request.</returns>
		public GetStatusFromDeclareSalary Modify(RequestContext requestContext = null, string jobKey = null)
		{
			// This changes the current request in place; use With to keep the original unchanged.
			return this.Modify<GetStatusFromDeclareSalary> (requestContext, jobKey);
		}

		/// <summary>
		/// Returns an equivalent service request with the specified changes.
		/// </summary>
		/// <param name="requestContext">The request context.</param>
		/// <param name="jobKey">The job key.</param>
		/// <returns>The (possibly cloned) request.</returns>
		public GetStatusFromDeclareSalary With(RequestContext requestContext = null, string jobKey = null)
		{
			// Returns this same request when neither argument causes a change, otherwise a
			// modified copy.
			return this.With<GetStatusFromDeclareSalary> (requestContext, jobKey);
		}

		/// <summary>
		/// Executes the serivce request on the specified web service.
		/// </summary>
		/// <param name="webService">The web service.</param>
		/// <param name="updateContext">If set to <c>true</c> the request context is updated with
		/// the data received from the web service in this exchange</param>
		/// <returns>The <c>GetStatusFromDeclareSalaryResponse</c></returns>
		public GetStatusFromDeclareSalaryResponse GetResponse(IBrirelioWebService webService, bool updateContext = true)
		{
			// With updateContext left true, data returned by the service is written back into this
			// request's context.
			return new GetStatusFromDeclareSalaryResponse (this.GetResponseDocument (webService, updateContext));
		}

		///<inheritdoc/>
		protected override IEnumerable<SdstTag> AllowedSdstRootTags
		{
			get
			{
				// The request root must be this tag; documents with any other root are rejected by
				// the base checks.
				yield return SdstTag.GetStatusFromDeclareSalary;
			}
		}

		///<inheritdoc/>
		protected override T Clone<T>()
		{
			// The clone is built from a copied document, so edits to it do not reach this request.
			return new GetStatusFromDeclareSalary (this.CloneDocument ()) as T;
		}
	}
}
