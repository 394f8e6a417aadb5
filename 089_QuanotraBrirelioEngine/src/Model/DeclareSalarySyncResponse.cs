/*
 * Typed view of a DeclareSalarySyncResponse document: Load reads from a URI or text reader and
 * Parse from a string, and each produces an XDocument for the UploadStatusResponse base.
 */
using Quanotra.Brirelio.Engine.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public class DeclareSalarySyncResponse : UploadStatusResponse
	{
		public static DeclareSalarySyncResponse Load(string uri)
		{
			return new DeclareSalarySyncResponse (XDocument.Load (uri));
		}

		public static DeclareSalarySyncResponse Load(TextReader textReader)
		{
			return new DeclareSalarySyncResponse (XDocument.Load (textReader));
		}

		public static DeclareSalarySyncResponse Parse(string text)
		{
			return new DeclareSalarySyncResponse (XDocument.Parse (text));
		}

		public DeclareSalarySyncResponse(XDocument document)
			: base (document)
		{
		}

		public DeclareSalarySyncResponse(XDocument document, BrirelioVersion version)
			: base (document, version)
		{
		}

		/// <summary>
		/// A delegate that rebuilds this same type from any document through the constructor
		/// without an explicit version.
		/// </summary>
		public override Func<XDocument, SdService> Factory
		{
			get { return doc => new DeclareSalarySyncResponse (doc); }
		}

		protected override IEnumerable<SdstTag> AllowedSdstRootTags
		{
			get
			{
				yield return SdstTag.ElementDeclareSalarySyncResponse;
			}
		}
	}
}
