using Quanotra.Brirelio3.ToolBox;
using System.Xml.Linq;

namespace Quanotra.Brirelio3.Engine.Message
{
	/// <summary>
	/// Represent a ping request.
	/// </summary>
	public sealed class PingRequest : AbstractMessage
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PingRequest"/> class.
		/// </summary>
		public PingRequest()
			: base(GetXml ())
		{
		}

		/// <summary>
		/// Gets the data.
		/// </summary>
		private static XDocument GetXml()
		{
			var xDocument = new XDocument();
			// A ping carries no content; the empty root element alone is the request.
			xDocument.Add (new XElement(XmlTags.SDST.Ping));
			return xDocument;
		}
	}
}
