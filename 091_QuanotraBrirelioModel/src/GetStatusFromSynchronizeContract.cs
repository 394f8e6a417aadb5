using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The <c>GetStatusFromSynchronizeContract</c> class implements the service request
	/// for the <c>GetStatusFromSynchronizeContract</c> service.
	/// </summary>
	public class GetStatusFromSynchronizeContract : UploadStatusRequest
	{
		/// <summary>
		/// This factory method loads a document from the specified location and interprets
		/// it as a <c>GetStatusFromSynchronizeContract</c> service request.
		/// </summary>
		/// <param name="uri">The <c>URI</c>.</param>
		/// <returns>The <c>GetStatusFromSynchronizeContract</c> instance.</returns>
		public static GetStatusFromSynchronizeContract Load(string uri)
		{
			return new GetStatusFromSynchronizeContract (XDocument.Load (uri));
		}

		/// <summary>
		/// This factory method loads a document from the specified TextReader and 
		/// interprets it as a <c>GetStatusFromSynchronizeContract</c> service request.
		/// </summary>
		/// <param name="textReader">The <c>TextReader</c>.</param>
		/// <returns>The <c>GetStatusFromSynchronizeContract</c> instance.</returns>
		public static GetStatusFromSynchronizeContract Load(TextReader textReader)
		{
			// The TextReader is read but not disposed here; the caller keeps ownership.
			return new GetStatusFromSynchronizeContract (XDocument.Load (textReader));
		}

		/// <summary>
		/// This factory method interprets the specified text message as a 
		/// <c>GetStatusFromSynchronizeContract</c> service request.
		/// </summary>
		/// <param name="text">The XML encoded message.</param>
		/// <returns>The <c>GetStatusFromSynchronizeContract</c> instance.</returns>
		public static GetStatusFromSynchronizeContract Parse(string text)
		{
			return new GetStatusFromSynchronizeContract (XDocument.Parse (text));
		}

		/// <summary>
		/// Constructs a request from another request and an <c>UploadResponse</c>.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <param name="response">The response.</param>
		public GetStatusFromSynchronizeContract(ServiceRequest request, UploadResponse response)
			: this (request.RequestContext.Clone (), response.JobKey)
		{
		}

		/// <summary>
		/// This constructor creates an instance by wrapping up the document element
		/// used as root element of the SOAP body part.
		/// </summary>
		/// <param name="requestContext">The request context.</param>
		/// <param name="jobKey">The job key.</param>
		public GetStatusFromSynchronizeContract(RequestContext requestContext, string jobKey)
			: base (SdstTag.GetStatusFromSynchronizeContract, requestContext, jobKey)
		{
		}

		/// <summary>
		/// This constructor creates an instance by wrapping up the document element
		/// used as root element of the SOAP body part.
		/// </summary>
		/// <param name="element">The element.</param>
		public GetStatusFromSynchronizeContract(XDocument element)
			: base (element)
		{
		}

		/// <summary>
		/// This constructor creates an instance by wrapping up the document element
		/// used as root element of the SOAP body part.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="version">The version.</param>
		public GetStatusFromSynchronizeContract(XDocument element, BrirelioVersion version)
			: base (element, version)
		{
		}

		///<inheritdoc/>
		public override Func<XDocument, SdService> Factory
		{
			get
			{
				// Documents passed to the factory are read with the single-argument constructor,
				// so no explicit version is carried over.
				return doc => new GetStatusFromSynchronizeContract (doc);
			}
		}

		/// <summary>
		/// Returns an equivalent service request with the specified changes.
		/// </summary>
		/// <param name="requestContext">The request context.</param>
		/// <param name="jobKey">The job key.</param>
		/// <returns>The (possibly cloned) request.</returns>
		public GetStatusFromSynchronizeContract Modify(RequestContext requestContext = null, string jobKey = null)
		{
			// This changes the current request in place; use With to keep the original unchanged.
			return this.Modify<GetStatusFromSynchronizeContract> (requestContext, jobKey);
		}

		/// <summary>
		/// Returns an equivalent service request with the specified changes.
		/// </summary>
		/// <param name="requestContext">The request context.</param>
		/// <param name="jobKey">The job key.</param>
		/// <returns>The (possibly cloned) request.</returns>
		public GetStatusFromSynchronizeContract With(RequestContext requestContext = null, string jobKey = null)
		{
			// Returns this same request when neither argument causes a change, otherwise a
			// modified copy.
			return this.With<GetStatusFromSynchronizeContract> (requestContext, jobKey);
		}

		/// <summary>
		/// Executes the serivce request on the specified web service.
		/// </summary>
		/// <param name="webService">The web service.</param>
		/// <param name="updateContext">If set to <c>true</c> the request context is updated with
		/// the data received from the web service in this exchange</param>
		/// <returns>The <c>GetStatusFromSynchronizeContractResponse</c></returns>
		public GetStatusFromSynchronizeContractResponse GetResponse(IBrirelioWebService webService, bool updateContext = true)
		{
			// With updateContext left true, data returned by the service is written back into this
			// request's context.
			return new GetStatusFromSynchronizeContractResponse (this.GetResponseDocument (webService, updateContext));
		}

		///<inheritdoc/>
		protected override IEnumerable<SdstTag> AllowedSdstRootTags
		{
			get
			{
				// The request root must be this tag; documents with any other root are rejected by
				// the base checks.
				yield return SdstTag.GetStatusFromSynchronizeContract;
			}
		}

		///<inheritdoc/>
		protected override T Clone<T>()
		{
			// The clone is built from a copied document, so edits to it do not reach this request.
			return new GetStatusFromSynchronizeContract (this.CloneDocument ()) as T;
		}
	}
}
