using Quanotra.Brirelio3.ToolBox;
using System;
using System.Xml.Linq;

namespace Quanotra.Brirelio3.Engine.Message
{
	/// <summary>
	/// Represent a ping response.
	/// </summary>
	public sealed class PingResponse : AbstractMessage
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PingResponse"/> class.
		/// For internal use only for deserialization.
		/// </summary>
		/// <param name="data">The data.</param>
		public PingResponse(XDocument data)
			: base(data)
		{}


		public DateTime SystemDateTime
		{
			get
			{
				// Throws when the PingResponse root or its SystemDateTime child is missing.
				string result = this.Data.Element(XmlTags.SDST.PingResponse).Element(XmlTags.SDST.SystemDateTime).Value;
				return DateTime.Parse(result, System.Globalization.CultureInfo.InvariantCulture);
			}

		}
	}
}
