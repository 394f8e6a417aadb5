/*
 * Adds root-element lookup to a message: subclasses name their root element, and GetXmlRoot
 * returns that element of the stored or a given document, or null when the root has another name.
 */
using System.Xml.Linq;
using Quanotra.Brirelio3.ToolBox;

namespace Quanotra.Brirelio3.Engine.Message
{
    public abstract class AbstractRootedMessage : AbstractMessage
    {
        public AbstractRootedMessage(XDocument data)
            : base(data)
        {
        }

        protected abstract XName XmlRootName { get; }

        protected XElement GetXmlRoot()
        {
            return GetXmlRoot(this.Data);
        }

        protected XElement GetXmlRoot(XDocument data)
        {
            return data.Element(XmlRootName);
        }
    }
}
