using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The <c>SynchronizeContractSyncResponse</c> class can be used to handle service responses
	/// for the sychronous <c>SynchronizeContractSync</c> service.
	/// </summary>
	public class SynchronizeContractSyncResponse : UploadStatusResponse
	{
		/// <summary>
		/// This factory method loads a document from the specified location and interprets
		/// it as a sychronous <c>SynchronizeContractSync</c> service response.
		/// </summary>
		/// <param name="uri">The <c>URI</c>.</param>
		/// <returns>The <c>SynchronizeContractSyncResponse</c> instance.</returns>
		public static SynchronizeContractSyncResponse Load(string uri)
		{
			// Load and parse failures from LINQ to XML propagate unchanged to the caller.
			return new SynchronizeContractSyncResponse (XDocument.Load (uri));
		}

		/// <summary>
		/// This factory method loads a document from the specified TextReader and 
		/// interprets it as a sychronous <c>SynchronizeContractSync</c> service response.
		/// </summary>
		/// <param name="textReader">The TextReader.</param>
		/// <returns>The <c>SynchronizeContractSyncResponse</c> instance.</returns>
		public static SynchronizeContractSyncResponse Load(TextReader textReader)
		{
			return new SynchronizeContractSyncResponse (XDocument.Load (textReader));
		}

		/// <summary>
		/// This factory method interprets the specified text message as a sychronous
		/// <c>SynchronizeContractSync</c> service response.
		/// </summary>
		/// <param name="text">The XML encoded message.</param>
		/// <returns>The <c>SynchronizeContractSyncResponse</c> instance.</returns>
		public static SynchronizeContractSyncResponse Parse(string text)
		{
			return new SynchronizeContractSyncResponse (XDocument.Parse (text));
		}

		/// <summary>
		/// This constructor creates an instance by wrapping up the document element
		/// used as root element of the SOAP body part.
		/// </summary>
		/// <param name="document">The document element.</param>
		public SynchronizeContractSyncResponse(XDocument document)
			: base(document)
		{
		}

		/// <summary>
		/// This constructor creates an instance by wrapping up the document element
		/// used as root element of the SOAP body part.
		/// </summary>
		/// <param name="document">The document element.</param>
		/// <param name="version">The version.</param>
		public SynchronizeContractSyncResponse(XDocument document, BrirelioVersion version)
			: base (document, version)
		{
		}

		///<inheritdoc/>
		public override Func<XDocument, SdService> Factory
		{
			get
			{
				// The factory uses the constructor without version, so documents it builds take
				// the default version handling.
				return doc => new SynchronizeContractSyncResponse (doc);
			}
		}

		///<inheritdoc/>
		protected override IEnumerable<SdstTag> AllowedSdstRootTags
		{
			get
			{
				// Only this response root is accepted, which keeps the asynchronous response from
				// being read as this one.
				yield return SdstTag.SynchronizeContractSyncResponse;
			}
		}
	}
}
