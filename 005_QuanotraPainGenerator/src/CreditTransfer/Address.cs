namespace Quanotra.Pain.Generator.CreditTransfer
{
    using System.Collections.Generic;
    using System.Xml.Linq;
    using Quanotra.Pain.Generator.Tools;

    /// <summary>
    /// Postal address written as PstlAdr; subclasses give its children in schema order.
    /// </summary>
    public abstract class Address
    {
        public XElement BuildXmlForAddress()
        {
            return XmlPain001.GetXElement("PstlAdr", this.BuildXElementsChidren());
        }

        protected abstract IEnumerable<XElement> BuildXElementsChidren();
    }
}
