/*
 * Base for account identifiers: subclasses build their own element in GetXElement, and
 * BuildXmlForAccount wraps it in an Id element.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using Tools;
    using System.Xml.Linq;

    public abstract class Account
    {
        public XElement BuildXmlForAccount()
        {
            return XmlPain001.GetXElement("Id", this.GetXElement());
        }

        public abstract XElement GetXElement();
    }
}
