/*
 * Builds LINQ to XML names and elements from strings, returning null instead of an element when no
 * non-null content is given.
 */
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Banking.Base.Extensions
{
	public static class XmlExtensions
	{
		#region Methods

		private static readonly XNamespace xmlNamespace = "";

		public static XName GetXName(this string name)
		{
			return XmlExtensions.xmlNamespace + name;
		}

		public static XElement GetXElement(this string name, params object[] content)
		{
			if (content == null || content.All(e => e == null))
			{
				return null;
			}
			return new XElement(XmlExtensions.GetXName(name), content);
		}

		#endregion
	}
}
