/*
 * Holds a message as an XDocument, exposes it through Data, and serializes it to text with the
 * toolbox AsText extension.
 */
using System.Xml.Linq;
using Quanotra.Brirelio3.ToolBox;

namespace Quanotra.Brirelio3.Engine.Message
{
    public abstract class AbstractMessage
    {
        public AbstractMessage(XDocument data)
        {
            this.data = data;
        }

        public XDocument Data
        {
            get
            {
                return this.data;
            }
        }

        public string AsText()
        {
            return this.Data.AsText();
        }

        private readonly XDocument data;
    }
}
