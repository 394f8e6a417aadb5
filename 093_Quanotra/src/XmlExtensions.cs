/*
 * Helpers for LINQ to XML and XmlDocument: text conversion with whitespace kept, null-returning
 * lookups, ordered child insertion, a flat line-by-line dump of an element tree, and UTF-8 saving
 * without a byte order mark. The no-BOM saves take formatting from a SaveOptions annotation when
 * none is passed, and rewrite the document's declaration encoding in place.
 */
namespace Quanotra
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Text;
  using System.Xml;
  using System.Xml.Linq;

  public static class XmlExtensions
  {
    private static readonly Encoding Utf8NoBom = new UTF8Encoding(false);

    public static XDocument Clone(this XDocument xDocument)
    {
      // Copies by round-tripping through unformatted text, so whitespace survives but annotations,
      // such as a SaveOptions one, are not copied.
      return xDocument.AsText().ToXDocument();
    }

    public static string AsText(this XDocument xDocument)
    {
      return xDocument.ToString(SaveOptions.DisableFormatting);
    }

    public static string GetAttributeValue(this XElement xElement, XName attributeName)
    {
      var attribute = xElement.Attribute(attributeName);
      // Null means the attribute is absent, kept apart from an empty value.
      string result = null;
      if (attribute != null)
      {
        result = attribute.Value;
      }

      return result;
    }

    public static string GetChildValue(this XElement xElement, XName childName)
    {
      var child = xElement.Element(childName);
      string result = null;
      if (child != null)
      {
        result = child.Value;
      }

      return result;
    }

    public static void AddAfter(this XElement parent, XElement newChild, params XName[] previousSiblings)
    {
      XElement lastOldChild = null;
      // Scans names from last to first, stopping at the first with a direct child; given A, B, C
      // and no C, the new child goes after the last B. With none present it becomes the first
      // child.
      for (int i = previousSiblings.Length - 1; i >= 0 && lastOldChild == null; i--)
      {
        lastOldChild = parent.Elements(previousSiblings[i]).LastOrDefault();
      }

      if (lastOldChild == null)
      {
        parent.AddFirst(newChild);
        return;
      }

      lastOldChild.AddAfterSelf(newChild);
    }

    /// <summary>
    /// Filters the sequence for nodes with the given name, same as Descendants(name) on XElement but uses a source sequence
    /// </summary>
    public static IEnumerable<XElement> WithName(this IEnumerable<XElement> sequence, XName name)
    {
      return sequence.Where(x => x.Name == name);
    }

    public static IEnumerable<string> ToStringAtoms(this XElement source, IIndent indent)
    {
      var childIndent = indent.Increment();

      // We special case elements that do not have child elements as well as
      // a single non white-space piece of text, these are not indented in
      // the output.

      var textNode = source.Nodes().Where(n => !(n is XElement) && !(n is XComment) && !(n is XText && string.IsNullOrWhiteSpace(((XText)n).Value))).SingleOrDefault();
      if (textNode == null)
      {
        // For <a x="1"><b>t</b></a> at Indent.Zero the lines are "a:", "  x: 1" and "  b: t".
        yield return string.Format("{0}{1}:", indent, source.Name.LocalName);
      }
      else
      {
        yield return string.Format("{0}{1}: {2}", indent, source.Name.LocalName, textNode);
      }

      var attributes = source.Attributes().Where(a => !a.IsNamespaceDeclaration);

      foreach (var attribute in attributes)
      {
        yield return string.Format("{0}{1}: {2}", childIndent, attribute.Name.LocalName, attribute.Value);
      }

      // Children sit one level deeper than this element, the same level as its attributes, and are
      // produced lazily as the sequence is read.
      foreach (var atom in source.Elements().SelectMany(x => x.ToStringAtoms(childIndent)))
      {
        yield return atom;
      }
    }

    public static void SaveRaw(this XmlDocument xmlMessage, string path)
    {
      // StreamWriter(path) writes UTF-8 without a BOM and overwrites any existing file; the text
      // is OuterXml unchanged, declaration included.
      using (var streamWriter = new StreamWriter(path))
      {
        streamWriter.Write(xmlMessage.OuterXml);
      }
    }

    public static string AsText(this XmlDocument xmlDocument)
    {
      var stringWriter = new StringWriter();
      var xmlTextWriter = XmlWriter.Create(stringWriter);
      xmlDocument.WriteTo(xmlTextWriter);
      xmlTextWriter.Flush();
      return stringWriter.ToString();
    }

    public static void PrependXmlDeclaration(this XmlDocument xmlDocument)
    {
      var xmldecl = xmlDocument.CreateXmlDeclaration("1.0", "UTF-8", null);
      var root = xmlDocument.DocumentElement;
      xmlDocument.InsertBefore(xmldecl, root);
    }

    public static XmlDocument ToXmlDocument(this string data)
    {
      // PreserveWhitespace keeps whitespace nodes so text round-trips unchanged; a null
      // XmlResolver means no external DTDs or entities are fetched.
      var document = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
      document.LoadXml(data);
      return document;
    }

    public static XDocument ToXDocument(this string data)
    {
      return XDocument.Parse(data, LoadOptions.PreserveWhitespace);
    }

    public static XDocument ToXDocument(this XmlDocument document)
    {
      return document.ToXDocument(LoadOptions.PreserveWhitespace);
    }

    public static XDocument ToXDocument(this XmlDocument document, LoadOptions options)
    {
      using (var nodeReader = new XmlNodeReader(document))
      {
        return XDocument.Load(nodeReader, options);
      }
    }

    public static void SaveNoBom(this XDocument source, string fileName)
    {
      // XDocument has no parent, so only an annotation on the document itself counts; with none,
      // SaveOptions.None gives indented output.
      source.SaveNoBom(fileName, source.GetSaveOptionsFromAnnotations());
    }

    public static void SaveNoBom(this XDocument source, string fileName, SaveOptions options)
    {
      var settings = GetXmlWriterSettings(options);
      var declaration = source.Declaration;
      if (declaration != null)
      {
        // Rewrites the declaration of the caller's document in place so it names the encoding the
        // writer uses.
        declaration.Encoding = "utf-8";
      }
      settings.Encoding = Utf8NoBom;
      using (var assistanceDocumentWriter = XmlWriter.Create(fileName, settings))
      {
        source.Save(assistanceDocumentWriter);
      }
    }

    public static void SaveNoBom(this XDocument source, XmlWriter writer)
    {
      source.SaveNoBom(writer, source.GetSaveOptionsFromAnnotations());
    }

    public static void SaveNoBom(this XDocument source, XmlWriter writer, SaveOptions options)
    {
      var settings = GetXmlWriterSettings(options);
      var declaration = source.Declaration;
      if (declaration != null)
      {
        declaration.Encoding = "utf-8";
      }
      settings.Encoding = Utf8NoBom;
      source.Save(writer);
    }

    private static XmlWriterSettings GetXmlWriterSettings(SaveOptions o)
    {
      var settings = new XmlWriterSettings();
      // Maps the two flags: no DisableFormatting turns Indent on; OmitDuplicateNamespaces adds
      // NamespaceHandling.OmitDuplicates.
      if ((o & SaveOptions.DisableFormatting) == 0)
      {
        settings.Indent = true;
      }

      if ((o & SaveOptions.OmitDuplicateNamespaces) != 0)
      {
        settings.NamespaceHandling |= NamespaceHandling.OmitDuplicates;
      }

      return settings;
    }

    private static SaveOptions GetSaveOptionsFromAnnotations(this XObject source)
    {
      // Walks up from the object through its parent elements; the nearest annotation wins, so one
      // on an element overrides one on its ancestors.
      while (source != null)
      {
        var value = source.Annotation(typeof(SaveOptions));
        if (value != null)
        {
          return (SaveOptions)value;
        }

        source = source.Parent;
      }

      return SaveOptions.None;
    }
  }
}
