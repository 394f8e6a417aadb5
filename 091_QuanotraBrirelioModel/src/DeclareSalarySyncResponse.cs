using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The <c>DeclareSalarySyncResponse</c> class can be used to handle service responses
	/// for the sychronous <c>DeclareSalary</c> service.
	/// </summary>
	public class DeclareSalarySyncResponse : UploadStatusResponse
	{
		/// <summary>
		/// This factory method loads a document from the specified location and interprets
		/// it as a sychronous <c>DeclareSalary</c> service response.
		/// </summary>
		/// <param name="uri">The <c>URI</c>.</param>
		/// <returns>The <c>DeclareSalarySyncResponse</c> instance.</returns>
		public static DeclareSalarySyncResponse Load(string uri)
		{
			// The URI is read by LINQ to XML, so a file path or any location it accepts works
			// here; load errors propagate unchanged.
			return new DeclareSalarySyncResponse (XDocument.Load (uri));
		}

		/// <summary>
		/// This factory method loads a document from the specified TextReader and
		/// interprets it as a sychronous <c>DeclareSalary</c> service response.
		/// </summary>
		/// <param name="textReader">The TextReader.</param>
		/// <returns>The <c>DeclareSalarySyncResponse</c> instance.</returns>
		public static DeclareSalarySyncResponse Load(TextReader textReader)
		{
			return new DeclareSalarySyncResponse (XDocument.Load (textReader));
		}

		/// <summary>
		/// This factory method interprets the specified text message as a sychronous
		/// <c>DeclareSalary</c> service response.
		/// </summary>
		/// <param name="text">The XML encoded message.</param>
		/// <returns>The <c>DeclareSalarySyncResponse</c> instance.</returns>
		public static DeclareSalarySyncResponse Parse(string text)
		{
			// Malformed XML surfaces as the parser's exception; no partial response is built.
			return new DeclareSalarySyncResponse (XDocument.Parse (text));
		}

		/// <summary>
		/// This constructor creates an instance by wrapping up the document element
		/// used as root element of the SOAP body part.
		/// </summary>
		/// <param name="document">The document element.</param>
		public DeclareSalarySyncResponse(XDocument document)
			: base(document)
		{
		}

		/// <summary>
		/// This constructor creates an instance by wrapping up the document element
		/// used as root element of the SOAP body part.
		/// </summary>
		/// <param name="document">The document element.</param>
		/// <param name="version">The version.</param>
		public DeclareSalarySyncResponse(XDocument document, BrirelioVersion version)
			: base(document, version)
		{
		}

		///<inheritdoc/>
		public override Func<XDocument, SdService> Factory
		{
			get
			{
				// The factory rebuilds from a document without a version, so the version is taken
				// however the single-argument constructor resolves it.
				return doc => new DeclareSalarySyncResponse (doc);
			}
		}

		///<inheritdoc/>
		protected override IEnumerable<SdstTag> AllowedSdstRootTags
		{
			get
			{
				// Only this root tag is accepted, which keeps other responses from being wrapped
				// by this class.
				yield return SdstTag.DeclareSalarySyncResponse;
			}
		}
	}
}
