using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The <c>SynchronizeContractSync</c> class implements the service request
	/// for the <c>SynchronizeContractSync</c> service.
	/// </summary>
	public class SynchronizeContractSync : UploadRequest
	{
		/// <summary>
		/// This factory method loads a document from the specified location and interprets
		/// it as a <c>SynchronizeContractSync</c> service request.
		/// </summary>
		/// <param name="uri">The <c>URI</c>.</param>
		/// <param name="filter">The receiver filter.</param>
		/// <returns>The <c>SynchronizeContractSync</c> instance.</returns>
		public static SynchronizeContractSync Load(string uri, Func<IReceiverReference, bool> filter = null)
		{
			// A null filter is handed on unchanged to the base request, which decides how
			// receivers are selected.
			return new SynchronizeContractSync (XDocument.Load (uri), filter);
		}

		/// <summary>
		/// This factory method loads a document from the specified TextReader and 
		/// interprets it as a <c>SynchronizeContractSync</c> service request.
		/// </summary>
		/// <param name="textReader">The <c>TextReader</c>.</param>
		/// <param name="filter">The receiver filter.</param>
		/// <returns>The <c>SynchronizeContractSync</c> instance.</returns>
		public static SynchronizeContractSync Load(TextReader textReader, Func<IReceiverReference, bool> filter = null)
		{
			return new SynchronizeContractSync (XDocument.Load (textReader), filter);
		}

		/// <summary>
		/// This factory method interprets the specified text message as a 
		/// <c>SynchronizeContractSync</c> service request.
		/// </summary>
		/// <param name="text">The XML encoded message.</param>
		/// <param name="filter">The receiver filter.</param>
		/// <returns>The <c>SynchronizeContractSync</c> instance.</returns>
		public static SynchronizeContractSync Parse(string text, Func<IReceiverReference, bool> filter = null)
		{
			return new SynchronizeContractSync (XDocument.Parse (text), filter);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SynchronizeContractSync"/> class.
		/// </summary>
		/// <param name="requestContext">The request context.</param>
		/// <param name="filter">The receiver filter.</param>
		public SynchronizeContractSync(RequestContext requestContext, Func<IReceiverReference, bool> filter = null)
			: base (requestContext, SdstTag.SynchronizeContractSync, filter)
		{
		}

		/// <summary>
		/// This constructor creates an instance by wrapping up the document element
		/// used as root element of the SOAP body part.
		/// </summary>
		/// <param name="document">The document element.</param>
		/// <param name="filter">The receiver filter.</param>
		public SynchronizeContractSync(XDocument document, Func<IReceiverReference, bool> filter = null)
			: base (document, filter)
		{
		}

		/// <summary>
		/// This constructor creates an instance by wrapping up the document element
		/// used as root element of the SOAP body part.
		/// </summary>
		/// <param name="document">The document element.</param>
		/// <param name="version">The version.</param>
		/// <param name="filter">The receiver filter.</param>
		public SynchronizeContractSync(XDocument document, BrirelioVersion version, Func<IReceiverReference, bool> filter = null)
			: base (document, version, filter)
		{
		}

		///<inheritdoc/>
		public override Func<XDocument, SdService> Factory
		{
			get
			{
				// The factory drops any receiver filter, so instances it creates see all
				// receivers.
				return doc => new SynchronizeContractSync (doc);
			}
		}

		/// <summary>
		/// Splits this synchronous request into multiple requests based on the receivers
		/// involved.
		/// </summary>
		/// <returns>The split requests.</returns>
		public new IEnumerable<SynchronizeContractSync> Split()
		{
			// Each resulting request carries salaries for one receiver group only; this request
			// itself is not changed by the split.
			return this.Split<SynchronizeContractSync> ();
		}

		/// <summary>
		/// Executes the serivce request on the specified web service.
		/// </summary>
		/// <param name="webService">The web service.</param>
		/// <param name="updateContext">If set to <c>true</c> the request context is updated with
		/// the data received from the web service in this exchange</param>
		/// <returns>The <c>SynchronizeContractSyncResponse</c></returns>
		public SynchronizeContractSyncResponse GetResponse(IBrirelioWebService webService, bool updateContext = true)
		{
			return new SynchronizeContractSyncResponse (this.GetResponseDocument (webService, updateContext));
		}

		///<inheritdoc/>
		protected override IEnumerable<SdstTag> AllowedSdstRootTags
		{
			get
			{
				// The root must be this tag, which tells it apart from the asynchronous
				// SynchronizeContract request.
				yield return SdstTag.SynchronizeContractSync;
			}
		}

		///<inheritdoc/>
		protected override T Clone<T>()
		{
			// The clone is rebuilt without the receiver filter, so a filtered request loses its
			// filter when copied.
			return new SynchronizeContractSync (this.CloneDocument ()) as T;
		}
	}
}
