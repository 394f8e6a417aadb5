/*
 * Resolves signature reference ids by combining the base SignedXml lookup with an XPath search for
 * elements carrying an attribute whose local name is Id in any namespace, and rejects ids that
 * match more than one element.
 */
using System;


using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Mime;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;

namespace Quanotra.Security
{
	internal class CustomIdSignedXml : SignedXml
	{
		public CustomIdSignedXml(XmlDocument doc)
			: base(doc) { }

		public override XmlElement GetIdElement(XmlDocument doc, string id)
		{
			XmlElement result = base.GetIdElement(doc, id);

			foreach (string idAttr in CustomIdSignedXml.idAttrs)
			{
				// The id is quoted through ToXPathLiteral rather than pasted in, so quotes inside
				// it cannot break the expression.
				XmlNodeList nodes = doc.SelectNodes("//*[@*[local-name()='" + idAttr + "']=" + CustomIdSignedXml.ToXPathLiteral(id) + "]");
				if (nodes == null)
				{
					continue;
				}

				foreach (XmlNode node in nodes)
				{
					XmlElement element = node as XmlElement;
					if (element == null)
					{
						continue;
					}

					if (result == null)
					{
						result = element;
					}
					else if (!object.ReferenceEquals(result, element))
					{
						// A second, different element with the same id makes the reference
						// ambiguous, so resolution fails instead of picking one.
						throw new CryptographicException("Malformed reference element.");
					}
				}
			}

			return result;
		}

		private static string ToXPathLiteral(string value)
		{
			if (value == null)
			{
				return "\"\"";
			}
			if (!value.Contains("\""))
			{
				return "\"" + value + "\"";
			}
			if (!value.Contains("'"))
			{
				return "'" + value + "'";
			}
			// When both quote kinds occur, a"b'c becomes concat("a", '"', "b'c").
			return "concat(\"" + value.Replace("\"", "\", '\"', \"") + "\")";
		}
		 
		private static readonly string[] idAttrs = new string[] { "Id" };
	}
}
