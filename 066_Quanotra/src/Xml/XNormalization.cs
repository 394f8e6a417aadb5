/*
 * Builds a copy of an XDocument with comments and processing instructions removed, namespace
 * declarations and xsi schema location attributes dropped, and attributes sorted by namespace then
 * local name. Given a schema set, the document is validated first so elements and attributes carry
 * schema info; values typed as boolean, dateTime, decimal, double or float are re-emitted through
 * their CLR type, while hexBinary and language values are lowercased. Normalize(XDocument)
 * recurses through the private overloads, passing the havePSVI flag down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Quanotra.Xml
{
	public static class XNormalization
	{
		private static class Xsi
		{
			public static readonly XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
			public static readonly XName schemaLocation = Xsi.xsi + "schemaLocation";
			public static readonly XName noNamespaceSchemaLocation = Xsi.xsi + "noNamespaceSchemaLocation";
		}

		public static XDocument Normalize(this XDocument source, XmlSchemaSet schemaSet = null)
		{
			var havePSVI = false;

			if (schemaSet != null)
			{
				// A null handler makes validation throw on the first error; addSchemaInfo
				// annotates source in place with the schema info that GetSchemaInfo reads below.
				source.Validate (schemaSet, null, addSchemaInfo: true);
				havePSVI = true;
			}

			// Top-level comments, processing instructions and text map to null, which the
			// XDocument constructor skips.
			return new XDocument (
				source.Declaration,
				from node in source.Nodes ()
				let element = node as XElement
				select
					node is XComment || node is XProcessingInstruction || node is XText
						? null
						: (XNode) (element != null
							? element.Normalize (havePSVI)
							: node));
		}

		private static XElement Normalize(this XElement element, bool havePSVI)
		{
			if (havePSVI)
			{
				var schemaInfo = element.GetSchemaInfo ();

				// Casting and re-emitting canonicalizes lexical forms: an xs:boolean written '1'
				// comes out as 'true'.
				switch (schemaInfo.SchemaType.TypeCode)
				{
					case XmlTypeCode.Boolean:
						return new XElement (element.Name, element.NormalizeAttributes (havePSVI), (bool) element);
					case XmlTypeCode.DateTime:
						return new XElement (element.Name, element.NormalizeAttributes (havePSVI), (DateTime) element);
					case XmlTypeCode.Decimal:
						return new XElement (element.Name, element.NormalizeAttributes (havePSVI), (decimal) element);
					case XmlTypeCode.Double:
						return new XElement (element.Name, element.NormalizeAttributes (havePSVI), (double) element);
					case XmlTypeCode.Float:
						return new XElement (element.Name, element.NormalizeAttributes (havePSVI), (float) element);
					case XmlTypeCode.HexBinary:
					case XmlTypeCode.Language:
						// Lowercasing makes 'AB' and 'ab' produce the same text.
						return new XElement (element.Name, element.NormalizeAttributes (havePSVI), ((string)element).ToLower ());
					default:
						return new XElement (
							element.Name,
							element.NormalizeAttributes (havePSVI),
							element.Nodes ().Select (n => n.Normalize (havePSVI))
						);
				}
			}

			// Without a schema, text is kept verbatim; only node removal and attribute ordering
			// apply.
			return new XElement (
						element.Name,
						element.NormalizeAttributes(havePSVI),
						element.Nodes ().Select (node => node.Normalize (havePSVI))
			);
		}

		private static XNode Normalize(this XNode node, bool havePSVI)
		{
			// Null results are dropped, since XElement ignores null content.
			if (node is XComment || node is XProcessingInstruction)
			{
				return null;
			}

			var element = node as XElement;

			return element != null
				? element.Normalize (havePSVI)
				: node;
		}

		private static IEnumerable<XAttribute> NormalizeAttributes(this XElement element, bool havePSVI)
		{
			// Names keep their namespace, so dropping declarations only loses the choice of
			// prefix.
			return
				from a in element.Attributes ()
				where !a.IsNamespaceDeclaration && a.Name != Xsi.schemaLocation && a.Name != Xsi.noNamespaceSchemaLocation
				orderby a.Name.NamespaceName, a.Name.LocalName
				select havePSVI
					? a.NormalizeAttribute ()
					: a;
		}

		private static XAttribute NormalizeAttribute(this XAttribute a)
		{
			switch (a.GetSchemaInfo ().SchemaType.TypeCode)
			{
				case XmlTypeCode.Boolean:
					return new XAttribute (a.Name, (bool) a);
				case XmlTypeCode.DateTime:
					return new XAttribute (a.Name, (DateTime) a);
				case XmlTypeCode.Decimal:
					return new XAttribute (a.Name, (decimal) a);
				case XmlTypeCode.Double:
					return new XAttribute (a.Name, (double) a);
				case XmlTypeCode.Float:
					return new XAttribute (a.Name, (float) a);
				case XmlTypeCode.HexBinary:
				case XmlTypeCode.Language:
					return new XAttribute (a.Name, ((string) a).ToLower ());
				default:
					return a;
			}
		}
	}
}
