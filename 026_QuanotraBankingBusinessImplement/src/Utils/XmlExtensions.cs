/*
 * Deserialises IFile contents with an XmlSerializer. The content is decoded as UTF-8, T24:00:00
 * times are rewritten, and the text is parsed into an XDocument whose reader feeds the serializer.
 * The Can variants report whether the serializer accepts the root element and turn any error,
 * including malformed XML, into false. The Deserialize variants let exceptions propagate.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Utils;

namespace Quanotra.Banking.Business.Implementation.Utils
{
    public static class XmlExtensions
    {
        public static T? DeserializeXmlFile<T>(this XmlSerializer xmlSerializer, IFile file)
        {
            var xmlReader = GenerateReader(file);
            
            return (T?) xmlSerializer.Deserialize(xmlReader);
        }

        public static bool CanDeserializeXmlFile<T>(this XmlSerializer xmlSerializer, IFile file)
        {
            try
            {
                var xmlReader = GenerateReader(file);
                // CanDeserialize looks only at the root element name and namespace, so a true
                // result does not guarantee that full deserialisation will succeed.
                return xmlSerializer.CanDeserialize(xmlReader);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static object DeserializeXmlFile(this XmlSerializer xmlSerializer, IFile file) => xmlSerializer.DeserializeXmlFile<object>(file);

        public static bool CanDeserializeXmlFile(this XmlSerializer xmlSerializer, IFile file) => xmlSerializer.CanDeserializeXmlFile<object>(file);

        public static T? DeserializeXmlFile<T>(this IFile file, XmlSerializer xmlSerializer) => xmlSerializer.DeserializeXmlFile<T>(file);

        public static bool CanDeserializeXmlFile<T>(this IFile file, XmlSerializer xmlSerializer) => xmlSerializer.CanDeserializeXmlFile<T>(file);

        private static XmlReader GenerateReader(IFile file)
        {
            // System.DateTime cannot represent hour 24, so end-of-day times become the last second
            // of the same day. The replacement is plain text and applies anywhere in the content.
            return XDocument
                .Parse(file.Content.ToUTF8String()!.Replace("T24:00:00", "T23:59:59"))
                .CreateReader();
        }
    }
}
