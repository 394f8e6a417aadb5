using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The <c>GetStatusFromDeclareSalaryResponse</c> class can be used to handle service responses
	/// for the <c>GetStatusFromDeclareSalary</c> service.
	/// </summary>
	public class GetStatusFromDeclareSalaryResponse : UploadStatusResponse
	{
		/// <summary>
		/// This factory method loads a document from the specified location and interprets
		/// it as a <c>GetStatusFromDeclareSalary</c> service response.
		/// </summary>
		/// <param name="uri">The <c>URI</c>.</param>
		/// <returns>The <c>GetStatusFromDeclareSalaryResponse</c> instance.</returns>
		public static GetStatusFromDeclareSalaryResponse Load(string uri)
		{
			// Load and parse failures from LINQ to XML propagate unchanged to the caller.
			return new GetStatusFromDeclareSalaryResponse (XDocument.Load (uri));
		}

		/// <summary>
		/// This factory method loads a document from the specified TextReader and 
		/// interprets it as a <c>GetStatusFromDeclareSalary</c> service response.
		/// </summary>
		/// <param name="textReader">The TextReader.</param>
		/// <returns>The <c>GetStatusFromDeclareSalaryResponse</c> instance.</returns>
		public static GetStatusFromDeclareSalaryResponse Load(TextReader textReader)
		{
			// The TextReader is read but not disposed here; the caller keeps ownership.
			return new GetStatusFromDeclareSalaryResponse (XDocument.Load (textReader));
		}

		/// <summary>
		/// This factory method interprets the specified text message as a 
		/// <c>GetStatusFromDeclareSalary</c> service response.
		/// </summary>
		/// <param name="text">The XML encoded message.</param>
		/// <returns>The <c>GetStatusFromDeclareSalaryResponse</c> instance.</returns>
		public static GetStatusFromDeclareSalaryResponse Parse(string text)
		{
			return new GetStatusFromDeclareSalaryResponse (XDocument.Parse (text));
		}

		/// <summary>
		/// This constructor creates an instance by wrapping up the document element
		/// used as root element of the SOAP body part.
		/// </summary>
		/// <param name="document">The document element.</param>
		public GetStatusFromDeclareSalaryResponse(XDocument document)
			: base(document)
		{
		}

		/// <summary>
		/// This constructor creates an instance by wrapping up the document element
		/// used as root element of the SOAP body part.
		/// </summary>
		/// <param name="document">The document element.</param>
		/// <param name="version">The version.</param>
		public GetStatusFromDeclareSalaryResponse(XDocument document, BrirelioVersion version)
			: base(document, version)
		{
		}

		///<inheritdoc/>
		public override Func<XDocument, SdService> Factory
		{
			get
			{
				// The factory uses the constructor without version, so documents it builds take
				// the default version handling.
				return doc => new GetStatusFromDeclareSalaryResponse (doc);
			}
		}

		///<inheritdoc/>
		protected override IEnumerable<SdstTag> AllowedSdstRootTags
		{
			get
			{
				// Only the matching response root is accepted, which keeps a request or another
				// response from being wrapped here.
				yield return SdstTag.GetStatusFromDeclareSalaryResponse;
			}
		}
	}
}
