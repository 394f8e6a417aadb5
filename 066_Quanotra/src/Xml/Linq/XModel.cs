/*
 * Extension methods that start an XML model from an enum value, with an optional revision, or from
 * an existing RTag. They wrap it in an XModelElement or, through that element, an XModelDocument.
 * The Load and Parse methods wrap an XDocument read by LINQ to XML. The internal Unwrap helpers
 * replace each IXModel in content with its Content and leave other items as they are.
 */
using Quanotra.ComponentModel;

using System.IO;
using System.Xml.Linq;

namespace Quanotra.Xml.Linq
{
    public static class XModel
    {
        public static XModelElement<TEnum> CreateXElement<TEnum>(this TEnum tag, params object[] content)
             where TEnum : struct
        {
            // No revision is passed to RTag.Create here, unlike the CreateRElement overloads.
            return new XModelElement<TEnum> (RTag.Create (tag), content);
        }

        public static XModelElement<TEnum> CreateRElement<TEnum>(this TEnum tag, int revision, params object[] content)
            where TEnum : struct
        {
            return new XModelElement<TEnum> (RTag.Create (tag, revision), content);
        }

        public static XModelElement<TEnum> CreateRElement<TEnum>(this TEnum tag, IRange revision, params object[] content)
            where TEnum : struct
        {
            return new XModelElement<TEnum> (RTag.Create (tag, revision), content);
        }

        public static XModelElement<TEnum> CreateRElement<TEnum>(this RTag<TEnum> rtag, params object[] content)
            where TEnum : struct
        {
            return new XModelElement<TEnum> (rtag, content);
        }

        public static XModelDocument<TEnum> CreateXDocument<TEnum>(this TEnum tag, params object[] content)
            where TEnum : struct
        {
            // The document is built around the element from CreateXElement, so the document
            // overloads share the element overloads' tag handling.
            return new XModelDocument<TEnum> (CreateXElement(tag, content));
        }

        public static XModelDocument<TEnum> CreateRDocument<TEnum>(this TEnum tag, int revision, params object[] content)
            where TEnum : struct
        {
            return new XModelDocument<TEnum> (CreateRElement (tag, revision, content));
        }

        public static XModelDocument<TEnum> CreateRDocument<TEnum>(this TEnum tag, IRange revision, params object[] content)
            where TEnum : struct
        {
            return new XModelDocument<TEnum> (CreateRElement (tag, revision, content));
        }

        public static XModelDocument<TEnum> CreateRDocument<TEnum>(this RTag<TEnum> rtag, params object[] content)
            where TEnum : struct
        {
            return new XModelDocument<TEnum> (CreateRElement (rtag, content));
        }

        public static XModelDocument<TEnum> Load<TEnum>(string uri)
            where TEnum : struct
        {
            return new XModelDocument<TEnum> (XDocument.Load (uri));
        }

        public static XModelDocument<TEnum> Load<TEnum>(TextReader textReader)
            where TEnum : struct
        {
            return new XModelDocument<TEnum> (XDocument.Load (textReader));
        }

        public static XModel<TEnum> Parse<TEnum>(string text)
            where TEnum : struct
        {
            // The return type is XModel<TEnum>, but the method builds an XModelDocument.
            return new XModelDocument<TEnum> (XDocument.Parse (text));
        }

        internal static object Unwrap(object content)
        {
            // A non-model item, including null, is returned unchanged.
            var model = content as IXModel;
            
            if (model != null)
            {
                return model.Content;
            }

            return content;
        }

        /// <summary>
        /// Allocates a copy only when at least one item is an IXModel; otherwise the caller gets
        /// the same array back. For example, [a, m, b] with m an IXModel becomes a new [a,
        /// m.Content, b], while [a, b] is returned as the identical array.
        /// </summary>
        internal static object[] Unwrap(object[] content)
        {
            object[] unwrappedContent = null;

            for (var i = 0; i < content.Length; i++)
            {
                var model = content[i] as IXModel;

                if (model != null)
                {
                    if (unwrappedContent == null)
                    {
                        unwrappedContent = new object[content.Length];
                    }

                    unwrappedContent[i] = model.Content;
                }
            }

            if (unwrappedContent == null)
            {
                return content;
            }
            
            // Copies the original item into each slot that is still null after the first pass.
            for (var i = 0; i < content.Length; i++)
            {
                if (unwrappedContent[i] == null)
                {
                    unwrappedContent[i] = content[i];
                }
            }

            return unwrappedContent;
        }

    }
}
